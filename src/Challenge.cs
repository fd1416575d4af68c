/*
 * Static helpers that read the challenge flags in the save data and decide whether each challenge
 * rule applies right now. Each rule check is true only when its flag is set and the game is not in
 * the home area, so home is never affected. OnClearGame keeps the best difficulty cleared for the
 * active challenge value. It unlocks the challenge achievement once every enum value has a nonzero
 * recorded difficulty.
 */
using System;
namespace Alvimex
{
    /// <summary>
    /// チャレンジモードのヘルパークラスです。
    /// </summary>
    public static class Challenge
    {
        public static bool IsMode(Challenges mode)
        {
            // Challenges is treated as a flag set, so a nonzero AND means the requested bit is
            // set.
            return (SaveManager.Inst.Game.challenge & mode) != 0;
        }

        public static bool IsBossStrong()
        {
            if (IsMode(Challenges.BossStrong) == false)
            {
                return false;
            }
            
            return SingletonMonoBehaviour<GameManager>.Inst.IsHome() == false;
        }

        public static bool IsKnifeOnly()
        {
            if (IsMode(Challenges.KnifeOnly) == false)
            {
                return false;
            }
            
            return SingletonMonoBehaviour<GameManager>.Inst.IsHome() == false;
        }

        public static bool IsNoChoco()
        {
            if (IsMode(Challenges.NoChoco) == false)
            {
                return false;
            }
            
            return SingletonMonoBehaviour<GameManager>.Inst.IsHome() == false;
        }
        
        public static bool IsDashDisabled()
        {
            if (IsMode(Challenges.DashDisabled) == false)
            {
                return false;
            }
            
            return SingletonMonoBehaviour<GameManager>.Inst.IsHome() == false;
        }

        public static bool IsChallengeOn()
        {
            return SaveManager.Inst.Game.challenge != 0;
        }
        
        public static int GetCurrentChallengeNo()
        {
            // Turns a single set bit into a 1-based number: a challenge value of 4 gives log2(4) =
            // 2, plus 1 = 3. With several bits set, the truncation follows the highest one.
            return (int)Math.Log((int)SaveManager.Inst.Game.challenge, 2)+1;
        }

        /// <summary>
        /// すべてのチャレンジモードを通常以上でクリアしてるかを返す
        /// </summary>
        /// <returns></returns>
        private static bool IsAllChallengeClearOverNormal()
        {
            // Walks every value declared in the enum, and fails on either a missing key or a
            // recorded difficulty of 0.
            foreach (Challenges item in Enum.GetValues(typeof(Challenges)))
            {
                if (SaveManager.Inst.Game.clearChallenges.ContainsKey((int)item) == false)
                {
                    return false;
                }
                if (SaveManager.Inst.Game.clearChallenges[(int)item] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static void OnClearGame()
        {
            if (IsChallengeOn() == false)
            {
                return;
            }

            // The raw flag value, not the 1-based number, is the dictionary key, matching the cast
            // used in IsAllChallengeClearOverNormal.
            var challengeType = (int)SaveManager.Inst.Game.challenge;
            var difficulty = (int)SaveManager.Inst.Game.difficulty;
            // The stored difficulty only rises: a first clear inserts it, and a later clear at a
            // lower difficulty leaves the higher record in place.
            if (SaveManager.Inst.Game.clearChallenges.ContainsKey(challengeType) == false
                || SaveManager.Inst.Game.clearChallenges[challengeType] < difficulty)
            {
                // オーバーライディング
                SaveManager.Inst.Game.clearChallenges[challengeType] = difficulty;
            }

            // Checked after the record is updated, so the clear that completes the set unlocks the
            // achievement at once.
            if (IsAllChallengeClearOverNormal())
            {
                SingletonMonoBehaviour<AchievementManager>.Inst.UnlockAchievement(Achievements.ChallengeClear);
            }
        }
    }
}
