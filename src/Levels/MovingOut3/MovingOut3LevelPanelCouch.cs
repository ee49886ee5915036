/*
 * Couch panel that hides its next button at Start. On node start it shows the button, sets the
 * mouse cursor override and deactivates the tray. Pressing next completes the node, turns off the
 * button's controller input, and fades the music's volume parameter from 1 to 0, stopping the
 * emitter when the fade ends.
 */
using UnityEngine;

namespace Levels.MovingOut3
{
	[RequireComponent(typeof(ContentNode))]
	public class MovingOut3LevelPanelCouch : AbstractMovingOut3LevelPanel
	{
		#region Members

		[SerializeField] private NavButton _nextButton = null;

		[Header("Music")]
		[SerializeField] private FMODUnity.StudioEventEmitter _bgm = null;

	    #endregion
		#region Methods

		protected override void Start()
		{
			base.Start();

			_nextButton.OnClickEvent += OnNextPressed;
			_nextButton.SetStateImmediate(NavButtonState.Hidden);
		}

		protected override void OnNodeStart()
		{
			base.OnNodeStart();

			CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.MovingOut_FlorenceHand);

			_nextButton.SetState(NavButtonState.Visible);
			_nextButton.ControllerInputEnabled = true;

			_tray.gameObject.SetActive(false);
		}

		#endregion
		#region Partial Event Handlers

		private void OnNextPressed()
		{
			_contentNode.CompleteNode();

			//Side effect(s)
			_nextButton.ControllerInputEnabled = false;

			TweenValue(1, 0, 3, SetBgmVolume, OnBgmFadeComplete);
		}

		private void SetBgmVolume(float value)
		{
			_bgm.SetParameter("volume", value);
		}

		private void OnBgmFadeComplete()
		{
			_bgm.Stop();
		}

		#endregion

	}
}
