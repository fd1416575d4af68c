/*
 * Runs a four-legged boss as a set of coroutine states. Init plays the intro. Move walks for
 * moveDuration and then hands off to NextFsm. Each attack state (ReflectThunder, TopThunder,
 * ThunderBall, SentryGun, Jump) goes back to Move when its cooldown ends, while GroundLaser goes
 * to Jump or Move. Walking is handled by the FourLegMove component: the boss starts it with
 * SetMoveEnter, and it must reach its Stop state before the ground lasers fire. Spine animation
 * events feed OnEvent, which starts the actual jump and the intro effects, and SetStrong and
 * SetEasy retune the WaitPair timings the attack states read.
 */
using DG.Tweening;
using MonsterLove.StateMachine;
using MyBox;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Spine.AnimationState;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;

namespace Alvimex
{
    public class FourLegBoss : Boss
    {
        [Header("FourLeg")]
        [SerializeField] private float moveDuration;
        [SerializeField] private LightEffect elecRodLight;
        [SerializeField] private EffectDefine strongInit;
        [SerializeField] private Transform strongInitThunder;
        /// <summary>
        /// Offsets added to the boss's XZ position in Init_Enter; one strongInitThunder is spawned
        /// per entry when the strong skin is used.
        /// </summary>
        [SerializeField] private Vector3[] strongInitThunderPoints;

        [Header("Eye")]
        [SerializeField] private float eyeDirMulti;
        [SerializeField] private Transform eyeDir;
        [SerializeField] private Transform eyeCenter;

        [Header("SentryGun")]
        [SerializeField] private Transform sentryGunPrefab;
        [SerializeField] private Transform[] sentryGunPoints;
        [SerializeField] private WaitPair sentryGunWait;
        [SerializeField] private AudioClip sentryGunClip;
        [SerializeField] private float sentryGunSpeed;

        [Header("ReflectThunder")]
        [SerializeField] private Transform thunderPointBottom;
        [SerializeField] private ReflectThunder reflectThunder;
        [SerializeField] private EffectDefine reflectThunderChargeEffect;
        [SerializeField] private WaitPair reflectThunderWait;

        [Header("GroundLaser")]
        [SerializeField] private GroundLaser groundLaserPrefab;
        [SerializeField] private EffectDefine groundLaserEffect;
        [SerializeField] private EffectDefine groundLaserChargeEffect;
        [SerializeField] private float groundLaserFirstDelay;
        [SerializeField] private float groundLaserNormalDelay;
        [SerializeField] private float groundLaserCooldown;
        /// <summary>
        /// Number of evenly spaced laser directions around the boss; Awake creates half as many
        /// GroundLaser objects, so the value should be even for the slot and pool counts to match.
        /// </summary>
        [SerializeField] private int groundLaserCount;
        /// <summary>
        /// Divisor for how many random swap attempts SetElecLaserAngles makes (angles.Length
        /// divided by this); it must not be zero.
        /// </summary>
        [SerializeField] private int groundLaserRandomChangeDivide;
        [SerializeField] private WaitPair groundLaserThunderMarkBulletIntervalWait;

        [Header("TopThunder")]
        [SerializeField] private Transform thunderPointTop;
        [SerializeField] private Transform thunderMarkPrefab;
        [SerializeField] private LightEffect topThunderLight;
        [SerializeField] private int thunderMarkCount;
        [SerializeField] private WaitPair topThunderWait;
        [SerializeField] private EffectDefine topThunderEffect;
        [SerializeField] private ParticleSystem topThunderCharge;
        [SerializeField] private AudioClip topThunderClip;
        /// <summary>
        /// Distance a thunder mark's spawn point is pushed past a room edge or entrance point.
        /// </summary>
        [SerializeField] private float thunderMarkDistanceFromEdge;

        [Header("ThunderBall")]
        [SerializeField] private Transform[] ballPoints;
        [SerializeField] private ParticleSystem[] ballMuzzleFlashes;
        [SerializeField] private LightEffect[] ballMuzzleLights;
        [SerializeField] private Transform thunderBallPrefab;
        [SerializeField] private AudioClip ballShotClip;
        [SerializeField] private WaitPair thunderBallWait;

        [Header("Jump")]
        [SerializeField] private EnemyMultiGunTrigger multiGunTrigger;
        [SerializeField] private WaitPair jumpWait;

        /// <summary>
        /// One slot per laser direction, slot i pointing at i * 360 / length degrees; true means a
        /// laser fires along that direction in the current shot.
        /// </summary>
        private bool[] angles;
        /// <summary>
        /// Reusable lasers created once in Awake and toggled active for each shot.
        /// </summary>
        private GroundLaser[] groundLasers;
        private KdCharacterTargetJump jump;
        /// <summary>
        /// fsm.tmpTime value at which Move_Update leaves the Move state.
        /// </summary>
        private float nextDecision;
        private FourLegMove fourLegMove;
        /// <summary>
        /// Handle to the ShotThunderMarkBullet loop so GroundLaser_Enter and Dead_Enter can stop
        /// it.
        /// </summary>
        private Coroutine shotCoroutine;
        /// <summary>
        /// Smoothed eye offset carried between frames by SetEyeDirToPlayer.
        /// </summary>
        private Vector3 eyeDirPos;

        protected override void Awake()
        {
            base.Awake();

            skAnim.AnimationState.Event += OnEvent;
            jump = GetComponent<KdCharacterTargetJump>();
            jump.ClampOffset = 5;

            // Slots and lasers are sized together: groundLaserCount 16 gives 16 slots and 8
            // lasers, matching the 8 slots SetElecLaserAngles marks true.
            angles = new bool[groundLaserCount];
            groundLasers = new GroundLaser[groundLaserCount / 2];
            for (int i = 0; i < groundLasers.Length; i++)
            {
                // Lasers are parented to the boss's parent rather than the boss, so they stay put
                // in the room while the boss walks.
                groundLasers[i] = Instantiate(groundLaserPrefab, thunderPointBottom.position, Quaternion.identity, transform.parent);
                groundLasers[i].gameObject.SetActive(false);
            }

            fourLegMove = GetComponent<FourLegMove>();

            // Attack states available to the rotation; in this file Jump is entered only from
            // GroundLaser_Enter.
            states = new EnemyStates[] { EnemyStates.ReflectThunder, EnemyStates.GroundLaser, EnemyStates.TopThunder, EnemyStates.ThunderBall, EnemyStates.SentryGun };
            nextStateList = new List<EnemyStates>(states);
        }

        protected override void SetStrong()
        {
            // Strong tuning shortens the waits; groundLaserFirstDelay and groundLaserNormalDelay
            // also feed each laser's colOnDuration, so the warning line and the boss's wait
            // shorten together.
            topThunderWait.cooldown = 0f;
            groundLaserFirstDelay = 1.5f;
            groundLaserNormalDelay = 0.5f;
            groundLaserThunderMarkBulletIntervalWait.cooldown = 1f;
            sentryGunWait.cooldown = 1f;
            reflectThunderWait.delay = 0.75f;
            thunderBallWait.cooldown = 1f;
        }

        protected override void SetEasy()
        {
            topThunderWait.cooldown = 2f;
            sentryGunWait.cooldown = 3f;
            thunderBallWait.cooldown = 2f;
            // A non-strong boss gets a 100-second interval, so the bullet loop fires once
            // immediately and then waits 100 seconds before the next bullet.
            groundLaserThunderMarkBulletIntervalWait.cooldown = IsStrong ? 2 : 100;
            reflectThunderWait.delay = 2f;
        }

        IEnumerator Init_Enter()
        {
            // The skin is applied before anything is shown, so the intro and idle already use the
            // strong or normal look.
            skAnim.SetSkinAndApply(skAnim.skeleton.Data.FindSkin(IsStrong ? "Strong" : "Normal"));
            FacingMode = FacingMode.None;
            skAnim.AnimationState.SetAnimation(0, "Idle", true);

            if (!IsSkipInit())
            {
                if (IsStrong)
                {
                    for (int i = 0; i < strongInitThunderPoints.Length; i++)
                    {
                        var p = strongInitThunderPoints[i];
                        // Thunders are placed relative to the boss on the ground plane; the
                        // spawned object is not used further.
                        var thunder = Pool.EnemyAttacks.Spawn(strongInitThunder, transform.GetXZPosition() + p);
                    }
                }

                // Starts the intro animation 0.25 seconds before the camera move delay ends; a
                // 2-second delay starts it at 1.75 seconds.
                yield return new WaitForSeconds(GetInitCameraMoveDelay() - 0.25f);

                TrackEntry t;
                if (IsStrong)
                    t = skAnim.AnimationState.SetAnimation(0, "InitStrong", false);
                else
                    t = skAnim.AnimationState.SetAnimation(0, "Init", false);

                // Waits for the one-shot intro to finish, while its InitJump, InitLand and
                // InitStrong events play effects through OnEvent.
                yield return new WaitUntil(() => t.IsComplete);
                skAnim.AnimationState.SetAnimation(0, "Idle", true);
            }

            // Runs whether or not the intro was skipped.
            IsDisabledEnemyMark = false;

            // isRepeatState sends the boss into Repeat_Enter's loop instead of the normal Move and
            // attack rotation.
            if (isRepeatState == true)
                fsm.ChangeState(EnemyStates.Repeat);
            else
                fsm.ChangeState(EnemyStates.Move);
        }

        protected override void Update()
        {
            base.Update();
            SetEyeDirToPlayer();
        }

        /// <summary>
        /// Moves the eye pupil toward the player as seen on screen.
        /// </summary>
        private void SetEyeDirToPlayer()
        {
            // During the intro and after death the eye is centered; eyeDirPos keeps its last
            // value, and tracking lerps on from there when it resumes.
            if (fsm.State == EnemyStates.Init || IsDead())
            {
                eyeDir.transform.localPosition = Vector3.zero;
                return;
            }
            Camera cam = CameraManager.Inst.Camera;
            var centerPos = cam.WorldToScreenPoint(eyeCenter.position);
            var playerPos = (cam.WorldToScreenPoint(player.center.position) - centerPos).normalized * eyeDirMulti;

            // Rotates the screen direction by -90 degrees into the eye's local axes: a player
            // straight to the right on screen gives playerPos (m, 0) and next (0, -m).
            var next = new Vector3(playerPos.y, -playerPos.x, 0);

            // Frame-rate-scaled smoothing: at 60 fps each frame covers about 8 percent (5/60) of
            // the remaining distance.
            eyeDirPos = Vector3.Lerp(eyeDirPos, next, Time.deltaTime * 5f);

            eyeDir.transform.localPosition = eyeDirPos;
        }

        void Move_Enter()
        {
            // Deadline measured on the boss fsm's timer; Move_Update compares against it each
            // frame.
            nextDecision = fsm.tmpTime + moveDuration;
            // Only starts walking if the legs are stopped, so a walk already in progress simply
            // continues.
            fourLegMove.SetMoveEnter();
        }

        void Move_Update()
        {
            if (nextDecision <= fsm.tmpTime)
                NextFsm();
        }

        IEnumerator GroundLaser_Enter()
        {
            // Thunder-mark bullets fire on their own interval for the whole laser attack,
            // including while the boss is still stopping.
            shotCoroutine = StartCoroutine(ShotThunderMarkBullet());

            // The legs must be Moving before WantToStop is requested, so the stop animation plays
            // from a walking pose; the lasers wait for the full stop.
            yield return new WaitUntil(() => fourLegMove.GetState() == FourLegMoveStates.Moving);
            fourLegMove.ChangeState(FourLegMoveStates.WantToStop);
            yield return new WaitUntil(() => fourLegMove.GetState() == FourLegMoveStates.Stop);

            skAnim.AnimationState.SetAnimation(0, "Idle", true);
            // Track 2 layers the rod animation over the idle on track 0, and it is cleared with
            // SetEmptyAnimation after the shots.
            skAnim.AnimationState.SetAnimation(2, "ElectroRod", true);

            SetElecLaserAngles();
            GameObject groundLaserMuzzle = null;

            // Three shots alternate between the chosen directions and their gaps. With 8 slots and
            // no random swaps, shot 1 fires at 0, 90, 180 and 270 degrees, shot 2 at 45, 135, 225
            // and 315, and shot 3 at the first set again.
            for (int shotIdx = 0; shotIdx < 3; shotIdx++)
            {
                // j walks the laser pool; with an even groundLaserCount the number of true slots
                // equals groundLasers.Length both before and after each flip.
                int j = 0;
                for (int i = 0; i < angles.Length; i++)
                {
                    if (angles[i])
                    {
                        groundLasers[j].gameObject.SetActive(true);
                        groundLasers[j].transform.SetEulerAnglesY(i * 360f / angles.Length);
                        // Each laser's warning phase lasts as long as the boss's wait below, so
                        // collisions come on about when the muzzle effect plays.
                        groundLasers[j].colOnDuration = shotIdx == 0 ? groundLaserFirstDelay : groundLaserNormalDelay;
                        groundLasers[j].transform.position = thunderPointBottom.position;
                        // Lasers sit on the ground plane at the rod's XZ position.
                        groundLasers[j].transform.SetPositionY(0);
                        groundLasers[j].Play();
                        j++;
                    }
                }

                if (shotIdx == 0)
                {
                    // Only the first shot turns the rod light on and shows the charge effect,
                    // using the longer first delay.
                    elecRodLight.ManualStart(0);
                    var effect = groundLaserChargeEffect.Play();
                    yield return new WaitForSeconds(groundLaserFirstDelay);
                    effect.GetComponent<ParticleSystem>().Stop();
                }
                else
                    yield return new WaitForSeconds(groundLaserNormalDelay);

                groundLaserMuzzle = groundLaserEffect.Play();

                // Waits out laser 0's colOffDuration plus groundLaserCooldown before hiding the
                // whole pool.
                yield return new WaitForSeconds(groundLasers[0].colOffDuration + groundLaserCooldown);

                foreach (var i in groundLasers)
                    i.gameObject.SetActive(false);

                // Inverting the slots makes the next shot cover the gaps left by this one.
                for (int k = 0; k < angles.Length; k++)
                    angles[k] = !angles[k];
            }

            this.StopCoroutineNullOK(shotCoroutine);
            // groundLaserMuzzle holds the last shot's effect; the three-shot loop always runs, so
            // it is set by now.
            groundLaserMuzzle.SetActive(false);

            elecRodLight.ManualStart(1);
            // Clearing is needed because SetElecLaserAngles only sets slots to true; true slots
            // left over would push the count past groundLasers.Length next time.
            for (int i = 0; i < angles.Length; i++)
                angles[i] = false;

            skAnim.AnimationState.SetEmptyAnimation(2, 0);

            // Lottery01 picks between jumping and walking after the attack.
            if (Utils.Lottery01())
                fsm.ChangeState(EnemyStates.Jump);
            else
                fsm.ChangeState(EnemyStates.Move);
        }

        /// <summary>
        /// Marks every even slot, then moves some marks to random free slots, keeping the number of
        /// true slots unchanged.
        /// </summary>
        void SetElecLaserAngles()
        {
            for (int i = 0; i < angles.Length; i += 2)
                angles[i] = true;

            // Makes angles.Length / groundLaserRandomChangeDivide attempts, e.g. 16 / 4 = 4. An
            // attempt that picks a false source or a true target changes nothing, so fewer swaps
            // may happen.
            for (int i = 0; i < angles.Length / groundLaserRandomChangeDivide; i++)
            {
                var idxFrom = UnityEngine.Random.Range(0, angles.Length);
                var idxTo = UnityEngine.Random.Range(0, angles.Length);

                if (angles[idxFrom] && !angles[idxTo])
                {
                    angles[idxFrom] = false;
                    angles[idxTo] = true;
                }
            }
        }

        /// <summary>
        /// Reused buffer holding the two candidate entrance indices for each bullet.
        /// </summary>
        private int[] topThunderIndexes = new int[2];
        /// <summary>
        /// Endless loop; only StopCoroutineNullOK in GroundLaser_Enter or Dead_Enter ends it.
        /// </summary>
        IEnumerator ShotThunderMarkBullet()
        {
            while (true)
            {
                // The candidates are the x-side and z-side entrances for the player's quadrant: a
                // player at (5, 0, -3) gives indices 3 and 0.
                topThunderIndexes[0] = player.transform.position.x > 0 ? 3 : 1;
                topThunderIndexes[1] = player.transform.position.z > 0 ? 2 : 0;
                var idx = topThunderIndexes.PickRandom();

                var point = room.entrancePoints[idx];
                // The spawn point is offset from the entrance along the cross direction of the
                // same index.
                var dir = Consts.crossDirs[(int)idx];

                var createPoint = point + (dir * thunderMarkDistanceFromEdge);

                // Spreads the spawn along the edge: x in -20 to 19 for indices 0 and 2, and z in
                // -16 to 15 for 1 and 3, because the int Random.Range excludes its maximum.
                if (idx == 0 || idx == 2)
                {
                    createPoint.x += UnityEngine.Random.Range(-20, 20);
                }
                else
                {
                    createPoint.z += UnityEngine.Random.Range(-16, 16);
                }

                var effect = topThunderEffect.Play();
                // Half scale gives the small flash; TopThunder_Enter sets full scale when it plays
                // the same effect.
                effect.transform.localScale = Vector3.one * 0.5f;
                topThunderLight.ManualStart(1);

                // Aims at where the player is at spawn time.
                Pool.EnemyAttacks.Spawn(thunderMarkPrefab, createPoint, Quaternion.identity, transform.parent).GetComponent<ThunderMarkBullets>().Shot(player.transform.position - createPoint);

                yield return groundLaserThunderMarkBulletIntervalWait.CooldownWait;
            }
        }

        IEnumerator Jump_Enter()
        {
            // Movement stays off for the whole jump so walking input does not act while the jump
            // runs.
            CharacterMovement.enabled = false;

            // The launch itself happens when this animation's Jump event reaches OnEvent.
            skAnim.AnimationState.SetAnimation(0, "Jump", false);
            // Resets the fsm timer so the 2.5-second cap counts from the jump's start and ends the
            // wait even if JustGotGrounded is never seen.
            fsm.tmpTime = 0;
            while (!Controller.JustGotGrounded && fsm.tmpTime < 2.5f)
                yield return null;

            // Shots start on landing.
            multiGunTrigger.StartShot();

            var t = skAnim.AnimationState.SetAnimation(0, "JumpLand", false);
            yield return new WaitUntil(() => t.IsComplete);
            skAnim.AnimationState.SetAnimation(0, "Idle", true);

            CharacterMovement.enabled = true;

            yield return jumpWait.CooldownWait;
            fsm.ChangeState(EnemyStates.Move);
        }

        void Jump()
        {
            // Aims the jump at the player's position at the moment the Jump event fires, then
            // moves the jump Region 2 units along world +Z.
            jump.StartJump(player.transform.position, 60);
            jump.Region.transform.position += Vector3.forward * 2;
        }

        IEnumerator ReflectThunder_Enter()
        {
            skAnim.AnimationState.SetAnimation(2, "ElectroRod", true);

            var effect = reflectThunderChargeEffect.Play();
            elecRodLight.ManualStart(0);
            // Ready is called as the charge starts and Shot after reflectThunderWait.delay, which
            // SetStrong sets to 0.75 seconds and SetEasy to 2.
            reflectThunder.Ready();

            yield return reflectThunderWait.DelayWait;
            // Charge particles stop just before the shot.
            effect.GetComponent<ParticleSystem>().Stop();

            reflectThunder.Shot();

            skAnim.AnimationState.SetEmptyAnimation(2, 0);
            elecRodLight.ManualStart(1);

            yield return reflectThunderWait.CooldownWait;
            fsm.ChangeState(EnemyStates.Move);
        }

        IEnumerator ThunderBall_Enter()
        {
            // MixDuration 0 makes the cannon animation snap in as the balls spawn.
            skAnim.AnimationState.SetAnimation(2, "UpperSideCannon", false).MixDuration = 0;

            SoundManager.Inst.PlaySEForce(ballShotClip);

            // ballMuzzleFlashes and ballMuzzleLights are indexed alongside ballPoints, so they
            // need at least as many entries.
            for (int i = 0; i < ballPoints.Length; i++)
            {
                ballMuzzleFlashes[i].Play();
                ballMuzzleLights[i].gameObject.SetActive(true);
                var ball = Pool.EnemyAttacks.Spawn(thunderBallPrefab, ballPoints[i].position);
                // Each ball flies along its spawn point's local right axis.
                ball.forward = ballPoints[i].right;
                ball.GetComponent<EnemyProjectile>().Shot();
            }

            yield return thunderBallWait.CooldownWait;
            fsm.ChangeState(EnemyStates.Move);
        }

        IEnumerator TopThunder_Enter()
        {
            skAnim.AnimationState.SetAnimation(2, "TopThunder", true);

            SoundManager.Inst.PlaySEForce(topThunderClip);

            topThunderCharge.Play();
            topThunderLight.ManualStart(0);

            // The charge lasts topThunderWait.delay, and the row is fired once after it.
            yield return topThunderWait.DelayWait;
            skAnim.AnimationState.SetEmptyAnimation(2, 0);

            topThunderCharge.Stop();
            var effect = topThunderEffect.Play();
            effect.transform.localScale = Vector3.one;
            topThunderLight.ManualStart(1);

            // Marks are spread across the room's x range beyond its far z edge and shot toward -Z.
            // With x from -20 to 20 and 10 marks, interval is 4, so the first mark sits at -18 and
            // each next one is 4 to 4.5 further along.
            var startX = room.minCorner.x;
            var interval = (room.maxCorner.x - startX) / thunderMarkCount;
            var createPoint = new Vector3(startX + 2, 0, room.maxCorner.z + thunderMarkDistanceFromEdge);

            for (int i = 0; i < thunderMarkCount; i++)
            {
                var thunderMark = Pool.EnemyAttacks.Spawn(thunderMarkPrefab, createPoint, Quaternion.identity, transform.parent);
                // An extra depth of 0 to 9 whole units (int Random.Range) staggers when the marks
                // arrive.
                thunderMark.transform.AddPositionZ(UnityEngine.Random.Range(0, 10));
                thunderMark.GetComponent<ThunderMarkBullets>().Shot(-Vector3.forward);
                // The random extra adds up, so later marks drift right by up to 0.5 per step.
                createPoint.x += interval + UnityEngine.Random.Range(0f, 0.5f);
            }

            yield return topThunderWait.CooldownWait;
            fsm.ChangeState(EnemyStates.Move);
        }

        IEnumerator SentryGun_Enter()
        {
            yield return sentryGunWait.DelayWait;

            SoundManager.Inst.PlaySE(sentryGunClip);
            var t = skAnim.AnimationState.SetAnimation(2, "LowerSideCannon", false);
            t.MixDuration = 0f;

            for (int i = 0; i < sentryGunPoints.Length; i++)
            {
                var sentryGun = Pool.Enemy.Spawn(sentryGunPrefab, sentryGunPoints[i].position, Quaternion.identity, transform.parent);
                // Each turret is added to the room's enemy list.
                room.Enemies.Add(sentryGun.GetComponent<Enemy>());

                // Right rotated 45 degrees around Z gives about (0.71, 0.71, 0). The first point
                // mirrors it to (-0.71, 0.71, 0), and the remaining points share the unmirrored
                // direction.
                Vector3 dir = Quaternion.AngleAxis(45, Vector3.forward) * Vector3.right;
                if (i == 0)
                    dir.x *= -1;

                // Init receives the launch velocity, sentryGunSpeed along that direction.
                sentryGun.GetComponent<SentryGun>().Init(dir * sentryGunSpeed);
            }

            yield return sentryGunWait.CooldownWait;
            fsm.ChangeState(EnemyStates.Move);
        }

        /// <summary>
        /// Freezes the legs, clears the layered animations and hides the thunder points, reflect
        /// thunder, bullet loop and ground lasers.
        /// </summary>
        void Dead_Enter()
        {
            // Sets the leg machine to Stop and locks it.
            fourLegMove.OnDead();
            SetEmptyAnimations(2);
            thunderPointBottom.gameObject.SetActive(false);
            thunderPointTop.gameObject.SetActive(false);
            reflectThunder.gameObject.SetActive(false);

            this.StopCoroutineNullOK(shotCoroutine);

            if (groundLasers != null)
            {
                foreach (var i in groundLasers)
                    i.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Alternates between Move and repeatState after repeatDelay each time: coming from Move it
        /// goes to repeatState, and from any other state it goes back to Move.
        /// </summary>
        protected IEnumerator Repeat_Enter()
        {
            yield return new WaitForSeconds(repeatDelay);
            if (fsm.LastState == EnemyStates.Move)
                fsm.ChangeState(repeatState);
            else
                fsm.ChangeState(EnemyStates.Move);
        }

        /// <summary>
        /// Dispatches Spine events by name and ignores unknown ones. Jump starts the launch, and
        /// the Init events play effects at the boss's position facing +Z.
        /// </summary>
        protected virtual void OnEvent(TrackEntry trackEntry, Event e)
        {
            if (e.Data.Name == "Jump")
            {
                Jump();
            }
            else if (e.Data.Name == "InitJump")
            {
                jump.startEffect.Play(transform.position, Vector3.forward);
            }
            else if (e.Data.Name == "InitLand")
            {
                jump.landEffect.Play(transform.position, Vector3.forward);
            }
            else if (e.Data.Name == "InitStrong")
            {
                strongInit.Play();
            }
        }
    }
}
