/*
 * A pickup that shows the Money10 text when touched. When consumed, it plays the get effect at the
 * player, adds 10 money and despawns.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    public class Money10Select : DropItem
    {
        public override void OnHit()
        {
            base.OnHit();
            fukidashiPoint.ShowParallel("Money10", 0f, true);
        }

        protected override void Consume()
        {
            getEffect.Play(PlayingManager.Inst.Player.transform.position, Vector3.forward);
            PlayerStatus.Current.GainMoney(10);
            Despawn();
        }
    }
}
