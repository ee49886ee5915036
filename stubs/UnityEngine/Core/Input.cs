// Stand-in for the Unity engine (Input): no device is present; the example and tests set the mouse, touches and keys as a device would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum TouchType { Direct, Indirect, Stylus }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
		public float altitudeAngle { get; set; }
		public float azimuthAngle { get; set; }
		public float radius { get; set; }
		public float radiusVariance { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
		public Vector3 gravity { get; set; } = new Vector3(0, -1, 0);
		public Vector3 rotationRate { get; set; }
		public Vector3 userAcceleration { get; set; }
	}

	public static class Input
	{
		private static readonly HashSet<int> _held = new HashSet<int>(), _thisFrame = new HashSet<int>(), _lastFrame = new HashSet<int>();
		private const int Mouse = 100000;

		/// <summary>
		/// This is settable here so a caller can place the pointer, whereas in Unity it is
		/// read-only and follows the device.
		/// </summary>
		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }
		public static Vector3 acceleration { get; set; }
		public static Gyroscope gyro { get; } = new Gyroscope();
		/// <summary>The touches of this frame, as the device reports them.</summary>
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		/// <summary>Presses or releases a mouse button, as the device would.</summary>
		public static void SetMouseButton(int button, bool down) { Set(Mouse + button, down); }
		/// <summary>Presses or releases a key, as the device would.</summary>
		public static void SetKey(KeyCode key, bool down) { Set((int)key, down); }
		private static void Set(int code, bool down) { if (down) _held.Add(code); else _held.Remove(code); }

		internal static void NextFrame()
		{
			// Presses made with SetKey or SetMouseButton show only from the next Frame. Pressing A
			// between frames makes GetKeyDown(A) true for that one frame, and then only GetKey
			// stays true.
			_lastFrame.Clear(); _lastFrame.UnionWith(_thisFrame);
			_thisFrame.Clear(); _thisFrame.UnionWith(_held);
		}
		/// <summary>Releases everything.</summary>
		public static void Clear() { _held.Clear(); _thisFrame.Clear(); _lastFrame.Clear(); touches = new Touch[0]; }

		public static bool GetMouseButton(int button) { return _thisFrame.Contains(Mouse + button); }
		public static bool GetMouseButtonDown(int button) { return _thisFrame.Contains(Mouse + button) && !_lastFrame.Contains(Mouse + button); }
		public static bool GetMouseButtonUp(int button) { return !_thisFrame.Contains(Mouse + button) && _lastFrame.Contains(Mouse + button); }
		public static bool GetKey(KeyCode key) { return _thisFrame.Contains((int)key); }
		public static bool GetKeyDown(KeyCode key) { return _thisFrame.Contains((int)key) && !_lastFrame.Contains((int)key); }
		public static bool anyKeyDown { get { return _thisFrame.Any(k => !_lastFrame.Contains(k)); } }
	}
}
