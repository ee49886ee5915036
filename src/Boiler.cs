using System.Collections;
using UnityEngine;

/// <summary>
/// Shuffles through its children when enabled.
/// </summary>
public class Boiler : AbstractMonoBehaviour
{

	public enum Mode { Forward, Random }

	[Tooltip("Forward = Frames will play in order, Random = Frames will play in random order")]
	public Mode mode;

	[Range(1, 60)]
	[Tooltip("How fast these frames should play")]
	public int framesPerSecond = 30;

	private Transform[] _frames;
	private int _index;

	#region Properties
	/// <summary>
	/// Gets or sets a value indicating whether boiling is paused.
	/// </summary>
	/// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
	public bool IsPaused { get; set; }
	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();

		_frames = new Transform[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			_frames[i] = transform.GetChild(i);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		StartCoroutine(coroutine_Boil());
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		StopAllCoroutines();
	}

	void SetFrame(int index)
	{
		this._index = Mathf.Clamp(index,0, _frames.Length - 1);

		foreach (var frame in _frames)
		{
			frame.gameObject.SetActive(false);
		}

		_frames[_index].gameObject.SetActive(true);
	}

	#endregion

	#region Coroutines

	IEnumerator coroutine_Boil()
	{
		while (true)
		{
			float frameDelay = 1f / framesPerSecond;

			switch (mode)
			{
				case Mode.Forward:

					for (int i = 0; i < _frames.Length; i++)
					{
						SetFrame(i);
						yield return WaitForSeconds(frameDelay);
					}

					if (_frames.Length == 0)
					{
						yield return WaitForSeconds(frameDelay);
					}

					break;

				case Mode.Random:

					// keep track of original index
					int origIndex = _index;

					if (_frames.Length < 2)
					{
						Debug.LogWarning("[Boiler] Boiler must contain at least two frames");
					}
					else
					{
						// keep picking a random index until we get a different frame
						int r = origIndex;
						while (r == origIndex)
						{
							r = Random.Range(0, _frames.Length);
						}
						SetFrame(r);
					}

					// wait a moment
					yield return WaitForSeconds(frameDelay);

					break;

				default:
					Debug.LogWarning("[Boiler] Mode." + mode + " has not yet been configured");
					break;
			}
		}
	}
	#endregion
}
