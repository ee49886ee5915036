/*
 * Ties a panel's controller input to the ContentNode on the same object. Awake caches the node and
 * subscribes to its start and complete events. Start goes through OnPanelStart to enable input,
 * and completion disables it. Subclasses override these hooks and can finish the node themselves
 * through CompleteContentNode.
 */
using UnityEngine;

namespace Levels.Faded
{
	[RequireComponent(typeof(ContentNode))]
	public abstract class AbstractFadedLevelPanel : ControllerInputMonoBehaviour
	{
		#region Inspector members

		[Header("Clock")]
		[SerializeField] private ToggleVector2 _clockTime;
		[Header("Frame Properties")]
		[SerializeField] private ToggleColor _bgColor = new ToggleColor(false, Color.white);
		#endregion

		#region Private members

		private ContentNode _contentNode;
		private FadedLevel _level;

		#endregion

		#region Public properties

		public FadedLevel Level
		{
			get
			{
				// The level is cached lazily. While the current level isn't a FadedLevel, the cast
				// gives null and the lookup runs again on the next access.
				if (_level == null)
				{
					_level = LevelManager.CurrentLevel as FadedLevel;
				}
				return _level;
			}
		}

		public ToggleColor BackgroundColor
		{
			get { return _bgColor; }
		}

		public ToggleVector2 ClockTime
		{
			get { return _clockTime; }
		}

		public ContentNode.State ContentNodeState { get { return _contentNode.CurrentState; } }

		#endregion

		#region MonoBehaviour messages

		protected override void Awake()
		{
			base.Awake();

			_contentNode = GetComponent<ContentNode>();
			_contentNode.OnStartEvent += OnNodeStart;
			_contentNode.OnCompleteEvent += OnNodeComplete;
		}

		#endregion

		#region Protected methods

		protected virtual void OnPanelStart()
		{
			ControllerInputEnabled = true;
		}

		protected virtual void OnNodeComplete()
		{
			ControllerInputEnabled = false;
		}

		protected virtual void OnNodeStart()
		{
			OnPanelStart();
		}

		protected void CompleteContentNode()
		{
			_contentNode.CompleteNode();
		}

		#endregion
	}
}
