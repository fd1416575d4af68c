// Stand-in for UnityEngine.UI (Graphic, MaskableGraphic): keeps colour, material and dirty flags; nothing is drawn.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour {
		private static Material s_DefaultUI;

		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		[System.NonSerialized] private bool m_VertsDirty;
		[System.NonSerialized] private bool m_MaterialDirty;
		[System.NonSerialized] private bool m_LayoutDirty;

		public static Material defaultGraphicMaterial {
			get {
				if (s_DefaultUI == null) {
					s_DefaultUI = new Material(Shader.Find("UI/Default"));
				}
				return s_DefaultUI;
			}
		}

		public virtual Color color {
			get { return m_Color; }
			set {
				if (m_Color == value) {
					return;
				}
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget {
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Material defaultMaterial {
			get { return defaultGraphicMaterial; }
		}

		public virtual Material material {
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set {
				if (m_Material == value) {
					return;
				}
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Material materialForRendering {
			get { return material; }
		}

		public virtual Texture mainTexture {
			get { return null; }
		}

		public RectTransform rectTransform {
			get { return transform as RectTransform; }
		}

		public Canvas canvas {
			get { return GetComponentInParent<Canvas>(); }
		}

		public CanvasRenderer canvasRenderer {
			get { return GetComponent<CanvasRenderer>(); }
		}

		public int depth {
			get { return -1; }
		}

		public bool isVerticesDirty {
			get { return m_VertsDirty; }
		}

		public bool isMaterialDirty {
			get { return m_MaterialDirty; }
		}

		public virtual void SetAllDirty() {
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetLayoutDirty() {
			m_LayoutDirty = true;
		}

		public virtual void SetVerticesDirty() {
			m_VertsDirty = true;
		}

		public virtual void SetMaterialDirty() {
			m_MaterialDirty = true;
		}

		public virtual void SetNativeSize() { }

		// Builds the mesh the way a canvas rebuild would; the stand-in only calls it on request.
		public virtual void Rebuild() {
			using (var vh = new VertexHelper()) {
				OnPopulateMesh(vh);
			}
			m_VertsDirty = false;
			m_MaterialDirty = false;
			m_LayoutDirty = false;
		}

		protected virtual void OnPopulateMesh(VertexHelper vh) {
			vh.Clear();
		}

		protected override void OnEnable() {
			base.OnEnable();
			SetAllDirty();
		}

		protected override void OnRectTransformDimensionsChange() {
			if (gameObject.activeInHierarchy) {
				SetLayoutDirty();
				SetVerticesDirty();
			}
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB) {
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
			var renderer = canvasRenderer;
			if (renderer != null) {
				renderer.SetAlpha(alpha);
			}
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera) {
			return false;
		}
	}

	public abstract class MaskableGraphic : Graphic {
		[System.Serializable]
		public class CullStateChangedEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_Maskable = true;
		[SerializeField] private CullStateChangedEvent m_OnCullStateChanged = new CullStateChangedEvent();

		public bool maskable {
			get { return m_Maskable; }
			set {
				if (value == m_Maskable) {
					return;
				}
				m_Maskable = value;
				SetMaterialDirty();
			}
		}

		public CullStateChangedEvent onCullStateChanged {
			get { return m_OnCullStateChanged; }
			set { m_OnCullStateChanged = value; }
		}

		public virtual Material GetModifiedMaterial(Material baseMaterial) {
			return baseMaterial;
		}

		public virtual void RecalculateClipping() { }

		public virtual void RecalculateMasking() {
			SetMaterialDirty();
		}

		public virtual void Cull(Rect clipRect, bool validRect) { }

		public virtual void SetClipRect(Rect clipRect, bool validRect) { }
	}
}
