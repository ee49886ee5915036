// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system, event data and RaycastAll through the enabled raycasters, sorted front first as Unity sorts; no input module polls input.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		private GameObject _pointerPress;
		public List<GameObject> hovered = new List<GameObject>();
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public int pointerId { get; set; } = -1;
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject lastPress { get; private set; }
		public GameObject pointerPress { get => _pointerPress; set { if (_pointerPress == value) return; lastPress = _pointerPress; _pointerPress = value; } }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public Camera pressEventCamera => pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera;
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public BaseRaycaster module;
		public float distance, index;
		public int depth, sortingLayer, sortingOrder;
		public Vector3 worldPosition, worldNormal;
		public Vector2 screenPosition;
		public bool isValid => module != null && gameObject != null;
		public override string ToString() => isValid ? "Name: " + gameObject + "\nmodule: " + module + "\ndistance: " + distance + "\ndepth: " + depth : "";
	}

	[DisallowMultipleComponent]
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> _systems = new List<EventSystem>();
		[System.NonSerialized] private GameObject _selected;
		[System.NonSerialized] private bool _selecting;

		public static EventSystem current
		{
			get => _systems.Count > 0 ? _systems[0] : null;
			set
			{
				int i = _systems.IndexOf(value);
				if (i > 0) { _systems.RemoveAt(i); _systems.Insert(0, value); }
				else if (i < 0) Debug.LogError("Failed setting EventSystem.current to unknown EventSystem " + value);
			}
		}
		[field: SerializeField] public int pixelDragThreshold { get; set; } = 10;

		protected override void OnEnable() { base.OnEnable(); _systems.Add(this); }
		protected override void OnDisable() { _systems.Remove(this); base.OnDisable(); }
		/// <summary>
		/// No input module runs here. Unity's Update ticks the current BaseInputModule and lets it
		/// process, while this stub hands the pointer work straight to PointerInput.
		/// </summary>
		protected virtual void Update() { if (current == this) PointerInput.Process(this); }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (_selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
			if (selected == _selected) return;
			_selecting = true;
			ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.deselectHandler);
			_selected = selected;
			ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.selectHandler);
			_selecting = false;
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster module in BaseRaycaster.All.ToArray()) if (module != null && module.IsActive()) module.Raycast(eventData, raycastResults);
			raycastResults.Sort(RaycastComparer);
		}

		private static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
		{
			if (lhs.module != rhs.module)
			{
				Camera lc = lhs.module.eventCamera, rc = rhs.module.eventCamera;
				if (lc != null && rc != null && lc.depth != rc.depth) return rc.depth.CompareTo(lc.depth);
				if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority) return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
				if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority) return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
			}
			// Unity ranks sorting layers by their place in the layer order
			// (SortingLayer.GetLayerValueFromID), while this stub compares the raw layer ids.
			if (lhs.sortingLayer != rhs.sortingLayer) return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
			if (lhs.sortingOrder != rhs.sortingOrder) return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
			if (lhs.depth != rhs.depth && lhs.module.rootRaycaster == rhs.module.rootRaycaster) return rhs.depth.CompareTo(lhs.depth);
			if (lhs.distance != rhs.distance) return lhs.distance.CompareTo(rhs.distance);
			return lhs.index.CompareTo(rhs.index);
		}
	}
}
