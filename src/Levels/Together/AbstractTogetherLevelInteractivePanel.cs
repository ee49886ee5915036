/*
 * Adds a CanvasGroup to the optional content container in Start, and turns off its raycast
 * blocking once the content node completes, so the panel's content stops taking pointer input
 * after completion.
 */
using UnityEngine;

namespace Levels.Together
{
  [RequireComponent(typeof(ContentNode))]
  public abstract class AbstractTogetherLevelInteractivePanel : AbstractTogetherLevelPanel
  {
    [SerializeField]
    private RectTransform _contentContainer;

    private CanvasGroup _canvasGroup;

    protected override void Start()
    {
      base.Start();

      if (_contentContainer != null)
      {
        _canvasGroup = _contentContainer.gameObject.AddComponent<CanvasGroup>();
      }
    }

    protected override void OnNodeComplete()
    {
      base.OnNodeComplete();

      if (_contentContainer != null)
      {
        _canvasGroup.blocksRaycasts = false;
      }
    }
  }
}
