/*
 * Fills max+1 slots, each with three ArenaIds, in the slot order given by
 * Utils.MakeRandomIntArray. Fixed sets are placed first with minimum slot indexes. The boss set
 * goes at the last index, the shop set at or after the middle, and the event set at or after slot
 * 1. Skill, gun and an optional extra set follow. Random stat-up and penalty pairs come next, and
 * any slot still empty gets a plain Normal set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Alvimex {
	public class ArenaSet {
		public ArenaIds[][] setList;
		private int[] emptyIndexes;

		public ArenaSet(int max, bool includeRandomEvent) {
			// After this increment, max - 1 is the last index, which the boss set asks for as its
			// minimum.
			max++;
			setList = new ArenaIds[max][];
			emptyIndexes = Utils.MakeRandomIntArray(max);
			AddSet(new[]{ArenaIds.Boss, ArenaIds.None, ArenaIds.None}, max - 1);

			//選択エリア
			if (!StageStatus.Current.isShopChanDead)
				AddSet(new[]{ArenaIds.Shop, GetRandomHp(), GetRandomMoney()}, max / 2);
			if (includeRandomEvent) 
				AddSet(new[]{ArenaIds.RandomEvent, GetRandomHp(), GetRandomMoney()}, 1);
			AddSet(new[]{ArenaIds.Skill, ArenaIds.SkillHigh, ArenaIds.SkillLow});
			if (!Challenge.IsKnifeOnly())
				AddSet(new[]{ArenaIds.Gun, ArenaIds.GunHigh, ArenaIds.GunLow});
			if (Utils.Lottery(10))
				AddSet(new[]{ArenaIds.None, GetRandomHp(), GetRandomMoney()});

			//ランダムエリア
			List<ArenaIds[]> randomSet = new List<ArenaIds[]>(10);
			SetPositiveRandom(randomSet);
			SetNegativeRandom(randomSet);
			// Pops random sets until no slot is null, using Normal sets once the random ones run
			// out.
			while (!IsSetListFill()) {
				if (randomSet.Count == 0) {
					//中身無しエリア
					AddSet(new[]{ArenaIds.Normal, ArenaIds.None, ArenaIds.None});
				} else {
					AddSet(randomSet.PopRandom());
				}
			}
		}

		/// <summary>
		/// Scans emptyIndexes in order and puts the set in the first unused index that is at least
		/// min, then marks it -1. Example: with {3,0,2,1} and min 2, index 3 is taken. If no index
		/// qualifies, the set is not placed.
		/// </summary>
		private void AddSet(ArenaIds[] set, int min = 0) {
			for(int i=0; i<emptyIndexes.Length; ++i) {
				if(emptyIndexes[i] != -1 && emptyIndexes[i] >= min) {
					setList[emptyIndexes[i]] = set;
					emptyIndexes[i] = -1;
					break;
				}
			}
		}

		/// <summary>
		/// The first two pairs use all four stat-ups without repeats. The third pair is drawn from
		/// the bonus ids added afterwards, and the HP bonuses are added only outside the NoChoco
		/// challenge.
		/// </summary>
		private void SetPositiveRandom(List<ArenaIds[]> randomSet) {
			var statups = new List<ArenaIds>{ArenaIds.GunUp, ArenaIds.KnifeUp, ArenaIds.MoveUp, ArenaIds.DashUp};
			randomSet.Add(new[]{ArenaIds.None, statups.PopRandom(), statups.PopRandom()});
			randomSet.Add(new[]{ArenaIds.None, statups.PopRandom(), statups.PopRandom()});
			if (!Challenge.IsNoChoco()) {
				statups.Add(ArenaIds.NoDamageBonusHp);
				statups.Add(ArenaIds.SpeedBonusHp);
			}
			statups.Add(ArenaIds.NoDamageBonusMoney);
			statups.Add(ArenaIds.SpeedBonusMoney);
			randomSet.Add(new[]{ArenaIds.None, statups.PopRandom(), statups.PopRandom()});
		}

		private void SetNegativeRandom(List<ArenaIds[]> randomSet) {
			var negatives = new List<ArenaIds>(15);
			// Fills the list with the 15 ArenaIds values 600 through 614.
			for (int i=600; i<= 614; ++i) {
				negatives.Add((ArenaIds)i);
			}
			// Pairs penalties at random; DamageHalf drawn with KnifeDown or GunDown is put back
			// and redrawn. Because each accepted pair removes two entries, an odd count leaves one
			// entry unused.
			while(negatives.Count > 1) {
				var first = negatives.PopRandom();
				var second = negatives.PopRandom();
				if(first == ArenaIds.DamageHalf && (second == ArenaIds.KnifeDown || second == ArenaIds.GunDown) ||
				   second == ArenaIds.DamageHalf && (first == ArenaIds.KnifeDown || first == ArenaIds.GunDown)) {
					negatives.Add(first);
					negatives.Add(second);
				} else {
					randomSet.Add(new[]{ArenaIds.None, first, second});
				}
			}
		}

		private bool IsSetListFill() {
			foreach (var set in setList) {
				if(set == null)
					return false;
			}
			return true;
		}

		private ArenaIds GetRandomHp() {
			if (Challenge.IsNoChoco()) return ArenaIds.Normal;
			return Utils.Lottery(20) ? ArenaIds.Hp2 : ArenaIds.Hp1;
		}

		private ArenaIds GetRandomMoney() {
			// A rate of 0–19 gives Money10, 20–39 gives Money30 and 40–99 gives Money20.
			int rate = UnityEngine.Random.Range(0, 100);
			if(rate < 20) return ArenaIds.Money10;
			return rate < 40 ? ArenaIds.Money30 : ArenaIds.Money20;
		}
	}
}
