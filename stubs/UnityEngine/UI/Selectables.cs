// Stand-in for Unity UI (UnityEngine.UI): Selectable, Button, Toggle and Slider hold their values; their events invoke their listeners.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		[field: SerializeField] public Color normalColor { get; set; }
		[field: SerializeField] public Color highlightedColor { get; set; }
		[field: SerializeField] public Color pressedColor { get; set; }
		[field: SerializeField] public Color selectedColor { get; set; }
		[field: SerializeField] public Color disabledColor { get; set; }
		[field: SerializeField] public float colorMultiplier { get; set; }
		[field: SerializeField] public float fadeDuration { get; set; }
		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
			selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f
		};
	}

	[Serializable]
	public struct Navigation
	{
		[Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
		[field: SerializeField] public Mode mode { get; set; }
		[field: SerializeField] public bool wrapAround { get; set; }
		[field: SerializeField] public Selectable selectOnUp { get; set; }
		[field: SerializeField] public Selectable selectOnDown { get; set; }
		[field: SerializeField] public Selectable selectOnLeft { get; set; }
		[field: SerializeField] public Selectable selectOnRight { get; set; }
		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}

	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public Transition transition { get; set; } = Transition.ColorTint;
		[field: SerializeField] public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		[field: SerializeField] public Navigation navigation { get; set; } = Navigation.defaultNavigation;
		[field: SerializeField] public Graphic targetGraphic { get; set; }
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		[NonSerialized] protected bool isPointerInside, isPointerDown, hasSelection;

		// Interactable unless a canvas group above forbids it (up to the first group that ignores its parents).
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (g.enabled && !g.interactable) return false;
					if (g.ignoreParentGroups) stop = true;
				}
				if (stop) break;
			}
			return true;
		}
		protected bool IsPressed() => IsActive() && isPointerDown;

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}
		public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false; }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
		protected override void OnDisable() { isPointerInside = isPointerDown = hasSelection = false; base.OnDisable(); }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }
		private void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] private bool _isOn;
		[field: SerializeField] public Graphic graphic { get; set; }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public bool isOn { get => _isOn; set => Set(value, true); }
		public void SetIsOnWithoutNotify(bool value) => Set(value, false);
		private void Set(bool value, bool send)
		{
			if (_isOn == value) return;
			_isOn = value;
			if (send) onValueChanged.Invoke(value);
		}
		private void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		[SerializeField] private float _minValue, _maxValue = 1, _value;
		[SerializeField] private bool _wholeNumbers;
		[SerializeField] private SliderEvent _onValueChanged = new SliderEvent();
		public float minValue { get => _minValue; set { _minValue = value; Set(_value, true); } }
		public float maxValue { get => _maxValue; set { _maxValue = value; Set(_value, true); } }
		public bool wholeNumbers { get => _wholeNumbers; set { _wholeNumbers = value; Set(_value, true); } }
		public virtual float value { get => _wholeNumbers ? Mathf.Round(_value) : _value; set => Set(value, true); }
		public float normalizedValue { get => Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, value); set => this.value = Mathf.Lerp(minValue, maxValue, value); }
		public SliderEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }
		public virtual void SetValueWithoutNotify(float input) => Set(input, false);
		protected virtual void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, _minValue, _maxValue);
			if (_wholeNumbers) v = Mathf.Round(v);
			if (_value == v) return;
			_value = v;
			if (sendCallback) onValueChanged.Invoke(v);
		}
	}
}
