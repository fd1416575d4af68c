/*
 * Player dash on top of KdCharacterDash3D. A dash press with a stick direction starts a dash that
 * way; with the stick neutral, or when melee allows reserving, it opens a short window in which
 * the first direction input starts the dash. DashStart adds the event, animation flags, effects,
 * ghost trail and optional homing bullets aimed at PlayerAim's Target. DashStop undoes the
 * visuals, grants brief touch-damage immunity and restores the dash duration that DashCancel may
 * have halved.
 */
using UnityEngine;
using Spine.Unity.Examples;
using MyBox;
using Spine.Unity;

namespace Alvimex
{
    public class PlayerDash : KdCharacterDash3D
    {
        [SerializeField] private SkeletonGhost ghost = default;
        [SerializeField] private Transform homingBullet = default;
        [SerializeField] private EffectDefine dashEffect = default;
        [SerializeField] private EffectDefine boosterDashEffect = default;

        /// <summary>
        /// Seconds after a press during which a direction input still starts the dash.
        /// </summary>
        [SerializeField] private float dashDirDecisionTime = 0.1f;
        [SerializeField] private float touchDamageDisableDuration = 0.5f;

        private float defaultDashDuration;
        /// <summary>
        /// Time.time until which a pending press may still start a dash; 0 means none is pending.
        /// </summary>
        private float dashButtonPressedEndTime;
        private Player player;

        public int HomingBulletCount { get; set; } = 0;
        public float DashEndTime { get; set; } = 0;

        protected override void Awake()
        {
            base.Awake();
            player = GetComponent<Player>();
            // Snapshot of the serialized duration, restored by DashStop after DashCancel halves
            // it.
            defaultDashDuration = dashDuration;
        }

        protected override void HandleInput()
        {
            base.HandleInput();

            // チャレンジ条件でダッシュ不可能なら処理しない
            if (Challenge.IsDashDisabled() && maxSequenceDash < 100)
            {
                // A maxSequenceDash of 100 or more overrides the challenge's dash ban.
                return;
            }

            if (!AbilityPermitted && inputManager.Dash.WasPressedThisFrameAndEnabled())
            {
                // Only shows feedback; the CanDash check below still governs the rest.
                SingletonMonoBehaviour<FloatingObjectSpanwer>.Inst.ShowDashDisabled();
            }

            if (!CanDash())
            {
                return;
            }

            if (inputManager.Dash.WasPressedThisFrameAndEnabled())
            {
                if (player.Melee.IsDashReserveEnabled() || IsMovementZero())
                {
                    // Example: pressing at t = 10 with the stick neutral allows a dash until 10.1;
                    // tilting at 10.05 dashes through the else branch that frame.
                    dashButtonPressedEndTime = Time.time + dashDirDecisionTime;
                    return;
                }

                if (!player.Melee.IsDashEnabled())
                {
                    return;
                }

                DashStart(new Vector3(inputManager.Movement.x, 0, inputManager.Movement.y).normalized);
            }
            else
            {
                // 決定時間中に方向入力があれば、その方向にダッシュする
                if (Time.time < dashButtonPressedEndTime && !IsMovementZero())
                {
                    // DashStart resets the window to 0, so one press gives at most one dash.
                    DashStart(new Vector3(inputManager.Movement.x, 0, inputManager.Movement.y).normalized);
                }
            }
        }

        private bool IsMovementZero()
        {
            // Exact zero check; any small stick drift counts as a direction.
            return inputManager.Movement.x == 0 && inputManager.Movement.y == 0;
        }

        public override void DashStart(Vector3 dir)
        {
            base.DashStart(dir);
            KdSubject.Trigger(new PlayerEventData(PlayerEventTypes.Dash));

            dashButtonPressedEndTime = 0f;

            player.Character.animParam.dash = true;
            player.Character.animParam.dir = dir;

            // With dashCount at 2 or more the booster effect plays facing against the dash;
            // otherwise the normal effect plays and is parented to the player so it travels along.
            if (dashCount >= 2)
            {
                // 2段目以降はブースター噴射
                boosterDashEffect.Play(player.center.position, -dir);
            }
            else
            {
                dashEffect.Play(player.center.position, dir).transform.SetParent(transform);
            }
            ghost.ghostingEnabled = true;

            // ホーミング弾をスポーン
            SpawnDashBullet();
        }

        public override void DashStop()
        {
            base.DashStop();

            // Touch damage stays off for touchDamageDisableDuration after every dash ends.
            player.SetTouchDamageDisable(touchDamageDisableDuration);
            player.Character.animParam.dash = false;
            ghost.ghostingEnabled = false;
            // Time of the last dash end, readable through the public property.
            DashEndTime = Time.time;
            dashDuration = defaultDashDuration;
        }

        public void DashCancel()
        {
            // Each call halves the duration again until DashStop restores it, e.g. 0.3 → 0.15 →
            // 0.075.
            dashDuration /= 2;
        }

        private void SpawnDashBullet()
        {
            if (HomingBulletCount == 0)
            {
                return;
            }

            // Prefers the current lock-on target, otherwise the first enemy the room returns.
            TargetBase target = player.Aim.Target;
            if (target == null)
            {
                var enemies = SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetEnemies(true);
                if (enemies != null && enemies.Count > 0)
                {
                    target = enemies[0];
                }
            }

            if (target == null)
            {
                return;
            }

            for (int i = 0; i < HomingBulletCount; i++)
            {
                Transform homing = Pool.PlayerAttacks.Spawn(homingBullet, transform.position + new Vector3(0, Consts.defaultYPlane, 0), Quaternion.identity);
                DesignatedHoming designated = homing.GetComponent<DesignatedHoming>();
                // Each bullet starts pointing from the target toward the player, then turns +30°
                // for the first and −30° for every other, so any bullets past the second share the
                // −30° heading.
                homing.forward = transform.position - target.transform.position;
                homing.AddEulerAnglesY(i == 0 ? 30 : -30);
                designated.SetTarget(target);
                homing.GetComponent<PlayerProjectile>().Shot();
            }
        }

        public override void ResetAbility()
        {
            base.ResetAbility();

            HomingBulletCount = 0;
            // Resets upgrades: no homing bullets and a single dash in sequence.
            maxSequenceDash = 1;
        }
    }
}
