// Stand-in for Rewired's Player (namespace Rewired): action queries answered from StandInInput.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		public ControllerHelper controllers { get; } = new ControllerHelper();

		internal Player()
		{
		}

		public bool GetButton(string actionName) => StandInInput.GetButton(actionName);
		public bool GetButtonDown(string actionName) => StandInInput.GetButtonDown(actionName);
		public bool GetButtonUp(string actionName) => StandInInput.GetButtonUp(actionName);
		public bool GetAnyButtonDown() => StandInInput.GetAnyButtonDown();
		public bool GetAnyButtonUp() => StandInInput.GetAnyButtonUp();
		public float GetAxis(string actionName) => StandInInput.GetAxis(actionName);
		public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName) => new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName));

		public sealed class ControllerHelper
		{
			public IList<Joystick> Joysticks => StandInInput.Joysticks;

			public Controller GetFirstControllerWithTemplate<TControllerTemplate>() where TControllerTemplate : IControllerTemplate
			{
				foreach (Joystick joystick in StandInInput.Joysticks)
				{
					// Any connected joystick matches a gamepad or base template request, where
					// Rewired checks each controller's own templates.
					if (joystick.isConnected && typeof(TControllerTemplate).IsAssignableFrom(typeof(IGamepadTemplate))) return joystick;
				}
				return null;
			}
		}
	}
}
