// Stand-in for UnityEngine (rendering): Texture, RenderTexture, Sprite and Mesh. They hold sizes and values; no pixels.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class RenderTexture : Texture
	{
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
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
	}

	public class Mesh : Object
	{
		/// <summary>
		/// Nothing in this stub sets vertices, so vertexCount stays 0 and RecalculateBounds gives
		/// empty bounds. Unity sets them through Mesh.vertices.
		/// </summary>
		Vector3[] m_Vertices = new Vector3[0];

		public Bounds bounds { get; set; }
		public int vertexCount { get { return m_Vertices.Length; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
			bounds = b;
		}
	}
}
