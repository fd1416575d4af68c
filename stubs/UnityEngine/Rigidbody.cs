// Stand-in for UnityEngine (physics module): Rigidbody. Keeps its values; no simulation moves it.
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		FreezeRotationX = 16,
		FreezeRotationY = 32
	}

	public class Rigidbody : Component
	{
		Vector3 m_Velocity;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void MovePosition(Vector3 position) { transform.position = position; }

		/// <summary>
		/// Empty here, so force or torque is dropped and velocity stays unchanged. Unity adds it to
		/// the body during physics simulation.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
	}
}
