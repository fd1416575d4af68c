/*
 * Chooses the boss's next action. It returns Idle unless the idle count has reached its cap, the
 * idle roll fails, or the player is closer than idleEnableMinDistance. In those cases it picks
 * Dash or a special attack and resets the idle count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alvimex
{
	public class LastBossDecision : MonoBehaviour
	{
		[SerializeField]
		private float idleEnableMinDistance;

		[SerializeField]
		private int maxIdleSelectCount;

		[SerializeField]
		private Probability idleP;

		[SerializeField]
		private Probability dashP;

		private EnemyStates[] specialStates = new EnemyStates[2]
		{
			EnemyStates.Chakram,
			EnemyStates.Charge
		};

		private List<EnemyStates> nextSpecialList;

		private int idleSelectCount;

		private EnemyStates lastState;

		private Player player;

		private void Awake()
		{
			nextSpecialList = new List<EnemyStates>(specialStates);
			player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
		}

		public EnemyStates GetNextState()
		{
			EnemyStates enemyStates;
			if (idleSelectCount >= maxIdleSelectCount || !idleP.Decision() || Vector3.Distance(base.transform.position, player.transform.position) < idleEnableMinDistance)
			{
				idleSelectCount = 0;
				// After Chakram or Charge the result is Dash. After a Dash the result is a
				// special. Otherwise dashP decides between Dash and a special.
				enemyStates = ((!specialStates.Contains(lastState)) ? ((!dashP.Decision() || lastState == EnemyStates.Dash) ? GetSpecialState() : EnemyStates.Dash) : EnemyStates.Dash);
			}
			else
			{
				idleSelectCount++;
				enemyStates = EnemyStates.Idle;
			}
			lastState = enemyStates;
			return enemyStates;
		}

		private EnemyStates GetSpecialState()
		{
			// Takes a random entry, then refills the list with every special except the one just
			// chosen. For example, picking Chakram from [Chakram, Charge] leaves [Charge, Charge],
			// so after the first pick the two specials alternate strictly.
			EnemyStates next = nextSpecialList.PopRandom();
			nextSpecialList.RemoveAll((EnemyStates s) => s == next);
			foreach (EnemyStates state in specialStates)
			{
				if (state != next)
				{
					nextSpecialList.Add(state);
				}
			}
			return next;
		}
	}
}
