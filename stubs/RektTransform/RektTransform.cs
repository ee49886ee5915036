// Stand-in for the RektTransform library (namespace RektTransform): anchor presets and RectTransform size/anchor/offset extensions doing the rectangle arithmetic.
using UnityEngine;

namespace RektTransform
{
	public struct MinMax
	{
		public Vector2 min;
		public Vector2 max;

		public MinMax(Vector2 min, Vector2 max)
		{
			this.min = min;
			this.max = max;
		}

		public MinMax(float minx, float miny, float maxx, float maxy) : this(new Vector2(minx, miny), new Vector2(maxx, maxy))
		{
		}
	}

	public static class Anchors
	{
		public static readonly MinMax BottomLeft = new MinMax(0f, 0f, 0f, 0f);
		public static readonly MinMax MiddleCenter = new MinMax(0.5f, 0.5f, 0.5f, 0.5f);
		public static readonly MinMax StretchStretch = new MinMax(0f, 0f, 1f, 1f);
	}

	public static class RectTransformExtension
	{
		public static float GetWidth(this RectTransform trans) => trans.rect.width;

		public static float GetHeight(this RectTransform trans) => trans.rect.height;

		public static Vector2 GetSize(this RectTransform trans) => trans.rect.size;
		public static Canvas GetRootCanvas(this RectTransform trans) { Canvas c = trans.GetComponentInParent<Canvas>(); return c == null ? null : c.rootCanvas; }

		// Grows or shrinks the rect around its pivot.
		public static void SetSize(this RectTransform trans, Vector2 newSize)
		{
			Vector2 delta = newSize - trans.rect.size;
			trans.offsetMin -= new Vector2(delta.x * trans.pivot.x, delta.y * trans.pivot.y);
			trans.offsetMax += new Vector2(delta.x * (1f - trans.pivot.x), delta.y * (1f - trans.pivot.y));
		}

		public static void SetWidth(this RectTransform trans, float newWidth) => SetSize(trans, new Vector2(newWidth, trans.rect.size.y));

		public static void SetHeight(this RectTransform trans, float newHeight) => SetSize(trans, new Vector2(trans.rect.size.x, newHeight));

		public static void SetAnchors(this RectTransform trans, MinMax anchors)
		{
			trans.anchorMin = anchors.min;
			trans.anchorMax = anchors.max;
		}

		public static void SetOffsets(this RectTransform trans, MinMax offsets)
		{
			trans.offsetMin = offsets.min;
			trans.offsetMax = offsets.max;
		}
	}
}
