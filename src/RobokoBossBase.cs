/*
 * Shared base for the paired robot bosses. In Start it builds one combined skin from the color
 * palette, subscribes to Spine events and finds the other boss in the room. Init plays an entry
 * animation timed against the camera-move delay, then enters Idle. Death handling depends on
 * whether the partner is already dead: the first boss to fall gets a longer hit stop and plays its
 * own explosion.
 */
using System.Collections;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace Alvimex
{
    // ロボ子プロジェクト：ロボ子ボスの基底クラス。
    public class RobokoBossBase : Boss
    {
        [Header("RobokoBoss")]
        [SerializeField]
        private RobokoColors robokoColor;
        [SerializeField]
        private EffectDefine strongInitEffect;
        #region 共通処理




        /// <summary>
        /// Suffix for direction-based body animations; when null or empty, OnChangeDirZ leaves
        /// animation track 0 alone.
        /// </summary>
        protected string dir4AnimStr;
        protected float deadForce = 20;
        protected float deadImpactFallOff = 5;



        protected RobokoBossBase otherBoss;

        protected override void Start()
        {
            base.Start();
            skAnim.AnimationState.Event += OnEvent;

            // For a palette string P, the skin merges the skins named P, Normal, NormalP and BossP
            // from the skeleton data.
            var pallete = robokoColor.FastToString();
            var roboko = new Skin("roboko");

            // Skin作成
            var skel = skAnim.skeleton.Data;
            roboko.AddSkin(skel.FindSkin(pallete));
            roboko.AddSkin(skel.FindSkin("Normal"));
            roboko.AddSkin(skel.FindSkin("Normal" + pallete));
            roboko.AddSkin(skel.FindSkin("Boss" + pallete));

            skAnim.SetSkinAndApply(roboko);

            // もう一体のボスを持つ。
            foreach (var boss in room.Enemies)
            {
                // Every enemy other than this one must be a RobokoBossBase, or the cast throws; if
                // there are several, the last one is kept.
                if (boss != this)
                    otherBoss = (RobokoBossBase)boss;
            }
        }
        protected IEnumerator Init()
        {
            FaceToPlayer();

            if (!IsSkipInit())
            {
                TrackEntry track;
                if (IsStrong)
                {
                    track = skAnim.AnimationState.SetAnimation(0, "Boss/EntryStrongIdle", false);
                }
                else
                {
                    track = skAnim.AnimationState.SetAnimation(0, "SE/Idle", true);
                }

                // A mix duration of 0 makes the entry pose snap in with no blend from the previous
                // animation.
                track.MixDuration = 0;
                if (IsStrong)
                {
                    // The strong entry effect starts 0.3 s before the camera-move delay ends; the
                    // normal entry animation starts 0.5 s before it.
                    yield return new WaitForSeconds(GetInitCameraMoveDelay() - 0.3f);

                    strongInitEffect.Play();
                    skAnim.AnimationState.SetAnimation(0, "Boss/EntryStrong", true);

                    yield return new WaitForSeconds(1.5f);

                }
                else
                {
                    yield return new WaitForSeconds(GetInitCameraMoveDelay() - 0.5f);
                    if (robokoColor == RobokoColors.Red)
                    {
                        skAnim.AnimationState.SetAnimation(0, "Boss/EntryRed", false);
                    }
                    else
                    {
                        skAnim.AnimationState.SetAnimation(0, "Boss/EntryBlue", false);
                    }

                    yield return new WaitForSeconds(1.8f);

                }


            }


            // The enemy mark is shown again and the idle state begins, whether or not the entry
            // was skipped.
            IsDisabledEnemyMark = false;

            fsm.ChangeState(EnemyStates.Idle);
        }

        protected override void OnDead()
        {
            deadLastExplosionScale = 0.5f;
            SetEmptyAnimations(4);
            base.OnDead();

        }

        protected override bool IsSelfPlayExplosion()
        {
            // もう一体ボスが動いていないなら、Explosionは流さない。
            return !otherBoss.IsDead();
        }
        /// <summary>
        /// The first boss to die gets twice the standard enemy hit stop; the second, whose partner
        /// is already dead, gets none.
        /// </summary>
        protected override float GetDeadHitStopDuration()
        {

            if (!otherBoss.IsDead())
                return Consts.enemyDeadHitStopDuration * 2;

            return 0;
        }
        protected override void OnChangeDirZ(int z)
        {
            // 斜めの判定がある場合はAnimationを切り替える。
            if (string.IsNullOrEmpty(dir4AnimStr))
                return;

            // Loops the normalized direction name joined with the suffix on track 0.
            skAnim.AnimationState.SetAnimation(0, dir4.Normalize().FastToString() + dir4AnimStr, true);
        }
        protected virtual void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "DeadBlow")
            {
                // The DeadBlow event knocks the body along the damage direction with force 20 and
                // falloff 5.
                Controller.ImpactFalloff = deadImpactFallOff;
                Controller.Impact(GetDamageDir(), deadForce);

            }
        }
        public override float GetInitCameraStayDuration()
        {
            // Strong bosses keep the camera on them for a fixed 0.7 s.
            if (!IsStrong)
                return base.GetInitCameraStayDuration();

            return 0.7f;
        }
        #endregion
    }
}
