/*
 * Walks the boss toward the player while the boss is off-screen and far away. StartMove sets the
 * speed and starts the booster. Each frame after that, the boss steers straight at the player on
 * the XZ plane. Once its center enters visibleRect or it comes within playerNearDistance, movement
 * stops and the mode switches off.
 */
using UnityEngine;

namespace Alvimex
{
	public class LastBossMove : MonoBehaviour
	{
		[SerializeField]
		private float moveSpeed;

		[SerializeField]
		private float playerNearDistance;

		[SerializeField]
		private LastBossBooster booster;

		[SerializeField]
		private Rect visibleRect;

		private KdCharacterMovement movement;

		private LastBoss lastBoss;

		private Player player;

		private bool isMoveEnabled;

		private void Awake()
		{
			player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
			lastBoss = GetComponent<LastBoss>();
			movement = GetComponent<KdCharacterMovement>();
		}

		private void Update()
		{
			if (!isMoveEnabled)
			{
				return;
			}
			if (IsVisibleInCamera() || IsNearPlayer())
			{
				// After this stop, movement stays off until StartMove is called again.
				CancelMove();
				movement.StopMovement();
				return;
			}
			Vector3 vector = player.transform.position - lastBoss.transform.position;
			// Height is dropped and the vector normalized, so only a direction is passed to the
			// movement component.
			movement.SetMovement(new Vector2(vector.x, vector.z).normalized);
		}

		private bool IsNearPlayer()
		{
			return Vector3.Distance(player.transform.position, lastBoss.transform.position) <= playerNearDistance;
		}

		public void CancelMove()
		{
			isMoveEnabled = false;
			booster.Stop();
		}

		public void StartMove()
		{
			isMoveEnabled = true;
			booster.Play();
			movement.MovementSpeed = moveSpeed;
		}

		public bool IsMoving()
		{
			return isMoveEnabled;
		}

		public bool IsVisibleInCamera()
		{
			return Utils.IsInsideCamera(lastBoss.center.position, visibleRect);
		}
	}
}
