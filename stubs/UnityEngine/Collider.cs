// Stand-in for UnityEngine (physics module): Collider and its shapes, CharacterController, Collision. Keep values; no contacts happen.
using System;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public LayerMask excludeLayers { get; set; }
		public LayerMask includeLayers { get; set; }

		public Rigidbody attachedRigidbody { get { return gameObject != null ? GetComponentInParent<Rigidbody>() : null; } }

		public virtual Bounds bounds
		{
			get { return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero); }
		}

		public Vector3 ClosestPoint(Vector3 position) { return position; }
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position + Vector3.Scale(center, scale), Vector3.Scale(size, scale));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				float s = Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
				return new Bounds(transform.position + Vector3.Scale(center, scale), Vector3.one * (radius * 2f * s));
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}

	public class MeshCollider : Collider
	{
		public bool convex { get; set; }
		public Mesh sharedMesh { get; set; }
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float skinWidth { get; set; } = 0.08f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public float minMoveDistance { get; set; } = 0.001f;
		public bool detectCollisions { get; set; } = true;
		public bool enableOverlapRecovery { get; set; } = true;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }

		// Nothing blocks the move: the transform goes the whole way.
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position = transform.position + motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			collisionFlags = CollisionFlags.None;
			return CollisionFlags.None;
		}

		public bool SimpleMove(Vector3 speed)
		{
			speed.y = 0f;
			Move(speed * Time.deltaTime);
			return false;
		}
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 relativeVelocity { get; set; }
		public Vector3 impulse { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public int contactCount { get { return contacts.Length; } }
		public ContactPoint GetContact(int index) { return contacts[index]; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float separation { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}
}
