/*
 * An enemy that drops in and then fires a ring of ground lasers again and again. Awake creates
 * elecLaserMax hidden lasers under itself and keeps the hitter off until the Init animation ends
 * or a ColliderOn animation event fires. The state machine runs Init and then alternates Idle and
 * Shot. Shot waits elecLaserDelay, swaps the ready effect for the muzzle effect, waits the lasers'
 * off duration, hides them and returns to Idle.
 */
using System.Collections;
using Spine;
using UnityEngine;

namespace Alvimex
{
	public class LightningRod : Enemy
	{
		[SerializeField]
		private GroundLaser elecLaserPrefab;

		[SerializeField]
		private EffectDefine elecLaserEffect;

		[SerializeField]
		private EffectDefine readyEffect;

		[SerializeField]
		private EffectDefine landEffect;

		[SerializeField]
		private float electLaserInterval;

		[SerializeField]
		private float elecLaserDelay;

		[SerializeField]
		private int elecLaserMax;

		[SerializeField]
		private Transform thunderPoint;

		private GroundLaser[] elecLasers;

		private GameObject elecLaserMuzzle;

		private bool isFirstThunder = true;

		protected override void Awake()
		{
			base.Awake();
			IsDisabledEnemyMark = true;
			elecLasers = new GroundLaser[elecLaserMax];
			for (int i = 0; i < elecLasers.Length; i++)
			{
				elecLasers[i] = Object.Instantiate(elecLaserPrefab, thunderPoint.position, Quaternion.identity, base.transform);
				elecLasers[i].gameObject.SetActive(false);
			}
			skAnim.AnimationState.Event += OnEvent;
			ToggleHitter(toggle: false);
		}

		private IEnumerator Init_Enter()
		{
			TrackEntry t = skAnim.AnimationState.SetAnimation(0, "Init", loop: false);
			yield return new WaitUntil(() => t.IsComplete);
			landEffect.Play(base.transform.position, Vector3.forward);
			skAnim.AnimationState.SetAnimation(0, "Idle", loop: true);
			ToggleHitter(toggle: true);
			fsm.ChangeState(EnemyStates.Idle);
		}

		private void Idle_Update()
		{
			float interval = electLaserInterval;
			if (isFirstThunder)
			{
				// The first shot comes one second early. For example, an interval of 4 means 3
				// seconds before the first shot.
				interval -= 1f;
			}
			if (fsm.tmpTime >= interval)
			{
				fsm.ChangeState(EnemyStates.Shot);
			}
		}

		private IEnumerator Shot_Enter()
		{
			isFirstThunder = false;
			for (int i = 0; i < elecLasers.Length; i++)
			{
				elecLasers[i].gameObject.SetActive(true);
				// The yaws are spaced evenly, so four lasers face 0, 90, 180 and 270 degrees.
				elecLasers[i].transform.SetEulerAnglesY(i * 360f / elecLasers.Length);
				// The same delay sets each laser's colOnDuration and the ready wait below.
				elecLasers[i].colOnDuration = elecLaserDelay;
				elecLasers[i].Play();
			}
			GameObject effect = readyEffect.Play();
			yield return new WaitForSeconds(elecLaserDelay);
			effect.GetComponent<ParticleSystem>().Stop();
			elecLaserMuzzle = elecLaserEffect.Play();
			// The first laser's colOffDuration sets the wait for the whole ring.
			yield return new WaitForSeconds(elecLasers[0].colOffDuration);
			foreach (GroundLaser groundLaser in elecLasers)
			{
				groundLaser.gameObject.SetActive(false);
			}
			elecLaserMuzzle.SetActive(value: false);
			fsm.ChangeState(EnemyStates.Idle);
		}

		private void Dead_Enter()
		{
			// Death only deactivates the object.
			base.gameObject.SetActive(false);
		}

		private void OnEvent(TrackEntry trackEntry, Spine.Event e)
		{
			if (e.Data.Name == "ColliderOn")
			{
				ToggleHitter(toggle: true);
			}
		}
	}
}
