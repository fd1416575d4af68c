/*
 * Save data for one profile, holding clamped counters for experience, play count and play time. It
 * also keeps progress flags, discovery dictionaries, challenge clears and the current run's player
 * and stage status. Validate creates containers that can be null after loading, and Reset drops
 * the current run. GetLevel and IsExpMax turn total experience into a level by walking
 * Consts.levelExps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alvimex
{
    /// <summary>
    /// ゲームデータです
    /// </summary>
    [Serializable]
    public class GameData
    {
        private readonly int maxTime = 3596400; // 999*3600

        // セーブになるもの================

        private int exp;
        private int stockedExp;
        private int playCount;
        private double playTime;
        public PlayerStatus playerStatus; // プレイヤーのデータ
        public StageStatus stageStatus; // ステージのデータ

        public BossPlayData bossPlayData = new BossPlayData();

        // チャレンジモードで何番をクリアしたか
        // キー・・・チャレンジモードの番号
        // バリュー・・・クリアした難易度
        public Dictionary<int, int> clearChallenges;

        // クリア難易度
        public Difficulty difficulty = Difficulty.Normal;

        // クリアしたか==============
        public int[] clearTimes = new int[3];

        // 銃を拾ったか=============
        public Dictionary<int, bool> findGuns = new(36);

        // スキルを拾ったか
        public Dictionary<int, bool> findSkills = new(36);

        // クリアした回数
        public int[] clearNums = new int[3];

        // チャレンジモードが現在有効かどうか
        public Challenges challenge;

        // セーブファイルを作成済みかどうか（タイトルにおいて使用）
        public bool saveCreated;

        // ジャンプマップを使用したかどうか
        public bool hasJumpedMap;

        // VRバトルを再生したかどうか
        public bool hasPlayedVRBattle;

        // VRバトル動画を使用した際に確認を行ったかどうか
        public bool hasCheckVRUse;
        
        public bool hasCheckedChallenge;
        
        // VR実績用スキルを使用したかどうか
        public Dictionary<int, bool> useVRSkills = new(36);
        
        // VR実績用ガンを使用したかどうか
        public Dictionary<int, bool> useVRGuns = new(36);
        
        public bool isPreviousShopChanDead;
        
        public bool hasTalkedEventRoboko;

        public int Exp
        {
            get => exp;
            // Clamped to 0 through 10000 on every set. The whole levelExps table sums to 3720, so
            // the cap sits above the maximum level.
            set => exp = Mathf.Clamp(value, 0, 10000);
        }
        
        public int StockedExp
        {
            get => stockedExp;
            set => stockedExp = Mathf.Clamp(value, 0, 10000);
        }

        public int PlayCount
        {
            get => playCount;
            set => playCount = Mathf.Clamp(value, 0, 99999);
        }

        public double PlayTime
        {
            get => playTime;
            set
            {
                // Values above maxTime are cut down to it; negative values are stored as given.
                playTime = value;

                if (playTime > maxTime)
                {
                    playTime = maxTime;
                }
            }
        }
        // セーブになるもの================
        
        public GameData()
        {
            // In a fresh save, entry 1 starts marked as used.
            useVRGuns[1] = true; // マズル
        }

        public void Validate()
        {
            if (clearNums == null)
            {
                clearNums = new int[3];
            }
            // clearChallenges has no field initializer, so it is created here while still null.
            MakeChallenge();
        }

        public void Reset()
        {
            playerStatus = null;
            stageStatus = null;
        }

        public bool IsContinue()
        {
            // A run counts as continuable only when stage status exists and some stage progress
            // was made.
            return stageStatus != null && stageStatus.stageProgress > 0;
        }

        public bool IsExpMax()
        {
            var sum = 0;
            // The total is 3720 with the current table.
            foreach (var exp in Consts.levelExps)
            {
                sum += exp;
            }

            return Exp >= sum;
        }

        /// <summary>
        /// Counts how many cumulative thresholds Exp has passed. With Exp 130, the totals 50 and
        /// 120 are reached but 220 is not, so the level is 2. At 3720 or more, the loop runs out
        /// and returns 10.
        /// </summary>
        public int GetLevel()
        {
            var exp = 0;
            int i;
            for (i = 0; i < Consts.levelExps.Length; i++)
            {
                exp += Consts.levelExps[i];
                if (exp > Exp)
                {
                    return i;
                }
            }

            return i;
        }

        public int ClearDifficulty()
        {
            // The highest index with a positive clear time wins, and -1 means no difficulty was
            // cleared.
            for (var i = 2; i >= 0; i--)
            {
                if (clearTimes[i] > 0)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool IsClear()
        {
            return ClearDifficulty() != -1;
        }
        
        private void MakeChallenge()
        {
            if (clearChallenges != null)
            {
                return;
            }

            clearChallenges = new Dictionary<int, int>(4);
        }
    }
}
