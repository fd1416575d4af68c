/*
 * Runs a combat room. On the first entry it spawns enemies through an EnemySpawner, closes the
 * entrance once the player finishes moving in, and listens on KdSubject for target death events.
 * When the spawner reports every enemy dead, the spawner is dropped and the obstacles are told.
 * Half a second later the battle finishes: the entrance reopens, a BattleRoomEnd system event is
 * broadcast and a reward box may drop. A room that spawns nothing finishes the same way after half
 * a second.
 */
using UnityEngine;

namespace Alvimex
{
    public class BattleRoom : StageRoom
        , IObserver<TargetEventData>
    {
        /// <summary>
        /// Target number of enemies. SpawnEnemy adds addEnemyCount to it, then subtracts the
        /// enemies the spawner already holds, such as designated ones.
        /// </summary>
        [SerializeField] private int enemyCount;
        [SerializeField] private Enemy[] designatedEnemies;
        [SerializeField] private EnemyTypes disableEnemyTypes;
        [SerializeField] protected ObstacleSpawner obstacleSpawner;
        public EnterAimType enterAimType;
        protected EnemySpawner spawner;

        /// <summary>
        /// Set by StartBattle and cleared by OnAllDead; while it is set, finishing a player move
        /// closes the entrance.
        /// </summary>
        protected bool inCombat;
        /// <summary>
        /// Added to enemyCount when SpawnEnemy sizes the wave; this class only reads it.
        /// </summary>
        protected int addEnemyCount;

        /// <summary>
        /// スポナー作成は先にしないと指定スポーン出来ない
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            MakeSpawner();
        }

        /// <summary>
        /// Builds the spawner only when none exists, so Awake and AddDesignatedEnemy can run in
        /// either order. After OnAllDead has nulled it, a later call builds a fresh one.
        /// </summary>
        private void MakeSpawner()
        {
            if (spawner != null)
            {
                return;
            }
            var distinace = GetSpawnMinDistance();
            spawner = new EnemySpawner(SingletonMonoBehaviour<PlayingManager>.Inst.NavMeshPath, distinace, designatedEnemies, disableEnemyTypes);
        }

        /// <summary>
        /// Takes the larger of maxCorner.x and maxCorner.z and clamps it to 10–15. For example, (8,
        /// 0, 12) gives 12, (20, 0, 5) gives 15 and (6, 0, 4) gives 10. It runs from Awake, so
        /// bounds changed later don't affect it.
        /// </summary>
        protected virtual float GetSpawnMinDistance()
        {
            return Mathf.Clamp(Mathf.Max(maxCorner.x, maxCorner.z), 10f, 15f);
        }

        public override void Init(RoomData roomData, EntranceAsset entranceAsset)
        {
            SpawnObstacles();
            base.Init(roomData, entranceAsset);
        }

        protected virtual void SpawnObstacles()
        {
            if (obstacleSpawner != null)
            {
                obstacleSpawner.Spawn();
            }
        }

        protected override void Enter()
        {
            // Only the first visit starts a battle; a revisited room goes straight to base.Enter.
            if (!roomData.isEntered)
            {
                StartBattle();
            }

            base.Enter();
        }

        protected override void OnEndPlayerMove()
        {
            base.OnEndPlayerMove();
            if (inCombat)
            {
                CloseEntrance();
            }
        }


        protected virtual void StartBattle()
        {
            inCombat = true;
            SpawnEnemy();
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomStart));
        }

        protected virtual void SpawnEnemy()
        {
            // Enemies already held count toward the total: enemyCount 5, addEnemyCount 1 and 2
            // designated enemies give 4. A pending stage increase is consumed first and blocks any
            // pending reduction, so at most one of the two counters drops per wave.
            int count = enemyCount + addEnemyCount - spawner.enemies.Count;
            if (StageStatus.Current.enemyIncreaseCount > 0)
            {
                StageStatus.Current.enemyIncreaseCount--;
                count++;
            }
            else if (StageStatus.Current.enemyReduceCount > 0)
            {
                StageStatus.Current.enemyReduceCount--;
                count--;
            }

            // Easy mode removes one more enemy and keeps the result within 0–8, so 4 becomes 3 and
            // 12 becomes 8. Outside easy mode a negative count simply spawns nothing.
            if (SingletonMonoBehaviour<GameManager>.Inst.IsEasy())
            {
                count = Mathf.Clamp(count - 1, 0, 8);
            }
            
            for (int i = 0; i < count; i++)
            {
                spawner.Spawn(transform, center, SingletonMonoBehaviour<PlayingManager>.Inst.EnemySO);
            }

            // With no enemies there will be no death event, so the finish is scheduled here
            // instead.
            if (spawner.enemies.Count == 0)
            {
                this.InvokeDelayTime(0.5f, FinishBattle);
            }
        }

        /// <summary>
        /// Reached from both the empty-room path and OnAllDead. The end event goes out at once; the
        /// entrance opens half a second later.
        /// </summary>
        public virtual void FinishBattle()
        {
            this.InvokeDelayTime(0.5f, OpenEntrance);
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.BattleRoomEnd));

            MakeReward();
        }

        protected virtual void MakeReward()
        {
            // The money draw uses a separate rate in easy mode.
            int moneyRate =
                SingletonMonoBehaviour<GameManager>.Inst.IsEasy() ? Consts.treasureMoneyRateEasy : Consts.treasureMoneyRate;
            // Room type decides first: a skill room drops a skill box and a gun room a gun box, or
            // an Hp1 box under the knife-only challenge. Other rooms run Lottery1000 draws in the
            // order Hp1, Hp2, Skill, Gun, Money, and each draw happens only if all earlier ones
            // failed, so at most one box drops, possibly none.
            if (roomData != null && roomData.type == RoomType.Skill)
            {
                SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Skill);
            }
            else if (roomData != null && roomData.type == RoomType.Gun)
            {
                if (Challenge.IsKnifeOnly())
                {
                    SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Hp1);
                }
                else
                {
                    SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Gun);
                }
            }
            else if (Utils.Lottery1000(Consts.treasureHp1Rate))
            {
                SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Hp1);
            }
            else if (Utils.Lottery1000(Consts.treasureHp2Rate))
            {
                SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Hp2);
            }
            else if (Utils.Lottery1000(Consts.treasureSkillRate))
            {
                SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Skill);
            }
            else if (Utils.Lottery1000(Consts.treasureGunRate))
            {
                SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Gun);
            }
            else if (Utils.Lottery1000(moneyRate))
            {
                SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(center, TreasureType.Money);
            }

        }

        public void OnTrigger(TargetEventData eventData)
        {
            // Every target death rechecks the whole spawner. Only the death that leaves no enemy
            // alive calls OnAllDead, and that enemy is passed along.
            if (eventData.eventType == TargetEventTypes.Dead && IsAllDead())
            {
                OnAllDead((Enemy)eventData.data);
            }
        }

        protected virtual void OnAllDead(Enemy lastEnemy)
        {
            // Combat is cleared before FinishBattle's delay, so a player move in that window no
            // longer closes the entrance.
            inCombat = false;
            spawner.OnAllDead();
            spawner = null; // マイフレーム全滅チェックを1回にするため
            if (obstacleSpawner != null)
            {
                obstacleSpawner.OnAllDead();
            }

            this.InvokeDelayTime(0.5f, () =>
            {
                FinishBattle();
            });
        }
        
        /// <summary>
        /// Can be called before Awake, because MakeSpawner creates the spawner on demand.
        /// </summary>
        public void AddDesignatedEnemy(Enemy e)
        {
            MakeSpawner();
            spawner.AddDesignatedEnemy(e);
        }

        /// <summary>
        /// Does nothing after the battle, since OnAllDead drops the spawner. Otherwise it kills
        /// only enemies that are active and not already dead.
        /// </summary>
        public override void KillEnemy()
        {
            if (spawner == null)
            {
                return;
            }

            foreach (var spawnerEnemy in spawner.enemies)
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

        /// <summary>
        /// Returns null whenever there is no spawner, including after the battle, so callers must
        /// handle null. With excludeDead false it returns the spawner's own enemies list object.
        /// </summary>
        public override System.Collections.Generic.List<Enemy> GetEnemies(bool excludeDead)
        {
            if (spawner == null)
            {
                return null;
            }

            if (excludeDead)
            {
                return spawner.GetAliveEnemies();
            }
            else
            {
                return spawner.enemies;
            }
        }

        protected virtual bool IsAllDead()
        {
            return spawner.IsAllDead();
        }

        /// <summary>
        /// Registers so that OnTrigger receives death events; OnDisable undoes it.
        /// </summary>
        protected virtual void OnEnable()
        {
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener(this);
        }
    }
}
