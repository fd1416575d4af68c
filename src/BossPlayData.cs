/*
 * Records which bosses the player has met and beaten as two bit sets, with two bits per stage. Bit
 * stageNo*2 is the normal boss and bit stageNo*2+1 is the strong variant. The Add methods OR in
 * the bit for the current stage, and IsMeetBoss and IsBeatBoss accept either bit of a stage.
 * Mid-bosses use bits from 20 upward, indexed by their id.
 */
using System;
using UnityEngine;

namespace Alvimex
{
    [Serializable]
    public class BossPlayData
    {
        public BossFlags meet;
        public BossFlags beat;

        private BossFlags GetBossFlag()
        {
            if (PlayingManager.Inst.IsVSShopChanRoom())
            {
                return BossFlags.Kani2;
            }
            // Example: stage 2 with a strong boss gives 1 << (2*2+1) = 32. The shop room case
            // skips this formula and returns a fixed flag.
            return (BossFlags)(1 << (SingletonMonoBehaviour<GameManager>.Inst.StageNo * 2 + (StageStatus.Current.IsStrongBoss() ? 1 : 0)));
        }

        public int GetMeetBossCount()
        {
            var result = 0;
            // The bound is inclusive, so stages 0 through maxStage (six stages) are counted.
            for (var i = 0; i <= Consts.maxStage; i++)
            {
                if (IsMeetBoss(i))
                {
                    result++;
                }
            }
            return result;
        }

        public bool IsMeetBoss(int stageNo)
        {
            var offset = stageNo * 2;
            // A stage counts as met if either its normal bit or its strong bit is set.
            return meet.HasFlag((BossFlags)(1 << (offset))) || meet.HasFlag((BossFlags)(1 << (offset+1)));
        }

        public bool IsBeatBoss(int stageNo)
        {
            var offset = stageNo * 2;
            return beat.HasFlag((BossFlags)(1 << (offset))) || beat.HasFlag((BossFlags)(1 << (offset+1)));
        }

        public void AddBossMeetFlag()
        {
            meet = meet | GetBossFlag();
        }

        public void AddBossBeatFlag()
        {
            beat = beat | GetBossFlag();
        }

        public void AddMidBossMeetFlag(MidBossId id)
        {
            // + binds tighter than <<, so this shifts by id + 20, the same offset as
            // Consts.midBossIndex, above the stage bits.
            meet = (BossFlags)((int)meet | 1 << (int)id + 20);
        }
        
        public void AddMidBossBeatFlag(MidBossId id)
        {
            beat = (BossFlags)((int)beat | 1 << (int)id + 20);
        }
    }
}
