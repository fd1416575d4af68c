/*
 * Ranged boss that cycles through four attack states: laser, wave, sniper and portal gun. Each
 * frame, Update aims the arm at the player, optionally leading the shot, or at the main portal
 * during the portal-gun attack. The gun attacks start their trigger and poll isShotEnd, which the
 * trigger sets through the IAttackReaction callback OnAttackEnd. OnAttack applies recoil and
 * rewinds the fire animation. The laser instead turns off auto-aim and steers the beam by hand
 * with an accelerating rotation toward the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;


namespace Alvimex
{
    // 遠距離担当
    public class LongRangeRobokoBoss : RobokoBossBase, IAttackReaction
    {

        [Header("Gun")]
    
        [SerializeField]
        private EnemyLaserTrigger laserTrigger;
        [SerializeField]
        private EnemyMultiGunTrigger waveTrigger;
        [SerializeField]
        private EnemyPortalGunTrigger portalGunTrigger;
        [SerializeField]
        private EnemySniperRifleTrigger sniperTrigger;
        [SerializeField]
        private Transform aimDirection;
        [SerializeField]
        private Transform aimArm;
        [SerializeField]
        private Transform recoilBone;
        [SerializeField]
        private float recoilPower;
        [SerializeField]
        private float recoilDuration;
        [SerializeField]
        private RobokoHeadAndEye robokoHeadAndEye;


        [Header("Laser")]
        [SerializeField]
        private float laserRotationAcceleration;
        [SerializeField]
        private float laserDuration;
        [SerializeField]
        private float laserCooldown;
        [SerializeField]
        private float laserSpeedMax;


        /// <summary>
        /// While false, neither Update nor OnChangeDirX aims at the player; only Laser_Enter clears
        /// it, for as long as it turns the beam itself.
        /// </summary>
        private bool isAiming = true;
        [Header("BulletPortal")]
        [SerializeField]
        private TargetObject mainPortal;

        // aimDirectionをmainPortalに向ける。
        private bool isAimPortal = false;
        /// <summary>
        /// Passed to every AimToPlayer call; wave and sniper set it true, laser sets it false, and
        /// the portal gun leaves it as it was.
        /// </summary>
        private bool aimPrediction = false;

        private EnemyGunTrigger currentTrigger;
        /// <summary>
        /// Cleared just before each gun attack starts and set by OnAttackEnd; the attack coroutines
        /// spin on it before calling NextFsm.
        /// </summary>
        private bool isShotEnd;

        /// <summary>
        /// Reserved on track 1 in Start; OnAttack sets its TrackTime back to 0 so the fire
        /// animation replays on every shot.
        /// </summary>
        private TrackEntry fireTrack;

        private RecoilShake recoilShake;

        protected override void Awake()
        {
            base.Awake();

            // laserTrigger is given no reaction here, so Laser_Enter times the laser itself with
            // laserDuration instead of waiting on OnAttackEnd.
            waveTrigger.attackReaction = this;
            sniperTrigger.attackReaction = this;
            portalGunTrigger.attackReaction = this;


            // Gives Update a shot point to aim from before any attack state has chosen a trigger.
            currentTrigger = portalGunTrigger;

            // Detaching the portal keeps it fixed in the world instead of moving with the boss.
            mainPortal.transform.parent = null;


            states = new EnemyStates[]{
                    EnemyStates.Laser
                    , EnemyStates.Wave
                    , EnemyStates.Sniper
                    , EnemyStates.PortalGun
                    };

            // Working copy of the four attack states, kept as its own list apart from the states
            // array.
            nextStateList = new List<EnemyStates>(states);
        }
        protected override void SetStrong()
        {
       
            // Strong mode fixes the portal gun's coolTime at 0.25 s and halves the end delays of
            // all three gun triggers. It also halves the laser cooldown and sets the laser to 5 s.
            portalGunTrigger.coolTime = 0.25f;
            portalGunTrigger.endDelay /= 2;

            sniperTrigger.endDelay /= 2;
            waveTrigger.endDelay /= 2;

            laserCooldown /= 2;
            laserDuration = 5;
        }
        protected override void SetEasy()
        {
            // Laser length depends on IsStrong, 3 s or 2 s, and replaces whatever SetStrong wrote.
            // The other lines only lengthen start or end delays, and set fixed sniper bullet and
            // laser turn speeds.
            laserDuration = IsStrong ? 3 : 2;
            portalGunTrigger.startDelay += 0.5f;

            sniperTrigger.endDelay += 0.5f;
            sniperTrigger.bulletSpeed = 60;

            waveTrigger.startDelay += 0.5f;
            laserSpeedMax = 80;
        }
        protected override void Start()
        {
            base.Start();
            fireTrack = skAnim.ReserveTrack(1, "Gun/Fire");


            // 最初はWave
            skAnim.AnimationState.SetAnimation(2, "Equip/BossWavegun", false);

            recoilShake = new RecoilShake(recoilBone);
        }
        private void Init_Enter()
        {
            StartCoroutine(Init());
        }
        private void Idle_Enter()
        {
            skAnim.AnimationState.SetAnimation(3, "Gun/EquipGun", false);
            skAnim.AnimationState.SetAnimation(4, "Gun/EyeDir", false);

            // Faceを向いて変える。
            FacingMode = FacingMode.Pos;
            dir4AnimStr = "/BossLongRangeIdle";
            OnChangeDirZ(0);
            NextFsm();
        }
        protected override void Update()
        {
            base.Update();
            // Recoil is updated before the death check, so a recoil in progress keeps settling
            // after the boss dies.
            recoilShake.UpdateRecoil();

            if (IsDead())
                return;

            if (isAimPortal)
            {
                // Head and eye tracking is switched off while the arm is locked onto the portal.
                robokoHeadAndEye.Disable();
                // 常にPortalを見る。
                Aim(mainPortal, aimDirection, aimArm, currentTrigger.shotPoint, currentTrigger, false, 5, true);
            }
            else if (isAiming)
            {
                robokoHeadAndEye.Enable();
                AimToPlayer(aimDirection, aimArm, currentTrigger, aimPrediction, 5, true);

            }

        }
        protected override void OnChangeDirX(int x)
        {
            if (isAiming)
            {
                // 操作していたらイッキに照準を向ける。
                AimToPlayer(aimDirection, aimArm, currentTrigger, aimPrediction, 10000, true);
            }
        }

        private IEnumerator Laser_Enter()
        {
            // 照準を合わせてビームの発射。
            aimPrediction = false;
            // The one-second wait lets the laser equip animation play before the beam starts.
            skAnim.AnimationState.SetAnimation(2, "Equip/BossLaser", false);
            yield return new WaitForSeconds(1);

            // 手動で操作するため自動照準をやめる。
            isAiming = false;
            // The stored direction is kept unflipped: x is multiplied by the skeleton's ScaleX
            // here and again before it is written back. With ScaleX -1, a right vector of (-0.6,
            // 0.8) is stored as (0.6, 0.8).
            var orgAimDir = aimDirection.right;
            orgAimDir.x *= skAnim.skeleton.ScaleX;

            laserTrigger.StartShot();
            FacingMode = FacingMode.None;

            yield return new WaitForSeconds(laserTrigger.laserDelay);

            // プレイヤーの方へ回転させる
            var tmpTime = 0f;
            var speed = 0f;
            // Each frame, CalcRotationDir gives a turning value toward the player's center, speed
            // gains value × acceleration × deltaTime, and is clamped to ±laserSpeedMax. Example:
            // acceleration 60 with a value of 1 adds 1.2 per 0.02 s frame, so after 1 s the beam
            // turns 60 degrees per second, unless the cap is lower.
            while (tmpTime <= laserDuration)
            {
                var dir = Utils.CalcRotationDir(laserTrigger.ShotForward, laserTrigger.ShotPosition, player.center.position);

                speed += dir * laserRotationAcceleration * Time.deltaTime;
                speed = Mathf.Clamp(speed, -laserSpeedMax, laserSpeedMax);

                // AngleAxis works in degrees, so speed is degrees per second about the -Z axis.
                orgAimDir = Quaternion.AngleAxis(speed * Time.deltaTime, -Vector3.forward) * orgAimDir;

                var tmpDir = orgAimDir;
                // 顔の方向によって左右反転。
                tmpDir.x *= skAnim.skeleton.ScaleX;
                aimDirection.right = tmpDir;

                // Facing follows the signs of the stored direction; Mathf.Sign returns 1 for 0, so
                // a zero component counts as positive.
                Face((int)Mathf.Sign(orgAimDir.x), (int)Mathf.Sign(orgAimDir.y));


                // Only loop iterations add to tmpTime, and frames held by the hit-stop loop below
                // are skipped, so the laser runs for laserDuration seconds of play time.
                tmpTime += Time.deltaTime;
                yield return null;

                // ヒットストップ
                while (TimeManager.Inst.IsTimeScale0())
                {
                    yield return null;
                }
            }

            // 終了処理
            laserTrigger.CancelShooting();

            // The beam is already cancelled; auto-aim and facing resume only after the cooldown.
            yield return new WaitForSeconds(laserCooldown);

            // 自動照準に。
            isAiming = true;
            FacingMode = FacingMode.Pos;

            NextFsm();
        }


        private IEnumerator Wave_Enter()
        {
            // 事前に撃つ方向をプレイヤーの少し先にする。
            aimPrediction = true;
            skAnim.AnimationState.SetAnimation(2, "Equip/BossWavegun", false);

            currentTrigger = waveTrigger;
            // Resetting the flag before StartShot keeps a flag left over from an earlier attack
            // from ending this wait at once.
            isShotEnd = false;
            currentTrigger.StartShot();


            while (!isShotEnd)
                yield return null;

            NextFsm();


        }
        private IEnumerator Sniper_Enter()
        {
            // 事前に撃つ方向をプレイヤーの少し先にする。
            aimPrediction = true;
            skAnim.AnimationState.SetAnimation(2, "Equip/SniperRifle", false);

            currentTrigger = sniperTrigger;
            isShotEnd = false;
            currentTrigger.StartShot();


            while (!isShotEnd)
                yield return null;

            NextFsm();
        }

        private IEnumerator PortalGun_Enter()
        {
            skAnim.AnimationState.SetAnimation(2, "Equip/Handgun", false);

            currentTrigger = portalGunTrigger;

            FacingMode = FacingMode.None;
            // PortalがFace方向から続くように。
            Face(1, 0);

            // Makes Update aim at the portal and turns off head and eye tracking until the portal
            // gun reports its end.
            isAimPortal = true;
            isShotEnd = false;
            portalGunTrigger.StartShot();


            while (!isShotEnd)
                yield return null;
            // Portal aiming and position-based facing are restored only after the shots end.
            isAimPortal = false;
            FacingMode = FacingMode.Pos;

            NextFsm();

        }
        private void Dead_Enter()
        {
            robokoHeadAndEye.Disable();

            // Every trigger is cancelled on death, and the laser object is also hidden.
            laserTrigger.CancelShooting();
            laserTrigger.gameObject.SetActive(false);
            sniperTrigger.CancelShooting();
            waveTrigger.CancelShooting();
            portalGunTrigger.CancelShooting();
        }


        /// <summary>
        /// Waits repeatDelay and then re-enters repeatState.
        /// </summary>
        protected IEnumerator Repeat_Enter()
        {
            yield return new WaitForSeconds(repeatDelay);

            fsm.ChangeState(repeatState);
        }



        private void Recoil()
        {
            var dir = aimDirection.right;
            // The aim vector's x is multiplied by GetDir(), so the recoil pushes opposite to where
            // the gun points on screen.
            dir.x *= GetDir();

            recoilShake.Recoil(dir, recoilPower, recoilDuration);
        }

        /// <summary>
        /// Called by the wave, sniper and portal-gun triggers, which get this object as their
        /// reaction in Awake.
        /// </summary>
        public void OnAttack(EnemyGunTrigger trigger)
        {
            Recoil();
            fireTrack.TrackTime = 0;
        }
        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
            isShotEnd = true;

        }

    }
}
