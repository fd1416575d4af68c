using UnityEngine;
using UnityEngine.AI;

namespace Alvimex
{
	/// <summary>
	/// 経路探索。Follows the NavMesh path to the destination through KdCharacterMovement; where no
	/// path is found it heads straight for the destination.
	/// </summary>
	public class KdCharacterPathfinder3D : KdCharacterAbility
	{
		[SerializeField] private float reachDistance = 0.3f;
		[SerializeField] private float pathRefreshInterval = 0.2f;

		private KdCharacterMovement movement;
		private NavMeshPath path;
		private Vector3[] corners = new Vector3[0];
		private int cornerIndex;
		private Vector3 destination;
		private bool hasDestination;
		private bool isReached;
		private float nextRefreshTime;

		protected override void Awake()
		{
			base.Awake();
			movement = GetComponent<KdCharacterMovement>();
		}

		/// <summary>
		/// Called every frame by enemies; the path is recalculated at most every
		/// pathRefreshInterval, or at once when the destination moved far.
		/// </summary>
		public void SetNewDestination(Vector3 newDestination)
		{
			bool moved = !hasDestination || Vector3.Distance(destination, newDestination) > 1f;
			destination = newDestination;
			hasDestination = true;
			isReached = false;
			if (moved || Time.time >= nextRefreshTime)
			{
				CalcPath();
			}
		}

		public void Stop()
		{
			hasDestination = false;
			corners = new Vector3[0];
			if (movement != null)
			{
				movement.StopMovement();
			}
		}

		public bool IsReachedDestination()
		{
			return isReached;
		}

		private void CalcPath()
		{
			nextRefreshTime = Time.time + pathRefreshInterval;
			path ??= new NavMeshPath();
			if (NavMesh.CalculatePath(transform.position, destination, NavMesh.AllAreas, path)
				&& path.status == NavMeshPathStatus.PathComplete && path.corners.Length > 0)
			{
				corners = path.corners;
			}
			else
			{
				corners = new[] { destination };
			}
			cornerIndex = 0;
		}

		protected override void ProcessAbility()
		{
			base.ProcessAbility();
			if (!hasDestination || movement == null || !AbilityPermitted)
			{
				return;
			}

			while (cornerIndex < corners.Length)
			{
				var toCorner = corners[cornerIndex] - transform.position;
				toCorner.y = 0;
				if (toCorner.magnitude > reachDistance)
				{
					movement.SetMovement(new Vector2(toCorner.x, toCorner.z).normalized);
					return;
				}
				cornerIndex++;
			}

			// 到着
			isReached = true;
			hasDestination = false;
			movement.StopMovement();
		}
	}
}
