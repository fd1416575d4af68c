// Stand-in for UnityEngine (rendering): Camera, with plain pinhole/orthographic projection maths over Screen's size.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public int pixelWidth { get { return (int)(BaseWidth * rect.width); } }
		public int pixelHeight { get { return (int)(BaseHeight * rect.height); } }
		/// <summary>
		/// Read-only here and always derived from the pixel size; Unity also lets a script set it.
		/// </summary>
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		int BaseWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int BaseHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// Half extents of the view at distance 1 (perspective) or the fixed half extents (orthographic).
		void HalfExtents(out float halfW, out float halfH)
		{
			if (orthographic)
			{
				halfH = orthographicSize;
			}
			else
			{
				halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			}
			halfW = halfH * aspect;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			HalfExtents(out float halfW, out float halfH);
			float x, y;
			if (orthographic)
			{
				x = local.x / halfW;
				y = local.y / halfH;
			}
			else
			{
				float z = Mathf.Abs(local.z) < 1E-06f ? 1E-06f : local.z;
				x = local.x / (z * halfW);
				y = local.y / (z * halfH);
			}
			return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			HalfExtents(out float halfW, out float halfH);
			float x = position.x * 2f - 1f;
			float y = position.y * 2f - 1f;
			Vector3 local;
			if (orthographic) local = new Vector3(x * halfW, y * halfH, position.z);
			else local = new Vector3(x * halfW * position.z, y * halfH * position.z, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(rect.x * BaseWidth + position.x * pixelWidth, rect.y * BaseHeight + position.y * pixelHeight, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			float w = pixelWidth, h = pixelHeight;
			return new Vector3(w > 0f ? (position.x - rect.x * BaseWidth) / w : 0f, h > 0f ? (position.y - rect.y * BaseHeight) / h : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		/// <summary>
		/// Does nothing here, whereas Unity renders the camera's view immediately when this is
		/// called.
		/// </summary>
		public void Render() { }
	}
}
