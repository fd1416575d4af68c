/*
 * A projectile that bounces once off "PlatformWall" colliders and is despawned on its second wall
 * hit. Each RayShoot casts a ray over the segment travelled since prePosition; a first hit halves
 * the cast radius, swaps firstEffect for reflectedEffect, mirrors the heading about the surface
 * normal and restarts from prePosition. Shot resets the count, effects and radius, so a pooled
 * instance starts each shot unbounced.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;

namespace Alvimex
{
	public class EdgeReflector : EnemyProjectile
	{
		[SerializeField]
		private Transform edgeHit;
		[SerializeField]
		private GameObject firstEffect, reflectedEffect;
		private int reflectCount;
		private LayerMask edgeLayerMask;
		private float defaultCircleCastSize;

		protected override void Awake()
		{
			base.Awake();
			// Keeps the inspector radius so Shot can restore it after a bounce has halved it.
			defaultCircleCastSize = circleCastSize;
			edgeLayerMask = LayerMask.GetMask("PlatformWall");
		}

		public override void Shot(Vector3 rayOffset)
		{
			reflectCount = 0;
			firstEffect.SetActive(true);
			reflectedEffect.SetActive(false);
			circleCastSize = defaultCircleCastSize;
			base.Shot(rayOffset);
		}

		protected override void RayShoot()
		{
			RaycastHit hitInfo;
			// The ray length is the distance moved since prePosition, so only walls crossed during
			// this step count.
			if (Physics.Raycast(
				prePosition,
				transform.forward,
				out hitInfo,
				Vector3.Distance(prePosition, transform.position),
				edgeLayerMask
			))
			{
				Pool.Effects.Spawn(edgeHit, transform.position, Quaternion.identity);
				if (reflectCount == 1)
				{
					Despawn();
					return;
				}
				else
				{
					circleCastSize /= 2f;
					firstEffect.SetActive(false);
					reflectedEffect.SetActive(true);
					transform.forward = Vector3.Reflect(transform.forward, hitInfo.normal);
					// Rewinding to prePosition keeps the projectile on the near side of the wall
					// before it travels along the reflected heading.
					transform.position = prePosition;
					Velocity = transform.forward * bulletSpeed;
					reflectCount++;
				}
			}
			base.RayShoot();
		}
	}
}
