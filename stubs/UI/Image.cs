// Stand-in for UnityEngine.UI (Image, RawImage): keep sprite/texture and fill settings.
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public enum OriginHorizontal { Left, Right }
		public enum OriginVertical { Bottom, Top }
		public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
		public enum Origin180 { Bottom, Left, Top, Right }
		public enum Origin360 { Bottom, Right, Top, Left }

		[SerializeField] private Sprite m_Sprite;
		[System.NonSerialized] private Sprite m_OverrideSprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private bool m_PreserveAspect = false;
		[SerializeField] private bool m_FillCenter = true;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1.0f;
		[SerializeField] private bool m_FillClockwise = true;
		[SerializeField] private int m_FillOrigin;
		[SerializeField] private float m_PixelsPerUnitMultiplier = 1.0f;

		public Sprite sprite {
			get { return m_Sprite; }
			set {
				if (m_Sprite == value) {
					return;
				}
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public Sprite overrideSprite {
			get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
			set { m_OverrideSprite = value; SetAllDirty(); }
		}

		public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
		public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; SetVerticesDirty(); } }
		public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; SetVerticesDirty(); } }
		public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; SetVerticesDirty(); } }

		public float fillAmount {
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
		}

		public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; SetVerticesDirty(); } }
		public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; SetVerticesDirty(); } }
		public float pixelsPerUnitMultiplier { get { return m_PixelsPerUnitMultiplier; } set { m_PixelsPerUnitMultiplier = value; } }

		public override Texture mainTexture {
			get { return overrideSprite != null ? overrideSprite.texture : null; }
		}

		public override void SetNativeSize() {
			var s = overrideSprite;
			if (s == null || rectTransform == null) {
				return;
			}
			rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
			SetAllDirty();
		}
	}

	public class RawImage : MaskableGraphic {
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture {
			get { return m_Texture; }
			set { m_Texture = value; SetMaterialDirty(); }
		}

		public Rect uvRect {
			get { return m_UVRect; }
			set { m_UVRect = value; SetVerticesDirty(); }
		}

		public override Texture mainTexture {
			get { return m_Texture; }
		}
	}
}
