/*
 * Stops the content container from taking pointer raycasts once the content node completes. It
 * adds a CanvasGroup to the container at Start and clears blocksRaycasts in the completion
 * handler.
 */
using UnityEngine;

namespace Levels.Faded
{
	[RequireComponent(typeof(ContentNode))]
	public abstract class AbstractFadedLevelInteractivePanel : AbstractFadedLevelPanel
	{
		#region Inspector members

		[Header("Container Properties")]
		[SerializeField] protected RectTransform _contentContainer;

		#endregion

		#region Private members

		private CanvasGroup _canvasGroup;

		#endregion

		#region MonoBehaviour messages

		protected override void Start()
		{
			base.Start();

			_canvasGroup = _contentContainer.gameObject.AddComponent<CanvasGroup>();
		}

		#endregion

		#region Protected methods

		protected override void OnNodeComplete()
		{
			base.OnNodeComplete();

			_canvasGroup.blocksRaycasts = false;
		}

		#endregion
	}
}
