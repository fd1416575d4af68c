/*
 * Breaks a sprite-based prop once when it is hit. ProcessHit stores the HitInfo, plays the
 * source's effects, picks a fling direction and starts the Cut coroutine. Cut splits each slice in
 * two with SpriteCutter, or keeps it whole for MorningStar sources, and flings one half. It then
 * moves the pieces under the room and breaks linked objects. Finally it runs a burn-and-dissolve
 * shader on the pieces before destroying them and this object. hitInfo and forceDir are set in
 * ProcessHit before the coroutine starts, and the later helpers read them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySpriteCutter;
using UnityEngine.Events;

namespace Alvimex
{
    public class BrakableObject : MonoBehaviour
    {
        private static readonly float slashRandomMin = 0.2f;
        private static readonly Vector3 slashPower = new(10, 5, 0);
        private static readonly Vector3 slashTorque = new(0, 0, 90);
        private static readonly float sizeFactorMin = 0.75f;
        private static readonly float sizeFactorMax = 2.5f;
        private static readonly float baseDisolveDuration = 0.6f;
        private static readonly float disolveRandomMin = 0.8f;
        private static readonly Color bunedEmissionColor = new Color(191.74902f, 54.211765f, 0, 1) / 2f;
        private static readonly Color enemyMeleeBunedEmissionColor = new Color(110.13084f, 15.065071f, 70.24201f, 1);
        private static readonly Color enemyBlueBunedEmissionColor = new Color(0, 66.87598f, 256, 1);
        private static readonly int bunedEmissionColorId = Shader.PropertyToID("_BurnEmissionColor");
        private static readonly int disolveTimeId = Shader.PropertyToID("_DisolveTime");

        /// <summary>
        /// Renderers that become pieces; each can turn into two objects when cut.
        /// </summary>
        [SerializeField]
        protected SpriteRenderer[] slices = null;
        /// <summary>
        /// Objects broken together with this one; see BrakeLinkObjects.
        /// </summary>
        [SerializeField]
        protected GameObject[] linkedObjects = null;

        /// <summary>
        /// Pieces to dissolve and destroy. This is null before Cut and again after DestroyAll,
        /// which keeps DestroyAll from running twice.
        /// </summary>
        private List<GameObject> sliceds;
        /// <summary>
        /// Either +1 or -1; it sets the sign of the horizontal velocity given to the flung half.
        /// </summary>
        private int forceDir;
        private HitInfo hitInfo;
        /// <summary>
        /// Set on the first hit, so later hits and chained calls from linked objects return at
        /// once.
        /// </summary>
        private bool isBraked;
        /// <summary>
        /// Added to baseDisolveDuration: -0.3 for uncut hits from sources other than
        /// PlayerMeleeArea, otherwise 0.
        /// </summary>
        private float extraDisolveDuration;

        public UnityAction BrakeCallback { get; set; }



        public void Set()
        {
        }

        void Reset() => Set();

        public void ProcessHit(HitInfo hitInfo)
        {
            if (isBraked)
            {
                return;
            }
            isBraked = true;

            this.hitInfo = hitInfo;

            hitInfo.source.effectSet.normalEffect.Play(
                hitInfo.pos, hitInfo.normal);

            GameObject obj = hitInfo.source.effectSet.brakeEffect.Play(
                hitInfo.pos, hitInfo.normal);

            // Must run after hitInfo is stored and before Cut, since AddRigid multiplies the fling
            // velocity by forceDir.
            forceDir = GetForceDir();

            if (IsNotPlayerMelee())
            {
                if (obj != null)
                {
                    // Moves the brake effect to the centre of the hitter's collider instead of the
                    // contact point.
                    Bounds bounds = hitInfo.hitter.GetComponent<Collider>().bounds;
                    obj.transform.position = bounds.center;
                }

                if (!CanCut())
                {
                    // Halves the dissolve time: 0.6 + (-0.3) = 0.3 seconds before the random
                    // factor is applied.
                    extraDisolveDuration = -baseDisolveDuration / 2;
                }
            }
            else
            {

                if (obj != null && obj.TryGetComponent(out ParticleSystem ps))
                {
                    ParticleSystem.MainModule pm = ps.main;
                    // Tilts the particles to match the swing: -30 degrees when forceDir is 1, 150
                    // degrees otherwise, converted to radians.
                    pm.startRotation = (((forceDir == 1) ? -30 : 150) * Mathf.Deg2Rad);
                }
            }


            BrakeCallback?.Invoke();

            StartCoroutine(Cut());
        }

        IEnumerator Cut()
        {
            CutToSliceds();

            foreach (var s in sliceds)
            {
                // Once reparented, the pieces are no longer children of this object, so the loop
                // below that deactivates its children leaves them running.
                s.transform.parent = SingletonMonoBehaviour<PlayingManager>.Inst.Room.transform;
            }

            BrakeLinkObjects();

            foreach (Transform t in transform)
            {
                t.gameObject.SetActive(false);
            }

            yield return null;


            Material[] materials = new Material[sliceds.Count];

            for (int i = 0; i < sliceds.Count; i++)
            {
                // Renderer.material gives each piece its own material instance, so the burn
                // settings stay on that piece.
                Material mat = sliceds[i].GetComponent<Renderer>().material;
                mat.EnableKeyword("_BURNENABLE");
                mat.SetColor(bunedEmissionColorId, GetBurnedColor());
                materials[i] = mat;
            }

            float tmpTime = 0f;
            // Example: with no extra time the duration is 0.6 × [0.8, 1], which is 0.48 to 0.6
            // seconds; in the 0.3-second case it is 0.24 to 0.3.
            float disolveDuration = (baseDisolveDuration + extraDisolveDuration) *
                UnityEngine.Random.Range(disolveRandomMin, 1f);

            while (tmpTime <= disolveDuration)
            {
                tmpTime += Time.deltaTime;
                // Lerp clamps its factor, so the last frame, which overshoots the duration, still
                // writes exactly 1.
                float progress = Mathf.Lerp(0f, 1f, tmpTime / disolveDuration);


                foreach (Material m in materials)
                {
                    m.SetFloat(disolveTimeId, progress);
                }

                yield return null;

                // Holds the dissolve in place while TimeManager reports a zero time scale.
                while (SingletonMonoBehaviour<TimeManager>.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }

            DestroyAll();
        }

        /// <summary>
        /// Fills sliceds. Without cutting, the slice objects themselves are the pieces. Otherwise
        /// each slice is cut in two, a null result keeps the slice whole, and only the second half
        /// gets a Rigidbody and is flung.
        /// </summary>
        protected virtual void CutToSliceds()
        {
            if (!CanCut())
            {
                sliceds = new List<GameObject>(slices.Length);

                foreach (SpriteRenderer sr in slices)
                {
                    sliceds.Add(sr.gameObject);
                }

                return;
            }


            sliceds = new List<GameObject>(slices.Length * 2);

            for (int i = 0; i < slices.Length; i++)
            {
                SpriteCutterOutput cutted =
                    SpriteCutter.Cut(GetCutter(slices[i]));

                if (cutted == null)
                {
                    sliceds.Add(slices[i].gameObject);
                    continue;
                }

                AddRigid(cutted.secondSideGameObject, slices[i]);

                sliceds.Add(cutted.firstSideGameObject);
                sliceds.Add(cutted.secondSideGameObject);

                // The halves are mirrored by negating their local scale on each axis where the
                // source renderer is flipped.
                if (slices[i].flipX)
                {
                    cutted.firstSideGameObject.transform.SetLocalScaleX(
                        cutted.firstSideGameObject.transform.localScale.x * -1);

                    cutted.secondSideGameObject.transform.SetLocalScaleX(
                        cutted.secondSideGameObject.transform.localScale.x * -1);
                }

                if (slices[i].flipY)
                {
                    cutted.firstSideGameObject.transform.SetLocalScaleY(
                        cutted.firstSideGameObject.transform.localScale.y * -1);

                    cutted.secondSideGameObject.transform.SetLocalScaleY(
                        cutted.secondSideGameObject.transform.localScale.y * -1);
                }
            }

        }

        /// <summary>
        /// A linked BrakableObject gets the same HitInfo, and its own isBraked guard stops the
        /// chain from looping back. Any other linked object is simply deactivated. Null and
        /// inactive entries are skipped.
        /// </summary>
        protected virtual void BrakeLinkObjects()
        {
            if (linkedObjects == null)
            {
                return;
            }

            foreach (GameObject obj in linkedObjects)
            {
                if (obj == null)
                {
                    continue;
                }
                if (!obj.gameObject.activeSelf)
                {
                    continue;
                }

                if (obj.TryGetComponent(out BrakableObject bo))
                {
                    bo.ProcessHit(hitInfo);
                    continue;
                }
                obj.SetActive(false);
            }
        }


        //飛ばす方向の決定
        private int GetForceDir()
        {
            // Points away from the source on x. Mathf.Sign returns 1 for 0, so an object level
            // with the source gets +1.
            if (IsNotPlayerMelee())
            {
                return (int)Mathf.Sign(
                    transform.position.x - hitInfo.source.transform.position.x);
            }

            //player
            PlayerMeleeArea area = (PlayerMeleeArea)hitInfo.source;


            // Example: forward.x = -0.7 gives -1, and a nonzero OnColPhase flips it to +1. When
            // forward.x is exactly 0, IsTurn picks +1 or -1 and the sign of forward.z scales that.
            int dir;
            if (area.transform.forward.x != 0)
            {
                dir = (int)Mathf.Sign(area.transform.forward.x);
                dir *= area.OnColPhase == 0 ? 1 : -1;
            }
            else
            {
                dir = area.IsTurn ? 1 : -1;
                dir *= (int)Mathf.Sign(area.transform.forward.z);
            }

            return dir;
        }

        private bool IsNotPlayerMelee()
        {
            return !(hitInfo.source is PlayerMeleeArea);
        }

        /// <summary>
        /// Pieces stay uncut only when the source has the MorningStar flag.
        /// </summary>
        private bool CanCut()
        {
            return !hitInfo.source.damageSourceFlag.HasFlag(
                DamageSourceFlags.MorningStar);
        }

        /// <summary>
        /// Drawn separately for each use, so x speed, y speed and spin vary independently.
        /// </summary>
        private float GetSlashForceRandom()
        {
            return Random.Range(slashRandomMin, 1f);
        }

        private void AddRigid(GameObject obj, SpriteRenderer sr)
        {
            Rigidbody rigid = obj.AddComponent<Rigidbody>();
            // Only Z rotation stays free, so the piece spins in the XY plane.
            rigid.constraints |= RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

            // Larger pieces fly slower. sizeFactor is the larger of the x and z extents times the
            // y extent, clamped to [0.75, 2.5]. Example: extents (0.5, 1, 0.1) give 0.5, which is
            // clamped to 0.75. With random factors of 1 the velocity is (13.3 × forceDir, 6.7, 0)
            // and the torque z is 120.
            float sizeFactor = Mathf.Clamp(
                (sr.bounds.extents.x > sr.bounds.extents.z ?
                sr.bounds.extents.x : sr.bounds.extents.z) *
                sr.bounds.extents.y,
                sizeFactorMin, sizeFactorMax);


            Vector3 power = slashPower;
            power.x *= forceDir * GetSlashForceRandom() / sizeFactor;
            power.y *= GetSlashForceRandom() / sizeFactor;
            rigid.velocity = power;

            Vector3 torque = slashTorque;
            torque.z *= GetSlashForceRandom() / sizeFactor;

            rigid.AddRelativeTorque(torque);
        }

        private SpriteCutterInput GetCutter(SpriteRenderer sr)
        {
            // This is cos² of the X tilt, since sin(90° − x) equals cos x. A 30° tilt gives 0.866²
            // = 0.75, and dividing the heights by it raises them by a third. An untilted sprite
            // gets 1.
            float angleFactor = Mathf.Sin((90 - sr.transform.eulerAngles.x) *
                Mathf.Deg2Rad);
            angleFactor *= angleFactor;

            float w = sr.bounds.extents.x;
            // Line heights are drawn from 0.7 up to the y extent, capped at 1.2.
            float h = Mathf.Min(1.2f, sr.bounds.extents.y);

            //縦に傷を入れる
            Vector3 start = new(-w, Random.Range(0.7f, h) / angleFactor);
            // Both ends span the full width at independently drawn heights, so the cut line slants
            // randomly.
            Vector3 end = new(w, Random.Range(0.7f, h) / angleFactor);

            return new SpriteCutterInput
            {
                lineStart = start,
                lineEnd = end,
                gameObject = sr.gameObject,
                gameObjectCreationMode =
                SpriteCutterInput.GameObjectCreationMode.CUT_INTO_TWO,
                dontCutColliders = true
            };
        }

        private Color GetBurnedColor()
        {
            // MorningStar is checked first, so it wins when both flags are set.
            if (hitInfo.source.damageSourceFlag.HasFlag(DamageSourceFlags.MorningStar))
            {
                return enemyBlueBunedEmissionColor;
            }

            if (hitInfo.source.damageSourceFlag.HasFlag(DamageSourceFlags.EnemyAttack))
            {
                return enemyMeleeBunedEmissionColor;
            }

            return bunedEmissionColor;
        }

        /// <summary>
        /// Clears sliceds before destroying this object. Destroy triggers OnDisable, which calls
        /// DestroyAll again, and the null check makes that second call do nothing. Before any hit
        /// sliceds is null, so disabling the object then destroys nothing.
        /// </summary>
        private void DestroyAll()
        {
            if (sliceds != null)
            {
                foreach (GameObject obj in sliceds)
                {
                    Destroy(obj);
                }

                sliceds = null;
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Disabling this object mid-dissolve stops Cut and destroys the pieces at once, even
        /// though they now sit under the room.
        /// </summary>
        private void OnDisable()
        {
            StopAllCoroutines();
            DestroyAll();
        }

    }
}
