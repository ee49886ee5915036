/*
 * Runs a keypad puzzle. Each keypad button appends its string to a buffer that is shown in a text
 * field. The delete button trims the last character, and the call button raises OnMinigameComplete
 * only when the buffer equals the target constant exactly. After a successful call, _isComplete
 * latches and every handler returns early, so the buffer stays fixed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Minigames.Dialing
{
	public class DialingMinigame : AbstractMonoBehaviour
	{
		private const string KRISH_NUMBER = "0400000000";
		private const int MAX_NUMBER_LENGTH = 10;

		[SerializeField] private DialingMinigameButton[] _buttons = null;
		[SerializeField] private UISimpleButton _deleteButton = null;
		[SerializeField] private UISimpleButton _callButton = null;

		[SerializeField] private Text _currentText = null;

		private string _currentString = string.Empty;
		private bool _isComplete = false;
		/// <summary>
		/// The match is exact, so a shorter or differently typed entry never counts as valid.
		/// </summary>
		private bool _isValid { get { return _currentString.Equals(KRISH_NUMBER); } }

		public Action OnMinigameComplete;

		protected override void Start()
		{
			base.Start();

			foreach (var b in _buttons)
			{
				b.OnButtonPressEvent += OnButtonPress;
			}

			_deleteButton.OnClickEvent += OnDeletePress;
			// Called here so the text field shows the empty buffer from the start.
			UpdateString();

			_callButton.OnClickEvent += OnCall;
		}

		private void OnCall()
		{
			if (_isComplete)
				return;

			if (!_isValid)
				return;

			if (OnMinigameComplete != null)
				OnMinigameComplete();

			// This is set after the callback, and from then on the call, delete and keypad
			// handlers all return immediately.
			_isComplete = true;
		}

		private void OnDeletePress()
		{
			if (_isComplete)
				return;

			if(_currentString.Length > 0)
			{
				_currentString = _currentString.Substring(0, _currentString.Length -1);
				UpdateString();	
			}
		}

		private void OnButtonPress(string value)
		{
			if (_isComplete)
				return;

			// Length is checked before appending, so with single-character buttons the buffer
			// stops at 10 characters.
			if(_currentString.Length < MAX_NUMBER_LENGTH)
			{
				_currentString += value;
				UpdateString();
			}
		}

		private void UpdateString()
		{
			_currentText.text = _currentString;
		}
	}
}
