using UnityEngine;

/// <summary>
/// A scene shown at boot.
/// </summary>
public class StartSceneSplashScreen : AbstractMonoBehaviour
{
	#region Properties

	/// <summary>
	/// Gets a value indicating whether this splash screen is currently shown.
	/// </summary>
	/// <value><c>true</c> if the splash screen is showing; otherwise, <c>false</c>.</value>
	public bool IsActive { get; private set; }

	/// <summary>
	/// Gets a value indicating whether this splash screen has completed.
	/// </summary>
	/// <value><c>true</c> if the splash screen has completed; otherwise, <c>false</c>.</value>
	public bool IsComplete { get; private set; }

	#endregion

	#region Fields
	[Header("Input")]
	[SerializeField] bool _continueOnInput = false;

	[Header("Button")]
	[SerializeField] bool _continueOnNextButton = false;
	[SerializeField] AbstractNavButton _nextButton = null;
	
	[Header("Timer")]
	[SerializeField] bool _continueAfterTime = true;
	[SerializeField] float _continueTime = 4f;
	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();

		IsActive = false;
		IsComplete = false;
	}

	protected override void Start()
	{
		base.Start();
	}

	float _time;

	protected override void Update()
	{
		base.Update();

		if (!IsActive)
			return;

		// advance if user has provided input
		if (_continueOnInput)
		{
			if (Input.anyKeyDown || ControllerUtils.AnyButtonDown)
			{
				OnComplete();
				return;
			}
		}

		_time += LocalDeltaTime;
		if (_continueAfterTime && _time >= _continueTime)
		{
			OnComplete();
		}
	}

	/// <summary>
	/// Begins the splash screen internally.
	/// </summary>
	public void StartSplashScreen()
	{
		IsComplete = false;
		IsActive = true;

		_time = 0f;

		// watch for input events
		TouchInputManager.Instance.OnTouchBeginEvent += OnTouchBegin;

		if (_nextButton != null)
		{
			_nextButton.OnClickEvent += OnNextButtonClicked;
			_nextButton.SetState(NavButtonState.Visible);
		}
	}

	/// <summary>
	/// Ends the splash screen internally.
	/// </summary>
	public void EndSplashScreen()
	{
	}

	/// <summary>
	/// Raises the next button clicked event.
	/// </summary>
	void OnNextButtonClicked()
	{
		if (!_continueOnNextButton)
			return;

		OnComplete();
	}

	/// <summary>
	/// Called when the screen is tapped or clicked.
	/// </summary>
	/// <param name="touch">The touch data.</param>
	void OnTouchBegin(TouchInfo touch)
	{
		if (!_continueOnInput)
			return;

		OnComplete();
	}

	/// <summary>
	/// Called when the splash screen is completed.
	/// </summary>
	void OnComplete()
	{
		if (IsComplete)
			return;

		IsActive = false;
		IsComplete = true;

		// stop watching for input events
		TouchInputManager.Instance.OnTouchBeginEvent -= OnTouchBegin;

		if (_nextButton != null)
		{
			_nextButton.OnClickEvent -= OnNextButtonClicked;
			_nextButton.SetState(NavButtonState.Hidden);
		}
	}

	#endregion
}
