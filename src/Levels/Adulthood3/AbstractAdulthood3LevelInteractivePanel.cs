/*
 * Panel base that stops its content container from catching pointer raycasts once its node
 * completes. Start adds the CanvasGroup to _contentContainer, so that field must be assigned and
 * Start must run before OnNodeComplete.
 */
using UnityEngine;

namespace Levels.Adulthood3
{
    [RequireComponent(typeof(ContentNode))]
    public abstract class AbstractAdulthood3LevelInteractivePanel : AbstractAdulthood3LevelPanel
    {
        [Header("Animation Properties")]
        [SerializeField]    protected   RectTransform   _contentContainer;
        
        private CanvasGroup _canvasGroup;
        
        protected override void Start()
        {
            base.Start();
            _canvasGroup = _contentContainer.gameObject.AddComponent<CanvasGroup>();
        }

        protected override void OnNodeComplete()
        {
            base.OnNodeComplete();
            _canvasGroup.blocksRaycasts = false;
        }
    }
}
