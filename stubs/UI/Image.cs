// Stand-in for UnityEngine.UI (Image, RawImage): keep sprite/texture and fill settings.
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] private Sprite m_Sprite;
		[System.NonSerialized] private Sprite m_OverrideSprite;
		[SerializeField] private Type m_Type = Type.Simple;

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

		public override void SetNativeSize() {
			var s = overrideSprite;
			if (s == null || rectTransform == null) {
				return;
			}
			rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
			SetAllDirty();
		}
	}
}
