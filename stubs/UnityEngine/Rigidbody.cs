// Stand-in for UnityEngine (physics module): Rigidbody. Keeps its values; no simulation moves it.
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Rigidbody : Component
	{
		Vector3 m_Velocity;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 linearVelocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}
		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) { }

		public bool IsSleeping() { return false; }
		public void Sleep() { }
		public void WakeUp() { }
	}
}
