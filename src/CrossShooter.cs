/*
 * Drives a turret enemy through init, idle, shot and dead states, firing four bullets at a time
 * from one of two gun-point sets: the "Cross" set (gunPoints 0–3) or the "X" set (4–7), chosen by
 * isCross. Init picks the Lv1 or Lv2 skin and idle animation, creates four charge effects, then
 * hands over to Idle. Idle waits for fsm.tmpTime to reach idleDuration. The Shot coroutine shows
 * charges at the active set, fires shotNum volleys and, in the strong variant, rotates the guns
 * between volleys. isCross is flipped at the end of each Shot, so the next attack changes
 * orientation.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex {
    public class CrossShooter : Enemy {
        /// <summary>
        /// Spine track indices: track 0 carries the gun-direction and rotation animations, track 1
        /// the idle and shot animations. Shot_Enter and Dead_Enter address these same tracks with
        /// the literals 0 and 1.
        /// </summary>
        private static readonly int gunDirTrack = 0;
        private static readonly int idleTrack = 1;

        [SerializeField]
        private bool isStrong;
        [SerializeField]
        private Transform normalBulletPrefab;
        [SerializeField]
        private Transform muzzleFlashPrefab;
        [SerializeField]
        private Transform chargePrefab;

        [SerializeField]
        private AudioClip shotClip;

        [SerializeField]
        private float idleDuration;
        [SerializeField]
        private float crossAnimDuration;
        [SerializeField]
        private float bulletSpeed;
        [SerializeField]
        private WaitPair shotWait;
        [SerializeField]
        private int shotNum;

        [SerializeField]
        private Transform[] gunPoints;
        [SerializeField]
        private LightEffect shotLight;

        [SerializeField]
        private BlownObject blowObject;
        [SerializeField]
        private DeadPart deadPart;

        [SerializeField]
        private Transform rayoffsetCenter;

        /// <summary>
        /// One charge effect per gun point of the active set. They are created as children in
        /// Init_Enter and moved to whichever set isCross selects before each volley.
        /// </summary>
        private Transform[] charges = new Transform[4];

        private bool isCross, isFirst = true;

        private WaitForSeconds crossAnimWait;

        private Spine.Animation idleAnim, x_Cross, cross_X;

        protected override void Awake() {
            base.Awake();

            isCross = Utils.Lottery01();
            crossAnimWait = new WaitForSeconds(crossAnimDuration);
        }

        #region Init
        private void Init_Enter() {
            if (isStrong) {
                // Only the strong variant looks up the two rotation animations, and Shot_Enter
                // plays them only when isStrong, so they stay null otherwise.
                x_Cross = skAnim.skeleton.Data.FindAnimation("RotateX_+");
                cross_X = skAnim.skeleton.Data.FindAnimation("Rotate+_X");
            }

            for (int i = 0; i < 4; ++i) {
                charges[i] = Instantiate(chargePrefab, gunPoints[i].position, Quaternion.identity, transform);
                charges[i].localScale = Vector3.one * 0.5f;
            }

            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(isStrong ? "Lv2" : "Lv1"));
            idleAnim = skAnim.skeleton.Data.FindAnimation("Idle" + (isStrong ? "Lv2" : "Lv1"));
            fsm.ChangeState(EnemyStates.Idle);
        }
        #endregion

        #region Idle
        private void Idle_Enter() {
            skAnim.AnimationState.SetAnimation(idleTrack, idleAnim, true);
            skAnim.AnimationState.SetAnimation(gunDirTrack, "Rotate", true);
            // On the first Idle entry of a strong shooter, fsm.tmpTime gets a random head start in
            // [0, 0.4) before Idle_Update compares it with idleDuration, which offsets its first
            // volley.
            if (isFirst && isStrong) {
                fsm.tmpTime = Random.Range(0f, 0.4f);
                isFirst = false;
            }
        }

        private void Idle_Update() {
            if (fsm.tmpTime >= idleDuration) {
                fsm.ChangeState(EnemyStates.Shot);
            }
        }

        #endregion

        #region Shot
        private IEnumerator Shot_Enter() {
            skAnim.AnimationState.SetEmptyAnimation(idleTrack, 0.25f);
            SetCrossAnim();

            // Yields one frame between setting the gun-direction animation and reading gunPoints
            // in SetCharge, so the charges are placed on the next frame.
            yield return null;
            SetCharge();

            yield return shotWait.DelayWait;

            for (int i = 0; i < shotNum; i++) {
                FinishCharges();
                SpawnBullet();
                skAnim.AnimationState.SetAnimation(1, "Shot", false);
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySE(shotClip, 1, 1);
                shotLight.ManualStart(0, -1);

                yield return shotWait.CooldownWait;
                // Strong shooters flip isCross after every volley and block until the rotation
                // animation completes, so successive volleys alternate between the Cross and X
                // points.
                if (isStrong) {
                    isCross = !isCross;
                    var t = skAnim.AnimationState.SetAnimation(0, isCross ? x_Cross : cross_X, false);
                    yield return new WaitUntil(() => t.IsComplete);
                }

                // Charges are shown again only when another volley follows; after the last volley
                // FinishCharges has already hidden them.
                if (i != shotNum - 1) {
                    SetCrossAnim();
                    yield return null;
                    SetCharge();
                    yield return crossAnimWait;
                }
            }

            // Example: a normal shooter with shotNum 3 and isCross true fires all three volleys
            // from points 0–3, then this flip makes its next Shot use the X set 4–7.
            isCross = !isCross;
            fsm.ChangeState(EnemyStates.Idle);
        }

        private void SpawnBullet() {
            for (int i = 0; i < 4; i++) {
                // isCross true selects gunPoints 0–3 and false selects 4–7. Each bullet and its
                // muzzle flash take the gun point's rotation and a position from
                // Utils.GetCameraPoint at Consts.defaultYPlane.
                var gp = gunPoints[i + (isCross ? 0 : 4)];

                float y = Consts.defaultYPlane;
                var pos = Utils.GetCameraPoint(gp.position, y);
                var b = Pool.EnemyAttacks.Spawn(normalBulletPrefab, pos, gp.rotation).GetComponent<EnemyProjectile>();
                b.bulletSpeed = bulletSpeed;
                // Speed is assigned before Shot is called, and rayoffsetCenter.position is passed
                // as the ray offset for all four bullets.
                b.Shot(rayoffsetCenter.position);
                Pool.Effects.Spawn(muzzleFlashPrefab, pos, gp.rotation);
            }
        }

        private void SetCrossAnim() {
            if (isCross) skAnim.AnimationState.SetAnimation(gunDirTrack, "Cross", false);
            else skAnim.AnimationState.SetAnimation(gunDirTrack, "X", false);
        }

        private void SetCharge() {
            for (int i = 0; i < charges.Length; i++) {
                charges[i].gameObject.SetActive(true);

                var gp = gunPoints[i + (isCross ? 0 : 4)];

                float y = Consts.defaultYPlane;
                charges[i].position = Utils.GetCameraPoint(gp.position, y);
                charges[i].rotation = gp.rotation;
            }
        }

        private void FinishCharges() {
            foreach (var c in charges) {
                c.gameObject.SetActive(false);
            }
        }
        #endregion

        #region Dead
        private void Dead_Enter() {
            FinishCharges();
            shotLight.gameObject.SetActive(false);

            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            // Clears track 1 immediately so idle or shot animations do not play over the Dead
            // animation on track 0.
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
            GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;

            blowObject.Blow(GetDamageDir());
            // Reparented to this enemy's parent, so the blown piece is no longer carried by this
            // enemy's transform.
            blowObject.transform.parent = transform.parent;
            deadPart.Blow(GetDamageDir());
        }
        #endregion
    }
}
