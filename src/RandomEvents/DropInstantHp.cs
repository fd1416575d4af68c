/*
 * A pickup that grants instant HP. SetHp must run first, since it picks the animation and the
 * explanation key, e.g. 3 gives animation "3" and key "EventInstantHp3_Explain"; Consume then adds
 * that amount.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    public class DropInstantHp : DropItem
    {
        int hp;
        string explain;

        public void SetHp(int n)
        {
            hp = n;
            skAnimation.AnimationState.SetAnimation(0, hp.ToString(), true);
            explain = "EventInstantHp" + hp.ToString() + "_Explain";
        }

        public override void OnHit()
        {
            base.OnHit();
            fukidashiPoint.ShowParallel(explain, 0f, true);
        }

        protected override void Consume()
        {
            getEffect.Play(PlayingManager.Inst.Player.transform.position, Vector3.forward);
            PlayerStatus.Current.InstantHp += hp;
            Despawn();
        }
    }
}
