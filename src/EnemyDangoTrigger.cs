/*
 * Wraps the multi-gun shot. While shooting, unless IsMute is set, a sound loops every
 * audioInterval seconds, and CancelShooting stops it. Each bullet gets the next speed from
 * bulletSpeeds, multiplied by driveDangoSpeedMulti while IsDrive is set.
 */
using System.Collections;
using UnityEngine;
using MyBox;

namespace Alvimex
{
	public class EnemyDangoTrigger : EnemyMultiGunTrigger
	{
		public bool IsDrive { get; set; }
		public bool IsMute { get; set; }
		public float[] bulletSpeeds;
		[SerializeField] AudioSource audioSource;
		[SerializeField] float audioInterval;
		[SerializeField] float driveDangoSpeedMulti;
		int count;
		Coroutine audioCoroutine;
		WaitForSeconds audioWait;

		protected override void Awake()
		{
			base.Awake();
			audioWait = new(audioInterval);
		}

		/// <summary>
		/// This method has no yield, so the count reset and the audio start run as soon as Shot()
		/// is called, and the base iterator is returned to run as the coroutine.
		/// </summary>
		protected override IEnumerator Shot()
		{
			count = 0;

			if (!IsMute)
			{
				audioCoroutine = StartCoroutine(PlayAudio());
			}

			return base.Shot();
		}

		public override void CancelShooting()
		{
			base.CancelShooting();
			this.StopCoroutineNullOK(audioCoroutine);
		}

		IEnumerator PlayAudio()
		{
			while (true)
			{
				audioSource.PlayOneShot(audioSource.clip, 0.7f);
				yield return audioWait;
			}
		}

		protected override void SetBulletHook(EnemyProjectile p, int index)
		{
			// With speeds {3, 5}, bullets get 3, 5, 3, and so on. count restarts at each Shot, and
			// bulletSpeeds must not be empty.
			p.bulletSpeed = bulletSpeeds[count++ % bulletSpeeds.Length] * (IsDrive ? driveDangoSpeedMulti : 1);
		}
	}
}
