// Stand-in for UnityEngine (UI maths): RectTransformUtility, screen-point tests over a RectTransform's world corners.
using System;

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// Without a camera the corners are taken as screen pixels (an overlay canvas), otherwise they are projected by the camera.
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if (rect == null) return false;
			Vector3[] corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			Vector2[] screen = new Vector2[4];
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = cam != null ? cam.WorldToScreenPoint(corners[i]) : corners[i];
				screen[i] = new Vector2(p.x, p.y);
			}
			// Inside the quad when the point is on the same side of all four edges.
			bool hasPos = false, hasNeg = false;
			for (int i = 0; i < 4; i++)
			{
				Vector2 a = screen[i];
				Vector2 b = screen[(i + 1) % 4];
				float cross = (b.x - a.x) * (screenPoint.y - a.y) - (b.y - a.y) * (screenPoint.x - a.x);
				if (cross > 0f) hasPos = true;
				else if (cross < 0f) hasNeg = true;
			}
			return !(hasPos && hasNeg);
		}
	}
}
