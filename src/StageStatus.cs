/*
 * Serializable per-run state kept inside save data, reached through Current. stageProgress drives
 * the boss, arena and control-area checks and the experience amounts. eventOccurPercent adapts
 * between calls to TryEventRoomExist. ReflectSaveData copies run results into game-wide data and
 * records a clear only when all six boss entries are true.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Alvimex
{
    [Serializable]
    public class StageStatus
    {
        // データ保存用
        public bool[] beatBosses = new bool[6];     // 戦ったボスと大事件
        /// <summary>
        /// Starting chance for the event room, adjusted by TryEventRoomExist.
        /// </summary>
        public int eventOccurPercent = Consts.eventPercent;
        
        public RandomEventIds occuredEventIds;
        public int stageProgress;

        public int enemyReduceCount;
        public int enemyIncreaseCount;
        public int luckUpCount;

        public bool expBonusHpPlusBossTreasure;

        public bool isShopChanDead;

        public bool isEventRobokoDead;
        public bool isPreviousShopChanDead;

        public int shopLetterReadCount;
        public int shopchanPayMoney;

        /// <summary>
        /// Cap for PlayTime; after the ×1000 in ReflectSaveData, this caps a recorded time at
        /// 36000000.
        /// </summary>
        readonly int maxTime = 36000;
        double playTime;
        public double PlayTime
        {
            get { return playTime; }
            set
            {
                playTime = value;
                if (playTime > maxTime)
                {
                    playTime = maxTime;
                }
            }
        }


        public static StageStatus Current => SaveManager.Inst.Game.stageStatus;

        // ボスが厳しいところか
        public bool IsStrongBoss()
        {
            int s = stageProgress;

            // Progress 3 or 4, or a strong virtual battle, always counts as strong.
            if (s == 3 || s == 4 || SingletonMonoBehaviour<GameManager>.Inst.VirtualBossBattleType == VirtualBossBattleType.Strong)
            {
                return true;
            }

            // Otherwise the challenge setting makes bosses strong, except in virtual battles and
            // at the first and final stage.
            if (Challenge.IsBossStrong() 
                && !SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle()
                && s != 0
                && s != Consts.maxStage)
            {
                return true;
            }

            return false;
        }

        // 次が最後のボスか
        public bool IsNextLastBoss()
        {
            return stageProgress == Consts.maxStage;
        }

        // 次がアリーナか
        public bool IsArena()
        {
            return stageProgress == 2;
        }

        // 次がコントロールエリアか
        public bool IsControlArea()
        {
            return stageProgress == 4;
        }

        public void AddExp()
        {
            // Virtual boss battles award no experience.
            if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle())
            {
                return;
            }

            // Scales with progress: progress 2 gives 3.
            var exp = stageProgress + 1;
            SaveManager.Inst.Game.StockedExp += exp;
        }

        public void AddBossExp()
        {
            if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle())
            {
                return;
            }

            // For example, progress 2 gives (2 + 1) × 20 = 60.
            var exp = (stageProgress + 1) * 20;
            SaveManager.Inst.Game.StockedExp += exp;
        }

        public void AddMidBossExp()
        {
            if (SingletonMonoBehaviour<GameManager>.Inst.IsVirtualBossBattle())
            {
                return;
            }

            var exp = 25;
            SaveManager.Inst.Game.StockedExp += exp;
        }

        public bool TryEventRoomExist()
        {
            // Before the talk has happened, the room exists only on stage 0, and the chance is
            // left unchanged.
            if (!SaveManager.Inst.Game.hasTalkedEventRoboko)
            {
                return SingletonMonoBehaviour<GameManager>.Inst.StageNo == 0;
            }

            // A dead event character or a failed roll raises the chance by 25 for the next call.
            if (isEventRobokoDead || !Utils.Lottery(eventOccurPercent))
            {
                eventOccurPercent += 25;
                return false;
            }

            // A success lowers the chance by 25; for example, 25 drops to 0 and is then set to 5,
            // and only an exact 0 is bumped.
            eventOccurPercent -= 25;

            if (eventOccurPercent == 0)
            {
                eventOccurPercent = 5;
            }

            return true;
        }

        public void ReflectSaveData()
        {
            // Copied before the early return, so it is saved whether or not the run was a clear.
            SaveManager.Inst.Game.isPreviousShopChanDead = isShopChanDead;

            GameData game = SaveManager.Inst.Game;

            if (beatBosses.Any(b => !b)) { return; }

            int time = (int)(PlayTime * 1000);
            int d = (int)game.difficulty;
            SaveManager.Inst.Game.clearNums[d]++;

            // The count is capped at 999.
            if (SaveManager.Inst.Game.clearNums[d] > 999)
            {
                SaveManager.Inst.Game.clearNums[d] = 999;
            }

            // Zero means no record yet, so any time replaces it; otherwise only a faster time
            // does.
            if (game.clearTimes[d] == 0 || time < game.clearTimes[d])
            {
                game.clearTimes[d] = time;
            }
        }

    }
}
