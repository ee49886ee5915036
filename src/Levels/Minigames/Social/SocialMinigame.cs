/*
 * Runs a card-swiping minigame in which each card offers a like and a reblog button. Awake
 * reorders the sprite list and spawns the first card, but input stays off until StartGame. Every
 * interaction plays a sound, gives haptic feedback, raises OnInteractionEvent and, unless
 * CompleteGame has run, slides the old card out and a new one in. CompleteGame awards the
 * Influencer achievement only if no reblog happened during the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using PunkAchievements;

namespace Levels.Minigames.Social {
	public class SocialMinigame : AbstractMonoBehaviour {
		private const float BAR_LERP_SPEED = 10f;

		#region Exposed Fields
		[SerializeField] private RectTransform _cardPanel = null;
		[SerializeField] private RectTransform _maskPanel = null;
		[Header("Cards")]
		[SerializeField] private SocialMinigameCard _template = null;
		[SerializeField] private Sprite[] _cardSprites = null;
		[Header("Audio")]
		[SerializeField] private StudioEventEmitter _sfxLike = null;
		[SerializeField] private StudioEventEmitter _sfxReblog = null;
		[SerializeField] private StudioEventEmitter _sfxHoverChanged = null;
		#endregion
		#region Fields
		/// <summary>
		/// Counts the cards created; it indexes the next sprite.
		/// </summary>
		private int _interactionCount = 0;
		private bool _complete = false;
		private CanvasGroup _cardsPanelCanvasGroup = null;
		private SocialMinigameCard _currentCard = null;
		private bool _started = false;
		private bool _retweeted = false;
		private bool _retweetHovered = false;
		#endregion

		#region Events
		public event System.Action OnInteractionEvent = null;
		#endregion
		#region Properties
		/// <summary>
		/// The hover choice is kept here rather than on a card, so the controller selection carries
		/// over to each new card. The sound plays only when the value actually changes.
		/// </summary>
		public bool RetweetHovered {
			get {
				return _retweetHovered;
			}
			set {
				if(value == _retweetHovered) return;
				_retweetHovered = value;
				//  SOUND
				if(_sfxHoverChanged != null) _sfxHoverChanged.Play();
			}
		}
		#endregion

		#region Protected
		protected override void Awake() {
			base.Awake();
			_cardsPanelCanvasGroup = _cardPanel.GetComponent<CanvasGroup>();
			List<Sprite> sprites = new List<Sprite>(_cardSprites);
			// SortRandom reorders the copied list, giving each play a different card sequence.
			sprites.SortRandom();
			_cardSprites = sprites.ToArray();
			CreateCard();
			// Called after CreateCard so the first card is also left non-interactive until
			// StartGame.
			SetInteractive(false);
		}
		#endregion
		#region Public
		/// <summary>
		/// Start the game
		/// </summary>
		public void StartGame() {
			_started = true;
			SetInteractive(true);
		}
		/// <summary>
		/// Complete the game
		/// </summary>
		public void CompleteGame() {
			_complete = true;
			SetInteractive(false);
			// The reblog flag is sticky: a single reblog at any point blocks the achievement.
			if(!_retweeted) {
				AchievementManager.Instance.SetAchievement(Achievement.ID.Influencer);
			}
		}
		#endregion

		#region Controllers
		private void CreateCard() {
			if(_currentCard != null) {
				// The exit coroutine runs on the old card itself, so it keeps going after
				// _currentCard is replaced and ends when that card destroys itself.
				_currentCard.StartCoroutine(coroutine_MoveCard(_currentCard,false));
			}
			//	Create card from template
			_template.gameObject.SetActive(true);
			SocialMinigameCard card = Instantiate(_template,_template.transform.parent,true);
			Sprite sprite = GetNextCardSprite();
			card.Setup(this,sprite);
			card.OnInteractedEvent += OnCardInteracted;
			card.StartCoroutine(coroutine_MoveCard(card,true));
			_currentCard = card;
			_template.gameObject.SetActive(false);
			// The increment comes after the sprite is chosen, so the first card uses index 0.
			_interactionCount++;
		}
		private Sprite GetNextCardSprite() {
			// Cycles through the sprites with a modulo. The array must hold at least one sprite,
			// or the modulo throws.
			return _cardSprites[_interactionCount % _cardSprites.Length];
		}
		#endregion

		#region Events
		private void OnCardInteracted(SocialMinigameCardButton.Type buttonType) {
			switch(buttonType) {
				case SocialMinigameCardButton.Type.Like:
					_sfxLike.Play();
					break;
				case SocialMinigameCardButton.Type.Reblog:
					_sfxReblog.Play();
					_retweeted = true;
					break;
			}
			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
			if(OnInteractionEvent != null) OnInteractionEvent();
			if(!_complete) {
				CreateCard();
			}
		}
		#endregion
		#region Coroutine
		private void SetInteractive(bool isInteractive) {
			// Controls both raycast blocking and interactable, so touch and selection are disabled
			// together.
			_cardsPanelCanvasGroup.blocksRaycasts = _cardsPanelCanvasGroup.interactable = isInteractive;
			// Controller input on the card is changed only after StartGame.
			if(_started && _currentCard != null) {
				_currentCard.ControllerInputEnabled = isInteractive;
			}
		}
		private IEnumerator coroutine_MoveCard(SocialMinigameCard card,bool isNew) {
			// Input is off during every slide. When both the exit and entry slides run, whichever
			// finishes last makes the final call.
			SetInteractive(false);
			RectTransform cardTransform = card.GetComponent<RectTransform>();
			float duration = 0.7f;
			float t = 0;
			float startX = cardTransform.anchoredPosition.x;
			// Old cards move 1024 units left from their current x. New cards start 1024 units to
			// the right and end at their original x.
			float endX = startX - 1024;
			if(isNew) {
				endX = startX;
				startX += 1024;
			}
			cardTransform.SetLocalPosition(startX);
			Vector2 newPos = cardTransform.anchoredPosition;
			while(t < duration) {
				float percent = t / duration;
				newPos.x = Easing.Ease(Easing.Type.ExpoInOut,startX,endX,percent);
				cardTransform.anchoredPosition = newPos;
				t += LocalDeltaTime;
				yield return null;
			}
			newPos.x = endX;
			cardTransform.anchoredPosition = newPos;
			// Input comes back only if the game is running and not yet completed.
			if(!_complete && _started) {
				SetInteractive(true);
			}
			if(!isNew) {
				Destroy(card.gameObject);
			}
		}
		#endregion
	}
}
