/*
 * Runs an event room. Entering notifies its EventRoboko and switches to the room's own music clip.
 * Leaving restores the stage music unless the next room is a shop. Its enemies come from a Spawner
 * assigned from outside, and KillEnemy and GetEnemies use it the way BattleRoom uses its own
 * spawner.
 */
using Alvimex.RandomEvents;
using UnityEngine;

namespace Alvimex
{
    public class EventRoom : StageRoom
    {
        [SerializeField] private EventRoboko eventRoboko;
        [SerializeField] private AudioClip clip;

        /// <summary>
        /// Stays null until it is assigned; while it is null, KillEnemy does nothing and GetEnemies
        /// returns null.
        /// </summary>
        public EnemySpawner Spawner { get; set; }
        
        protected override void Enter()
        {
            eventRoboko.OnEnterRoom();
            SingletonMonoBehaviour<SoundManager>.Inst.ReserveBGMTime();
            SingletonMonoBehaviour<SoundManager>.Inst.PlayBGM(clip);
            base.Enter();
        }

        public override void KillEnemy()
        {
            if (Spawner == null)
            {
                return;
            }

            foreach (var spawnerEnemy in Spawner.enemies)
            {
                if (spawnerEnemy.gameObject.activeSelf)
                {
                    if (!spawnerEnemy.IsDead())
                    {
                        spawnerEnemy.Kill();
                    }
                }
            }
        }

        public override System.Collections.Generic.List<Enemy> GetEnemies(bool excludeDead)
        {
            if (Spawner == null)
            {
                return null;
            }

            if (excludeDead)
            {
                return Spawner.GetAliveEnemies();
            }
            else
            {
                return Spawner.enemies;
            }
        }

        public override void Exit(RoomData nextRoom)
        {
            base.Exit(nextRoom);
            SingletonMonoBehaviour<SoundManager>.Inst.ReserveBGMTime();
            // A null next room also restores the stage music.
            if (nextRoom == null || nextRoom.type != RoomType.Shop)
            {
                SingletonMonoBehaviour<PlayingManager>.Inst.PlayBGM();
            }
        }
    }
}
