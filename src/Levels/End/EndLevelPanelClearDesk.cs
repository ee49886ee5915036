/*
 * Clears a desk. Awake gathers child shelves and items, and hooks the content node start and the
 * polaroid touch. Starting the node records the time and sets up and shows the shared tray. From
 * one second after start, Update checks every frame whether each item in _herItems sits on STORAGE
 * or TRAY with none being held. Once they do, the keyboard slides by _keyboardOffset after one
 * more second. Only after that does a polaroid touch raise OnPolaroidTouchedEvent, once.
 * CompletePanel is guarded to run once; it completes the tray, each child shelf and the content
 * node.
 */
using System;
using System.Linq;
using Levels.Minigames.Shelf;
using UnityEngine;
using UnityEngine.Serialization;

namespace Levels.End
{
	public class EndLevelPanelClearDesk : AbstractMonoBehaviour
	{
		// Constants
		private const float MIN_COMPLETE_TIME = 1f;
		
		// Anonymous item types
		[SerializeField] private ShelfMinigameItem[] _trayedItems;
		
		[Header("Tray")]
		[SerializeField] private bool _showTray          = true;
		/// <summary>
		/// Passed to the tray's Setup together with _showTray, _showStorage and _trayedItems.
		/// </summary>
		[SerializeField] private int  _traySlots         = 2;
		[SerializeField] private bool _showStorage       = true;

		[Space(10)]
		[SerializeField] private ShelfMinigameItem[]  _herItems;
		[SerializeField] private Transform            _keyboard;
		[SerializeField] private Vector3              _keyboardOffset;
		[SerializeField] private Touchable            _polaroid;

		/// <summary>
		/// Latched once set; it blocks further checks and the polaroid touch depends on it.
		/// </summary>
		private bool _solved;
		private bool _keyboardSlided;
		private bool _polaroidTouched;
		
		// Private vars/fields
		protected ShelfMinigameTray  _tray;
		protected ShelfMinigame[]     _childShelves;
		protected ShelfMinigameItem[] _childItems;

		protected bool _isComplete;
		/// <summary>
		/// Holds Single.MaxValue until OnPanelStart sets it.
		/// </summary>
		private float _startTime;

		/// <summary>
		/// Parallel to _herItems by index; the sprite at index i belongs to item i.
		/// </summary>
		private SpriteRenderer[] _herItemSprites;

		public System.Action OnPolaroidTouchedEvent;
		
		protected ContentNode _contentNode { get; private set; }
		protected bool        _isStarted   { get; private set; }

		/// <summary>
		/// True when _childItems is empty.
		/// </summary>
		public bool AllItemsAreShelved
		{
			get
			{
				foreach (var item in _childItems)
				{
					if (!item.IsShelvedAndIdle) return false;
				}

				return true;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();

			_isStarted = false;
			
			_contentNode = GetComponent<ContentNode>();
			_contentNode.OnStartEvent += OnPanelStart;
			
			_tray = FindObjectOfType<ShelfMinigameTray>();
			
			_startTime = Single.MaxValue;
			
			// The true argument includes inactive children, so hidden items and shelves are
			// counted too.
			_childShelves = GetComponentsInChildren<ShelfMinigame>(true);
			_childItems = GetComponentsInChildren<ShelfMinigameItem>(true);

			_polaroid.OnTouchBeginEvent += OnPolaroidTouch;

			// Takes the first SpriteRenderer under each item, keeping _herItems order.
			_herItemSprites = _herItems.Select(item => item.GetComponentInChildren<SpriteRenderer>()).ToArray();
		}
		
		protected void OnPanelStart()
		{
			_isStarted = true;
			
			_startTime = Time.time;
			
			_tray.Setup(_showTray, _showStorage, _traySlots, _trayedItems);
			_tray.gameObject.SetActive(true);
		}

		protected override void Update()
		{
			base.Update();
			
			if (!_isStarted) return;
			if (_isComplete) return;

			// For example, if start is at 5.0s, checks begin at 6.0s.
			if (Time.time - _startTime < MIN_COMPLETE_TIME) return;

			CheckComplete();

			for (int i = 0; i < _herItems.Length; i++)
			{
				var item = _herItems[i];
				// A held item draws at order 100 above the rest, and drops back to 0 on release.
				_herItemSprites[i].sortingOrder = item.IsBeingTouched ? 100 : 0;
			}
		}

		protected void CompletePanel()
		{
			if (_isComplete) return;
			
			_isComplete = true;
			
			_tray.OnComplete();
			foreach (var shelf in _childShelves)
			{
				shelf.OnComplete();
			}
			
			_contentNode.CompleteNode();
		}

		protected void CheckComplete()
		{
			if (_solved) return;

			// Go through Hers
			bool solved = true;
			
			foreach (var item in _herItems)
			{
				// A held item blocks solving, even if its ShelfID already matches.
				if (item.IsBeingTouched) solved = false;
				
				// STORAGE and TRAY are the only accepted shelf IDs.
				if (item.ShelfID != "STORAGE" &&
				    item.ShelfID != "TRAY")
				{
					solved = false;
				}
			}

			if (solved)
			{
				// Latched before the delay, so the keyboard slide is scheduled only once.
				_solved = true;

				TimeDelayedCallback(1, SlideKeyboard);
			}
		}

		private void OnPolaroidTouch(TouchInfo touch)
		{
			// All three conditions must hold; touches before the keyboard slide starts are
			// ignored.
			if (_polaroidTouched == false &&
			    _solved &&
			    _keyboardSlided)
			{
				_polaroidTouched = true;
				
				if (OnPolaroidTouchedEvent != null) OnPolaroidTouchedEvent();
			}
		}
		
		private void SlideKeyboard()
		{
			_keyboardSlided = true;
			
			// Moves from the current world position by _keyboardOffset over 1s.
			Easing.TweenPosition(_keyboard, _keyboard.position, _keyboard.position + _keyboardOffset, 1.0f, Easing.Type.QuadOut);
		}

		public void HideTray()
		{
			// The tray is hidden in three ways: IsVisible is cleared, every sprite under it is
			// disabled and each item in _herItems is deactivated.
			_tray.IsVisible = false;

			foreach (var sprite in _tray.GetComponentsInChildren<SpriteRenderer>())
			{
				sprite.enabled = false;
			}

			foreach (var item in _herItems)
			{
				item.gameObject.SetActive(false);
			}
		}
	}
}
