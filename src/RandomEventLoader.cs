/*
 * Picks one random event from the configured list. The list is loaded from an asset in the static
 * constructor, and GetRandom keeps only events that pass IsConditionOK before choosing. An event
 * is dropped if it already happened this stage, if it lies outside the stage progress range, or if
 * it fails a per-event or challenge check.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvimex
{
    [System.Serializable]
    public class RandomEvent
    {
        public RandomEventIds id;
        /// <summary>
        /// levelMin and levelMax are inclusive bounds on stage progress: an event is a candidate
        /// only while levelMin &lt;= progress &lt;= levelMax.
        /// </summary>
        public int levelMin;
        public int levelMax;
    }

    public static class RandomEventLoader
    {
        public static RandomEvent[] events;

        static RandomEventLoader()
        {
            events = AssetManager.Get<RandomEventScriptableObject>("RandomEventScriptableObject").events;
        }

        public static RandomEvent GetRandom()
        {
            var candidate = new List<RandomEvent>(events.Length);
            foreach (var e in events)
            {
                // 選定条件に当てはまらないイベントを除く
                if (IsConditionOK(e))
                    candidate.Add(e);
            }
            return candidate.PickRandom();
        }

        public static bool IsConditionOK(RandomEvent e)
        {
            // 一度発生したイベントは除く
            if (IsAlreadyMet(e))
                return false;

            // レベル条件に当てはまらないイベントは除く
            if (IsLevelSatisfy(e))
                return false;

            if (e.id == RandomEventIds.BetAllMoney)
            {
                // BetAllMoney needs at least 10 money, so 9 money removes it from the candidates.
                if (PlayerStatus.Current.Money < 10) return false;
            }
            if (e.id == RandomEventIds.SkillSelectByMoney)
            {
                if (SkillLoader.GetRemainSkillCount() < 3) return false;  //スキル3つ未満なら表れない
            }
            if (e.id == RandomEventIds.Trial)
            {
                if (StageStatus.Current.IsArena()) return false;
            }
            // Under the knife-only challenge, the gun events and EnemyIncBonus are dropped.
            if (Challenge.IsKnifeOnly())
            {
                if (e.id == RandomEventIds.GunRevive
                    || e.id == RandomEventIds.HeartGunGet || e.id == RandomEventIds.EnemyIncBonus)
                    return false;
            }
            if (Challenge.IsNoChoco() && e.id == RandomEventIds.LuckOrHp)
                return false;

            return true;
        }

        public static bool IsAlreadyMet(RandomEvent e)
        {
            // EventRoboko combines chosen ids with |, so this tests the event's bit in the stage's
            // accumulated set.
            return StageStatus.Current.occuredEventIds.HasFlag(e.id);
        }

        public static bool IsLevelSatisfy(RandomEvent e)
        {
            var progress = StageStatus.Current.stageProgress;
            // Returns true when the event is out of range, and IsConditionOK drops the event in
            // that case; e.g. levelMin 1, levelMax 3, progress 4 gives true.
            return e.levelMin > progress || e.levelMax < progress;
        }

        public static RandomEvent GetEventForDebug(RandomEventIds id)
        {
            // Returns null when no event has this id, and it checks none of the selection
            // conditions.
            return events.FirstOrDefault(e => e.id == id);
        }
    }
}
