// Stand-in for UnityEngine (rendering): Renderer and its kinds. They keep the values set on them; nothing is drawn.
using System;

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
		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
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

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; }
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

		public Material[] materials
		{
			get
			{
				MakeInstances();
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); instanced = true; }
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

		public void ResetLocalBounds() { m_LocalBounds = null; }

		// World bounds from the local bounds, following the transform's position and scale.
		public Bounds bounds
		{
			get
			{
				Bounds local = localBounds;
				if (transform == null) return local;
				Vector3 scale = transform.lossyScale;
				Vector3 size = Vector3.Scale(local.size, scale);
				size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
				return new Bounds(transform.position + transform.rotation * Vector3.Scale(local.center, scale), size);
			}
			set { }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public enum SpriteDrawMode { Simple, Sliced, Tiled }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }
		Vector2? m_Size;

		public Vector2 size
		{
			get
			{
				if (m_Size.HasValue) return m_Size.Value;
				if (sprite == null) return Vector2.zero;
				Vector3 s = sprite.bounds.size;
				return new Vector2(s.x, s.y);
			}
			set { m_Size = value; }
		}

		protected override Bounds DefaultLocalBounds { get { return sprite != null ? sprite.bounds : new Bounds(); } }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];

		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public float widthMultiplier { get; set; } = 1f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
		}

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetPositions(Vector3[] positions)
		{
			int n = Math.Min(positions.Length, m_Positions.Length);
			Array.Copy(positions, m_Positions, n);
		}
		public int GetPositions(Vector3[] positions)
		{
			int n = Math.Min(positions.Length, m_Positions.Length);
			Array.Copy(m_Positions, positions, n);
			return n;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public bool emitting { get; set; } = true;
		public float widthMultiplier { get; set; } = 1f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public int positionCount { get { return 0; } }

		public void Clear() { }
	}
}
