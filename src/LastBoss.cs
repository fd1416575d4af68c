/*
 * The final boss, driven by state handlers. Init leads to Idle, where TriggerGun fires one of four
 * weapons, and Idle waits until the weapon's OnAttackEnd clears isGunTriggered. NextState then
 * picks the next state in priority order: repeat mode, a forced Move when the boss is off camera,
 * states queued in reserveStates by damage thresholds (lightning rod, barrier), and finally the
 * decision component. Every frame both arms aim at the player, and the head and body bones lean
 * toward the player. Spine events fire the chakram and the pod weapons, while OnDamage feeds
 * current HP to the funnel launcher and runs the barrier.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;

namespace Alvimex
{
    public class LastBoss : Boss, IAttackReaction
    {
        [SerializeField] private float headDirOffset;

        [SerializeField] private EffectDefine initEffect;
        [SerializeField] private AudioClip funnelOnClip;
        [SerializeField] private GameObject deadSpine;

        [SerializeField] private EnemyGunTrigger missileTrigger;
        [SerializeField] private EnemyGunTrigger rifleGunTrigger;
        [SerializeField] private EnemyGunTrigger bazookaTrigger;
        [SerializeField] private EnemyGrenadeTrigger grenadeTrigger;
        [SerializeField] private EnemyChakramTrigger chakramTrigger;

        [SerializeField] private Transform aimDirectionR; // machinegun aim rot
        [SerializeField] private Transform aimDirectionL; // nwaygun aim rot
        [SerializeField] private Transform aimArmR;
        [SerializeField] private Transform aimArmL;
        [SerializeField] private Transform recoilBone;
        [SerializeField] private Transform headDir;
        [SerializeField] private Transform bodyRot;
        [SerializeField] private float aimSpeed;
        [SerializeField] private float rifleRecoilPower;
        [SerializeField] private float rifleRecoilDuration;
        [SerializeField] private float bazookaRecoilPower;
        [SerializeField] private float bazookaRecoilDuration;
        [SerializeField] private GameObject gunAimR;
        [SerializeField] private GameObject gunAimL;

        [Header("Chakram")]
        [SerializeField] private WaitPair chakramWait;

        [Header("Funnel")]
        [SerializeField] private FunnelLauncher funnelLauncher;

        [Header("LightningRod")]
        [SerializeField] private LightningRodLauncher lightningRodLauncher;
        [SerializeField] private WaitPair lightningRodWait;

        [Header("Barrier")]
        [SerializeField] private Barrier barrier;
        [SerializeField] private int barrierHp;
        [SerializeField] private int barrierLaunchHp;
        [SerializeField] private EffectDefine barrierStartEffect;
        [SerializeField] private EffectDefine barrierLaunchedEffect;
        [SerializeField] private ParticleSystem auraEffect;
        [SerializeField] private WaitPair barrierWait;

        /// <summary>
        /// When repeat mode is on and this is not None, TriggerGun always uses this weapon instead
        /// of the random pick.
        /// </summary>
        [SerializeField] protected EnemyStates repeatWeaponState = EnemyStates.None;

        private LastBossDecision decision;
        private LastBossDash dash;
        private LastBossMove move;
        /// <summary>
        /// Weighted pool for the random weapon pick; see TriggerGun for how it changes.
        /// </summary>
        private List<EnemyStates> nextStateListWeapon;

        /// <summary>
        /// The intro waits in InitIdle until this is set to true from elsewhere.
        /// </summary>
        public bool IsInitStart { get; set; } = false;


        /// <summary>
        /// Fire tracks are reserved in Init_Enter; OnAttack restarts them by setting TrackTime to
        /// 0.
        /// </summary>
        private TrackEntry fireTrackL;
        private TrackEntry fireTrackR;
        private TrackEntry funnelIdleTrack;
        private RecoilShake recoilShake;
        private bool isBarrierEnabled;
        private bool isBarrierLaunched;
        private bool isGunTriggered = false;
        private bool isAiming = false;
        private bool headDirEnable;
        private bool bodyRotEnable;
        private int barrierBrakeHp;
        private string dir4Anim;
        private Dir4 funnelIdleDir4 = Dir4.NW;


        /// <summary>
        /// FIFO of states queued by OnDamage; NextState runs these before asking the decision
        /// component.
        /// </summary>
        private Queue<EnemyStates> reserveStates = new Queue<EnemyStates>(2);
        private EnemyStates[] stateWeapon = new EnemyStates[]
        {
            EnemyStates.MachineGun,
            EnemyStates.NWayGun,
            EnemyStates.Grenade,
            EnemyStates.Missile
        };

        protected override void Awake()
        {
            base.Awake();
            nextStateListWeapon = new List<EnemyStates>(stateWeapon);
            decision = GetComponent<LastBossDecision>();
            dash = GetComponent<LastBossDash>();
            move = GetComponent<LastBossMove>();

            recoilShake = new RecoilShake(recoilBone);
            // All four gun triggers report back through OnAttack and OnAttackEnd, which is how
            // Idle learns a volley has ended.
            rifleGunTrigger.attackReaction = bazookaTrigger.attackReaction = grenadeTrigger.attackReaction = missileTrigger.attackReaction = this;
        }
        /// <summary>
        /// Easy mode lengthens pauses: each gun's endDelay gains 0.75 s and the chakram cooldown
        /// gains 1 s. The barrier cooldown and the lightning-rod delay and cooldown are replaced
        /// with fixed values rather than increased.
        /// </summary>
        protected override void SetEasy()
        {
            chakramWait.cooldown += 1f;
            barrierWait.cooldown = 1.5f;
            lightningRodWait.delay = 0.5f;
            lightningRodWait.cooldown = 1.5f;
            rifleGunTrigger.endDelay += 0.75f;
            bazookaTrigger.endDelay += 0.75f;
            grenadeTrigger.endDelay += 0.75f;
            missileTrigger.endDelay += 0.75f;
        }
        /// <summary>
        /// Subscribes to Spine events before anything else, because the Init animation and the
        /// attacks rely on them. The full intro runs InitIdle, waits for IsInitStart, plays Init to
        /// completion, then shows the guns. Skipping it only waits one frame.
        /// </summary>
        private IEnumerator Init_Enter()
        {
            skAnim.AnimationState.Event += OnEvent;
            fireTrackR = skAnim.ReserveTrack(5, "Fire_R");
            fireTrackL = skAnim.ReserveTrack(6, "Fire_L");

            skAnim.AnimationState.SetAnimation(0, "Idle", true);

            if (!IsSkipInit())
            {
                skAnim.AnimationState.SetAnimation(0, "InitIdle", false);
                yield return new WaitUntil(() => IsInitStart);

                TrackEntry init = skAnim.AnimationState.SetAnimation(0, "Init", false);
                CharacterController.enabled = true;
                yield return new WaitUntil(() => init.IsComplete);
                gunAimL.SetActive(true);
                gunAimR.SetActive(true);
                SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(funnelOnClip);
                skAnim.AnimationState.SetAnimation(0, "SE/Idle", true);
            }
            else
            {
                yield return null;
                gunAimL.SetActive(true);
                gunAimR.SetActive(true);
            }

            IsDisabledEnemyMark = false;
            FacingMode = FacingMode.Pos;
            CharacterController.enabled = true;
            headDir.gameObject.SetActive(true);
            bodyRot.gameObject.SetActive(true);

            if (isRepeatState)
            {
                fsm.ChangeState(EnemyStates.Repeat);
            }
            else
            {
                fsm.ChangeState(EnemyStates.Idle);
            }
        }
        /// <summary>
        /// Does nothing, so the base out-of-range handling never runs for this boss.
        /// </summary>
        protected override void OutRangeKill()
        {
        }
        /// <summary>
        /// Both arms turn toward the player every frame at aimSpeed, whether or not a gun is
        /// firing.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            AimToPlayer(aimDirectionL, aimArmL, bazookaTrigger, false, aimSpeed, true);
            AimToPlayer(aimDirectionR, aimArmR, rifleGunTrigger, true, aimSpeed, true);
            SetHeadBodyRotBone();
            recoilShake.UpdateRecoil();
        }
        /// <summary>
        /// The head offset maps the horizontal direction to the player onto the bone: x is flipped
        /// by the skeleton's ScaleX and z becomes y.
        /// </summary>
        private void SetHeadBodyRotBone()
        {
            Vector3 dir = (player.transform.position - transform.position).normalized;
            if (headDirEnable)
            {
                Vector3 dirOffset = dir * headDirOffset;
                headDir.localPosition = new Vector3(dirOffset.x * skAnim.skeleton.ScaleX, dirOffset.z, 0f);
            }
            else
            {
                headDir.localPosition = Vector3.zero;

            }
            if (bodyRotEnable)
            {
                // The angle between the facing axis and the player is mapped linearly from 0–90
                // degrees to a 0–20 degree lean, and Lerp caps it at 20. For example, 45 degrees
                // gives a 10 degree lean, tilted toward the side the player is on along z.
                float rot = Vector3.Angle(GetDir() * Vector3.right, dir);
                rot = Mathf.Lerp(0f, 20f, rot / 90f);
                bodyRot.SetEulerAnglesZ(player.transform.position.z > transform.position.z ? rot : -rot);
            }
            else
            {
                bodyRot.SetEulerAnglesZ(0);
            }
        }
        /// <summary>
        /// If facing flips, both arms are snapped with a huge speed so they do not visibly sweep
        /// across the body.
        /// </summary>
        private void FaceAndAim()
        {
            int dir = GetDir();
            FaceToPlayer();
            if (dir != GetDir())
            {
                AimToPlayer(aimDirectionL, aimArmL, bazookaTrigger, false, 10000f, false);
                AimToPlayer(aimDirectionR, aimArmR, rifleGunTrigger, false, 10000f, false);
            }
        }

        /// <summary>
        /// Snaps the arms on a horizontal flip, but only while a gun volley is aiming.
        /// </summary>
        protected override void OnChangeDirX(int x)
        {
            if (!isAiming)
                return;
            AimToPlayer(aimDirectionL, aimArmL, bazookaTrigger, false, 10000f, true);
            AimToPlayer(aimDirectionR, aimArmR, rifleGunTrigger, false, 10000f, true);
        }
        /// <summary>
        /// Replays the current base animation with the new direction prefix, for example the SE
        /// prefix plus "/Idle". It only runs while Idle, Move or the end of a dash has set
        /// dir4Anim.
        /// </summary>
        protected override void OnChangeDirZ(int z)
        {
            if (IsDead())
                return;
            if (dir4Anim != null)
            {
                skAnim.AnimationState.SetAnimation(0, GetDir4Str() + dir4Anim, true);
                SetFunnelIdle(GetDir4().Normalize());
            }
        }
        /// <summary>
        /// Funnel idle has only NE and SE variants, so every other direction uses SE. The new entry
        /// copies the old entry's TrackTime so the loop continues without restarting.
        /// </summary>
        public void SetFunnelIdle(Dir4 dir4Nomal)
        {
            if (funnelIdleDir4 == dir4Nomal)
                return;

            funnelIdleDir4 = dir4Nomal;
            TrackEntry t = skAnim.AnimationState.SetAnimation(9, dir4Nomal == Dir4.NE ? "NE/FunnelIdle" : "SE/FunnelIdle", true);
            if (funnelIdleTrack != null)
            {
                t.TrackTime = funnelIdleTrack.TrackTime;
            }
            funnelIdleTrack = t;
        }
        /// <summary>
        /// The chakram itself is launched by the Spine "LaunchChakram" event during the animation,
        /// not by this coroutine.
        /// </summary>
        private IEnumerator Chakram_Enter()
        {
            yield return chakramWait.DelayWait;

            chakramTrigger.ShowEffect();
            skAnim.AnimationState.SetAnimation(0, "Chakram", false);
            SetFunnelIdle(Dir4.SE);
            yield return chakramWait.CooldownWait;
            skAnim.AnimationState.SetAnimation(0, "SE/Idle", true);
            NextState();
        }
        private IEnumerator Charge_Enter()
        {
            FacingMode = FacingMode.None;
            yield return dash.Charge();
            NextState();
        }
        /// <summary>
        /// The idle pose and facing are restored as soon as the dash movement stops, while the dash
        /// coroutine may still be running. NextState waits for that coroutine to finish.
        /// </summary>
        private IEnumerator Dash_Enter()
        {
            FacingMode = FacingMode.None;
            Coroutine dashCr = dash.Dash();
            yield return new WaitUntil(() => !dash.IsDashing);
            dir4Anim = "/Idle";
            FacingMode = FacingMode.Pos;
            FaceToPlayer();
            OnChangeDirZ(0);
            yield return dashCr;
            NextState();
        }
        private void Dash_Exit()
        {
            dir4Anim = null;
        }
        /// <summary>
        /// Each Idle entry fires exactly one weapon; the state then holds until OnAttackEnd.
        /// </summary>
        private void Idle_Enter()
        {
            bodyRotEnable = true;
            headDirEnable = true;
            FaceAndAim();
            dir4Anim = "/Idle";
            OnChangeDirZ(0);

            TriggerGun();
        }
        private void Idle_Update()
        {
            if (isGunTriggered)
                return;
            NextState();

        }
        private void Idle_Exit()
        {
            bodyRotEnable = false;
            dir4Anim = null;
        }
        private void Move_Enter()
        {
            FacingMode = FacingMode.Pos;
            move.StartMove();
            dir4Anim = "/Move";
            FaceAndAim();
            OnChangeDirZ(0);
        }
        private void Move_Update()
        {
            if(move.IsMoving())
            {
                return;
            }
            NextState();
        }
        private void Move_Exit()
        {
            dir4Anim = null;
            skAnim.AnimationState.SetAnimation(0, GetDir4Str() + "/Idle", true);
        }

        /// <summary>
        /// The random pick never repeats the last weapon. After a pick, every copy of it is removed
        /// and each other weapon gains one copy. Starting from one of each, picking NWayGun leaves
        /// MG, Gr, Mi twice each. Picking MachineGun next leaves Gr and Mi three times each and
        /// NWayGun once, so weapons left unused build up weight.
        /// </summary>
        private void TriggerGun()
        {
            EnemyStates nextState;
            isGunTriggered = true;
            if (isRepeatState && repeatWeaponState != EnemyStates.None)
            {
                nextState = repeatWeaponState;
            }
            else
            {
                nextState = nextStateListWeapon.PickRandom();
                nextStateListWeapon.RemoveAll(s => s == nextState);
                foreach (EnemyStates s in stateWeapon)
                {
                    if (s != nextState)
                    {
                        nextStateListWeapon.Add(s);
                    }
                }
            }

            if (nextState == EnemyStates.MachineGun)
            {
                isAiming = true;
                FacingMode = FacingMode.Pos;
                skAnim.AnimationState.SetAnimation(3, "EquipGun_R", false);
                rifleGunTrigger.StartShot();
            }
            else if (nextState == EnemyStates.NWayGun)
            {
                isAiming = true;
                FacingMode = FacingMode.Pos;
                skAnim.AnimationState.SetAnimation(4, "EquipGun_L", false);
                bazookaTrigger.StartShot();
            }
            else if (nextState == EnemyStates.Grenade)
            {
                FacingMode = FacingMode.None;
                // The grenade target is captured now, so it lands where the player stood at
                // trigger time.
                grenadeTrigger.FixPos = player.transform.position;
                // Pod weapons fire on the Spine events PodFire_R and PodFire_L; facing stays
                // frozen until PodFireEnd.
                skAnim.AnimationState.SetAnimation(7, GetDir4Str() + "/PodFire_R", false);
                skAnim.AnimationState.AddEmptyAnimation(7, 0.2f, 0f);
            }
            // missile
            else
            {
                FacingMode = FacingMode.None;
                skAnim.AnimationState.SetAnimation(7, GetDir4Str() + "/PodFire_L", false);
                skAnim.AnimationState.AddEmptyAnimation(7, 0.2f, 0f);
            }
        }
        /// <summary>
        /// The off-camera check is skipped while already in Move, so ending a Move off screen falls
        /// through to reserved or decided states instead of moving again.
        /// </summary>
        private void NextState()
        {
            if (isRepeatState)
            {
                fsm.ChangeState(EnemyStates.Repeat);
            }
            else
            {
                if (!move.IsVisibleInCamera() 
                    && fsm.State != EnemyStates.Move)
                {
                    fsm.ChangeState(EnemyStates.Move);
                }
                else
                {
                    if (reserveStates.Count > 0)
                    {
                        fsm.ChangeState(reserveStates.Dequeue());
                    }
                    else
                    {
                        EnemyStates states = decision.GetNextState();
                        fsm.ChangeState(states);
                    }
                }
            }
        }
        /// <summary>
        /// The effect grows from zero to 1.5x and the aura to 2x over barrierWait.delay. SetLink
        /// kills the tweens if the boss's GameObject is destroyed.
        /// </summary>
        private IEnumerator Barrier_Enter()
        {
            headDirEnable = false;
            GameObject effect = barrierStartEffect.Play();
            effect.transform.localScale = Vector3.zero;
            effect.transform.DOScale(Vector3.one * 1.5f, barrierWait.delay).SetLink(gameObject).SetEase(Ease.Linear);
            auraEffect.Play();
            auraEffect.transform.DOScale(Vector3.one * 2f, barrierWait.delay).SetLink(gameObject).SetEase(Ease.Linear);
            skAnim.AnimationState.SetAnimation(0, "BarrierLaunching", true);
            SetFunnelIdle(Dir4.SE);
            yield return barrierWait.DelayWait;
            barrierLaunchedEffect.Play();
            effect.SetActive(false);
            yield return new WaitForSeconds(0.12f);
            skAnim.AnimationState.SetAnimation(0, "BarrierLaunched", false);
            barrier.gameObject.SetActive(true);
            isBarrierEnabled = true;
            // The barrier breaks after barrierHp more damage. For example, Hp 600 and barrierHp
            // 100 give a break point of 500. CalcDamage lets only BarrierPenetrate hits through,
            // so only those count toward it.
            barrierBrakeHp = Hp - barrierHp;
            // While the barrier is up, Pulse damage counts as a weakness and the guard level
            // changes.
            weakFlag |= DamageSourceFlags.Pulse;
            guardLevel = GuardLevels.NoPenetrate;
            yield return barrierWait.CooldownWait;
            headDirEnable = true;
            // The barrier sequence always continues into Dash rather than through NextState.
            fsm.ChangeState(EnemyStates.Dash);
        }
        /// <summary>
        /// Undoes the weakness and guard changes made in Barrier_Enter and plays the visor-break
        /// overlay on track 10.
        /// </summary>
        private void BrakeBarrier()
        {
            barrier.Brake();
            isBarrierEnabled = false;
            weakFlag &= ~DamageSourceFlags.Pulse;
            guardLevel = GuardLevels.Enemy;
            skAnim.AnimationState.SetAnimation(10, "Off/VisorCrash", false);
        }
        private IEnumerator LaunchLightningRod_Enter()
        {
            yield return lightningRodWait.DelayWait;
            headDirEnable = false;
            yield return lightningRodLauncher.Launch();
            headDirEnable = true;
            yield return lightningRodWait.CooldownWait;
            NextState();
        }
        /// <summary>
        /// While the barrier is up, hits without the BarrierPenetrate flag deal 0 damage.
        /// </summary>
        protected override int CalcDamage(HitInfo hitInfo)
        {
            int damage = base.CalcDamage(hitInfo);
            if (isBarrierEnabled && !HasDamageSourceFlag(DamageSourceFlags.BarrierPenetrate))
            {
                return 0;
            }
            return damage;
        }

        protected override void OnDamage(HitInfo hitInfo, int damage)
        {
            base.OnDamage(hitInfo, damage);
            // The launcher receives the HP after this hit and spawns funnels when a threshold is
            // crossed.
            funnelLauncher.OnDamage(Hp);
            if (lightningRodLauncher.NeedLaunch(Hp))
            {
                reserveStates.Enqueue(EnemyStates.LaunchLightningRod);
            }

            // The barrier is queued only once per fight; isBarrierLaunched stays true even after
            // it breaks.
            if (!isBarrierLaunched && Hp <= barrierLaunchHp)
            {
                isBarrierLaunched = true;
                reserveStates.Enqueue(EnemyStates.Barrier);
            }

            // Each damaging hit either breaks the barrier at the break point or lets it react,
            // passing whether the hit was melee.
            if (isBarrierEnabled)
            {
                if (Hp <= barrierBrakeHp)
                {
                    BrakeBarrier();
                }
                else
                {
                    barrier.OnDamage(HasDamageSourceFlag(DamageSourceFlags.Melee));
                }
            }
        }

        /// <summary>
        /// Hits that deal nothing still make the barrier react, as non-melee.
        /// </summary>
        protected override void OnNoDamage(HitInfo hitInfo)
        {
            base.OnNoDamage(hitInfo);
            if (isBarrierEnabled)
            {
                barrier.OnDamage(false);
            }
        }

        /// <summary>
        /// Stops every weapon, the lightning rods, the dash and the move so that nothing keeps
        /// firing or moving after death.
        /// </summary>
        private void Dead_Enter()
        {
            SetEmptyAnimations(16);
            headDirEnable = false;
            bodyRotEnable = false;
            bazookaTrigger.CancelShooting();
            rifleGunTrigger.CancelShooting();
            grenadeTrigger.CancelShooting();
            missileTrigger.CancelShooting();
            chakramTrigger.CancelShooting();
            lightningRodLauncher.Cancel();
            dash.CancelDash();
            move.CancelMove();
        }
        /// <summary>
        /// Spine events drive the pod weapons and the chakram, so their timing follows the
        /// animations.
        /// </summary>
        protected void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "LaunchChakram")
            {
                chakramTrigger.StartShot();
            }
            else if (e.Data.Name == "PodFire_R")
            {
                grenadeTrigger.StartShot();
            }
            else if (e.Data.Name == "PodFire_L")
            {
                missileTrigger.StartShot();
            }
            else if(e.Data.Name== "PodFireEnd")
            {
                FacingMode = FacingMode.Pos;
            }
            else if (e.Data.Name == "Init")
            {
                initEffect.Play();
            }
        }
        /// <summary>
        /// Rifle recoil pushes along the negated right of its aim, and bazooka recoil along the
        /// positive right. Each shot restarts its reserved fire track from time 0.
        /// </summary>
        public void OnAttack(EnemyGunTrigger trigger)
        {
            if (trigger == rifleGunTrigger)
            {
                Vector3 dir = -aimDirectionR.transform.right;
                fireTrackR.TrackTime = 0;
                recoilShake.Recoil(dir, rifleRecoilPower, rifleRecoilDuration);
            }
            else if(trigger == bazookaTrigger)
            {
                Vector3 dir = aimDirectionL.transform.right;
                fireTrackL.TrackTime = 0;
                recoilShake.Recoil(dir,bazookaRecoilPower, bazookaRecoilDuration);
            }
        }

        /// <summary>
        /// Clears the flags Idle_Update waits on for every weapon, and fades out the equip track of
        /// the gun that fired over 0.2 s.
        /// </summary>
        public void OnAttackEnd(EnemyGunTrigger trigger)
        {
            isGunTriggered = false;
            isAiming = false;
            if (trigger == rifleGunTrigger)
            {
                skAnim.AnimationState.SetEmptyAnimation(3, 0.2f);
            }
            else if (trigger == bazookaTrigger)
            {
                skAnim.AnimationState.SetEmptyAnimation(4, 0.2f);
            }
        }

        /// <summary>
        /// Swaps the live skeleton for the separate death Spine object.
        /// </summary>
        public override void PlayLastExplosion()
        {
            base.PlayLastExplosion();
            deadSpine.SetActive(true);
            skAnim.gameObject.SetActive(false);
        }
        /// <summary>
        /// Repeat mode: waits repeatDelay seconds, then enters repeatState.
        /// </summary>
        protected IEnumerator Repeat_Enter()
        {
            yield return new WaitForSeconds(repeatDelay);
            fsm.ChangeState(repeatState);
        }
    }
}
