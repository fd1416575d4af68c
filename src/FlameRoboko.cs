/*
 * Runs the flamethrower enemy as a cycle of coroutine and per-frame handlers named after states:
 * Init, then Idle, then Move, then back to Idle, each passing control on with fsm.ChangeState.
 * Move is the firing phase. It aims the gun every frame and keeps the flame particle and light on
 * the muzzle. After flameDelay it starts the flame and spawns damage hitboxes from flamePrefab at
 * a fixed interval. When the randomized flameTime runs out it returns to Idle, which stops the
 * particle. The isAiming flag, set only while in Move, lets OnChangeDirX snap the aim when the
 * facing flips.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// 火炎放射機を使うロボコ
    /// </summary>
    public class FlameRoboko : Roboko
    {
        [HeaderAttribute("Flame")]
        [SerializeField] private EnemyGunTrigger gunTrigger;
        [SerializeField] protected Transform aimDirection;
        [SerializeField] protected Transform aimArm;
        [SerializeField] protected Transform gunHandPoint;
        [SerializeField] private Transform flamePrefab;
        [SerializeField] private float aimSpeed;
        [SerializeField] private float moveSpeed;
        [SerializeField] private float flameTime;
        [SerializeField] private float flameDelay;
        [SerializeField] private float flameSpawnInterval;
        [SerializeField] private Sprite blownSprite;
        [SerializeField] private LightEffect lightEffect;
        [SerializeField] private ParticleSystem flameParticle;


        /// <summary>
        /// Per-cycle jitter in the range -0.25 to 0.25 seconds, added to flameTime so that burst
        /// lengths vary between cycles.
        /// </summary>
        private float addRandomFlameDuration;
        /// <summary>
        /// Accumulates frame time between hitbox spawns once the flame is on.
        /// </summary>
        private float flameTmpTime;
        private bool isAiming;

        /// <summary>
        /// attackType is set here rather than in Start because Roboko.Start calls SetSkin, and
        /// SetSkin reads attackType to pick the flamethrower skin set.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            attackType = RobokoAttackTypes.FlameThrower;
        }

        private IEnumerator Init_Enter()
        {
            CharacterMovement.MovementSpeed = moveSpeed;

            skAnim.AnimationState.SetAnimation(2, "Equip/FlameThrower", false);
            // Track 0 gets the init animation frozen at TimeScale 0. It resumes only after a
            // random wait, so instances spawned together start after different delays.
            var trackEntry = skAnim.AnimationState.SetAnimation(0, "Melee/FlameThrowerInit", false);
            trackEntry.TimeScale = 0;

            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.5f));

            trackEntry.TimeScale = 1;
            yield return new WaitUntil(() => trackEntry.IsComplete);

            fsm.ChangeState(EnemyStates.Idle);
        }

        private IEnumerator Idle_Enter()
        {
            // Tracks 3 and 4 carry the gun and eye layers that Move_Enter sets, so they are
            // emptied here for the idle pose.
            Controller.SetMovement(Vector3.zero);
            flameParticle.Stop();
            skAnim.AnimationState.SetEmptyAnimation(3, 0f);
            skAnim.AnimationState.SetEmptyAnimation(4, 0f);
            robokoHeadAndEye.Disable();
            IsMoveToPlayer = false;
            // Resets the aim to a fixed down-right pose. Setting Transform.right only uses the
            // direction, so the length of this vector does not matter.
            aimDirection.right = new Vector3(1, -1, 0);

            var trackEntry = skAnim.AnimationState.SetAnimation(0, "Melee/FlameThrowerIdle", false);
            yield return new WaitUntil(() => trackEntry.IsComplete);

            fsm.ChangeState(EnemyStates.Move);
        }

        private void Move_Enter()
        {
            isAiming = true;
            // Must be set before OnChangeDirZ(0) below, because Roboko.OnChangeDirZ does nothing
            // while dir4AnimStr is empty.
            dir4AnimStr = "/Move";
            skAnim.AnimationState.SetAnimation(3, "Gun/EquipGun", false);
            skAnim.AnimationState.SetAnimation(4, "Gun/EyeDir", false);
            FacingMode = FacingMode.MoveDir;
            IsMoveToPlayer = true;
            FaceToPlayer();
            OnChangeDirZ(0);
            robokoHeadAndEye.Enable();

            addRandomFlameDuration = UnityEngine.Random.Range(-0.25f, 0.25f);
        }

        private void Move_Update()
        {
            AimToPlayer(aimDirection, aimArm, gunTrigger, false, aimSpeed);
            // Keeps the particle on the projected muzzle point every frame, so the flame follows
            // the arm as AimToPlayer rotates it.
            flameParticle.transform.position = Utils.GetCameraPoint(gunTrigger.shotPoint.position, gunTrigger.GetYPlane());
            flameParticle.transform.forward = gunTrigger.GetBulletForward(flameParticle.transform.position);

            //ライト効果調整
            var offsetZ = dir4 == Dir4.NE || dir4 == Dir4.NW ? 1.2f : 0.5f;
            // The light sits further along the flame when facing NE or NW (1.2 instead of 0.5) and
            // 1 unit up. For example, a forward of (0,0,1) facing north puts it at (0,1,1.2).
            lightEffect.transform.localPosition = flameParticle.transform.forward * offsetZ + Vector3.up * 1f;

            if (fsm.tmpTime >= flameDelay)
            {
                // The isStopped check starts the particle and the light once per burst instead of
                // every frame.
                if (flameParticle.isStopped)
                {
                    flameParticle.Play();
                    lightEffect.ManualStart(0, -1);
                }

                //当たり判定出現
                flameTmpTime += Time.deltaTime;
                if (flameTmpTime >= flameSpawnInterval)
                {
                    // Resetting to zero drops any leftover time. At 60 fps, with an interval of
                    // 0.1, a hitbox spawns every 6th frame.
                    flameTmpTime = 0;
                    Pool.EnemyAttacks.Spawn(flamePrefab, flameParticle.transform.position, flameParticle.transform.rotation);
                }
            }

            // Example: with flameDelay 0.5, flameTime 2 and a jitter of -0.1, the flame is on from
            // 0.5 to 1.9 seconds into Move, and then the state returns to Idle.
            if (fsm.tmpTime >= flameTime + addRandomFlameDuration)
            {
                lightEffect.ManualStart(1, -1);
                fsm.ChangeState(EnemyStates.Idle);
            }
        }

        private void Move_Exit()
        {
            // Clearing dir4AnimStr stops later facing changes from restarting the move loop
            // outside Move. Clearing isAiming turns off the snap in OnChangeDirX.
            dir4AnimStr = null;
            isAiming = false;
        }

        protected override void OnChangeDirX(int x)
        {
            if (!isAiming) return;

            // An aim speed of 10000 makes the turn effectively instant when the horizontal facing
            // flips.
            AimToPlayer(aimDirection, aimArm, gunTrigger, false, 10000f);
        }

        private void Dead_Enter()
        {
            // The flame visuals are hidden, and the weapon is thrown off as a separate blown
            // object from the gun hand.
            lightEffect.gameObject.SetActive(false);
            flameParticle.gameObject.SetActive(false);
            var p = Instantiate(blowObjectPrefab, gunHandPoint.position, Quaternion.identity, transform.parent);
            p.Blow(blownSprite, GetDamageDir(), 1);
        }
    }
}
