/*
 * Fires shotNum rings of chakramNum chakrams spaced evenly around the Y axis from shotPoint, with
 * the second ring turned half a step. Each chakram gets chakramDuration and a reference back to
 * this trigger. ChakramBack plays the return sound, and isSounded, cleared by Update after 0.1 s,
 * allows only one sound in that window however many chakrams return.
 */
using System.Collections;
using UnityEngine;

namespace Alvimex
{
	public class EnemyChakramTrigger : EnemyGunTrigger
	{
		public int shotNum = 2;
		public int chakramNum = 4;
		public LastBoss lastBoss;
		public AudioClip chakramEndClip;
		public float chakramDuration;
		public ChakramEffect chakramEffect;
		bool isSounded;
		float tmpTime;

		protected override void Update()
		{
			if (isSounded)
			{
				tmpTime += Time.deltaTime;

				if (tmpTime > 0.1f)
				{
					isSounded = false;
					tmpTime = 0;
				}
			}
		}

		public void ShowEffect()
		{
			chakramEffect.Play();
		}

		protected override IEnumerator Shot()
		{
			isSounded = false;

			for (int i = 0; i < shotNum; i++)
			{
				chakramEffect.Shot();
				shotEffect.Play();

				Vector3 dir = Vector3.forward;

				if (i == 1)
				{
					// With chakramNum 4 the first ring flies at 90, 180, 270 and 360°, and the
					// second at 135, 225, 315 and 45°. Only ring 1 is offset, so a third ring
					// would repeat the first.
					dir = Quaternion.AngleAxis(360f / chakramNum / 2f, Vector3.up) * dir;
				}

				for (int j = 0; j < chakramNum; j++)
				{
					dir = Quaternion.AngleAxis(360f / chakramNum, Vector3.up) * dir;
					var chakram = Pool.EnemyAttacks.Spawn(bulletPrefab, shotPoint.position, Quaternion.identity).GetComponent<Chakram>();
					chakram.Duration = chakramDuration;
					chakram.Init(dir);
					chakram.Trigger = this;
				}

				if (attackReaction != null)
					attackReaction.OnAttack(this);

				//弾発射のクールタイム
				if (coolTimeWait != null)
					yield return coolTimeWait;
			}

			if (attackReaction != null)
				attackReaction.OnAttackEnd(this);
		}

		public void ChakramBack()
		{
			if (isSounded)
			{
				return;
			}

			isSounded = true;
			SingletonMonoBehaviour<SoundManager>.Inst.PlaySEForce(chakramEndClip);
		}

		public override void CancelShooting()
		{
			base.CancelShooting();
			// Cancelling also hides the chakram effect object.
			chakramEffect.gameObject.SetActive(false);
		}
	}
}
