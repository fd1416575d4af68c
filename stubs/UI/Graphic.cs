// Stand-in for UnityEngine.UI (Graphic, MaskableGraphic): keeps colour, material and dirty flags; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour {
		private static Material s_DefaultUI;

		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;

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

		public RectTransform rectTransform {
			get { return transform as RectTransform; }
		}

		public Canvas canvas {
			get { return GetComponentInParent<Canvas>(); }
		}

		public virtual void SetAllDirty() {
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		/// <summary>
		/// Only sets a flag that nothing here reads; Unity also queues the graphic for a canvas
		/// rebuild.
		/// </summary>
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

		protected virtual void OnPopulateMesh(VertexHelper vh) {
			// Leaves the mesh empty; Unity's base fills a quad over the rect in the graphic's
			// colour.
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
	}

	public abstract class MaskableGraphic : Graphic {
		[SerializeField] private bool m_Maskable = true;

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
	}
}
