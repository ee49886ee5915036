/*
 * Serves as a base class for game components. It supplies empty overridable Unity message handlers
 * and a time-scaled delta taken from TimeManager, and it offers coroutine helpers for delayed
 * callbacks, waits and tweens. The two non-serialized fields, _timeLayer and _ignoreGlobalTime,
 * are the shared state behind all of these. LocalDeltaTime and every wait or tween helper pass
 * them on, so all timing follows the object's own time layer. Every helper starts its coroutine on
 * this component, so it runs only as long as Unity keeps this behaviour's coroutines running.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class AbstractMonoBehaviour : MonoBehaviour, ISerializable
{
	[NonSerialized]
	protected bool _ignoreGlobalTime;
	[NonSerialized]
	protected TimeManager.Layer _timeLayer;

	public virtual bool IgnoreGlobalTime => _ignoreGlobalTime;
	public virtual TimeManager.Layer TimeLayer => _timeLayer;
	/// <summary>
	/// Read fresh on each access, so a change to the layer or flag takes effect on the next frame
	/// of any running coroutine.
	/// </summary>
	protected float LocalDeltaTime => TimeManager.Delta.GetDelta( _timeLayer, _ignoreGlobalTime );

	protected virtual void Awake()
	{
		// Turns off Unity's OnGUI layout pass for this component; a subclass that overrides Awake
		// must call base.Awake to keep this.
		useGUILayout = false;
	}
	/// <summary>
	/// Unity finds these handlers by name, so subclasses should override them rather than declare
	/// new ones with the same name.
	/// </summary>
	protected virtual void Start() {}
 	protected virtual void Reset() {}
 	protected virtual void OnEnable() {}
	protected virtual void OnDisable() {}
	protected virtual void OnDestroy() {}
	protected virtual void Update() {}
	protected virtual void FixedUpdate() {}
	protected virtual void LateUpdate() {}
	
	protected virtual void OnCollisionEnter(Collision collision) {}
	protected virtual void OnCollisionExit(Collision collision) {}
	protected virtual void OnCollisionStay(Collision collision) {}

	protected virtual void OnTriggerEnter(Collider collider) {}
	protected virtual void OnTriggerExit(Collider collider) {}
	protected virtual void OnTriggerStay(Collider collider) {}
	
	protected virtual void OnCollisionEnter2D(Collision2D collision) {}
	protected virtual void OnCollisionExit2D(Collision2D collision) {}
	protected virtual void OnCollisionStay2D(Collision2D collision) {}

	protected virtual void OnTriggerEnter2D(Collider2D collider) {}
	protected virtual void OnTriggerExit2D(Collider2D collider) {}
	protected virtual void OnTriggerStay2D(Collider2D collider) {}

	/// <summary>
	/// Default no-op implementations of the ISerializable hooks.
	/// </summary>
	public virtual void OnSerialize() {}
	public virtual void OnDeserialize()
	{
	}

	#region Coroutines - Time Delayed Callbacks
	/// <summary>
	/// Counts layer-scaled time, not frames; for example, 0.1 seconds at a steady 0.016 delta runs
	/// the callback after seven frames (0.112 ≥ 0.1).
	/// </summary>
	public Coroutine TimeDelayedCallback(float seconds, Action callback)
	{
		return StartCoroutine(timeDelayedCallback_cr(seconds, callback));
	}
	protected IEnumerator timeDelayedCallback_cr(float time, Action callback)
	{
		float t = 0;
		// With time at or below 0 the loop is skipped and the callback runs inside StartCoroutine,
		// before this method returns; if LocalDeltaTime stays 0, the callback never runs.
		while (t < time)
		{
			// The delta is added before yielding, so each pass counts the frame that has just
			// elapsed.
			t += LocalDeltaTime;
			yield return null;
		}
		
		// A null callback just ends the coroutine.
		callback?.Invoke();
	}
	#endregion

	#region Coroutines - Frame Delayed Callbacks
	protected Coroutine FrameDelayedCallback(Action callback)
	{
		return FrameDelayedCallback(1, callback);
	}
	protected Coroutine FrameDelayedCallback(int frames, Action callback)
	{
		return StartCoroutine(frameDelayedCallback_cr(frames, callback));
	}
	protected IEnumerator frameDelayedCallback_cr(int frames, Action callback)
	{
		// With frames 0 or negative nothing is yielded and the callback runs at once during
		// StartCoroutine.
		for (int i = 0 ; i < frames ; i++)
			yield return null;
		
		callback?.Invoke();
	}
	#endregion
	
	#region Coroutine Extensions
	public Coroutine WaitForSeconds(float seconds)
	{
		// Returns a Coroutine the caller can yield on; it waits on this object's time layer.
		return TimeManager.WaitForSeconds(this, seconds, _timeLayer, _ignoreGlobalTime);
	}
	
	/// <summary>
	/// These overloads default to a 0 to 1 range and linear easing, then funnel into the full
	/// overload below.
	/// </summary>
	public Coroutine TweenValue(float time, Easing.UpdateHandler onUpdateCallback, Action onCompleteCallback = null)
	{
		return TweenValue(0.0f, 1.0f, time, Easing.Type.Linear, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenValue(float start, float end, float time, Easing.UpdateHandler onUpdateCallback, Action onCompleteCallback = null)
	{
		return TweenValue(start, end, time, Easing.Type.Linear, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenValue(float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback, Action onCompleteCallback = null)
	{
		return TweenValue(0.0f, 1.0f, time, ease, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenValue(float start, float end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback, Action onCompleteCallback = null)
	{
		// The explicit this. call with the time layer arguments resolves to an overload defined
		// outside this class, handing it this object's timing settings.
		return this.TweenValue(start, end, time, ease, onUpdateCallback, _timeLayer, _ignoreGlobalTime, onCompleteCallback);
	}

	public Coroutine TweenPosition(Nullable3 start, Nullable3 end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		return this.TweenPosition(start, end, time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenLocalPosition(Nullable3 start, Nullable3 end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		return this.TweenLocalPosition(start, end, time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenRotation(Quaternion start, Quaternion end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		return this.TweenRotation(start, end, time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenLocalRotation(Quaternion start, Quaternion end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		return this.TweenLocalRotation(start, end, time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenEulerAngles(Nullable3 start, Nullable3 end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		return this.TweenEulerAngles(start, end, time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenLocalEulerAngles(Nullable3 start, Nullable3 end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		return this.TweenLocalEulerAngles(start, end, time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenRotation2D(float start, float end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		// Only the Z angle is given; X and Y are passed as null, so 2D rotation tweens act on the
		// Z axis alone.
		return this.TweenEulerAngles(new Nullable3(null, null, start), new Nullable3(null, null, end), time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenLocalRotation2D(float start, float end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		return this.TweenLocalEulerAngles(new Nullable3(null, null, start), new Nullable3(null, null, end), time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	
	public Coroutine TweenScale(Nullable3 start, Nullable3 end, float time, Easing.Type ease, Easing.UpdateHandler onUpdateCallback = null, Action onCompleteCallback = null)
	{
		return this.TweenScale(start, end, time, ease, _timeLayer, _ignoreGlobalTime, onUpdateCallback, onCompleteCallback);
	}
	#endregion
}
