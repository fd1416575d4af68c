/*
 * Drives a gun-carrying enemy through Init, then Move, then Shot, then back to Move. Init picks
 * the weapon, either the designated type or a random one by stage. That choice selects a
 * RobokoGunStatus entry, whose trigger reports back through IAttackReaction. Move walks or stands
 * for the status's moveDuration and switches to Shot once CanShot passes. Shot starts the trigger.
 * OnAttack plays recoil and replays the fire track, and OnAttackEnd returns to Move. AimToPlayer
 * runs every frame in both states, with predictive aim only for elite sniper rifles.
 */
using UnityEngine;

namespace Alvimex
{
    [System.Serializable]
    public class RobokoGunStatus
    {
        public EnemyGunTrigger gunTrigger;
        public bool isStop;
        public float moveSpeed;
        public float moveDuration;
        public Sprite gunSprite;
        public GameObject chargePrefab;

        /// <summary>
        /// Jitters this weapon's speed by ±5% and its move time by ±20%. For example, a
        /// moveDuration of 2 becomes a value between 1.6 and 2.4. The fields are multiplied in
        /// place, so each call compounds on the previous result.
        /// </summary>
        public void Init()
        {
            moveSpeed *= UnityEngine.Random.Range(0.95f, 1.05f);
            moveDuration *= UnityEngine.Random.Range(0.8f, 1.2f);
        }
    }

    /// <summary>
    /// 銃を使うロボコ
    /// </summary>
    public class GunRoboko : Roboko, IAttackReaction
    {
        [HeaderAttribute("Gun")]
        public RobokoAttackTypes designatedAttackType = RobokoAttackTypes.None;

        [SerializeField] protected float aimSpeed = 5;
        [SerializeField] protected float shotDistanceNotRayHit = 10f;
        [SerializeField] protected float recoilPower;
        [SerializeField] protected float recoilDuration;
        [SerializeField] protected Transform aimDirection;
        [SerializeField] protected Transform aimArm;
        [SerializeField] protected Transform recoilBone;
        [SerializeField] protected Transform gunHandPoint;
        [SerializeField] protected RobokoGunStatus[] gunStatuses;
        [SerializeField] protected float[] speedMultis;


        /// <summary>
        /// Points at the gunStatuses element chosen in Init_Enter. Move, Shot and Dead all read it.
        /// </summary>
        private RobokoGunStatus gunStatus;
        private RecoilShake recoilShake;
        /// <summary>
        /// Reserved once on track 1. OnAttack rewinds it to replay the fire animation on each shot.
        /// </summary>
        private Spine.TrackEntry fireTrack;
        private bool isAiming;

        protected override void Update()
        {
            base.Update();

            recoilShake.UpdateRecoil();
        }

        private void Init_Enter()
        {
            if (designatedAttackType != RobokoAttackTypes.None)
            {
                attackType = designatedAttackType;
            }
            else
            {
                attackType = RobokoTypeExtensions.GetRandomGunTypeByLevel();
            }

            // gunStatuses is ordered by attack type value starting at 1. A type with value 3 uses
            // element 2.
            gunStatus = gunStatuses[(int)attackType - 1];
            // Registers this enemy as the receiver of the trigger's OnAttack and OnAttackEnd
            // callbacks, which drive recoil and the return to Move.
            gunStatus.gunTrigger.attackReaction = this;
            gunStatus.gunTrigger.chargeParticle = GameObject.Instantiate(gunStatus.chargePrefab, transform).GetComponent<ParticleSystem>();

            gunStatus.Init();

            fireTrack = skAnim.ReserveTrack(1, "Gun/Fire");
            // Builds the equip animation name from the type, for example "Equip/Shotgun".
            skAnim.AnimationState.SetAnimation(2, "Equip/" + attackType.FastToString(), false);
            skAnim.AnimationState.SetAnimation(3, "Gun/EquipGun", false);
            skAnim.AnimationState.SetAnimation(4, "Gun/EyeDir", false);

            FacingMode = FacingMode.Pos;

            recoilShake = new RecoilShake(recoilBone);

            robokoHeadAndEye.Enable();
            fsm.ChangeState(EnemyStates.Move);
        }

        private void Move_Enter()
        {
            isAiming = true;

            // speedMultis is indexed by level and needs an entry for every level. For example,
            // moveSpeed 3 with a multiplier of 1.2 gives speed 3.6, and the walk animation plays
            // at 1.2x.
            CharacterMovement.MovementSpeed = gunStatus.moveSpeed * speedMultis[(int)level];
            dir4AnimTimeScale = speedMultis[(int)level];
            // A weapon with zero move speed stands in the idle loop. IsMoveToPlayer is left
            // unchanged in that branch.
            if (gunStatus.moveSpeed == 0)
            {
                dir4AnimStr = "/Idle";
            }
            else
            {
                IsMoveToPlayer = true;
                dir4AnimStr = "/Move";
            }

            OnChangeDirZ(0);
        }

        private void Move_Update()
        {
            AimToPlayer();

            if (fsm.tmpTime >= gunStatus.moveDuration && CanShot())
            {
                fsm.ChangeState(EnemyStates.Shot);
            }
        }

        private void Move_Exit()
        {
            dir4AnimTimeScale = 1f;
        }

        private bool CanShot()
        {
            // Shooting is allowed when the sensor ray reports a hit, or when RayHittedDistance is
            // at least shotDistanceNotRayHit.
            return sensor.RayHitted || sensor.RayHittedDistance >= shotDistanceNotRayHit;
        }

        private void Shot_Enter()
        {
            // Stationary weapons switch to the idle loop for the whole shot. Others keep
            // approaching while firing.
            if (gunStatus.isStop)
            {
                dir4AnimStr = "/Idle";
                OnChangeDirZ(0);
            }

            IsMoveToPlayer = !gunStatus.isStop;
            gunStatus.gunTrigger.StartShot();
        }

        private void Shot_Update()
        {
            AimToPlayer();
        }

        private bool IsPredictAim()
        {
            // Predictive aim is limited to sniper rifles at Elite level or above.
            return level >= RobokoLevels.Elite && attackType == RobokoAttackTypes.SniperRifle;
        }

        protected void AimToPlayer()
        {
            AimToPlayer(aimDirection, aimArm, gunStatus.gunTrigger, IsPredictAim(), aimSpeed);
        }

        protected override void OnChangeDirX(int x)
        {
            if (!isAiming) return;

            AimToPlayer(aimDirection, aimArm, gunStatus.gunTrigger, IsPredictAim(), 10000f);
        }

        private void Dead_Enter()
        {
            isAiming = false;
            var p = Instantiate(blowObjectPrefab, gunHandPoint.position, Quaternion.identity, transform.parent);
            p.Blow(gunStatus.gunSprite, GetDamageDir(), 1);

            // Stops the trigger so that no further shots or callbacks come from a dead enemy.
            gunStatus.gunTrigger.CancelShooting();
        }

        private void Recoil()
        {
            // The recoil kick goes opposite to the barrel direction.
            var dir = -aimDirection.right;
            recoilShake.Recoil(dir, recoilPower, recoilDuration);
        }

        public void OnAttack(EnemyGunTrigger trigger)
        {
            Recoil();
            fireTrack.TrackTime = 0;
        }

        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
            fsm.ChangeState(EnemyStates.Move);
        }
    }
}
