/*
 * Drives a button from pointer events and from one mapped controller button, and raises
 * OnDownEvent, OnUpEvent and OnClickEvent. Pointer handlers check interactivity and scene loading
 * before calling OnDown or OnUp. Those two set IsBeingPressed, trigger haptics and start the press
 * or release animation. LateUpdate polls the controller and calls the same pointer handlers with
 * null event data, so both input routes pass the same checks. Hover state switches controller
 * input on and off and tweens the colour and scale of _graphic. StartScale, captured in Awake, is
 * the resting size that every animation returns to.
 */
using System;
using System.Collections;
using FMODUnity;
using RektTransform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UISimpleButton : ControllerInputMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// None gives no haptics; OnPressAndRelease gives a heavy pulse on down and a light one on up;
    /// OnClick gives a heavy pulse on click only.
    /// </summary>
    public enum HapticMode
    {
        None = -1,
        OnPressAndRelease = 0,
        OnClick = 1
    }

	/// <summary>
	/// Multiplies StartScale while pressed, e.g. (1, 1, 1) shrinks to (0.9, 0.9, 0.9).
	/// </summary>
	private const float DEFAULT_SCALE_PRESSED = 0.9f;
	
	[Space(5)]
	[SerializeField] private bool _bumpPress = false;
	
	[Header("Animation")]
	[SerializeField] private OverridableFloat _pressedScale = DEFAULT_SCALE_PRESSED;
	[Space(5)] // handles some automatic spacing in inspector. Ignores it for prefab overrides, sadly
	[SerializeField] private OverridableEase _pressEase = Easing.Type.SineOut;
	[SerializeField] private OverridableFloat _pressTime = 0.075f;

	[Space(5)]
	[SerializeField] private OverridableEase _releaseEase = Easing.Type.ExpoOut;
	[SerializeField] private OverridableFloat _releaseTime = 0.25f;

    /// <summary>
    /// The colours are applied to _graphic on hover and unhover; the hover scale multiplies
    /// StartScale, e.g. 1.1 grows (1, 1, 1) to (1.1, 1.1, 1.1).
    /// </summary>
    [SerializeField] private Color _baseColour = Color.white, _hoverColour = new Color(1f, 0.94f, 0f);
    [SerializeField] private float _hoverScale = 1.1f;
	[Header("Hover Animations")]
	[SerializeField] private Graphic _graphic;

	[Header("Audio")]
	[FormerlySerializedAs("_audioOnClick")] [SerializeField] private StudioEventEmitter _sfxOnClick;

	[Header("Haptics")]
	[SerializeField] private HapticMode _hapticMode = HapticMode.None;

	[Header("Controller")]
	[SerializeField] private ControllerUtils.Button _button = ControllerUtils.Button.None;
	[SerializeField] private bool _usesCursorWithGamepad = false;

	[Header("HomeMenuButton")]
	[SerializeField] bool _isMenuButton = false;
	[SerializeField] Transform _childToScale;
	[SerializeField] Text _childText;
	
	private Collider2D _collider;
	
    public event Action OnDownEvent, OnUpEvent, OnClickEvent;

	private bool _isInteractive = true;

	/// <summary>
	/// Kept as the IEnumerator instance so StopCoroutine can halt exactly the running press or
	/// release animation.
	/// </summary>
	private IEnumerator _scaleCoroutine;
	private Coroutine _hoverCoroutine;

	/// <summary>
	/// Becomes true once the collider is inside the camera frustum; no code in this class sets it
	/// back to false.
	/// </summary>
	private bool _visibleEnabled = false;
	
	public override bool ControllerInputEnabled
	{
		get
		{			
			// With dialogue input allowed, the base getter is bypassed and input needs only a
			// controller in use and the raw enabled flag.
			return !AllowDialogueControllerInput ? 
					base.ControllerInputEnabled : 
					GameCore.UsingController && RawControllerInputEnabled;
		}

		set
		{
			base.ControllerInputEnabled = value;
		}
	}
    public Vector3 StartScale { get; private set; }
	public Text ButtonText { get { return _childText; } }
    public bool IsInteractive
	{
		get { return _isInteractive; }
		set { _isInteractive = value; }
	}
    public bool IsBeingPressed { get; private set; }

	public bool EnableWhenVisible { get; set; } = false;
	public bool ControllerAlwaysInteract { get; set; } = false;
	public bool AllowDialogueControllerInput { get; set; } = false;

	private RectTransform _rectTransform;
	private Vector2 _startAnchoredPosition, _pressedAnchoredPosition;

    protected override void Awake()
    {
	    base.Awake();

        _collider = GetComponent<Collider2D>();
		StartScale = transform.localScale;
		IsBeingPressed = false;

	    if (_isMenuButton)
	    {
		    // Menu buttons animate the child, so their resting scale comes from it.
		    StartScale = _childToScale.localScale;
	    }

		if (_bumpPress)
		{
			_rectTransform = GetComponent<RectTransform>();

			if (_rectTransform != null)
			{
				_startAnchoredPosition = _rectTransform.anchoredPosition;
				
				_pressedAnchoredPosition = _startAnchoredPosition;
				// The pressed position sits 5% of the rect height lower, e.g. a height of 40 moves
				// the button down by 2 units.
				_pressedAnchoredPosition.y -= _rectTransform.GetHeight() * 0.05f;
			}
			else
			{
				// Without a RectTransform the bump option is turned off, so the bump coroutines
				// never touch a null _rectTransform.
				_bumpPress = false;
			}
		}

		// OnDestroy removes this handler; keep the two in step.
		GameCore.OnInputTypeChanged += InputTypeChanged;
    }

	protected override void OnDisable()
	{
		base.OnDisable();

		// Clears this object's hover entry on disable; the null check covers a missing manager
		// instance.
		if ( CursorManager.Instance != null )
			CursorManager.Instance.MouseExit( gameObject );
	}

	protected override void LateUpdate()
    {
		// Controller polling runs only while controller input is on, the button is interactive and
		// no gamepad cursor is in use.
		if ( !ControllerInputEnabled || !IsInteractive || _usesCursorWithGamepad )
			return;

		if ( EnableWhenVisible && !_visibleEnabled )
		{
			// Needs a Collider2D on this object; this test runs each frame until the collider is
			// first seen.
			var camPlanes = GeometryUtility.CalculateFrustumPlanes( LevelCamera.Instance.Camera );
			_visibleEnabled = GeometryUtility.TestPlanesAABB( camPlanes, _collider.bounds );
		}

		if ( EnableWhenVisible && !_visibleEnabled )
			return;

		// A button-up sends click then up, and the click is raised even when no down was accepted
		// before it.
		if ( ControllerUtils.GetButtonDown( _button ) )
			OnPointerDown( null );

		if ( ControllerUtils.GetButtonUp( _button ) )
		{
			OnPointerClick(null);
			OnPointerUp(null);
		}		
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameCore.OnInputTypeChanged -= InputTypeChanged;
	}

	private void InputTypeChanged(GameCore.InputType input)
	{
		// Clears the pressed flag so that a press begun with the old input type does not block the
		// next OnPointerDown.
		IsBeingPressed = false;
	}

    public void OnPointerDown(PointerEventData eventData)
    {
	    // Repeated downs are ignored; OnPointerUp has no such check and runs OnUp whenever the
	    // button is interactive.
	    if (IsBeingPressed)
	    {
		    return;
	    }
	    
	    if (!IsInteractive)
	    {
		    return;
	    }
	    
	    if (SceneLoader.LoadingInProgress)
	    {
		    return;
	    }

		OnDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
	    if (!IsInteractive)
	    {
		    return;
	    }
	    
	    if (SceneLoader.LoadingInProgress)
	    {
		    return;
	    }

		OnUp();
    }

	protected virtual void OnDown()
    {
		
	    // Checked again here so that calls from subclasses or direct calls also do nothing while a
	    // scene loads.
	    if (SceneLoader.LoadingInProgress)
	    {
		    return;
	    }

		if ( _hapticMode == HapticMode.OnPressAndRelease )
			HapticFeedback.Trigger( HapticFeedbackPattern.ImpactHeavy );

		IsBeingPressed = true;
		
		// Bump mode moves the rect down instead of scaling it.
		StartScaleCoroutine(_bumpPress ? coroutine_Press_Bump() : coroutine_Press());

	    if (OnDownEvent != null)
	    {
		    OnDownEvent.Invoke();
	    }
	    
    }

	protected virtual void OnUp()
    {
	    if (SceneLoader.LoadingInProgress)
	    {
		    return;
	    }

		if ( _hapticMode == HapticMode.OnPressAndRelease )
			HapticFeedback.Trigger( HapticFeedbackPattern.ImpactLight );

		IsBeingPressed = false;
	    
	    StartScaleCoroutine(_bumpPress ? coroutine_Release_Bump() : coroutine_Release());

		if (OnUpEvent != null)
		{
			OnUpEvent.Invoke();
		}
    }

    public void OnPointerClick(PointerEventData eventData)
    {
	    if (SceneLoader.LoadingInProgress)
	    {
		    return;
	    }
	    
	    if (!IsInteractive)
	    {
		    return;
	    }
	    
	    // Click handling does not depend on IsBeingPressed.
	    if ( _hapticMode == HapticMode.OnClick )
			HapticFeedback.Trigger( HapticFeedbackPattern.ImpactHeavy );
	    
	    if (_sfxOnClick != null)
	    {
		    _sfxOnClick.Play();
	    }
	    
	    if (OnClickEvent != null)
	    {
		    OnClickEvent.Invoke();
	    }
    }

	protected void StopScaleCoroutine()
	{
		if ( _scaleCoroutine != null )
		{
			StopCoroutine( _scaleCoroutine );
			_scaleCoroutine = null;
		}
	}

	protected void StartScaleCoroutine( IEnumerator coroutine )
	{
		// Stopping the old animation first keeps press and release from writing the same transform
		// at once.
		StopScaleCoroutine();
		
		_scaleCoroutine = coroutine;
		
		StartCoroutine( _scaleCoroutine );
	}

	private IEnumerator coroutine_Press()
	{
		// A time of 0 or less skips the loop and snaps straight to the end; inside the loop lerpT
		// stays below 1, so the final assignment sets the exact end scale.
		float time = _pressTime.Value;
		float t = 0;
		Vector3 start = StartScale;
		Vector3 end = StartScale * _pressedScale.Value;
		while (t < time)
		{
			float lerpT = t / time;
			Vector3 newScale = Easing.Vector3Ease(_pressEase.Value, start, end, lerpT);

			if (_isMenuButton)
			{
				_childToScale.localScale = newScale;
				
			}
			else
			{
				transform.localScale = newScale;
			}

			
			t += LocalDeltaTime;
			yield return null;
		}

		if (_isMenuButton)
		{
			_childToScale.localScale = end;
		}
		else
		{
			transform.localScale = end;
		}
	}

	private IEnumerator coroutine_Release()
	{
		float time = _releaseTime.Value;
		float t = 0;
		// Starts from the full pressed scale whatever the current scale is, so a release during a
		// half-finished press jumps to the pressed scale first.
		Vector3 start = StartScale * _pressedScale.Value;
		Vector3 end = StartScale;
		while (t < time)
		{
			float lerpT = t / time;
			Vector3 newScale = Easing.Vector3Ease(_releaseEase.Value, start, end, lerpT);

			if (_isMenuButton)
			{
				_childToScale.localScale = newScale;
			}
			else
			{
				transform.localScale = newScale;
			}
			
			t += LocalDeltaTime;
			yield return null;
		}

		if (_isMenuButton)
		{
			_childToScale.localScale = end;
		}
		else
		{
			transform.localScale = end;
		}
	}

	private IEnumerator coroutine_Press_Bump()
	{
		float t = 0;
		
		// The press time is read on every pass, so changing the value mid-animation alters the
		// remaining duration.
		while (t < _pressTime.Value)
		{
			float lerpT = t / _pressTime.Value;
			
			_rectTransform.anchoredPosition = Easing.Vector2Ease(Easing.Type.CubicOut, _startAnchoredPosition, _pressedAnchoredPosition, lerpT);

			t += LocalDeltaTime;
			
			yield return null;
		}
		
		_rectTransform.anchoredPosition = _pressedAnchoredPosition;
	}
	
	private IEnumerator coroutine_Release_Bump()
	{
		float t = 0;
		
		while (t < _releaseTime.Value)
		{
			float lerpT = t / _releaseTime.Value;

			// The Vector2 positions go through the Vector3 ease and back, which drops the Z
			// component.
			_rectTransform.anchoredPosition = Easing.Vector3Ease(Easing.Type.CubicOut, _pressedAnchoredPosition, _startAnchoredPosition, lerpT);

			t += LocalDeltaTime;
			
			yield return null;
		}
		
		_rectTransform.anchoredPosition = _startAnchoredPosition;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		CursorManager.Instance.MouseOver(gameObject);
		
		SetHoveredState(true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		CursorManager.Instance.MouseExit(gameObject);
		
		SetHoveredState(false);
	}

    public void SetHoveredState(bool isHovered)
	{
		// With a controller, hovering enables controller input; unhovering always disables it;
		// with a mouse, hovering leaves it unchanged.
		if (!ControllerAlwaysInteract)
		{
			if (GameCore.UsingController || !isHovered)
			{
				ControllerInputEnabled = isHovered;
			}
		}
		
		if ( _graphic == null )
			return;
		
		// Skips starting a coroutine on an inactive object, which Unity does not allow.
		if ( !gameObject.activeSelf )
			return;

		// Stopping any earlier hover tween keeps rapid enter and exit from running two tweens on
		// one graphic.
		if ( _hoverCoroutine != null )
			StopCoroutine( _hoverCoroutine );

		_hoverCoroutine = StartCoroutine( UIUtilities.coroutine_ChangeColourAndScale(
			_isMenuButton ? _childToScale : transform, 
			_graphic, 
			isHovered ? _hoverColour : _baseColour, 
			isHovered ? StartScale * _hoverScale : StartScale,
			() => _hoverCoroutine = null ));
    }
}
