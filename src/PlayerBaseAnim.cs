/*
 * Drives the player's Spine animation with a MonsterLove state machine whose state methods are
 * found by name (Idle_Enter, Walk_Update and so on). Each frame Update runs the current state's
 * update, then checks AnimParam flags in a fixed order and switches to the first matching state,
 * so an earlier flag such as dead wins over later ones. The body plays on track 0; a mirror pose
 * on track 3 goes with a negative skeleton ScaleX to show westward directions; a mouth-scale
 * overlay sits on track 6. Many one-shot states are coroutines that wait on animation completion
 * or on flags, then clear their own flag and return to Idle.
 */
using System.Collections;
using System.Collections.Generic;
using MonsterLove.StateMachine;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
    public class PlayerBaseAnim : MonoBehaviour
    {
        /// <summary>
        /// Shortest time Walk stays active before it may fall back to Idle, so brief gaps in walk
        /// input do not restart the cycle.
        /// </summary>
        [SerializeField]
        float minWalkTime = 0.15f;
        [SerializeField] EffectDefine gameOverRecoveryLandEffect;
        [SerializeField] EffectDefine dropAndStartEffect;
        [SerializeField] EventDataReferenceAsset gameOverRecoverylandEvent;
        [SerializeField] EventDataReferenceAsset dropAndStartEvent;
        [SerializeField] Material knifeEmissionMaterial;

        /// <summary>
        /// Main body animations (idle, walk, dash, melee, one-shot actions) all replace each other
        /// on this track.
        /// </summary>
        readonly int trackNo = 0;
        /// <summary>
        /// Holds the mirror-pose animation that is paired with ScaleX = -1 for westward facings;
        /// cleared to empty when facing east again.
        /// </summary>
        readonly int reverseTrackNo = 3;
        readonly int mouthScaleTrackNo = 6;

        enum States
        {
            Idle,
            Walk,
            Dash,
            Damage,
            Melee,
            Win,
            UseHpRecovery,
            GameOver,
            ToPortal,
            EjectFromPortal,
            Revive,
            Drink,
            DropAndStart,
        }

        AnimParam param;
        StateMachine<States, Driver> fsm;
        TrackEntry dir8Track = null;
        TrackEntry meleeTrack = null;
        Player player;
        EyeBlink eyeBlink;

        float timeScale = 1f;
        /// <summary>
        /// Track time carried across direction or walk/walk-back swaps so the looping cycle
        /// continues instead of restarting at 0.
        /// </summary>
        float savedTrackTime = 0f;
        /// <summary>
        /// True only while Idle or Walk is active; OnChangeDir does nothing but clear the eye blink
        /// when it is false.
        /// </summary>
        bool needDir8Anim = false;
        /// <summary>
        /// Whether the walk track currently plays the walk-back clip; SetWalk swaps animations only
        /// when this flips.
        /// </summary>
        bool isWalkBack = false;

        /// <summary>
        /// Keyed 1 to 3, reached from Flip as (int)dir8 - 4 and from Melee_Enter with key 2 for the
        /// side pose.
        /// </summary>
        Dictionary<int, Spine.Animation> reverseAnims = new Dictionary<int, Spine.Animation>(3);
        /// <summary>8dirとstateを組み合わせたanim</summary>
        /// <remarks>key=dir8 * 100 + state</remarks>
        Dictionary<int, Spine.Animation> dir8Anims = new Dictionary<int, Spine.Animation>(15);
        /// <summary>
        /// Keyed by the normalized Dir8 value; only the three diagonal and side directions have a
        /// walk-back clip.
        /// </summary>
        Dictionary<int, Spine.Animation> walkBackAnims = new Dictionary<int, Spine.Animation>(3);

        Spine.Animation damageAnim;
        Spine.Animation mouthScaleAnim;
        /// <summary>
        /// Keys 0, 2 and 4 are the north, side and south first swings; adding 100 selects the
        /// second swing used when param.meleeTurn is set.
        /// </summary>
        Dictionary<int, Spine.Animation> meleeAnims = new Dictionary<int, Spine.Animation>(6);
        /// <summary>ナイフ発光用</summary>
        Slot knifeEmissionSlot;

        Spine.AnimationState aState
        {
            get => param.skAnim.AnimationState;
        }

        /// <summary>
        /// All animation lookups happen here once, so every dictionary must be filled before the
        /// state machine enters Idle at the end.
        /// </summary>
        void Start()
        {
            player = GetComponentInParent<Player>();
            eyeBlink = GetComponent<EyeBlink>();

            param = GetComponent<AnimParam>();
            fsm = new StateMachine<States, Driver>(this);

            /// anim
            reverseAnims[3] = param.skAnim.skeleton.Data.FindAnimation("SE/SW");
            reverseAnims[1] = param.skAnim.skeleton.Data.FindAnimation("NE/NW");
            reverseAnims[2] = param.skAnim.skeleton.Data.FindAnimation("E/W");

            damageAnim = param.skAnim.skeleton.Data.FindAnimation("Damage");

            mouthScaleAnim = param.skAnim.skeleton.Data.FindAnimation("MouthScale");

            /// melee
            meleeAnims[2] = param.skAnim.skeleton.Data.FindAnimation("E/Melee1");
            meleeAnims[102] = param.skAnim.skeleton.Data.FindAnimation("E/Melee2");
            meleeAnims[0] = param.skAnim.skeleton.Data.FindAnimation("N/Melee1");
            meleeAnims[100] = param.skAnim.skeleton.Data.FindAnimation("N/Melee2");
            meleeAnims[4] = param.skAnim.skeleton.Data.FindAnimation("S/Melee1");
            meleeAnims[104] = param.skAnim.skeleton.Data.FindAnimation("S/Melee2");

            /// walkback
            walkBackAnims[3] = param.skAnim.skeleton.Data.FindAnimation("SE/WalkBack");
            walkBackAnims[1] = param.skAnim.skeleton.Data.FindAnimation("NE/WalkBack");
            walkBackAnims[2] = param.skAnim.skeleton.Data.FindAnimation("E/WalkBack");

            /// dir8Anim
            var dirs = new Dir8[] { Dir8.N, Dir8.NE, Dir8.E, Dir8.SE, Dir8.S, };
            var states = new States[] { States.Idle, States.Walk, States.Dash, };
            foreach (var state in states)
            {
                var s = "/" + state;
                foreach (var dir in dirs)
                {
                    // For example Walk (1) in a direction whose value is 2 gives key 201;
                    // GetDir8Anim rebuilds the same key from fsm.State, so only Idle, Walk and
                    // Dash have entries.
                    var key = (int)dir * 100 + (int)state;
                    dir8Anims[key] = param.skAnim.skeleton.Data.FindAnimation(dir.FastToString() + s);
                }
            }

            eyeBlink.Init();

            // The aim component calls back here whenever the facing direction changes.
            player.Aim.ChangeDirCallback = OnChangeDir;

            param.skAnim.AnimationState.Event += OnAnimationStateEvent;

            knifeEmissionSlot = param.skAnim.skeleton.FindSlot("Knife/Knife_Emission");
            fsm.ChangeState(States.Idle);
        }

        void Update()
        {
            // Runs the active state's Update before the flag checks, so a state can switch itself
            // before the priority checks below run.
            fsm.Driver.Update.Invoke();

            // Order matters: dead beats win, win beats damage, and so on down to
            // dropAndStartReady; the one-shot states clear their flags before going to Idle so
            // they are not entered again.
            if (param.dead)
            {
                fsm.ChangeState(States.GameOver);
            }
            else if (param.win)
            {
                fsm.ChangeState(States.Win);
            }
            else if (param.damaged)
            {
                fsm.ChangeState(States.Damage);
            }
            else if (param.enterPortal)
            {
                fsm.ChangeState(States.ToPortal);
            }
            else if (param.ejectFromPortal)
            {
                fsm.ChangeState(States.EjectFromPortal);
            }
            else if (param.recovery)
            {
                fsm.ChangeState(States.UseHpRecovery);
            }
            else if (param.revive)
            {
                fsm.ChangeState(States.Revive);
            }
            else if (param.melee)
            {
                fsm.ChangeState(States.Melee);
            }
            else if (param.drink)
            {
                fsm.ChangeState(States.Drink);
            }
            else if (param.dropAndStartReady)
            {
                fsm.ChangeState(States.DropAndStart);
            }
        }

        void Idle_Enter()
        {
            SetMouthScale();
            // Enabling direction handling and calling OnChangeDir right away starts the idle loop
            // for the current facing.
            needDir8Anim = true;
            OnChangeDir();
        }

        void Idle_Update()
        {
            if (param.walk)
            {
                fsm.ChangeState(States.Walk);
            }
            else if (param.dash)
            {
                fsm.ChangeState(States.Dash);
            }
        }

        void Idle_Exit()
        {
            UnSetMouthScale();
            ExitDir8Anim();
            // Dropping the saved time makes the next direction loop start from its beginning.
            savedTrackTime = 0f;
        }

        void Walk_Enter()
        {
            SetMouthScale();

            needDir8Anim = true;
            OnChangeDir();
        }

        void Walk_Update()
        {
            SetWalkAndWalkTrackTime();

            fsm.tmpTime += Time.deltaTime;

            // The minimum-time check only blocks the return to Idle; a dash request still cuts in
            // at once.
            if (!param.walk && fsm.tmpTime > minWalkTime)
            {
                fsm.ChangeState(States.Idle);
            }
            else if (param.dash)
            {
                fsm.ChangeState(States.Dash);
            }
        }

        /// <summary>
        /// Saves the current walk track's time and, if SetWalk started a new clip, resumes it at
        /// that time so a forward/back swap keeps the step phase.
        /// </summary>
        TrackEntry SetWalkAndWalkTrackTime(bool forceSet = false)
        {
            if (dir8Track != null)
            {
                savedTrackTime = dir8Track.TrackTime;
            }

            var t = SetWalk(forceSet);
            if (t != null)
            {
                t.TrackTime = savedTrackTime;
            }
            return t;
        }

        /// <summary>
        /// Returns a new track entry only when a clip was actually started, otherwise null; callers
        /// treat null as "keep the current clip".
        /// </summary>
        TrackEntry SetWalk(bool forceSet = false)
        {
            // North and south have no walk-back clip, so they only start the plain walk when
            // forced.
            if (param.dir8 == Dir8.S || param.dir8 == Dir8.N)
            {
                if (forceSet)
                {
                    return aState.SetAnimation(trackNo, GetDir8Anim(param.dir8), true);
                }

                return null;
            }


            // An angle over 90° between movement and facing means moving backward; e.g. facing
            // east while walking west gives 180° and picks the walk-back clip.
            var angle = Vector3.Angle(param.walkDir, Consts.dir8Vectors[(int)param.dir8]);
            var tmpWalkBack = false;
            if (angle > 90)
            {
                tmpWalkBack = true;
            }


            // Reassigning only on a change of the flag keeps the looping clip from restarting
            // every frame.
            if (tmpWalkBack != isWalkBack || forceSet)
            {
                isWalkBack = tmpWalkBack;
                if (isWalkBack)
                {
                    return aState.SetAnimation(trackNo, walkBackAnims[(int)param.dir8.Normalize()], true);
                }
                else
                {
                    return aState.SetAnimation(trackNo, GetDir8Anim(param.dir8.Normalize()), true);
                }
            }

            return null;
        }

        void Walk_Exit()
        {
            timeScale = 1f;

            savedTrackTime = 0f;

            UnSetMouthScale();

            ExitDir8Anim();
        }

        void Dash_Enter()
        {
            // Dash direction comes from the signed angle of param.dir around the up axis, not from
            // the aim, and stays fixed since Dash does not enable needDir8Anim.
            var dir8 = Utils.GetDir8(Vector3.SignedAngle(Vector3.forward, param.dir, Vector3.up));
            Flip(dir8);

            // Non-looping: the clip plays once and holds its last pose until param.dash clears.
            aState.SetAnimation(trackNo, GetDir8Anim(dir8.Normalize()), false);
        }

        void Dash_Update()
        {
            if (!param.dash)
            {
                fsm.ChangeState(States.Idle);
            }
        }

        void Dash_Exit()
        {
            ExitDir8Anim();
        }

        /// <summary>
        /// Shared teardown for the direction-based states: turns off direction handling, removes
        /// mirroring and the mirror pose, and forgets the direction track.
        /// </summary>
        void ExitDir8Anim()
        {
            needDir8Anim = false;
            param.skAnim.skeleton.ScaleX = 1f;
            eyeBlink.Clear();
            aState.SetEmptyAnimation(reverseTrackNo, 0f);
            dir8Track = null;
        }

        void Damage_Enter()
        {
            // Picks the mirrored or unmirrored damage facing from the sign of param.dir.x.
            if(param.dir.x >= 0)
            {
                Flip(Dir8.SW);
            }
            else
            {
                Flip(Dir8.SE);
            }
            player.Gun.ToggleEquipGunConstraint(false);
            aState.SetAnimation(trackNo, damageAnim, false);
        }

        void Damage_Update()
        {
            if (!param.damaged)
            {
                fsm.ChangeState(States.Idle);
            }
        }

        void Damage_Exit()
        {
            player.Gun.ToggleEquipGunConstraint(true);
            ExitDir8Anim();
        }

        void Melee_Enter()
        {
            player.Gun.ToggleEquipGunConstraint(false);

            // Angle from world forward to the aim: up to 45° uses the north swing, 135° or more
            // the south swing, anything between the side swing. E.g. aim (-1,0,0) gives 90°, x ≤ 0
            // mirrors it, and with meleeTurn set the key is 102.
            var angle = Vector3.Angle(Vector3.forward, player.Aim.AimVector);

            Spine.Animation dir8Anim;
            if (angle <= 45)
            {
                dir8Anim = meleeAnims[param.meleeTurn ? 100 : 0];
            }
            else if (angle >= 135)
            {
                dir8Anim = meleeAnims[4 + (param.meleeTurn ? 100 : 0)];
            }
            else
            {
                if (player.Aim.AimVector.x <= 0)
                {
                    player.skAnim.skeleton.ScaleX = -1f;
                    aState.SetAnimation(reverseTrackNo, reverseAnims[2], false);
                }
                dir8Anim = meleeAnims[2 + (param.meleeTurn ? 100 : 0)];
            }

            meleeTrack = aState.SetAnimation(trackNo, dir8Anim, false);
            // Melee playback speed comes from param.meleeSpeed, so a faster melee also finishes
            // IsComplete sooner.
            meleeTrack.TimeScale = param.meleeSpeed;
        }

        void Melee_Update()
        {
            // Leaves either when the swing ends or when param.melee is cleared elsewhere; only a
            // completed swing reports the end to the melee logic.
            if (meleeTrack.IsComplete || !param.melee)
            {
                if (meleeTrack.IsComplete)
                {
                    player.Melee.OnMeleeAnimationEnd();
                }
                fsm.ChangeState(States.Idle);
            }
        }

        void Melee_Exit()
        {
            meleeTrack = null;
            // Clearing the flag here stops Update from entering Melee again on the next frame.
            param.melee = false;
            param.skAnim.skeleton.ScaleX = 1f;
            player.Gun.ToggleEquipGunConstraint(true);
            aState.SetEmptyAnimation(reverseTrackNo, 0f);
        }

        void ToPortal_Enter()
        {
            aState.SetAnimation(trackNo, "EnterPortal", false);
        }

        /// <summary>
        /// Plays the one-shot win clip, then its loop, and stays until param.win is cleared before
        /// returning to Idle.
        /// </summary>
        IEnumerator Win_Enter()
        {
            player.Gun.ToggleEquipGunConstraint(false);

            ToggleKnifeEmission(true);
            var t = aState.SetAnimation(trackNo, "Win/Player", false);
            yield return new WaitUntil(() => t.IsComplete);

            aState.SetAnimation(trackNo, "Win/Player_loop", true);
            yield return new WaitUntil(() => !param.win);
            ToggleKnifeEmission(false);
            fsm.ChangeState(States.Idle);

            player.Gun.ToggleEquipGunConstraint(true);
        }

        /// <summary>
        /// Has no exit or update; while param.dead stays set Update keeps choosing GameOver.
        /// </summary>
        void GameOver_Enter()
        {
            player.Gun.ToggleEquipGunConstraint(false);
            aState.SetAnimation(trackNo, "Dead", false);
        }

        /// <summary>
        /// Swaps the knife emission slot's material through CustomSlotMaterials; removing the entry
        /// lets the slot use its normal material again.
        /// </summary>
        public void ToggleKnifeEmission(bool isOn)
        {
            if (isOn)
            {
                param.skAnim.CustomSlotMaterials[knifeEmissionSlot] = knifeEmissionMaterial;
            }
            else
            {
                param.skAnim.CustomSlotMaterials.Remove(knifeEmissionSlot);
            }
        }

        IEnumerator EjectFromPortal_Enter()
        {
            player.Gun.ToggleEquipGunConstraint(false);

            var t = aState.SetAnimation(trackNo, "EjectFromPortal", false);
            // Time scale 0 freezes the clip on its first frame until param.ejectFromPortalThrow is
            // raised.
            t.TimeScale = 0f;
            yield return new WaitUntil(()=> param.ejectFromPortalThrow);
            t.TimeScale = 1f;

            yield return new WaitUntil(() => t.IsComplete);
            yield return new WaitForSeconds(0.2f);

            t = aState.SetAnimation(trackNo, "Revive", false);

            yield return new WaitUntil(() => t.IsComplete);
            player.Gun.ToggleEquipGunConstraint(true);
            // Clearing the flag before leaving keeps Update from re-entering this state on the
            // next frame.
            param.ejectFromPortal = false;
            fsm.ChangeState(States.Idle);   
        }

        IEnumerator Revive_Enter()
        {
            var t = aState.SetAnimation(trackNo, "Revive", false);

            yield return new WaitUntil(() => t.IsComplete);
            player.Gun.ToggleEquipGunConstraint(true);
            param.revive = false;
            fsm.ChangeState(States.Idle);
        }

        IEnumerator UseHpRecovery_Enter()
        {
            player.Gun.ToggleEquipGunConstraint(false);

            aState.SetAnimation(trackNo, "UseHpRecovery", false);

            // The recovery clip itself is not awaited; the state ends when param.recovery is
            // cleared elsewhere.
            yield return new WaitUntil(() => !param.recovery);
            player.Gun.ToggleEquipGunConstraint(true);
            fsm.ChangeState(States.Idle);
        }

        IEnumerator Drink_Enter()
        {
            player.Gun.ToggleEquipGunConstraint(false);

            var t = aState.SetAnimation(trackNo, "Drink", false);

            yield return new WaitUntil(() => t.IsComplete);
            param.drink = false;
            player.Gun.ToggleEquipGunConstraint(true);
            fsm.ChangeState(States.Idle);
        }

        IEnumerator DropAndStart_Enter()
        {
            var t = aState.SetAnimation(trackNo, "DropAndStart", false);
            // Held frozen until param.dropAndStart is set, then played to the end; both flags are
            // cleared together so neither re-triggers the state.
            t.TimeScale = 0f;

            //-- 落ちてくるのを待つ
            yield return new WaitUntil(() => param.dropAndStart);
            t.TimeScale = 1f;

            yield return new WaitUntil(() => t.IsComplete);
            param.dropAndStartReady = param.dropAndStart = false;

            fsm.ChangeState(States.Idle);
        }

        /// <summary>
        /// Called by the aim component and by Idle_Enter/Walk_Enter; resets walk-back so the next
        /// SetWalk starts from the forward clip.
        /// </summary>
        void OnChangeDir()
        {
            if (!needDir8Anim)
            {
                eyeBlink.Clear();
                return;
            }

            isWalkBack = false;
            Flip(param.dir8);
            eyeBlink.Set(param.dir8);

            // Walk forces a clip choice through SetWalk, which also restores the saved track time.
            if (fsm.State == States.Walk)
            {
                dir8Track = SetWalkAndWalkTrackTime(true);
            }
            else
            {
                // 停止
                if (dir8Track != null)
                {
                    savedTrackTime = dir8Track.TrackTime;
                }

                dir8Track = aState.SetAnimation(trackNo, GetDir8Anim(param.dir8.Normalize()), true);
                dir8Track.TrackTime = savedTrackTime;
            }

            // Always applies the stored timeScale to the new direction track.
            dir8Track.TimeScale = timeScale;
        }

        void Flip(Dir8 dir8)
        {
            // Directions from NW upward are shown as mirrored eastern ones; subtracting 4 maps
            // them onto reverseAnims keys 1 to 3.
            if (dir8 >= Dir8.NW)
            {
                param.skAnim.skeleton.ScaleX = -1f;
                aState.SetAnimation(reverseTrackNo, reverseAnims[(int)dir8 - 4], false);
            }
            else
            {
                param.skAnim.skeleton.ScaleX = 1f;
                aState.SetEmptyAnimation(reverseTrackNo, 0f);
            }
        }

        /// <summary>
        /// Looks up the clip for a direction in the current state; only the five directions loaded
        /// in Start exist, so callers pass normalized directions.
        /// </summary>
        Spine.Animation GetDir8Anim(Dir8 dir8)
        {
            var key = (int)dir8 * 100 + (int)fsm.State;
            return dir8Anims[key];
        }

        void SetMouthScale()
        {
            aState.SetAnimation(mouthScaleTrackNo, mouthScaleAnim, false);
        }

        void UnSetMouthScale()
        {
            aState.SetEmptyAnimation(mouthScaleTrackNo, 0);
        }

        /// <summary>
        /// Matches fired Spine events against the configured event assets and plays the matching
        /// effect at the player's position.
        /// </summary>
        void OnAnimationStateEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data == gameOverRecoverylandEvent.EventData)
            {
                gameOverRecoveryLandEffect.Play(transform.position, Vector3.forward);
            }
            else if (e.Data == dropAndStartEvent.EventData)
            {
                dropAndStartEffect.Play(transform.position, Vector3.forward);
            }
        }
    }
}
