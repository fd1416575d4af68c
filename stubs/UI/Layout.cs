// Stand-in for UnityEngine.UI (layout components): keep their settings; no layout pass is run.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class LayoutGroup : UIBehaviour {
		[SerializeField] protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding {
			get { return m_Padding; }
			set { m_Padding = value; SetDirty(); }
		}

		/// <summary>
		/// Does nothing, so the setters never rebuild the layout; Unity marks it for rebuild.
		/// </summary>
		protected void SetDirty() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
		[SerializeField] protected float m_Spacing = 0;

		public float spacing { get { return m_Spacing; } set { m_Spacing = value; SetDirty(); } }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup {
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);

		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; SetDirty(); } }
	}

	public class Mask : UIBehaviour {
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster {
	}
}
