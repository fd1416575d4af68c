// Stand-in for UnityEngine.AI (navigation module): NavMesh queries answer as if all ground were walkable; paths are straight lines.
using System;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus
	{
		PathComplete,
		PathPartial,
		PathInvalid
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public float distance { get; set; }
		public bool hit { get; set; }
	}

	public sealed class NavMeshPath
	{
		Vector3[] m_Corners = new Vector3[0];

		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

		public Vector3[] corners
		{
			get { return (Vector3[])m_Corners.Clone(); }
		}

		internal void SetCorners(Vector3[] value)
		{
			m_Corners = value;
		}
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		// The nearest navigable point is the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true };
			return true;
		}

		// A straight path from start to end.
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.SetCorners(new[] { sourcePosition, targetPosition });
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	public class NavMeshObstacle : Behaviour
	{
	}
}
