// Stand-in for the Unity engine's standalone input module: each frame the event system turns the mouse and the touches into pointer events on what lies under them.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	internal static class PointerInput
	{
		private static readonly Dictionary<int, PointerEventData> _pointers = new Dictionary<int, PointerEventData>();
		private static EventSystem _system;

		/// <summary>
		/// This stub reads only the left mouse button and sends no scroll, select,
		/// initialize-potential-drag or navigation events, and it does not set click counts.
		/// Unity's standalone input module does all of these.
		/// </summary>
		internal static void Process(EventSystem system)
		{
			if (system != _system) { _pointers.Clear(); _system = system; }
			if (Input.touchCount > 0)
				foreach (Touch t in Input.touches)
					Pointer(system, t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled, true);
			else
				Pointer(system, -1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), false);
		}

		private static void Pointer(EventSystem system, int id, Vector2 position, bool pressed, bool released, bool touch)
		{
			if (!_pointers.TryGetValue(id, out PointerEventData data)) _pointers[id] = data = new PointerEventData(system) { pointerId = id, position = position };
			data.delta = position - data.position;
			data.position = position;
			List<RaycastResult> results = new List<RaycastResult>();
			system.RaycastAll(data, results);
			data.pointerCurrentRaycast = results.Count > 0 ? results[0] : default(RaycastResult);
			GameObject current = data.pointerCurrentRaycast.gameObject;
			// When the hovered object changes, the stub sends exit to the whole old parent chain
			// and enter to the whole new one, including ancestors they share. Unity stops at the
			// common root, so shared parents get neither event.
			if (current != data.pointerEnter)
			{
				ExecuteEvents.ExecuteHierarchy(data.pointerEnter, data, ExecuteEvents.pointerExitHandler);
				data.pointerEnter = current;
				data.hovered.Clear();
				for (Transform t = current != null ? current.transform : null; t != null; t = t.parent) data.hovered.Add(t.gameObject);
				ExecuteEvents.ExecuteHierarchy(current, data, ExecuteEvents.pointerEnterHandler);
			}
			if (pressed)
			{
				data.pressPosition = position;
				data.pointerPressRaycast = data.pointerCurrentRaycast;
				data.eligibleForClick = true;
				data.dragging = false;
				data.rawPointerPress = current;
				data.pointerPress = ExecuteEvents.ExecuteHierarchy(current, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(current);
				data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(current);
			}
			else if (data.pointerPress != null || data.pointerDrag != null)
			{
				if (data.pointerDrag != null && !data.dragging && !released && (position - data.pressPosition).magnitude >= system.pixelDragThreshold)
				{
					ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
					data.dragging = true;
				}
				if (data.dragging && data.delta != Vector2.zero) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
			}
			if (!released) return;
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			if (data.eligibleForClick && data.pointerPress != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(current) == data.pointerPress)
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
			if (data.dragging)
			{
				ExecuteEvents.ExecuteHierarchy(current, data, ExecuteEvents.dropHandler);
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
			}
			data.pointerPress = data.rawPointerPress = data.pointerDrag = null;
			data.eligibleForClick = data.dragging = false;
			if (touch)
			{
				ExecuteEvents.ExecuteHierarchy(data.pointerEnter, data, ExecuteEvents.pointerExitHandler);
				_pointers.Remove(id);
			}
		}
	}
}
