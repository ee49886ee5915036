/*
 * Single menu music player loaded from a Resources prefab, driving the volume parameter of an FMOD
 * event with tweens. FadeOut ends by stopping the event and destroying the object, which frees
 * Instance for a new player. The pause fades keep the object alive.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class MenuSceneMusic : AbstractMonoBehaviour
{
	public const string PATH = "Audio/MenuScene_Music";
	[SerializeField] private StudioEventEmitter _musicEvent;

	public static MenuSceneMusic Instance { get; private set; }
	public static MenuSceneMusic Init()
	{
		return Instantiate(Resources.Load<MenuSceneMusic>(PATH));
	}


	protected override void Awake()
	{
		base.Awake();

		// A second copy destroys itself before playing, so only one music event runs.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;

		_musicEvent.Play();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (Instance == this)
			Instance = null;
	}


	public void FadeOut()
	{
		StartCoroutine(coroutine_FadeOut());
	}

	public void FadeOutPause()
	{
		StartCoroutine(coroutine_FadeOutPause());
	}

	public void FadeInPause()
	{
		StartCoroutine(coroutine_FadeInPause());
	}

	private void SetVolume(float value)
	{
		_musicEvent.SetParameter("volume", value);
	}


	/// <summary>
	/// Both pause fades start from fixed values, not from the current volume.
	/// </summary>
	private IEnumerator coroutine_FadeOutPause()
	{
		yield return TweenValue(1f, 0f, 1f, SetVolume, null);
	}

	private IEnumerator coroutine_FadeInPause()
	{
		yield return TweenValue(0f, 1f, 1f, SetVolume, null);
	}

	private IEnumerator coroutine_FadeOut()
	{
		yield return TweenValue(1f, 0f, 1f, SetVolume, null);
		_musicEvent.Stop();
		Destroy(gameObject);
	}
}
