/*
 * Base behaviour for an on-screen navigation button: it fades its alpha toward a per-state target,
 * runs press and release animations and raises down, up and click events. Touch, mouse and gamepad
 * all arrive through OnPointerDown and OnPointerUp; LateUpdate feeds gamepad presses in with a
 * null event. Size and screen anchoring are recomputed only when the configured update mode
 * matches the trigger (every frame, on becoming visible, or on any other state change). Subclasses
 * supply the rendering pieces: components, alpha, press offset, sizing and anchoring.
 */
using System;
using System.Collections;
using FMODUnity;
using RektTransform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[SelectionBase]
public abstract class AbstractNavButton : ControllerInputMonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	protected const float ALPHA_INTERACTION_THRESSHOLD = 0.98f;

	protected const float STATE_TRANSITION_SPEED = 5f;

	protected const float COLLIDER_RADIUS = 0.05f;

	protected const float DEFAULT_PERCENTAGE_OF_WIDTH = 0.175f;

	protected const float DEFAULT_PERCENTAGE_OF_WIDTH_ON_TABLET = 0.116655f;

	protected const float DEFAULT_PERCENTAGE_OF_WIDTH_ON_WIDESCREEN = 0.1f;

	protected const float ALPHA_VISIBLE = 1f;

	protected const float ALPHA_HIDDEN = 0f;

	protected const float ALPHA_DISABLED = 0.25f;

	[Header("Visuals")]
	[SerializeField]
	protected NavButtonSkin _skin;

	[Header("Button Behaviour")]
	[SerializeField]
	protected NavButtonState _state = NavButtonState.Hidden;

	[SerializeField]
	[Tooltip("Should this button only work once?")]
	protected bool _isSingleUse = true;

	[SerializeField]
	protected Color _colorInner = Color.black;

	[SerializeField]
	protected Color _colorBorder = Color.black;

	[SerializeField]
	protected Color _colorBack = Color.white;

	[Header("Anchoring")]
	[SerializeField]
	protected NavButtonUpdateMode _anchorUpdateMode = NavButtonUpdateMode.Never;

	[SerializeField]
	protected ScreenAnchor.VerticalPosition _verticalAnchor = ScreenAnchor.VerticalPosition.Bottom;

	[SerializeField]
	protected ScreenAnchor.HorizontalPosition _horizontalAnchor = ScreenAnchor.HorizontalPosition.Right;

	[SerializeField]
	protected OverridableFloat _scalePercentage = 0.175f;

	[Header("Scaling")]
	[SerializeField]
	protected NavButtonUpdateMode _scaleUpdateMode;

	[Header("Audio")]
	[SerializeField]
	private StudioEventEmitter _sfxOnDown;

	[SerializeField]
	private StudioEventEmitter _sfxOnUp;

	[SerializeField]
	private StudioEventEmitter _sfxOnClick;

	[Header("Gamepad Controller")]
	[SerializeField]
	private bool _enabledOnStart;

	[SerializeField]
	private bool _usesCustomButton;

	[SerializeField]
	private ControllerUtils.Button _customButton;

	[SerializeField]
	private bool _usesCursorWithGamepad;

	/// <summary>
	/// Shared by every instance and loaded once, on the first request for a controller frame.
	/// </summary>
	private static Sprite[] _buttonSprites;

	protected bool _hasBeenActivated;

	/// <summary>
	/// The event that began the current press; a release is accepted only with this same event, and
	/// gamepad presses store null here.
	/// </summary>
	protected PointerEventData _currentTouch;

	private Shader _shader;

	private Material _material;

	private Camera _camera;

	protected bool UsesCursorWithGamepad => _usesCursorWithGamepad;

	/// <summary>
	/// Loaded once on first use: Shader.Find when asset bundles are disabled, otherwise through
	/// BundleManager.
	/// </summary>
	protected Shader Shader
	{
		get
		{
			if (_shader == null)
			{
				if (BundleManager.AssetBundlesDisabled)
				{
					_shader = Shader.Find(ShaderName);
				}
				else
				{
					_shader = BundleManager.FindShader(ShaderName);
				}
			}
			return _shader;
		}
	}

	/// <summary>
	/// Each button creates its own material on first use. HideAndDontSave keeps the engine from
	/// unloading it, so OnDestroy releases it explicitly.
	/// </summary>
	protected Material Material
	{
		get
		{
			if (_material == null)
			{
				_material = new Material(Shader);
				_material.name = "INSTANCED NavButton MATERIAL";
				_material.hideFlags = HideFlags.HideAndDontSave;
			}
			return _material;
		}
	}

	protected Camera Camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = LevelCamera.Instance.Camera;
			}
			return _camera;
		}
	}

	public bool IsBeingPressed { get; protected set; }

	public bool CanBePressed
	{
		get
		{
			if (_isSingleUse && _hasBeenActivated)
			{
				return false;
			}
			if (_state != NavButtonState.Visible)
			{
				return false;
			}
			return true;
		}
	}

	public event Action OnDownEvent;

	public event Action OnUpEvent;

	public event Action OnClickEvent;

	/// <summary>
	/// Validate runs before SetStateImmediate because the subclass Alpha setter depends on the
	/// components Validate sets up.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Validate();
		SetStateImmediate(_state);
		GameCore.OnInputTypeChanged += InputTypeChanged;
	}

	protected override void Start()
	{
		base.Start();
		if (_enabledOnStart)
		{
			base.ControllerInputEnabled = true;
		}
		// A button that starts visible runs its OnVisible resize and re-anchor one frame after
		// Start, not at once.
		if (_state == NavButtonState.Visible)
		{
			this.RunDelayedOneFrame(delegate
			{
				CheckForScaleUpdate(NavButtonUpdateMode.OnVisible);
				CheckForAnchorUpdate(NavButtonUpdateMode.OnVisible);
			});
		}
	}

	protected override void OnDestroy()
	{
		GameCore.OnInputTypeChanged -= InputTypeChanged;
		if (_material != null)
		{
			Destroy(_material);
			_material = null;
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		// Picks the default scale per device: 0.1 on widescreen, 0.116655 on tablet, 0.175
		// otherwise; an override on _scalePercentage still takes precedence.
		if (GameCore.IsWideScreen)
		{
			_scalePercentage.defaultValue = 0.1f;
		}
		else
		{
			_scalePercentage.defaultValue = ((!GameCore.Instance.IsTablet) ? 0.175f : 0.116655f);
		}
		CheckForScaleUpdate(NavButtonUpdateMode.Always);
		CheckForAnchorUpdate(NavButtonUpdateMode.Always);
		// Exponential fade toward the state's alpha: at 60 fps the factor is 5/60 ≈ 0.083, so
		// about 8% of the remaining gap closes each frame.
		Alpha = Mathf.Lerp(Alpha, GetAlphaFromState(_state), 5f * base.LocalDeltaTime);
		SetMaterialColors();
		// Gamepad input is polled here only while the button is visible and not driven by a
		// cursor; a press and a release never fire on the same frame.
		if (base.ControllerInputEnabled && !_usesCursorWithGamepad && _state == NavButtonState.Visible)
		{
			if ((!_usesCustomButton) ? ControllerUtils.InteractDown : ControllerUtils.GetButtonDown(_customButton))
			{
				OnPointerDown(null);
			}
			else if ((!_usesCustomButton) ? ControllerUtils.InteractUp : ControllerUtils.GetButtonUp(_customButton))
			{
				OnPointerUp(null);
			}
		}
	}

	public virtual void SetState(NavButtonState newState)
	{
		_state = newState;
		// Becoming Visible triggers only the OnVisible update modes; every other state triggers
		// OnAnyStateChange, so showing a button does not fire OnAnyStateChange.
		if (newState == NavButtonState.Visible)
		{
			CheckForScaleUpdate(NavButtonUpdateMode.OnVisible);
			CheckForAnchorUpdate(NavButtonUpdateMode.OnVisible);
		}
		else
		{
			CheckForScaleUpdate(NavButtonUpdateMode.OnAnyStateChange);
			CheckForAnchorUpdate(NavButtonUpdateMode.OnAnyStateChange);
		}
		OnStateChanged();
	}

	/// <summary>
	/// Snaps alpha to the target instead of letting LateUpdate fade it.
	/// </summary>
	public void SetStateImmediate(NavButtonState newState)
	{
		SetState(newState);
		Alpha = GetAlphaFromState(newState);
	}

	protected static Sprite GetSkinSprite(NavButtonSkin skin)
	{
		// The lowercased enum name completes the resource path; a missing sprite logs an error and
		// null is returned.
		string text = skin.ToString().ToLower();
		Sprite sprite = Resources.Load<Sprite>("UI/NavButtons/img_level_ui_navButton_" + text);
		if (sprite == null)
		{
			Debug.LogError("[NavButton] NavButtonSkin." + skin + " has not been configured.");
		}
		return sprite;
	}

	protected static Sprite GetControllerButtonSkinSprite(int index)
	{
		// Six animation frames: indices 0–3 load frame1–frame4, index 4 loads frame3 and index 5
		// loads frame2.
		if (_buttonSprites == null || _buttonSprites.Length == 0)
		{
			_buttonSprites = new Sprite[6];
			for (int i = 0; i < _buttonSprites.Length; i++)
			{
				if (i == 4)
				{
					_buttonSprites[i] = Resources.Load<Sprite>("UI/NavButtons/img_level_ui_navButton_button_frame3");
				}
				else if (i == 5)
				{
					_buttonSprites[i] = Resources.Load<Sprite>("UI/NavButtons/img_level_ui_navButton_button_frame2");
				}
				else
				{
					_buttonSprites[i] = Resources.Load<Sprite>("UI/NavButtons/img_level_ui_navButton_button_frame" + (i + 1));
				}
			}
		}
		return _buttonSprites[index];
	}

	protected static float GetAlphaFromState(NavButtonState state)
	{
		switch (state)
		{
		case NavButtonState.Visible:
			return 1f;
		case NavButtonState.Hidden:
			return 0f;
		case NavButtonState.Disabled:
			return 0.25f;
		// States with no mapping log an error and fall back to fully visible.
		default:
			Debug.LogError("[NavButton] NavButtonState." + state + " has not been configured.");
			return 1f;
		}
	}

	protected void SetMaterialColors()
	{
		Material.SetColor("_ColorBack", _colorBack);
		Material.SetColor("_ColorInner", _colorInner);
		Material.SetColor("_ColorBorder", _colorBorder);
	}

	private void CheckForScaleUpdate(NavButtonUpdateMode mode)
	{
		if (_scaleUpdateMode == mode)
		{
			SetSizeRelativeToScreenWidth(_scalePercentage.Value);
		}
	}

	private void CheckForAnchorUpdate(NavButtonUpdateMode mode)
	{
		if (_anchorUpdateMode == mode)
		{
			AnchorToCameraBounds(_verticalAnchor, _horizontalAnchor);
		}
	}

	protected virtual void OnStateChanged()
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// A second press is ignored while one is active or any touch is held, and nothing happens
		// unless CanBePressed passes.
		if (!IsBeingPressed && _currentTouch == null)
		{
			if (CanBePressed)
			{
				_currentTouch = eventData;
				IsBeingPressed = true;
				StartInputAnimationCoroutine(coroutine_Press());
				if (this.OnDownEvent != null)
				{
					this.OnDownEvent();
				}
				if (_sfxOnDown != null)
				{
					_sfxOnDown.Play();
				}
				HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Accepts only the event that started the press; gamepad presses pass null on both sides,
		// so they match.
		if (IsBeingPressed && !(eventData != _currentTouch))
		{
			_currentTouch = null;
			IsBeingPressed = false;
			StartInputAnimationCoroutine(coroutine_Release());
			if (this.OnUpEvent != null)
			{
				this.OnUpEvent();
			}
			// The click fires on every accepted release, right after the up event; the button is
			// marked activated only after both handlers run.
			if (this.OnClickEvent != null)
			{
				this.OnClickEvent();
			}
			_hasBeenActivated = true;
			if (_sfxOnUp != null)
			{
				_sfxOnUp.Play();
			}
			if (_sfxOnClick != null)
			{
				_sfxOnClick.Play();
			}
			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
		}
	}

	/// <summary>
	/// A change of input type drops any held press. Switching to Controller runs one Update at once
	/// instead of waiting for the next frame.
	/// </summary>
	protected virtual void InputTypeChanged(GameCore.InputType inputType)
	{
		IsBeingPressed = false;
		_currentTouch = null;
		if (inputType == GameCore.InputType.Controller)
		{
			Update();
		}
	}

	private IEnumerator _inputAnimationCoroutine;

	protected void StopInputAnimationCoroutine()
	{
		if (_inputAnimationCoroutine != null)
		{
			StopCoroutine(_inputAnimationCoroutine);
			_inputAnimationCoroutine = null;
		}
	}

	protected void StartInputAnimationCoroutine(IEnumerator coroutine)
	{
		// Stops any running press or release first, so the two animations never drive the press
		// value together.
		StopInputAnimationCoroutine();
		_inputAnimationCoroutine = coroutine;
		StartCoroutine(_inputAnimationCoroutine);
	}

	private const float PRESS_TIME = 0.1f;

	private const Easing.Type PRESS_EASE = Easing.Type.CubicOut;

	private IEnumerator coroutine_Press()
	{
		float t = 0f;
		// Eases the press value from 0 to 1 over 0.1 s of local time. The loop can end short of 1,
		// so the value is set to exactly 1 afterwards.
		while (t < 0.1f)
		{
			float t2 = t / 0.1f;
			SetPressValue(Easing.Ease(Easing.Type.CubicOut, 0f, 1f, t2));
			t += base.LocalDeltaTime;
			yield return null;
		}
		SetPressValue(1f);
	}

	private const float RELEASE_TIME = 0.2f;

	private const Easing.Type RELEASE_EASE = Easing.Type.CubicOut;

	private IEnumerator coroutine_Release()
	{
		float t = 0f;
		// Eases back from 1 to 0 over 0.2 s, then sets exactly 0.
		while (t < 0.2f)
		{
			float t2 = t / 0.2f;
			SetPressValue(Easing.Ease(Easing.Type.CubicOut, 1f, 0f, t2));
			t += base.LocalDeltaTime;
			yield return null;
		}
		SetPressValue(0f);
	}

	public void OnMouseEnter()
	{
		_ = CanBePressed;
	}

	public void OnMouseExit()
	{
	}

	/// <summary>
	/// The cursor hover state is set only for a pressable button, but it is cleared on exit
	/// whatever the button's state.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (CanBePressed)
		{
			CursorManager.Instance.MouseOver(base.gameObject);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		CursorManager.Instance.MouseExit(base.gameObject);
	}

	/// <summary>
	/// Receives 0 when released and 1 when fully pressed, with eased values in between.
	/// </summary>
	protected abstract void SetPressValue(float value);

	public abstract void SetSizeRelativeToScreenWidth(float percentageOfWidth);

	public abstract void AnchorToCameraBounds(ScreenAnchor.VerticalPosition v, ScreenAnchor.HorizontalPosition h);

	protected abstract string ShaderName { get; }

	protected abstract float Alpha { get; set; }

	protected abstract void Validate();
}
