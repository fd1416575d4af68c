/*
 * Runs a companion drone that flies after a follow point, picks enemy targets and fires homing
 * bullets at them. Init must run first, since it sets up the state machine, renderer and follow
 * point that Update uses. Each visible frame it moves, refreshes the target, turns to face it,
 * orients the charge effect, then runs the Idle/Shot state machine whose timer decides when to
 * fire. As a registered observer it reacts to room-enter events by launching in from outside the
 * room.
 */
using System.Collections;
using System.Collections.Generic;
using MonsterLove.StateMachine;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    public class PlayerBitkun : MonoBehaviour, IObserver<SystemEventData>
    {
        [SerializeField] float chargeDuration = 0.5f;
        [SerializeField] SkeletonAnimation skAnimation;
        [SerializeField] Transform bulletPrefab;
        [SerializeField] EffectDefine shotEffect;
        [SerializeField] ParticleSystem chargeEffect;
        [SerializeField] Transform shotPoint;
        [SerializeField] Transform eyeDir;
        [SerializeField] float shotInterval;
        [SerializeField] float searchRange;
        [SerializeField] float searchInterval;
        [SerializeField] float searchObjBonusTime;
        [SerializeField] float acceleration;
        [SerializeField] float eyeDirAdjustment;

        /// <summary>
        /// Buffer for the overlap search; at most five colliders are seen per search.
        /// </summary>
        Collider[] cols = new Collider[5];
        Vector3 velocity;
        Transform bitPoint;
        /// <summary>
        /// flySpeed is kept between minFlySpeed and this value.
        /// </summary>
        readonly float maxFlySpeed = 6f;
        readonly float minFlySpeed = 2f;
        StateMachine<States, Driver> fsm;
        TargetBase target;
        float flySpeed;
        /// <summary>
        /// Time Idle must last before a shot; shortened when a new object target is found and reset
        /// after each shot.
        /// </summary>
        float tmpShotInterval;
        float searchTime;
        /// <summary>
        /// SetAim does nothing until this time, giving the win pose a short hold after
        /// ToggleWin(false).
        /// </summary>
        float winTransTime;
        float nextAimTime;
        bool isLockAim;
        bool isEnteringRoom;
        /// <summary>
        /// Current facing; used to skip redundant animation changes and to orient the charge
        /// effect.
        /// </summary>
        Dir4 tmpDir4;

        WaitForSeconds chargeWait;

        Renderer bitkunRenderer;

        public enum States
        {
            Idle,
            Shot,
            Win,
        }

        public void Init(Transform bitPoint)
        {
            this.bitPoint = bitPoint;
            chargeWait = new WaitForSeconds(chargeDuration);
            bitkunRenderer = skAnimation.GetComponent<Renderer>();
            skAnimation.AnimationState.SetAnimation(1, "Emission", true);
            fsm = new StateMachine<States, Driver>(this);
            searchTime = Time.time + searchInterval;
            tmpShotInterval = shotInterval;
            ResetPos();
            SetInitialAim();
            fsm.ChangeState(States.Idle);

            // If the player stands outside the room bounds, the drone starts by flying in.
            var playerPos = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.position;
            //-- カメラに映ってないときは外から飛んでくる
            if (SingletonMonoBehaviour<PlayingManager>.Inst.Room.IsOutsideRoom(playerPos, 0.0f))
            {
                EnterRoom();
            }
        }

        /// <summary>
        /// Launches at full speed opposite to the stage room's entry direction with up to ±10°
        /// random spread; Translate keeps flying straight until the drone is inside the room.
        /// </summary>
        void EnterRoom()
        {
            isEnteringRoom = true;
            var playerPos = SingletonMonoBehaviour<PlayingManager>.Inst.Player.transform.position;
            if (SingletonMonoBehaviour<PlayingManager>.Inst.Room is StageRoom)
            {
                var dir = -Consts.crossDirs[((StageRoom)SingletonMonoBehaviour<PlayingManager>.Inst.Room).EnterDir];
                dir = Quaternion.Euler(0f, Random.Range(-10, 10), 0f) * dir;
                flySpeed = maxFlySpeed;
                velocity = dir * flySpeed;
            }
        }

        void SetInitialAim()
        {
            tmpDir4 = Dir4.SE;
            skAnimation.AnimationState.SetAnimation(0, "SE/Idle", true);
            skAnimation.skeleton.ScaleX = 1f;
        }

        protected void Update()
        {
            // While the player is invisible the drone is hidden and skips all movement, targeting
            // and firing.
            bitkunRenderer.enabled = !SingletonMonoBehaviour<PlayingManager>.Inst.IsPlayerInvisible; ;
            if (!bitkunRenderer.enabled)
            {
                return;
            }
            Translate();
            FindTarget();
            SetAim();
            SetChargeEffect();

            fsm.Driver.Update.Invoke();
            // The state timer grows after the driver runs, so Idle_Update sees the time up to the
            // previous frame.
            fsm.tmpTime += Time.deltaTime;
        }

        void Translate()
        {
            if (isEnteringRoom)
            {
                // A -1 margin requires the drone to be well inside the room before normal
                // following resumes.
                if (!SingletonMonoBehaviour<PlayingManager>.Inst.Room.IsOutsideRoom(transform.position, -1f))
                {
                    isEnteringRoom = false;
                }
                transform.Translate(velocity * Time.deltaTime);
                return;
            }

            var diff = bitPoint.position - transform.position;
            // Beyond 5 units the speed cap ramps up toward 6, within 5 it ramps down toward 2, at
            // acceleration per second; steering adds acceleration toward the follow point and
            // velocity is then clamped to that cap.
            if (diff.magnitude > 5f)
            {
                flySpeed = Mathf.Clamp(flySpeed + Time.deltaTime * acceleration, minFlySpeed, maxFlySpeed);
            }
            else
            {
                flySpeed = Mathf.Clamp(flySpeed - Time.deltaTime * acceleration, minFlySpeed, maxFlySpeed);
            }
            var dir = diff.normalized;
            velocity += dir * acceleration * Time.deltaTime;
            velocity = Vector3.ClampMagnitude(velocity, flySpeed);
            transform.Translate(velocity * Time.deltaTime);

            //-- プレイヤーと他の部屋に入らないように
            transform.position = SingletonMonoBehaviour<PlayingManager>.Inst.Room.ClampRoomPosNoSample(transform.position, 0.5f);
        }

        /// <summary>
        /// Negating Vector2.SignedAngle gives a clockwise angle from north, e.g. velocity (1,0,1)
        /// gives 45°, which GetDir4 turns into a facing.
        /// </summary>
        void SetAim()
        {
            if (isLockAim || Time.time < winTransTime)
            {
                return;
            }
            Dir4 nextDir;
            if (target == null)
            {
                nextDir = Utils.GetDir4(-Vector2.SignedAngle(Vector2.up, new Vector2(velocity.x, velocity.z)));
                eyeDir.localPosition = Vector3.zero;
                // With no target the facing follows movement but only updates every 1 to 3 seconds
                // at random, so it does not jitter.
                if (nextAimTime > Time.time)
                {
                    return;
                }
                nextAimTime = Time.time + Random.Range(1f, 3f);
            }
            else
            {
                var aimDir = (target.center.position - transform.position).normalized;
                // Offsets the eye toward the target; x is multiplied by ScaleX so the offset stays
                // correct when the skeleton is mirrored.
                eyeDir.localPosition = new Vector2(skAnimation.skeleton.ScaleX * aimDir.x, aimDir.z) * eyeDirAdjustment;
                nextDir = Utils.GetDir4(-Vector2.SignedAngle(Vector2.up, new Vector2(aimDir.x, aimDir.z)));
            }
            if (nextDir == tmpDir4)
            {
                return;
            }

            // The idle animation changes only when the north/south half changes; east/west is
            // handled by mirroring with ScaleX.
            if (tmpDir4.Normalize() != nextDir.Normalize())
            {
                if (nextDir == Dir4.NE || nextDir == Dir4.NW)
                {
                    skAnimation.AnimationState.SetAnimation(0, "NE/Idle", true);
                }
                else
                {
                    skAnimation.AnimationState.SetAnimation(0, "SE/Idle", true);
                }
            }

            tmpDir4 = nextDir;
            if (nextDir == Dir4.NE || nextDir == Dir4.SE)
            {
                skAnimation.skeleton.ScaleX = 1f;
            }
            else
            {
                skAnimation.skeleton.ScaleX = -1f;
            }
        }

        void SetChargeEffect()
        {
            // South facings put the charge effect in front (z -0.2, pointing forward); north
            // facings put it behind.
            int mul = tmpDir4 == Dir4.SE || tmpDir4 == Dir4.SW ? -1 : 1;
            chargeEffect.transform.forward = mul * -Vector3.forward;
            chargeEffect.transform.SetLocalPositionZ(tmpDir4 == Dir4.SE || tmpDir4 == Dir4.SW ? -0.2f : 0.2f);
        }

        void FindTarget()
        {
            // A dead target is dropped every frame, even between searches.
            if (target != null)
            {
                if (target.IsDead())
                {
                    target = null;
                }
            }

            if (Time.time < searchTime)
            {
                return;
            }
            searchTime = Time.time + searchInterval;

            // Only every searchInterval seconds; results beyond five colliders are not seen.
            int searchNum = Physics.OverlapSphereNonAlloc(transform.position, searchRange, cols, LayerMasks.enemyMask);
            TargetBase tmpBoss = null;
            for (int i = 0; i < searchNum; i++)
            {
                if (cols[i].TryGetComponent<TargetBase>(out var tmp))
                {
                    if (tmp.IsDead() || tmp.IsIgnoreBitkunTarget)
                    {
                        continue;
                    }
                    else if (tmp is TargetObject)
                    {
                        if (target != tmp)
                        {
                            tmpShotInterval -= searchObjBonusTime;
                        }
                        target = tmp;
                        return;
                    }
                    else
                    {
                        // Any other live target is kept, and the last one found in the loop is
                        // used if no object was seen; none leaves target null.
                        tmpBoss = tmp;
                    }
                }
            }
            target = tmpBoss;
        }

        void Idle_Update()
        {
            // Fires once the Idle time reaches the current interval and a target exists; otherwise
            // waits.
            if (fsm.tmpTime >= tmpShotInterval)
            {
                if (target != null)
                {
                    fsm.ChangeState(States.Shot);
                }
            }
        }

        IEnumerator Shot_Enter()
        {
            // Waits one frame, then charges for chargeDuration, and re-checks the target because
            // it may have died while charging.
            yield return null;
            chargeEffect.Play();
            yield return chargeWait;

            if (target != null && !target.IsDead())
            {
                skAnimation.AnimationState.SetAnimation(2, "Fire", false);
                var targetVec = (target.center.position - shotPoint.position).normalized;
                // The bullet comes from the player-attack pool facing the target and is given the
                // target to home on; the shot effect plays 0.5 units along the shot line.
                var bullet = Pool.PlayerAttacks.Spawn(bulletPrefab, shotPoint.position, Quaternion.LookRotation(targetVec));
                shotEffect.Play(shotPoint.position + targetVec * 0.5f, targetVec);

                bullet.GetComponent<PlayerProjectile>().Shot();
                bullet.GetComponent<DesignatedHoming>().SetTarget(target);
            }
            // The interval is reset even when no shot was fired.
            tmpShotInterval = shotInterval;
            fsm.ChangeState(States.Idle);
        }

        public void ResetPos()
        {
            transform.position = bitPoint.position;
        }

        /// <summary>
        /// Win locks the aim and loops the win animation; leaving it restores the SE idle pose and
        /// holds aiming for 0.5 s.
        /// </summary>
        public void ToggleWin(bool toggle)
        {
            isLockAim = toggle;
            if (toggle)
            {
                skAnimation.AnimationState.SetAnimation(0, "Win", true);
            }
            else
            {
                SetInitialAim();
                winTransTime = Time.time + 0.5f;
            }
        }

        public void OnTrigger(SystemEventData eventData)
        {
            if (eventData.eventType == SystemEventTypes.EnterRoom)
            {
                EnterRoom();
            }
        }

		/// <summary>
		/// Registers with the event subject only while enabled so room-enter events reach
		/// OnTrigger.
		/// </summary>
		protected virtual void OnEnable()
		{
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener(this);
        }
	}
}
