/*
 * Slides an aim transform along local X, between a facing-dependent minimum and zero. While an
 * animation plays on trackIndex and the dot-product test passes, the target X is set from the
 * player's distance to a camera-projected point. The transform moves toward that target at
 * toXSpeed. When the track is empty, it drifts back up to zero.
 */
using UnityEngine;

namespace Alvimex
{
	public class LastBossGunAim : MonoBehaviour
	{
		[SerializeField]
		private int trackIndex;

		[SerializeField]
		private Transform aimDirection;

		[SerializeField]
		private Transform baseDistanceTransform;

		[SerializeField]
		private float minXSE = -1.5f;

		[SerializeField]
		private float minXNE = -3f;

		[SerializeField]
		private float offsetX = 0.1f;

		[SerializeField]
		private float toXSpeed = 1f;

		[SerializeField]
		private LastBoss lastBoss;

		private Player player;

		private float tmpX;

		private float currentX;

		private int dir;

		private void Awake()
		{
			player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
		}

		private void Update()
		{
			// tmpX acts as a floor. With dir -1 the transform descends and stops at tmpX, and with
			// dir 1 it rises until it reaches zero.
			currentX = Mathf.Clamp(currentX + dir * toXSpeed * Time.deltaTime, Mathf.Max(GetMinX(), tmpX), 0f);
			base.transform.SetLocalPositionX(currentX);
			if (lastBoss.skAnim.AnimationState.GetCurrent(trackIndex) != null)
			{
				Vector3 cameraPoint = Utils.GetCameraPoint(baseDistanceTransform.position, Consts.defaultYPlane);
				float distance = Vector3.Distance(player.center.position, cameraPoint) - offsetX;
				if (Vector3.Dot(player.center.position - lastBoss.transform.GetXZPosition(), player.transform.GetXZPosition() - cameraPoint) < 0f)
				{
					SetX(Mathf.Clamp(0f - distance, GetMinX(), 0f));
				}
			}
			else
			{
				dir = 1;
				tmpX = currentX;
			}
		}

		private float GetMinX()
		{
			if (DirEnumEx.Normalize(lastBoss.GetDir4()) != Dir4.NE)
			{
				return minXSE;
			}
			return minXNE;
		}

		private void SetX(float x)
		{
			// Only targets at or below the current floor are accepted, so while the track plays
			// the aim can only move further negative. For example, with tmpX at -1, a target of
			// -0.5 is ignored.
			if (!(tmpX < x))
			{
				dir = -1;
				tmpX = x;
			}
		}
	}
}
