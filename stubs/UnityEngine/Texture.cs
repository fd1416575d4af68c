// Stand-in for UnityEngine (rendering): Texture, Texture2D, RenderTexture, Sprite and Mesh. They hold sizes and values; no pixels.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }
		public bool IsCreated() { return created; }
		public bool Create() { created = true; return true; }
		public void Release() { created = false; }

		bool created;
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite
			{
				texture = texture,
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				pixelsPerUnit = pixelsPerUnit
			};
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		public Bounds bounds { get; set; }
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}
		public int vertexCount { get { return m_Vertices.Length; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
			bounds = b;
		}

		public void Clear() { m_Vertices = new Vector3[0]; bounds = new Bounds(); }
	}
}
