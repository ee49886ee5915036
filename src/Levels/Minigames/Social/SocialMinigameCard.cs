/*
 * Single card holding a retweet and a heart button, reporting the first click to its
 * SocialMinigame through OnInteractedEvent. Touch reaches the buttons through Unity pointer
 * events. LateUpdate turns controller left/right and interact press/release into hover state and
 * into the same OnPointerDown/OnPointerUp calls. After one click the card locks itself, so each
 * card reports at most one interaction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Minigames.Social {
	public class SocialMinigameCard : ControllerInputMonoBehaviour {
		#region Delegates
		public delegate void OnInteractionDelegate(SocialMinigameCardButton.Type button);
		#endregion
		#region Exposed Fields
		[Header("Image")]
		[SerializeField] private Image _cardImage = null;
		[Header("Buttons")]
		[SerializeField] private SocialMinigameCardButton _buttonRetweet = null;
		[SerializeField] private SocialMinigameCardButton _buttonHeart = null;
		#endregion
		#region Fields
		private bool _isComplete = false;
		private CanvasGroup _canvasGroup = null;
		private SocialMinigame _controller = null;
		#endregion

		#region Properties
		public bool IsComplete { get { return _isComplete; } }
		#endregion
		#region Events
		public event OnInteractionDelegate OnInteractedEvent = null;
		#endregion

		#region Protected
		protected override void Awake() {
			base.Awake();
			_canvasGroup = GetComponent<CanvasGroup>();
			_isComplete = false;
			//  Setup Buttons
			_buttonRetweet.Setup(this);
			_buttonHeart.Setup(this);
			//  Event Handlers
			_buttonRetweet.OnClickEvent += ()=>OnButtonClicked(SocialMinigameCardButton.Type.Reblog);
			_buttonHeart.OnClickEvent += ()=>OnButtonClicked(SocialMinigameCardButton.Type.Like);
			_buttonRetweet.OnPointerDownEvent += OnButtonDown;
			_buttonHeart.OnPointerDownEvent += OnButtonDown;
			// GameCore.OnInputTypeChanged is static, so it is paired with the unsubscribe in
			// OnDestroy; otherwise destroyed cards would stay registered.
			GameCore.OnInputTypeChanged += InputTypeChanged;
		}
		protected override void OnDestroy() {
			base.OnDestroy();
			GameCore.OnInputTypeChanged -= InputTypeChanged;
		}
		#endregion

		#region LifeCycle
		private void InputTypeChanged(GameCore.InputType inputType) {
			// Leaving controller input clears controller-driven hover highlights.
			if(inputType != GameCore.InputType.Controller) {
				//  Set all to none hovered
				_buttonRetweet.IsHovered = _buttonHeart.IsHovered = false;
			}
		}
		protected override void LateUpdate() {
			if(!ControllerInputEnabled) return;
			// Pressing interact acts on whichever button is hovered and then skips the hover
			// update for this frame.
			if(ControllerUtils.InteractDown) {
				if(_buttonRetweet.IsHovered) _buttonRetweet.OnPointerDown(null);
				if(_buttonHeart.IsHovered) _buttonHeart.OnPointerDown(null);
				return;
			} else if(_buttonRetweet.IsSelected || _buttonHeart.IsSelected) {
				if(ControllerUtils.InteractUp) {
					if(_buttonRetweet.IsSelected) _buttonRetweet.OnPointerUp(null);
					if(_buttonHeart.IsSelected) _buttonHeart.OnPointerUp(null);
				}
				return;
			}
			//	Set controls to controller's hover option
			_buttonRetweet.IsHovered = _controller.RetweetHovered;
			_buttonHeart.IsHovered = !_controller.RetweetHovered;
			//	Update Controller hover option
			if(ControllerUtils.Left) {
				if(!_buttonRetweet.IsHovered) {
					_controller.RetweetHovered = true;
				}
			} else if(ControllerUtils.Right) {
				if(!_buttonHeart.IsHovered) {
					_controller.RetweetHovered = false;
				}
			}
		}
		#endregion
		#region Events
		private void OnButtonClicked(SocialMinigameCardButton.Type button) {
			//  Check to see if it completed
			if(_isComplete) return;
			_canvasGroup.interactable = false;
			_isComplete = true;
			ControllerInputEnabled = false;
			if(OnInteractedEvent != null) OnInteractedEvent(button);
		}
		/// <summary>
		/// When one button is pressed, both stop accepting presses, so the other cannot be pressed
		/// while this one is held.
		/// </summary>
		private void OnButtonDown() {
			_buttonHeart.IsInteractive = false;
			_buttonRetweet.IsInteractive = false;
		}
		#endregion
		#region Public
		public void Setup(SocialMinigame controller,Sprite sprite) {
			gameObject.name = "[Card]";
			_controller = controller;
			_cardImage.sprite = sprite;
			// Picks a scale of 1 or -1 with equal odds for visual variety.
			_cardImage.rectTransform.SetScale(Random.value > 0.5f ? 1 : -1);
		}
		#endregion
	}
}
