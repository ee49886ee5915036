/*
 * Hides every child renderer at Start and shows them all again _showDelay seconds after its
 * ContentNode starts.
 */
using UnityEngine;

namespace Levels.Bubbles
{
	public class BubblesLevelOutro : AbstractMonoBehaviour
	{
		[SerializeField] private float _showDelay = 1f;

		private ContentNode _contentNode;
		private Renderer[] _renderers;

		protected override void Awake()
		{
			base.Awake();
			_contentNode = GetComponent<ContentNode>();
			// true includes renderers under inactive children.
			_renderers = GetComponentsInChildren<Renderer>(true);
			_contentNode.OnStartEvent += OnNodeStart;
		}

		protected override void Start()
		{
			base.Start();
			foreach (var renderer in _renderers)
			{
				renderer.enabled = false;
			}
		}

		private void OnNodeStart()
		{
			TimeDelayedCallback(_showDelay, () =>
			{
				foreach (var renderer in _renderers)
				{
					renderer.enabled = true;
				}
			});
		}
	}
}
