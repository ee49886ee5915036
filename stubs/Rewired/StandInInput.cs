// Stand-in input state for the Rewired stand-in: tests set action buttons and axes.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class StandInInput
	{
		class Button
		{
			public bool Pressed;
			public int Frame = int.MinValue;
		}

		static readonly Dictionary<string, Button> _buttons = new Dictionary<string, Button>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		internal static readonly List<Joystick> Joysticks = new List<Joystick>();

		public static void SetButton(string action, bool pressed)
		{
			if (!_buttons.TryGetValue(action, out Button button)) _buttons[action] = button = new Button();
			if (button.Pressed == pressed) return;
			button.Pressed = pressed;
			button.Frame = Time.frameCount;
		}

		public static void SetAxis(string action, float value) => _axes[action] = value;

		public static void Reset()
		{
			_buttons.Clear();
			_axes.Clear();
			Joysticks.Clear();
		}

		// A change counts for the frame it was set in and the next one, so a change made between frames shows on the next frame.
		static bool Changed(Button b) => Time.frameCount - b.Frame <= 1 && Time.frameCount >= b.Frame;

		internal static bool GetButton(string action) => _buttons.TryGetValue(action, out Button b) && b.Pressed;
		internal static bool GetButtonDown(string action) => _buttons.TryGetValue(action, out Button b) && b.Pressed && Changed(b);
		internal static bool GetButtonUp(string action) => _buttons.TryGetValue(action, out Button b) && !b.Pressed && Changed(b);
		internal static float GetAxis(string action) => _axes.TryGetValue(action, out float v) ? v : 0f;

		internal static bool GetAnyButtonDown()
		{
			foreach (KeyValuePair<string, Button> pair in _buttons) if (pair.Value.Pressed && Changed(pair.Value)) return true;
			return false;
		}

		internal static bool GetAnyButtonUp()
		{
			foreach (KeyValuePair<string, Button> pair in _buttons) if (!pair.Value.Pressed && Changed(pair.Value)) return true;
			return false;
		}
	}
}
