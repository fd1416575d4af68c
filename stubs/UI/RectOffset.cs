// Stand-in for UnityEngine (RectOffset): the padding of layout groups.
namespace UnityEngine {
	[System.Serializable]
	public class RectOffset {
		[SerializeField] private int m_Left;

		public RectOffset() { }

		public int left { get { return m_Left; } set { m_Left = value; } }
	}
}
