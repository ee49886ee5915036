/*
 * Base for the moving-in panels. On Awake it caches the required ContentNode, routes the node's
 * start and complete events to the overridable OnNodeStart and OnNodeComplete hooks, and looks up
 * the scene's GridMinigameTray for subclasses to use.
 */
using Levels.Minigames.Grid;
using UnityEngine;

namespace Levels.MovingIn3
{
	[RequireComponent(typeof(ContentNode))]
	public abstract class AbstractMovingIn3LevelPanel : AbstractMonoBehaviour
	{
		#region Members

		protected ContentNode _contentNode;
		protected GridMinigameTray _tray;

	    #endregion
		#region Methods

		protected override void Awake()
		{
			base.Awake();

			_contentNode = GetComponent<ContentNode>();
			_contentNode.OnStartEvent += OnNodeStart;
			_contentNode.OnCompleteEvent += OnNodeComplete;
			_tray = FindObjectOfType<GridMinigameTray>();
		}

		protected override void Update()
		{
			base.Update();
		}

		protected virtual void OnNodeStart()
		{
		}

		protected virtual void OnNodeComplete()
		{
		}

		#endregion
	}
}
