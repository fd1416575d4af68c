/*
 * Launches lightning rods from the boss at health thresholds. NeedLaunch uses up thresholds in
 * list order. Each Launch plays a hand animation, spawns a rod at the next landing point and adds
 * it to the boss room's enemies. lightningRodIndex counts launches and selects the hand, landing
 * point, effect point and the weapon switched off. Once it reaches the number of rod points,
 * launches do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Alvimex
{
	public class LightningRodLauncher : MonoBehaviour
	{
		[SerializeField]
		private SkeletonAnimation skAnim;

		[SerializeField]
		private LightningRod lightningRodPrefab;

		[SerializeField]
		private List<int> lightningRodLaunchHps;

		[SerializeField]
		private List<Vector3> lightningRodLandPoints;

		[SerializeField]
		private Transform[] lightningRodPoints;

		[SerializeField]
		private EffectDefine lightningRodStartEffect;

		private int lightningRodIndex;

		private Coroutine coroutine;

		private LastBoss lastBoss;

		private void Start()
		{
			lastBoss = GetComponent<LastBoss>();
			skAnim.AnimationState.Event += OnEvent;
			// Two random landing points are dropped, so rods land on the remaining points in list
			// order.
			lightningRodLandPoints.PopRandom();
			lightningRodLandPoints.PopRandom();
		}

		private void OnEvent(TrackEntry trackEntry, Spine.Event e)
		{
			if (!NoLaunchable() && e.Data.Name == "LaunchLightningRod")
			{
				// The effect plays at the current rod's point, because lightningRodIndex only
				// advances at the end of the coroutine.
				lightningRodStartEffect.Play(lightningRodPoints[lightningRodIndex].position, Vector3.up);
			}
		}

		public bool NeedLaunch(int hp)
		{
			// Only the first remaining threshold is checked. For example, with [800, 400] and hp
			// 750, 800 is removed and true returned, and the next launch needs hp at or below 400.
			if (lightningRodLaunchHps.Count > 0 && hp <= lightningRodLaunchHps[0])
			{
				lightningRodLaunchHps.RemoveAt(0);
				return true;
			}
			return false;
		}

		public Coroutine Launch()
		{
			coroutine = StartCoroutine(LaunchCoroutine());
			return coroutine;
		}

		public IEnumerator LaunchCoroutine()
		{
			if (NoLaunchable())
			{
				yield break;
			}
			string hand = ((lightningRodIndex != 0) ? "L" : "R");
			TrackEntry t = skAnim.AnimationState.SetAnimation(0, "LaunchLightningRod_" + hand, loop: false);
			lastBoss.SetFunnelIdle(Dir4.SE);
			yield return new WaitUntil(() => t.IsComplete);
			skAnim.AnimationState.SetAnimation(0, "SE/Idle", loop: true);
			// The rod is parented to the boss's parent rather than the boss, so it stays put when
			// the boss moves.
			LightningRod lightningRod = Object.Instantiate(lightningRodPrefab, lightningRodLandPoints[lightningRodIndex], Quaternion.identity, base.transform.parent);
			((BossRoom)SingletonMonoBehaviour<PlayingManager>.Inst.Room).Enemies.Add(lightningRod);
			// Rod 0 switches off the rifle on track 15, and later rods switch off the bazooka on
			// track 16.
			if (lightningRodIndex == 0)
			{
				skAnim.AnimationState.SetAnimation(15, "Off/Needle_Rifle", loop: false);
			}
			else
			{
				skAnim.AnimationState.SetAnimation(16, "Off/Needle_Bazooka", loop: false);
			}
			lightningRodIndex++;
		}

		private bool NoLaunchable()
		{
			return lightningRodIndex >= lightningRodPoints.Length;
		}

		public void Cancel()
		{
			this.StopCoroutineNullOK(coroutine);
		}
	}
}
