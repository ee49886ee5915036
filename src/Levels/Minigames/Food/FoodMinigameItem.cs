/*
 * Represents one item used up in stages. The _images array holds one picture per stage, and _index
 * picks the single one shown. A click plays feedback and raises OnInteractionEvent, but the stage
 * only advances when the owning minigame calls ConfirmInteraction back. Reaching the last image
 * stops raycasts, so no more clicks arrive.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Levels.Minigames.Food
{
	[RequireComponent(typeof(CanvasGroup))]
	public class FoodMinigameItem : AbstractMonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		private Image[] _images = null;

		[SerializeField]
		private int _arrayIndex = 0;

		[SerializeField]
		private FMODUnity.StudioEventEmitter _sfxBite = null;

		private int _index = 0;

		private CanvasGroup _canvasGroup = null;

		private Vector2 _startPosition = default(Vector2);

		public RectTransform RectTransform { get; private set; }
		/// <summary>
		/// Counts the stages after the first: with three images, two confirmed clicks finish the
		/// item at _index 2.
		/// </summary>
		public int TotalInteractions { get { return _images.Length - 1; } }
		public int Interactions { get { return _index; } }
		public bool IsComplete { get { return _index >= _images.Length -1; } }
		public int ArrayIndex { get { return _arrayIndex; } }

		public event Action<FoodMinigameItem> OnInteractionEvent;
	
		protected override void Awake()
		{
			base.Awake();

			RectTransform = GetComponent<RectTransform>();
			_canvasGroup = GetComponent<CanvasGroup>();
			_startPosition = RectTransform.anchoredPosition;
			UpdateImage();

			// Ensure we have an input handler
			if(GetComponent<MouseInputHandler>() == null)
			{
				gameObject.AddComponent<MouseInputHandler>();
			}
		}

		private void UpdateImage()
		{
			// Hides every stage image and then shows the current one, so _images needs at least
			// one entry.
			for (int i = 0; i < _images.Length; i++)
			{
				_images[i].gameObject.SetActive(false);
			}
		
			_images[_index].gameObject.SetActive(true);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (IsComplete)
				return;

			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);
	
			if(_sfxBite != null)
				_sfxBite.Play();

			// On delegate will invoke ConfirmInteraction allowing us to wait for the minigame to cofirm the interaction
			if (OnInteractionEvent != null)
				OnInteractionEvent(this);
		}

		public void ConfirmInteraction()
		{
			if (IsComplete)
				return;
	
			// Interact
			_index++;
			UpdateImage();
	
			// Mark as complete
			if (IsComplete)
			{
				// The CanvasGroup is guaranteed by RequireComponent, and turning off
				// blocksRaycasts stops further pointer clicks on a finished item.
				_canvasGroup.blocksRaycasts = false;
				_canvasGroup.interactable = false;
			
			}
	
			// Each shake restarts from _startPosition, so overlapping confirmations don't leave
			// the item offset.
			StopAllCoroutines();
			StartCoroutine(coroutine_Shake());
		}
	
		private IEnumerator coroutine_Shake()
		{
			const float TIME_TO_REACH = 0.2f;
			float t = 0;
	
			while (t < TIME_TO_REACH)
			{
				float p = t / TIME_TO_REACH;
				p = 1f - p;	// invert
	
				RectTransform.anchoredPosition = _startPosition + (new Vector2(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f)) * p);
	
				t += LocalDeltaTime;
				yield return null;
			}
	
			// Return rect back to start pos
			RectTransform.anchoredPosition = _startPosition;
			yield return null;
		}
	}
}
