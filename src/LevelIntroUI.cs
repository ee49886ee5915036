/*
 * Shows the current level's numbered title, then fades it out and reports completion. Init sets
 * the text and starts the fade coroutine. Update turns any key, mouse button or new touch into a
 * request to end early. The coroutine holds the title for up to three seconds or until that
 * request comes, fades the group to transparent over half a second, runs the callbacks and
 * destroys its own object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelIntroUI : AbstractMonoBehaviour
{
	public const string PATH = "UI/LevelIntroUI";

	#region Members

	[SerializeField]
	private Text _text;
	[SerializeField]
	private CanvasGroup _canvasGroup;
	[SerializeField]
	private CanvasGroup _buttonCanvasGroup;

	private bool _continue = false;
	private System.Action _onCompleteCallback;

	#endregion

	public void Init(System.Action onCompleteCallback)
	{
		_text.text = LevelManager.CurrentLevel.LevelInfo.IndexedDisplayName;
		_onCompleteCallback += onCompleteCallback;

		StartCoroutine(fade_cr());
	}

	#region Event Handlers

	protected override void Awake()
	{
		base.Awake();
		SetButtonAlpha(0);
	}

	protected override void Update()
	{
		base.Update();

		if (_continue)
		{
			return;
		}

		if (Input.anyKeyDown)
		{
			Continue();
		}

		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
		{
			Continue();
		}

		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.GetTouch(i).phase == TouchPhase.Began)
			{
				Continue();
			}
		}
	}

	private void Continue()
	{
		if (_continue)
		{
			return; // avoid multiple calls to this
		}
		_continue = true;
	}

	#endregion

	private void SetAlpha(float alpha)
	{
		_canvasGroup.alpha = alpha;
	}

	private void SetButtonAlpha(float value)
	{
		_buttonCanvasGroup.alpha = value;
	}

	private IEnumerator fade_cr()
	{
		yield return WaitForSeconds(0.3f);
		float t = 0; // in case we're not using an animation, this sets the duration of the intro
		// Clears any input given during the 0.3 s delay, so only presses after it shorten the
		// intro.
		_continue = false;
		while (t < 3f && !_continue)
		{
			t += this.LocalDeltaTime;
			yield return null;
		}
		yield return TweenValue(1, 0, 0.5f, Easing.Type.Linear, SetAlpha);
		if (_onCompleteCallback != null)
		{
			_onCompleteCallback.Invoke();
		}
		// Runs after the callbacks, so the intro object still exists while they run.
		Destroy(this.gameObject);
	}

	private IEnumerator fadeButton_cr()
	{
		yield return WaitForSeconds(3f); // wait for timeout to re-enable input

		if (!_continue) // if we haven't released this button...
		{
			yield return TweenValue(0, 1, 0.6f, Easing.Type.Linear, SetButtonAlpha);
		}
	}
}
