// Stand-in for UnityEngine (rendering): Renderer and its kinds. They keep the values set on them; nothing is drawn.

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool instanced;
		Bounds? m_LocalBounds;

		public bool enabled { get; set; } = true;
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public uint renderingLayerMask { get; set; } = 1;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
				instanced = false;
			}
		}

		// Like the engine: the first access gives this renderer its own copies of its materials.
		public Material material
		{
			get
			{
				MakeInstances();
				return m_Materials[0];
			}
			set { sharedMaterial = value; instanced = true; }
		}

		void MakeInstances()
		{
			if (m_Materials.Length == 0) m_Materials = new Material[1];
			if (instanced) return;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				Material source = m_Materials[i];
				Material copy = source != null ? new Material(source) : new Material();
				copy.name = (source != null ? source.name : "Default-Material") + " (Instance)";
				m_Materials[i] = copy;
			}
			instanced = true;
		}

		protected virtual Bounds DefaultLocalBounds { get { return new Bounds(); } }

		public Bounds localBounds
		{
			get { return m_LocalBounds ?? DefaultLocalBounds; }
			set { m_LocalBounds = value; }
		}

		// World bounds from the local bounds, following the transform's position and scale.
		public Bounds bounds
		{
			get
			{
				Bounds local = localBounds;
				if (transform == null) return local;
				Vector3 scale = transform.lossyScale;
				// Only the center is rotated; the size is scaled but not rotated, so a turned
				// renderer keeps its local extents, where the engine's world box grows to enclose
				// the rotated bounds.
				Vector3 size = Vector3.Scale(local.size, scale);
				size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
				return new Bounds(transform.position + transform.rotation * Vector3.Scale(local.center, scale), size);
			}
			// Assigned bounds are dropped here; the engine keeps them as a world-bounds override.
			set { }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }

		protected override Bounds DefaultLocalBounds { get { return sprite != null ? sprite.bounds : new Bounds(); } }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];

		public float widthMultiplier { get; set; } = 1f;

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
	}

	public class TrailRenderer : Renderer
	{
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public void Clear() { }
	}
}
