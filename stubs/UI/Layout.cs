// Stand-in for UnityEngine.UI (layout components): keep their settings; no layout pass is run.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class LayoutGroup : UIBehaviour {
		[SerializeField] protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding {
			get { return m_Padding; }
			set { m_Padding = value; SetDirty(); }
		}

		protected RectTransform rectTransform {
			get { return transform as RectTransform; }
		}

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }

		protected void SetDirty() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
		[SerializeField] protected float m_Spacing = 0;
		[SerializeField] protected bool m_ChildForceExpandWidth = true;
		[SerializeField] protected bool m_ChildForceExpandHeight = true;
		[SerializeField] protected bool m_ChildControlWidth = true;
		[SerializeField] protected bool m_ChildControlHeight = true;
		[SerializeField] protected bool m_ChildScaleWidth = false;
		[SerializeField] protected bool m_ChildScaleHeight = false;
		[SerializeField] protected bool m_ReverseArrangement = false;

		public float spacing { get { return m_Spacing; } set { m_Spacing = value; SetDirty(); } }
		public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
		public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
		public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
		public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }
		public bool childScaleWidth { get { return m_ChildScaleWidth; } set { m_ChildScaleWidth = value; } }
		public bool childScaleHeight { get { return m_ChildScaleHeight; } set { m_ChildScaleHeight = value; } }
		public bool reverseArrangement { get { return m_ReverseArrangement; } set { m_ReverseArrangement = value; } }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup {
		public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		[SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
		[SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;
		[SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
		[SerializeField] protected int m_ConstraintCount = 2;

		public Corner startCorner { get { return m_StartCorner; } set { m_StartCorner = value; } }
		public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }
		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; SetDirty(); } }
		public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; SetDirty(); } }
		public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
		public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
	}

	public class LayoutElement : UIBehaviour {
		[SerializeField] private bool m_IgnoreLayout = false;
		[SerializeField] private float m_MinWidth = -1;
		[SerializeField] private float m_MinHeight = -1;
		[SerializeField] private float m_PreferredWidth = -1;
		[SerializeField] private float m_PreferredHeight = -1;
		[SerializeField] private float m_FlexibleWidth = -1;
		[SerializeField] private float m_FlexibleHeight = -1;
		[SerializeField] private int m_LayoutPriority = 1;

		public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
		public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
		public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
		public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
		public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
		public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
		public virtual int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }
	}

	public class ContentSizeFitter : UIBehaviour {
		public enum FitMode { Unconstrained, MinSize, PreferredSize }

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

		public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
		public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public static class LayoutRebuilder {
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }

		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}

	public class Mask : UIBehaviour {
		[SerializeField] private bool m_ShowMaskGraphic = true;

		public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }

		public RectTransform rectTransform {
			get { return transform as RectTransform; }
		}

		public Graphic graphic {
			get { return GetComponent<Graphic>(); }
		}

		public virtual bool MaskEnabled() {
			return IsActive() && graphic != null;
		}
	}

	public class RectMask2D : UIBehaviour {
		[SerializeField] private Vector2Int m_Softness;

		public Vector2Int softness { get { return m_Softness; } set { m_Softness = value; } }

		public RectTransform rectTransform {
			get { return transform as RectTransform; }
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour {
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

		[SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] protected float m_ScaleFactor = 1;
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
		[SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[SerializeField] protected float m_MatchWidthOrHeight = 0;
		[SerializeField] protected float m_ReferencePixelsPerUnit = 100;

		public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
		public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
		public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster {
		public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

		[SerializeField] private bool m_IgnoreReversedGraphics = true;
		[SerializeField] private BlockingObjects m_BlockingObjects = BlockingObjects.None;

		public bool ignoreReversedGraphics { get { return m_IgnoreReversedGraphics; } set { m_IgnoreReversedGraphics = value; } }
		public BlockingObjects blockingObjects { get { return m_BlockingObjects; } set { m_BlockingObjects = value; } }
	}
}
