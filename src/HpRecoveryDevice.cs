/*
 * Runs a healing device event. It restores hp to the player, attaches a charge effect to the
 * player and loops the "Using" animation. After duration, it clears the recovery flag, ends the
 * event through Finish, starts the light effect and switches to "Used". CallBack fires
 * immediately, not when the delay ends.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Alvimex
{
    /// <summary>
    /// HP回復デバイスイベント.
    /// </summary>
    public class HpRecoveryDevice : PlayerEvent
    {
        [SerializeField] int hp;
        [SerializeField] EffectDefine effect;
        [SerializeField] float duration;
        [SerializeField] LightEffect lightEffect;

        public UnityAction CallBack { get; set; }

        /// <summary>
        /// Executes the impl.
        /// </summary>
        protected override void ExecuteImpl()
        {
            base.ExecuteImpl();
            // At full HP, one point of InstantHp is granted before the regular recovery.
            if (PlayerStatus.Current.IsHpFull()) { PlayerStatus.Current.InstantHp += 1; }
            PlayerStatus.Current.HpRecovery(this.hp);
            var player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
            var charge = this.effect.Play(player.transform.position, Vector3.forward).transform;
            charge.SetParent(player.transform);
            player.Character.animParam.recovery = true;
            // The delayed step undoes the recovery flag set just above. Its Finish call restores
            // player input and clears IsExecuting.
            MyExtensions.InvokeDelayTime(this, this.duration, () =>
            {
                player.Character.animParam.recovery = false;
                this.Finish();
                this.lightEffect.ManualStart(0);
                skAnimation.AnimationState.SetAnimation(0, "Used", false);
            });
            skAnimation.AnimationState.SetAnimation(0,"Using",true);
            if (CallBack != null) CallBack();
        }
    }
}
