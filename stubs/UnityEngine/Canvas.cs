// Stand-in for UnityEngine (UI rendering): Canvas, CanvasGroup, CanvasRenderer, UIVertex, Color32. They keep values; nothing is drawn.
using System;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool overrideSorting { get; set; }
		public float planeDistance { get; set; } = 100f;
		public float scaleFactor { get; set; } = 1f;
		public bool pixelPerfect { get; set; }
		public bool isRootCanvas { get { return transform == null || transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				Transform t = transform != null ? transform.parent : null;
				while (t != null)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null) root = c;
					t = t.parent;
				}
				return root;
			}
		}

		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public class CanvasRenderer : Component
	{
		float m_Alpha = 1f;

		public Color color { get; set; } = Color.white;
		public bool cull { get; set; }
		public bool cullTransparentMesh { get; set; }

		public void SetAlpha(float alpha) { m_Alpha = alpha; }
		public float GetAlpha() { return m_Alpha; }
		public void SetColor(Color color) { this.color = color; }
		public Color GetColor() { return color; }
		public void SetMaterial(Material material, Texture texture) { }
		public void SetMesh(Mesh mesh) { }
		public void Clear() { }
	}

	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		public static implicit operator Color32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	[Serializable]
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;

		public static UIVertex simpleVert
		{
			get
			{
				return new UIVertex
				{
					position = Vector3.zero,
					normal = Vector3.back,
					color = new Color32(255, 255, 255, 255),
					uv0 = Vector2.zero,
					uv1 = Vector2.zero
				};
			}
		}
	}
}
