/*
 * On Awake, activates one randomly picked enemy from the list and registers it with the room,
 * unless the game is on easy and isEasyDisable is set.
 */
using UnityEngine;

namespace Alvimex
{
    public class DesignatedEnemies : MonoBehaviour
    {
        [SerializeField]
        private Enemy[] enemies = null;
        [SerializeField]
        private BattleRoom room = null;
        [SerializeField]
        private bool isEasyDisable;



        void Awake()
        {
            if (SingletonMonoBehaviour<GameManager>.Inst.IsEasy() &&
                isEasyDisable)
            {
                return;
            }
            Enemy enemy = enemies.PickRandom();
            enemy.gameObject.SetActive(true);
            room.AddDesignatedEnemy(enemy);
        }
    }
}
