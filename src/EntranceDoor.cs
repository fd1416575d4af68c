/*
 * Moves a door sprite between an up (closed) and a down (open) local position, and uses the active
 * state of col as the real closed flag. Init must run before the other methods, since it caches
 * the renderer and both positions. Open and Close stop and restart a coroutine pair. OpenSoon and
 * CloseSoon jump straight to the end state.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    public class EntranceDoor : MonoBehaviour {
        [SerializeField]
        private Transform doorSprite;

        [SerializeField]
        private float doorSpriteHeight = 2.7f;

        [SerializeField]
        private float doorSpriteAnimDuration = 0.25f;

        [SerializeField]
        private float doorSpriteEmissionDuration = 0.25f;

        [SerializeField]
        private float doorSpriteOffsetZ = -1f;

        [SerializeField]
        private GameObject col;

        private SpriteRenderer doorSpriteRenderer;
        private Color wallSpriteColor;
        private Vector3 downPos;
        private Vector3 upPos;
        private bool isInited;
        private Coroutine openCloseCoroutine;
        private Coroutine doorUpDownCoroutine;
        private WaitForSeconds openWait;
        private WaitForSeconds closeWait;

        /// <summary>
        /// With the default 0.25 s, the collider drops 0.125 s into opening, and the emission fade
        /// starts 0.2 s into closing.
        /// </summary>
        private void Awake() {
            openWait = new WaitForSeconds(doorSpriteAnimDuration / 2f);
            closeWait = new WaitForSeconds(doorSpriteAnimDuration - 0.05f);
        }

        public void Init(int dir) {
            // On the first call only, it widens the sprite bounds, stores the emission color as
            // the closed-wall color and starts it black. Later calls only recompute the positions.
            if (!isInited) {
                doorSpriteRenderer = doorSprite.GetComponent<SpriteRenderer>();
                var size = doorSpriteRenderer.localBounds;
                size.size = new Vector3(size.size.x * 2f, size.size.y, 8f);
                doorSpriteRenderer.localBounds = size;
                wallSpriteColor = doorSpriteRenderer.material.GetColor(Consts.emissionColorId);
                doorSpriteRenderer.material.SetColor(Consts.emissionColorId, Color.black);
            }

            isInited = true;
            upPos = Vector3.zero;
            downPos = -doorSprite.up * doorSpriteHeight;
            // Sides 1 and 3 shift the down position along forward the opposite way from sides 0
            // and 2.
            if (dir == 1 || dir == 3) {
                downPos += -doorSprite.forward * doorSpriteOffsetZ;
            }
            else {
                downPos += doorSprite.forward * doorSpriteOffsetZ;
            }

            doorSprite.localPosition = downPos;
        }

        public void CloseSoon() {
            doorSpriteRenderer.material.SetColor(Consts.emissionColorId, wallSpriteColor);
            doorSprite.localPosition = upPos;
            col.SetActive(true);
        }

        public void OpenSoon() {
            doorSpriteRenderer.material.SetColor(Consts.emissionColorId, Color.clear);
            col.SetActive(false);
            doorSprite.localPosition = downPos;
        }

        public bool IsClosed() {
            return col.activeSelf;
        }

        /// <summary>
        /// Both coroutines are stopped because DoorUpDown runs apart from OpenCoroutine and would
        /// otherwise keep moving the sprite.
        /// </summary>
        public void Open() {
            this.StopCoroutineNullOK(openCloseCoroutine);
            this.StopCoroutineNullOK(doorUpDownCoroutine);
            openCloseCoroutine = StartCoroutine(OpenCoroutine());
        }

        private IEnumerator OpenCoroutine() {
            doorSpriteRenderer.material.SetColor(Consts.emissionColorId, Color.black);
            doorUpDownCoroutine = StartCoroutine(DoorUpDown(true));
            yield return openWait;
            col.SetActive(false);
        }

        /// <summary>
        /// The collider turns on at once, so the door blocks before the sprite has risen.
        /// </summary>
        public void Close() {
            col.SetActive(true);
            this.StopCoroutineNullOK(openCloseCoroutine);
            this.StopCoroutineNullOK(doorUpDownCoroutine);
            openCloseCoroutine = StartCoroutine(CloseCoroutine());
        }

        /// <summary>
        /// Fades the emission from black up to the stored wall color; Mathf.Lerp clamps, so an
        /// overshooting t gives the full color.
        /// </summary>
        private IEnumerator CloseCoroutine() {
            doorUpDownCoroutine = StartCoroutine(DoorUpDown(false));
            yield return closeWait;
            var t = 0f;
            while (t <= doorSpriteEmissionDuration) {
                t += (Time.deltaTime);
                var value = Mathf.Lerp(0f, 1f, t / doorSpriteEmissionDuration);
                doorSpriteRenderer.material.SetColor(Consts.emissionColorId,
                                                     wallSpriteColor * value);
                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()) {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// The loop advances by deltaTime and holds while time scale is 0, so the movement follows
        /// game time.
        /// </summary>
        private IEnumerator DoorUpDown(bool isOpen) {
            var t = 0f;
            var start = isOpen ? upPos : downPos;
            var end = isOpen ? downPos : upPos;
            while (t <= doorSpriteAnimDuration) {
                t += (Time.deltaTime);
                doorSprite.transform.localPosition = Easings.EaseOutBack(start, end, t / doorSpriteAnimDuration);
                yield return null;
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0()) {
                    yield return null;
                }
            }
        }

        public void ToggleSpriteRenderer(bool toggle) {
            doorSprite.gameObject.SetActive(toggle);
        }
    }
}
