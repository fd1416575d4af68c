/*
 * Drives a booster particle that trails the boss while it moves. After either Play overload it
 * follows the boss every frame and points opposite the boss's horizontal velocity, tilted thirty
 * degrees. The tilt sign and a half-unit local Z offset flip when the boss's normalized four-way
 * direction is NE. Stop ends both the tracking and the particle.
 */
using UnityEngine;

namespace Alvimex
{
	public class LastBossBooster : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem boosterParticle;

		[SerializeField]
		private LastBoss lastBoss;

		private bool isAutoPos;

		private void Update()
		{
			if (!isAutoPos)
			{
				return;
			}
			Vector3 velocity = lastBoss.GetVelocity();
			// A zero velocity stops the particle but leaves tracking on, so the particle starts
			// again on the first frame the boss moves.
			if (velocity == Vector3.zero)
			{
				boosterParticle.Stop();
				return;
			}
			if (!boosterParticle.isPlaying)
			{
				boosterParticle.Play();
			}
			SetTransform(velocity);
		}

		private void SetTransform(Vector3 v)
		{
			SetPosition();
			v.y = 0f;
			boosterParticle.transform.forward = -v;
			boosterParticle.transform.Rotate(boosterParticle.transform.right, ((DirEnumEx.Normalize(lastBoss.GetDir4()) != Dir4.NE) ? 1 : -1) * 30);
		}

		private void SetPosition()
		{
			boosterParticle.transform.position = base.transform.position;
			boosterParticle.transform.SetLocalPositionZ((DirEnumEx.Normalize(lastBoss.GetDir4()) != Dir4.NE) ? 0.5f : (-0.5f));
		}

		public void Stop()
		{
			isAutoPos = false;
			boosterParticle.Stop();
		}

		public void Play()
		{
			isAutoPos = true;
		}

		public void Play(Vector3 dir)
		{
			isAutoPos = true;
			boosterParticle.Play();
			SetTransform(dir);
		}
	}
}
