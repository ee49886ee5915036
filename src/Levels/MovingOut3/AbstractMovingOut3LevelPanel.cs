/*
 * Base for panels that react to their own ContentNode: Awake hooks the two virtual methods to the
 * node's start and complete events and looks up the scene's box tray for subclasses.
 */
using UnityEngine;

namespace Levels.MovingOut3
{
	[RequireComponent(typeof(ContentNode))]
	public abstract class AbstractMovingOut3LevelPanel : AbstractMonoBehaviour
	{
		#region Members

		protected ContentNode _contentNode;
		protected MovingOut3LevelBoxTray _tray;

		#endregion
		#region Methods

		protected override void Awake()
		{
			base.Awake();

			_contentNode = GetComponent<ContentNode>();
			_contentNode.OnStartEvent += OnNodeStart;
			_contentNode.OnCompleteEvent += OnNodeComplete;
			// FindObjectOfType gives the first active tray it finds, or null when there is none.
			_tray = FindObjectOfType<MovingOut3LevelBoxTray>();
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
