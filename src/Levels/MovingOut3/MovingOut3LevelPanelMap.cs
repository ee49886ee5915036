/*
 * Map panel whose node completes once the bottom grid holds an item, the top grid is empty and the
 * map is not being touched. Completion hides the map and both grids, swaps the empty bin for the
 * full one and turns off the free cursor. After WaitForSeconds(1) it shows the nav button and
 * enables its controller input.
 */
using Levels.Minigames.Grid;
using System.Collections;
using UnityEngine;

namespace Levels.MovingOut3
{
	[RequireComponent(typeof(ContentNode))]
	public class MovingOut3LevelPanelMap : AbstractMovingOut3LevelPanel
	{
		#region Members

		[Header("Bin")]
		[SerializeField] private GridMinigame _gridTop = null;
		[SerializeField] private GridMinigame _gridBottom = null;
		[Space(5)]
		[SerializeField] private GridMinigameItem _map = null;
		[Space(5)]
		[SerializeField] private GameObject _binEmpty = null;
		[SerializeField] private GameObject _binFull = null;
		[Header("Navigation")]
		[SerializeField] private NavButton _navButton = null;

	    /// <summary>
	    /// Makes sure CompleteNode is called only once.
	    /// </summary>
	    private bool _complete;
		#endregion
		#region Methods

		protected override void Start()
		{
			base.Start();
			_navButton.SetStateImmediate(NavButtonState.Hidden);
		}

		protected override void Update()
		{
			base.Update();

			if(_complete)
			{
				return;
			}

			// Even when the grids are in the finished state, nothing completes while the map is
			// still held.
			if(_gridBottom.ItemCount > 0 && _gridTop.ItemCount < 1 && !_map.IsBeingTouched)
			{
				_complete = true;
				_contentNode.CompleteNode();
			}
		}

		protected override void OnNodeStart()
		{
			base.OnNodeStart();

			CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.MovingOut_FlorenceHand);
		}

	    protected override void OnNodeComplete()
		{
			base.OnNodeComplete();

			_map.gameObject.SetActive(false);
			_gridTop.gameObject.SetActive(false);
			_gridBottom.gameObject.SetActive(false);

			_binEmpty.SetActive(false);
			_binFull.SetActive(true);

		    CursorManager.Instance.DisableControllerCursor();

		    StartCoroutine(coroutine_FadeIn());
		}

		private IEnumerator coroutine_FadeIn()
		{
			yield return WaitForSeconds(1);
			_navButton.SetState(NavButtonState.Visible);
			_navButton.ControllerInputEnabled = true;
		}
		#endregion
	}
}
