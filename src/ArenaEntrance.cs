/*
 * An arena entrance that shows where it leads. SetArenaEntrance binds it to an ArenaController and
 * marks index 0 as the main entrance. SetNext places it, stores the target ArenaIds and resets the
 * arrow emission to black and the main entrance's glow power to zero. Open, through SetDisplay,
 * tweens both back up and shows or hides the monitor, display and glow for that target, so SetNext
 * must come first. Entering calls controller.Move with the stored id unless it is None.
 */
using DG.Tweening;
using UnityEngine;

namespace Alvimex {
	public class ArenaEntrance : Entrance {
        [SerializeField] private GameObject monitor;
        [SerializeField] private ArenaDisplay arenaDisplay;
        [SerializeField] private SpriteRenderer floorArrow;
        [SerializeField] private SpriteRenderer glow;
        [SerializeField] private Transform glowParent;
        [SerializeField] private float glowPower = 3f;
        [SerializeField] private float glowDuration = 1f;
        private ArenaIds arenaId;
        private ArenaController controller;
        private Color arrowColor;
        private Tweener floorSignTweener;
        private Tweener glowTweener;
        private bool isMain;
        private Material glowMaterial;
        void Awake() {
            // Keeps the arrow's authored emission color so SetDisplay can fade back to it after
            // SetNext has set it to black.
            arrowColor = floorArrow.material.GetColor(Consts.emissionColorId);
        }
        public void SetAsSouthEntrance() {
            monitor.SetActive(false);
            arenaDisplay.gameObject.SetActive(false);
            glowParent.gameObject.SetActive(false);
        }
        public void SetArenaEntrance(ArenaController c, int index) {
            controller = c;
            // Index 1 removes glow child 1 and index 2 removes child 2; index 0 keeps every child.
            if(index == 1) Destroy(glowParent.GetChild(1).gameObject);
            if(index == 2) Destroy(glowParent.GetChild(2).gameObject);
            isMain = index == 0;
        }
        public void SetNext(Vector3 pos, ArenaIds id) {
            transform.position = pos;
            arenaId = id;
            // The arrow appears only for ordinary targets; None and Boss hide it.
            floorArrow.gameObject.SetActive(id != ArenaIds.None && id != ArenaIds.Boss);
            floorArrow.material.SetColor(Consts.emissionColorId, Color.black);
            // Stops earlier fades so they cannot keep writing to the arrow or glow after this
            // reset.
            if(floorSignTweener != null)
                floorSignTweener.Kill();
            if(glowTweener != null)
                glowTweener.Kill();
            if(isMain) {
                // Only the main entrance caches the glow material, and it is the shared material,
                // so its power change reaches every renderer using it. On other entrances
                // glowMaterial stays null and SetDisplay skips the glow tween.
                glowMaterial = glow.sharedMaterial;
                glowMaterial.SetFloat(Consts.powerId, 0f);
            }
        }
        public void HideAsset() {
            arenaDisplay.Hide();
        }
        public override void Open() {
            base.Open();
            SetDisplay();
        }
        public void SetDisplay() {
            if(glowMaterial != null) {
                // Raises glow power from its current value to glowPower over glowDuration; SetLink
                // ties the tween's life to this object.
                glowTweener = glowMaterial.DOFloat(glowPower, Consts.powerId, glowDuration)
                    .SetEase(Ease.Linear)
                    .SetLink(gameObject);
            }
            if(arenaId == ArenaIds.None) {
                glowParent.gameObject.SetActive(false);
            }
            else if(arenaId == ArenaIds.Boss) {
                monitor.SetActive(false);
                arenaDisplay.gameObject.SetActive(false);
                glowParent.gameObject.SetActive(false);
            }
            else {
                glowParent.gameObject.SetActive(true);
                // Fades the arrow emission from black back to the Awake color over one second.
                floorSignTweener = floorArrow.material.DOColor(arrowColor, Consts.emissionColorId, 1f)
                    .SetEase(Ease.Linear)
                    .SetLink(gameObject);
                arenaDisplay.Show(arenaId);
            }
        }
        public void HideGlow() {
            glowParent.gameObject.SetActive(false);
        }
        protected override bool NeedNextBossProcess() {
            return arenaId == ArenaIds.Boss;
        }
        protected override void MoveToNextRoom(int dir) {
            // A None target does nothing when entered.
            if(arenaId == ArenaIds.None)
                return;
            controller.Move(arenaId);
        }
        void OnDestroy() {
            // Puts the shared material's power back to glowPower so it is not left at the value
            // SetNext or a tween gave it.
            if(glowMaterial != null) {
                glowMaterial.SetFloat(Consts.powerId, glowPower);
            }
        }
    }
}
