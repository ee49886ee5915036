/*
 * Box panel that enables the box puzzle with its two touch hints when the node starts. When the
 * puzzle reports completion, its input is turned off and a flag is set. Update turns that flag
 * into completing the node, but only while the node is in the Started state.
 */
using Puzzles.Box;
using UnityEngine;

namespace Levels.MovingOut3
{
	[RequireComponent(typeof(ContentNode))]
	public class MovingOut3LevelPanelBox : AbstractMovingOut3LevelPanel
	{
		#region Members

		[SerializeField] private BoxPuzzle _boxPuzzle = null;
		[SerializeField] private TouchHint _hintLeft = null;
		[SerializeField] private TouchHint _hintRight = null;

	    private bool _complete;

		#endregion
		#region Methods

		protected override void Awake()
		{
			base.Awake();

			_boxPuzzle.OnPuzzleCompleteEvent += OnBoxPuzzleComplete;
		}

		protected override void Update()
		{
			base.Update();

			if(_contentNode.CurrentState == ContentNode.State.Started && _complete)
			{
				_contentNode.CompleteNode();
			}
		}

		protected override void OnNodeStart()
		{
			base.OnNodeStart();
			_boxPuzzle.SetupHints(_hintLeft, _hintRight, 0.65f);
			_boxPuzzle.SetInputEnabled(true);
		}

		#endregion
		#region Partial Event Handlers

		private void OnBoxPuzzleComplete(AbstractPuzzle puzzle)
		{
			_boxPuzzle.ControllerInputEnabled = false;
			_boxPuzzle.SetInputEnabled(false);
			_complete = true;
		}
		#endregion
	}
}
