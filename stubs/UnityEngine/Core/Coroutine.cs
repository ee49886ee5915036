// Stand-in for the Unity engine (coroutines and yield instructions): stepped by the stand-in's player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// This is a plain event, so a handler added after Complete has run is never called. Unity
		/// instead calls a handler registered on an already finished operation at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Complete() { progress = 1f; isDone = true; completed?.Invoke(this); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Start, Update, Fixed, EndOfFrame }

		private readonly MonoBehaviour _owner;
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private object _wait;
		private float _waitUntil;
		private int _yieldFrame;
		private static long _waits;
		internal long WaitOrder { get; private set; }
		internal IEnumerator Routine { get; }
		internal bool Done { get; private set; }

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			Routine = routine;
			_stack.Push(routine);
		}

		internal void Stop()
		{
			Done = true;
			_owner._coroutines.Remove(this);
		}

		private bool Ready(Phase phase)
		{
			switch (_wait)
			{
				case null: return phase == Phase.Update && Time.frameCount > _yieldFrame;
				case WaitForSeconds w: return phase == Phase.Update && Time.time >= _waitUntil;
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
				case WaitForFixedUpdate _: return phase == Phase.Fixed;
				case Coroutine c: return c.Done && phase == Phase.Update;
				case AsyncOperation op: return op.isDone && phase == Phase.Update;
				default: return phase == Phase.Update;
			}
		}

		internal void Step(Phase phase)
		{
			if (Done || (phase != Phase.Start && !Ready(phase))) return;
			while (!Done)
			{
				IEnumerator top = _stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (Done) return;
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0) { Stop(); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) { _stack.Push(nested); continue; }
				_wait = current;
				_yieldFrame = Time.frameCount;
				WaitOrder = ++_waits;
				if (current is WaitForSeconds w) _waitUntil = Time.time + w._seconds;
				return;
			}
		}
	}
}
