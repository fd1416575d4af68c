// Stand-in for UnityEngine.UI (Image): keep the sprite.
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		[SerializeField] private Sprite m_Sprite;
		[System.NonSerialized] private Sprite m_OverrideSprite;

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

		public override void SetNativeSize() {
			var s = overrideSprite;
			if (s == null || rectTransform == null) {
				return;
			}
			// Uses the sprite's raw pixel size; Unity divides it by the image's pixels per unit.
			rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
			SetAllDirty();
		}
	}
}
