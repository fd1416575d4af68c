/*
 * A pickup that either raises or lowers the enemy count for the stage, as chosen by SetIncDec.
 * SetIncDec must be called before Consume, because the increase path uses the stored gun position.
 */
using UnityEngine;

namespace Alvimex.RandomEvents
{
    public class EnemyIncDec : DropItem
    {
        [SerializeField]
        int value;
        bool isInc;

        Transform gunSpawnPos;

        public void SetIncDec(bool isInc, Transform gunPos)
        {
            this.isInc = isInc;
            gunSpawnPos = gunPos;
            skAnimation.AnimationState.SetAnimation(0, isInc ? "Up" : "Down", true);
        }

        public override void OnHit()
        {
            base.OnHit();
            fukidashiPoint.ShowParallel(isInc ? "EnemyInc" : "EnemyDec", 0f, true);
        }


        protected override void Consume()
        {
            getEffect.Play(PlayingManager.Inst.Player.transform.position, Vector3.forward);
            if(isInc)
            {
                // This assigns rather than adds, so a later pickup overwrites the count; an
                // increase also drops a gun treasure box.
                StageStatus.Current.enemyIncreaseCount = value;
                DropItemSpawner.Inst.DropTreasureBox(gunSpawnPos.position, TreasureType.Gun, true);
            }
            else
            {
                StageStatus.Current.enemyReduceCount = value;
            }
            GUIManager.Inst.ShowEnemyIncDecCanvas();
            Despawn();
        }
    }
}
