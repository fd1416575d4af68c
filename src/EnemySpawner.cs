/*
 * Tracks the enemies of one room and spawns random ones from an EnemyScriptableObject. Each Spawn
 * call makes up to 100 attempts. An attempt draws a spawn entry and skips it if its type is
 * disabled or has reached maxSpawn. It then picks a position and keeps it only if that spot is far
 * enough from the player and from living enemies and has a complete NavMesh path to the centre.
 * Per-type counts include designated enemies, and the one NavMeshPath passed in is reused for
 * every path check.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

namespace Alvimex
{
    public class EnemySpawner
    {
        public bool DisabledMaxSpawn { get; set; }

        /// <summary>
        /// When set, entries come from GetRobokoRandom, and each spawned enemy is cast to Roboko
        /// and given the Elite level.
        /// </summary>
        public bool isOnlyStrongRoboko;

        public List<Enemy> enemies = new List<Enemy>(5);
        /// <summary>
        /// Number of enemies added so far for each type, compared against each entry's maxSpawn.
        /// </summary>
        private Dictionary<EnemyTypes, int> spawnCount = new Dictionary<EnemyTypes, int>(5);
        private List<Enemy> aliveEnemies = new List<Enemy>(5);
        private readonly float spawnDistanceToPlayerOffset = 3f;
        private readonly float spawnDistanceToEnemy = 4f;
        private readonly float spawnRandomPosOffset = 2f;

        private NavMeshPath path;
        private EnemyTypes disableTypes;
        private float spawnDistanceToPlayer;

        public EnemySpawner(NavMeshPath path, float spawnDistanceToPlayer,
            Enemy[] designateds = null, EnemyTypes disableTypes = EnemyTypes.None)
        {
            this.path = path;
            // Example: a distance of 5 becomes a minimum of 8 units from the player.
            this.spawnDistanceToPlayer = spawnDistanceToPlayer +
                spawnDistanceToPlayerOffset;
            this.disableTypes = disableTypes;

            if (designateds != null)
            {
                foreach (Enemy e in designateds)
                {
                    AddDesignatedEnemy(e);
                }
            }
        }

        public void AddDesignatedEnemy(Enemy enemy)
        {
            if (!spawnCount.ContainsKey(enemy.enemyType))
            {
                spawnCount[enemy.enemyType] = 0;
            }
            spawnCount[enemy.enemyType]++;
            enemies.Add(enemy);
        }

        public Enemy Spawn(Transform parent, Vector3 center, EnemyScriptableObject enemySO)
        {
            for (int i = 0; i < 100; i++)
            {

                EnemySpawnInfo info;
                if (isOnlyStrongRoboko)
                {
                    info = enemySO.GetRobokoRandom();
                }
                else
                {
                    info = enemySO.GetRandom();
                }


                // disableTypes works as a bit mask; any shared bit rejects the entry and starts a
                // new attempt.
                if ((info.enemy.enemyType & disableTypes) != 0)
                {
                    continue;
                }

                if (!spawnCount.ContainsKey(info.enemy.enemyType))
                {
                    spawnCount[info.enemy.enemyType] = 0;
                }

                // Example: with maxSpawn 2 and one designated enemy of that type, only one more
                // can spawn unless DisabledMaxSpawn is set.
                if (!DisabledMaxSpawn && spawnCount[info.enemy.enemyType] >= info.maxSpawn)
                {
                    continue;
                }

                if (!GetSpawnPos(info, center, out Vector3 pos))
                {
                    continue;
                }

                if (!CanSpawnByPos(info, center, pos))
                {
                    continue;
                }

                Enemy enemy = UnityEngine.Object.Instantiate(info.enemy,
                    pos, Quaternion.identity, parent);

                if (isOnlyStrongRoboko)
                {
                    ((Roboko)enemy).DesignatedRobokoLevel = RobokoLevels.Elite;
                }

                // The count is tracked per enemy type, so designated enemies share it.
                spawnCount[info.enemy.enemyType]++;
                enemies.Add(enemy);

                return enemy;
            }
            // All 100 attempts failed, so the caller gets null.
            Debug.Log("SPAWN FAILED");
            return null;
        }

        private bool GetSpawnPos(EnemySpawnInfo info, Vector3 center, out Vector3 pos)
        {
            pos = Vector3.zero;

            // Centre spawns use the nearest NavMesh point within 10 units of center. Near-centre
            // spawns sample around center plus a GetInsideUnitCircle offset scaled by 6. Both fail
            // when no point is found; the room position case never fails here.
            if (info.isCenterSpawn)
            {
                if (NavMesh.SamplePosition(center, out NavMeshHit hit, 10f, NavMesh.AllAreas))
                {
                    pos = hit.position;
                }
                else
                {
                    return false;
                }

            }
            else if (info.isNearCenterSpawn)
            {
                if (NavMesh.SamplePosition(center +
                    Utils.GetInsideUnitCircle() * 6f, out NavMeshHit hit, 10f, NavMesh.AllAreas))
                {
                    pos = hit.position;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                pos = SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetRandomRoomPos(
                        spawnRandomPosOffset + info.addSpawnOffset);
            }


            return true;
        }

        private bool CanSpawnByPos(EnemySpawnInfo info, Vector3 center, Vector3 pos)
        {
            Vector3 playerPos = SingletonMonoBehaviour<PlayingManager>.Inst.Player.
                transform.position;

            // Centre spawns are exempt from the player distance rule.
            if (!info.isCenterSpawn &&
                Vector3.Distance(playerPos, pos) < spawnDistanceToPlayer)
            {
                return false;
            }

            if (!IsSatisfyEnemyDistance(pos))
            {
                return false;
            }

            // Overwrites the shared path. The spot must reach center along a complete path, so
            // partial paths are rejected as well as failed ones.
            if (!NavMesh.CalculatePath(pos, center, NavMesh.AllAreas, path))
            {
                return false;
            }

            if (path.status != NavMeshPathStatus.PathComplete)
            {
                return false;
            }

            return true;
        }

        private bool IsSatisfyEnemyDistance(Vector3 pos)
        {
            // Dead enemies are ignored; any living one within 4 units blocks the spot.
            foreach (Enemy enemy in enemies)
            {
                if (enemy.IsDead())
                {
                    continue;
                }

                if (Vector3.Distance(enemy.transform.position, pos) < spawnDistanceToEnemy)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the same reused list every time, so its contents change on the next call.
        /// Inactive enemies are left out.
        /// </summary>
        public List<Enemy> GetAliveEnemies()
        {
            aliveEnemies.Clear();

            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].gameObject.activeSelf && !enemies[i].IsDead())
                {
                    aliveEnemies.Add(enemies[i]);
                }
            }

            return aliveEnemies;
        }

        /// <summary>
        /// Returns true for an empty list. An inactive enemy that is not dead keeps this false.
        /// </summary>
        public bool IsAllDead()
        {
            foreach (Enemy enemy in enemies)
            {
                if (!enemy.IsDead())
                {
                    return false;
                }
            }

            return true;
        }

        public void OnAllDead()
        {
            foreach (Enemy enemy in enemies)
            {
                enemy.DisableNavmeshObstacle();
            }
        }
    }
}
