/*
 * Forms the base of every Roboko enemy. Start picks the level (designated, or from stage
 * progress), applies the skin for that level, colour and weapon, and sets HP from the level. It
 * then initializes the distance and raycast sensor and subscribes OnEvent to Spine events before
 * calling base Start. Subclasses drive the directional loop animation by setting dir4AnimStr and
 * dir4AnimTimeScale and calling OnChangeDirZ. OnDead stops movement and clears every upper
 * animation track for the death animation.
 */
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// ロボコ基底クラス
    /// </summary>
    public class Roboko : Enemy
    {
        [HeaderAttribute("Roboko")]
        [SerializeField] protected RobokoColors robokoColor;
        [SerializeField] protected BlownObject blowObjectPrefab;
        [SerializeField] protected RobokoHeadAndEye robokoHeadAndEye;
        [SerializeField] protected RobokoLevels testLevel;

        protected Sensor sensor;
        protected RobokoLevels level;
        protected RobokoAttackTypes attackType;
        protected float deadForce = 20;
        protected float deadImpactFallOff = 5;
        /// <summary>
        /// The suffix for the directional loop on track 0, such as "/Move". When it is null or
        /// empty, direction changes leave the animation alone.
        /// </summary>
        protected string dir4AnimStr;
        protected float dir4AnimTimeScale = 1;
        /// <summary>
        /// Indexed by (int)level, so level values must lie in 0 to 2. For example, a level whose
        /// value is 1 gets 70 HP.
        /// </summary>
        private static readonly int[] hps = new int[] { 50, 70, 100 };


        /// <summary>
        /// Must be set before Start to take effect. Otherwise, the level comes from stage progress.
        /// </summary>
        public RobokoLevels DesignatedRobokoLevel { get; set; } = RobokoLevels.None;




        protected override void Start()
        {
            SetLevel();
            SetSkin();

            reactionForceMulti = 1;
            PathFindType = PathFindTypes.CurrentPos;
            Hp = maxHp = hps[(int)level];

            sensor = GetComponent<Sensor>();
            sensor.Init(center, new SensorSetting() { useDistance = true, useRaycast = true });

            skAnim.AnimationState.Event += OnEvent;
            base.Start();
        }

        private void SetLevel()
        {
            //指定がない場合は難易度からランダムで算出
            if (DesignatedRobokoLevel == RobokoLevels.None)
            {
                var stageProgress = StageStatus.Current.stageProgress;
                // Stage progress 1 or 2 gives Veteran, and 3 or more gives Elite. Lower values
                // leave level at its default.
                if (stageProgress >= 1 && stageProgress <= 2)
                {
                    level = RobokoLevels.Veteran;
                }
                else if (stageProgress >= 3)
                {
                    level = RobokoLevels.Elite;
                }
            }
            else
            {
                level = DesignatedRobokoLevel;
            }
        }

        private void SetSkin()
        {
            // The skin id is 2 for flamethrowers, or (int)level * 2 otherwise, plus 1 plus the
            // colour value. For example, level value 1 and colour value 0 give id 3.
            // RobokoSkin.GetSkin treats an odd id as Blue and an id of 3 or 4 as the Normal/Lv23
            // set.
            var setID = attackType == RobokoAttackTypes.FlameThrower ? 2 : (int)level * 2;
            setID += 1 + (int)robokoColor;

            skAnim.SetSkinAndApply(GetComponent<RobokoSkin>().GetSkin((RobokoSkinIds)setID));
        }

        protected override void OnChangeDirZ(int z)
        {
            if (string.IsNullOrEmpty(dir4AnimStr)) return;

            // Builds the looping clip name from the normalized direction plus the suffix, and
            // applies the stored time scale.
            var trackEntry = skAnim.AnimationState.SetAnimation(0, dir4.Normalize().FastToString() + dir4AnimStr, true);
            trackEntry.TimeScale = dir4AnimTimeScale;
        }

        protected virtual void OnEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "DeadBlow")
            {
                // The "DeadBlow" animation event knocks the body back along the damage direction
                // with force 20 and falloff 5.
                Controller.ImpactFalloff = deadImpactFallOff;
                Controller.Impact(GetDamageDir(), deadForce);
            }
        }

        protected override void OnDead()
        {
            base.OnDead();

            Controller.SetMovement(Vector3.zero);

            if (robokoHeadAndEye != null)
            {
                robokoHeadAndEye.Disable();

            }
            sensor.enabled = false;

            skAnim.AnimationState.SetAnimation(0, "Dead", false);
            // Empties tracks 1 to 5, which hold fire, equip, gun, eye and any other layers, so
            // only the death animation on track 0 shows.
            skAnim.AnimationState.SetEmptyAnimation(1, 0);
            skAnim.AnimationState.SetEmptyAnimation(2, 0);
            skAnim.AnimationState.SetEmptyAnimation(3, 0);
            skAnim.AnimationState.SetEmptyAnimation(4, 0);
            skAnim.AnimationState.SetEmptyAnimation(5, 0);
        }
    }
}
