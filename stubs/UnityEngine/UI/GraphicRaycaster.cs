// Stand-in for Unity UI (UnityEngine.UI): GraphicRaycaster hit-tests the canvas's raycast-target graphics under a screen point, front first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		[field: SerializeField] public bool ignoreReversedGraphics { get; set; } = true;
		private Canvas Canvas => GetComponent<Canvas>();
		public override Camera eventCamera
		{
			get
			{
				Canvas c = Canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}
		public override int sortOrderPriority => Canvas is Canvas c && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
		public override int renderOrderPriority => Canvas is Canvas c && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.renderOrder : base.renderOrderPriority;

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = Canvas;
			if (canvas == null) return;
			canvas.DriveRoot();
			Camera cam = eventCamera;
			Vector2 pos = eventData.position;
			Vector2 vp = cam != null ? (Vector2)cam.ScreenToViewportPoint(pos) : new Vector2(pos.x / Screen.width, pos.y / Screen.height);
			if (vp.x < 0 || vp.x > 1 || vp.y < 0 || vp.y > 1) return;
			Ray ray = cam != null ? cam.ScreenPointToRay(pos) : new Ray();
			Graphic[] all = canvas.rootCanvas.GetComponentsInChildren<Graphic>();
			List<int> hits = new List<int>();
			for (int i = 0; i < all.Length; i++)
			{
				Graphic g = all[i];
				if (!g.enabled || !g.raycastTarget || g.canvasRenderer.cull || g.canvas != canvas) continue;
				if (RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pos, cam) && g.Raycast(pos, cam)) hits.Add(i);
			}
			// A hit's depth is its index in the hierarchy order of GetComponentsInChildren, not
			// Unity's render depth from canvas batching, so reversing the list puts the last child
			// first.
			hits.Reverse();
			foreach (int depth in hits)
			{
				Transform t = all[depth].transform;
				Vector3 fwd = t.forward;
				if (ignoreReversedGraphics && !(cam == null ? Vector3.Dot(Vector3.forward, fwd) > 0
					: Vector3.Dot(t.position - cam.transform.position - cam.transform.forward * cam.nearClipPlane, fwd) >= 0)) continue;
				float distance = 0;
				if (cam != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
				{
					distance = Vector3.Dot(fwd, t.position - ray.origin) / Vector3.Dot(fwd, ray.direction);
					if (distance < 0) continue;
				}
				resultAppendList.Add(new RaycastResult
				{
					gameObject = t.gameObject, module = this, distance = distance, screenPosition = pos, index = resultAppendList.Count, depth = depth,
					sortingLayer = canvas.sortingLayerID, sortingOrder = canvas.sortingOrder, worldPosition = ray.origin + ray.direction * distance, worldNormal = -fwd
				});
			}
		}
	}
}
