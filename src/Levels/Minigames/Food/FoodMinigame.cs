/*
 * Drives a minigame over the child FoodMinigameItem objects. Awake indexes the items by their
 * ArrayIndex and sums their interaction totals. A click on an item, from the pointer or simulated
 * by the controller in LateUpdate, comes back through OnFoodInteraction, which throttles it,
 * confirms the step on the item and raises OnCompleteEvent once every item is done. StartGame and
 * CompleteGame switch the scene's cursor and controller input on and off, and the controller path
 * in LateUpdate does nothing until StartGame has enabled input.
 */
using System;
using UnityEngine;

namespace Levels.Minigames.Food
{
	public class FoodMinigame : ControllerInputMonoBehaviour
	{

		[Header("Controller")]
		[SerializeField]
		private bool _useFreeCursor = false;

		[Header("Audio")]
		[SerializeField]
		private FMODUnity.StudioEventEmitter _sfxHover = null;

		private FoodMinigameItem[] _foodItems = null;
		private RectTransform _rectTransform = null;
		private Vector2 _startPosition = default(Vector2);
		private float _lastInteractionTime;
		private const int ROW_LENGTH = 4;

		public UnityEngine.UI.GraphicRaycaster _raycaster = null;

		private int _selectedIndex = 0;

		public int TotalInteractionCount { get; private set; }

		public event Action<FoodMinigameItem> OnFoodInteractionEvent;
		public event Action OnCompleteEvent;

		/// <summary>
		/// Picks the cursor art from the current level's scene, and any other scene gets the base
		/// cursor.
		/// </summary>
		private CursorConfig.Cursors Cursor
		{
			get
			{
			switch (LevelManager.CurrentLevel.LevelInfo.SceneID)
			{
			case Scenes.scene_level_faded:
				return CursorConfig.Cursors.Routine_FlorenceHand;
			case Scenes.scene_level_together:
				return CursorConfig.Cursors.Together_FlorenceHand;
			case Scenes.scene_level_adulthood3:
				return CursorConfig.Cursors.Adulthood_FlorenceChopsticks;
			default:
				return CursorConfig.Cursors.General_BaseCursor;
			}
		}
		}
		

		protected override void Awake()
		{
			base.Awake();

			_rectTransform = GetComponent<RectTransform>();
			_startPosition = _rectTransform.anchoredPosition;

			_raycaster = _rectTransform.GetComponentInParent<UnityEngine.UI.GraphicRaycaster>();

			// Setup food items and fetch totals to determine completion
			var items = gameObject.GetComponentsInChildren<FoodMinigameItem>();
			// The array is sized by the child count, so every ArrayIndex must lie in 0 to count-1.
			// A duplicate index overwrites the earlier item and leaves some other slot null.
			_foodItems = new FoodMinigameItem[items.Length];

			foreach (var item in items)
			{
				if (_foodItems[item.ArrayIndex] != null)
					Debug.LogErrorFormat("A FoodMinigame item {0} has the same index as another food item, this will break selection on controller", item.gameObject.name);

				// Store based on array index as that's what the gameplay can actually use
				_foodItems[item.ArrayIndex] = item;

				// Assign event (we use event system delegate binding to get correct pointer data)
				item.OnInteractionEvent += OnFoodInteraction;
	
				// Track count 
				TotalInteractionCount += item.TotalInteractions;
			}
		}

		protected override void LateUpdate()
		{
			// In free-cursor mode clicks come through the pointer raycaster, so the snapped
			// selection logic runs only in snapped mode with controller input on.
			if(_useFreeCursor || !ControllerInputEnabled)
			{
				return;
			}
			// current
			if(ControllerUtils.InteractDown && !_foodItems[_selectedIndex].IsComplete)
			{
				CursorManager.Instance.PlayAnimation(CursorConfig.PowerPressed);
				// This passes null event data into the item's own click path, which reaches
				// OnFoodInteraction through the item's event; returning skips navigation for this
				// frame.
				_foodItems[_selectedIndex].OnPointerClick(null);
				return;
			}

			// Moves the selection through the item array as a grid four items wide.
			var newIndex = ControllerUtils.GetArrayGridInput(_selectedIndex, _foodItems.Length, ROW_LENGTH);
	
			if (newIndex != _selectedIndex)
			{
				_selectedIndex = newIndex;
				CursorManager.Instance.FocusOnItem(_foodItems[_selectedIndex].RectTransform);

				if (_sfxHover != null)
					_sfxHover.Play();
			}
		}
	
		private void OnFoodInteraction(FoodMinigameItem item)
		{
			// Drops interactions within 0.2 s of the last accepted one: with the last at 1.00 s, a
			// click at 1.15 s is ignored and one at 1.25 s goes through. The item has already
			// played its sound and haptic by this point.
			if (Time.time - _lastInteractionTime < 0.2f)
			{
				return;
			}

			_lastInteractionTime = Time.time;

			// Interact with item
			item.ConfirmInteraction();

			// Call food delegate
			if (OnFoodInteractionEvent != null)
				OnFoodInteractionEvent(item);

			// Check if all items are complete
			foreach (var foods in _foodItems)
			{
				// Null slots left by gaps in ArrayIndex are skipped so they don't hold back
				// completion.
				if (foods == null)
					continue;
	
				if (!foods.IsComplete)
					return;
			}

			// Call complete delegate
			if (OnCompleteEvent != null)
				OnCompleteEvent();
		}

		public void StartGame()
		{
			if(_useFreeCursor)
			{
				CursorManager.Instance.EnableControllerFreeCursor(Cursor, _raycaster);
			}
			else
			{
				CursorManager.Instance.EnableControllerSnappedCursor(Cursor);
				CursorManager.Instance.FocusOnItem(_foodItems[_selectedIndex].RectTransform);
			}

			CursorManager.Instance.SetMouseCursorOverride(Cursor);
			ControllerInputEnabled = true;
		}

		public void CompleteGame()
		{
			CursorManager.Instance.DisableControllerCursor();
			CursorManager.Instance.RemoveMouseCursorOverride(Cursor);
			ControllerInputEnabled = false;
		}

		private void Shake()
		{
			// Stopping first makes a new shake restart at full strength instead of two coroutines
			// writing the position.
			StopAllCoroutines();
	
			StartCoroutine(coroutine_Shake());
		}
	
		private System.Collections.IEnumerator coroutine_Shake()
		{
			const float TIME_TO_REACH = 0.15f;
			float t = 0;
	
			while (t < TIME_TO_REACH)
			{
				float p = t / TIME_TO_REACH;
				p = 1f - p;	// invert
	
				// The offset is random up to 10 units per axis, scaled by p, which falls linearly
				// from 1 to 0 over 0.15 s, so the jitter fades out.
				_rectTransform.anchoredPosition = _startPosition + (new Vector2(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f)) * p);
	
				t += LocalDeltaTime;
				yield return null;
			}
	
			// Return rect back to start pos
			_rectTransform.anchoredPosition = _startPosition;
			yield return null;
		}
	}
}
