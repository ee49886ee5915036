// Stand-in for the Unity engine (UnityEngine.Events): events that invoke their runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>
		/// Holds only listeners added at runtime. Unlike Unity, it has no Inspector-set listeners
		/// and no RemoveListener.
		/// </summary>
		[NonSerialized] protected readonly List<Delegate> _listeners = new List<Delegate>();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in _listeners.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _listeners.ToArray()) a(arg0); }
	}
}
