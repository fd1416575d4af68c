/*
 * A stage room for starting play with enemies already placed in the scene. Awake makes it the
 * PlayingManager's current room, Start caches every Enemy once and may fire the battle-start
 * event, and GetEnemies serves that cache.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Alvimex.KdDebug
{
    public class BattleTestRoom : StageRoom
    {
        public bool isBattleStart;
        private List<Enemy> enemies;

        protected override void Awake()
        {
            base.Awake();

            // シングルトン（←これやらないとプレイヤーが死んだときに復活できない）
            SingletonMonoBehaviour<PlayingManager>.Inst.Room = this;
        }
        private void Start()
        {
            // Captured only here; enemies is null before Start, and enemies spawned later are not
            // added.
            enemies = new List<Enemy>(FindObjectsByType<Enemy>(FindObjectsSortMode.None));
            //敵も死んでいないはずだからカットシーン用TimelineTriggerを有効になるはず
            if (isBattleStart)
            {
                KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomStart));
            }
        }



        //デバッグで敵が配置された状態でスタートするとき用
        public override List<Enemy> GetEnemies(bool excludeDead = false)
        {
            if (excludeDead)
            {
                // Copy so that dropping dead enemies leaves the cache intact; the other branch
                // returns the cached list itself.
                List<Enemy> l = new List<Enemy>(enemies);
                l.RemoveAll(e => e.IsDead());
                return l;
            }
            else
            {
                return enemies;
            }
        }


    }
}
