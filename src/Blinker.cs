using System.Collections;
using UnityEngine;

/// <summary>
/// Plays through its children after a random delay.
/// </summary>
public class Blinker : AbstractMonoBehaviour
{
	public enum Mode { Forward, PingPong }

	[Tooltip("Forward = Frames will play in order, PingPong = Frames will play in order, then in reverse order")]
	public Mode mode = Mode.PingPong;

	[Range(1, 60)]
	[Tooltip("How fast these frames should play")]
	public int framesPerSecond = 30;

	[Tooltip("The delay (in seconds) between blinks")]
	public MinMax delayRange = new MinMax(1, 8);

	private Transform[] _frames;
	private float _time = 0;
	private bool _blinking = false;
	private IEnumerator _blinkCoroutine;

	#region Properties
	/// <summary>
	/// Gets or sets a value indicating whether blinking is paused.
	/// Paused blinking will ignore manual or delayed blinks.
	/// </summary>
	/// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
	public bool IsPaused { get; set; }
	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();

		// cache all children
		var frameList = new System.Collections.Generic.List<Transform>();
		foreach (Transform child in transform)
		{
			frameList.Add(child);
		}
		_frames = frameList.ToArray();

		// turn every child off
		SetFrame(-1);

		// begin delay
		BeginDelay();
	}

	protected override void Update()
	{
		base.Update();

		// blinker is currently waiting to blink; wait is progress.
		if (IsPaused || _blinking)
			return;

		// blink when it's time to blink
		_time -= LocalDeltaTime;
		if (_time <= 0)
		{
			Blink();
		}
	}

	/// <summary>
	/// Manually begins the blink animation.
	/// </summary>
	public void Blink()
	{
		if (IsPaused)
			return;

		if (_blinkCoroutine != null)
		{
			StopCoroutine(_blinkCoroutine);
		}

		_blinkCoroutine = coroutine_Blink();
		StartCoroutine(_blinkCoroutine);

		_blinking = true;
	}

	/// <summary>
	/// Begins the delay between blinks.
	/// </summary>
	void BeginDelay()
	{
		_time = delayRange.GetRandomFloat();
		_blinking = false;
	}

	/// <summary>
	/// Enables the current frame and disables all others.
	/// </summary>
	void SetFrame(int index)
	{
		foreach (var obj in _frames)
		{
			obj.gameObject.SetActive(false);
		}

		if (index >= 0 && index < _frames.Length)
		{
			_frames[index].gameObject.SetActive(true);
		}
	}
	#endregion

	#region Coroutines

	IEnumerator coroutine_Blink()
	{
		float frameDelay = 1f / framesPerSecond;

		// run animation once
		int blinkCount = 1;

		// but sometimes run twice
		if (Random.value > 0.7f)
			blinkCount = 2;
		
		while (blinkCount > 0)
		{
			// play forwards
			for (int i = 0; i < _frames.Length; i++)
			{
				SetFrame(i);
				yield return WaitForSeconds(frameDelay);
			}

			if (mode == Mode.PingPong)
			{
				// play backwards
				for (int i = _frames.Length - 1; i >= 0; i--)
				{
					SetFrame(i);
					yield return WaitForSeconds(frameDelay);
				}
			}

			// turn off after animation
			SetFrame(-1);
			yield return WaitForSeconds(frameDelay);

			blinkCount -= 1;
		}

		// begin delay
		BeginDelay();
	}

	#endregion
}
