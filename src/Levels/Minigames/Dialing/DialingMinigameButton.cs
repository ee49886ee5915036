/*
 * Wraps one keypad button. When its UISimpleButton is clicked, it raises OnButtonPressEvent with
 * the string set in the inspector, which the dialing minigame appends to its number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Minigames.Dialing
{
	public class DialingMinigameButton : AbstractMonoBehaviour
	{
		[SerializeField] private string _value = null;
		[SerializeField] private UISimpleButton _button = null;

		public delegate void DialingAction(string value);
		public DialingAction OnButtonPressEvent;

		protected override void Start()
		{
			base.Start();

			_button.OnClickEvent += OnPress;
		}

		private void OnPress()
		{
			if (OnButtonPressEvent != null)
				OnButtonPressEvent(_value);
		}
	}
}
