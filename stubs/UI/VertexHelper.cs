// Stand-in for UnityEngine.UI (VertexHelper): collects vertices and triangle indices.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {
	public class VertexHelper : IDisposable {
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		private readonly List<int> m_Indices = new List<int>();

		public int currentVertCount {
			get { return m_Vertices.Count; }
		}

		public int currentIndexCount {
			get { return m_Indices.Count; }
		}

		public void Clear() {
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i) {
			vertex = m_Vertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i) {
			m_Vertices[i] = vertex;
		}

		public void AddVert(UIVertex v) {
			m_Vertices.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2) {
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		public void AddUIVertexQuad(UIVertex[] verts) {
			int start = currentVertCount;
			for (int i = 0; i < 4; i++) {
				AddVert(verts[i]);
			}
			AddTriangle(start, start + 1, start + 2);
			AddTriangle(start + 2, start + 3, start);
		}

		public void GetUIVertexStream(List<UIVertex> stream) {
			stream.Clear();
			foreach (int i in m_Indices) {
				stream.Add(m_Vertices[i]);
			}
		}

		public void Dispose() {
			Clear();
		}
	}
}
