/*
 * Drives a scrolling content node. On start the scroller takes input. When it comes to rest at its
 * end, input stops, the paper object is told, and a free controller cursor with the hand icon
 * appears. When the paper completes, the node completes, the controller cursor is turned off, and
 * the background music's volume parameter is tweened from 0.5 down to 0 before the emitter stops.
 */
using UnityEngine;
using FMODUnity;

namespace Levels.Inspiration 
{
    [RequireComponent(typeof(ContentNode))]
    public class InspirationLevelFlorencePanel : AbstractMonoBehaviour
    {
        private const string VOLUME_PROPERTY = "volume";

        [SerializeField]
        private InspirationLevelFlorencePanelPaperObject _paper;

        [SerializeField]
        private ContentScroller _scroller;

        [SerializeField]        
        private StudioEventEmitter _bgm;

        private ContentNode _contentNode;

        protected override void Awake()
        {
            base.Awake();

            _contentNode = GetComponent<ContentNode>();
            // Sets the hand cursor override when the node raises OnPreStart.
            _contentNode.OnPreStart += delegate() { CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Dreams_FlorenceHand); };
            _contentNode.OnStartEvent += OnNodeStart;            
            _paper.OnCompleteEvent += OnPaperComplete;
        }

        private void OnNodeStart()
        {
            _scroller.SetInput(true);
            // Input is turned off twice: first when the scroller reaches its end, and again in
            // OnRestedOnEnd, which also halts any remaining motion at once.
            _scroller.OnScrolledToEnd += delegate() { _scroller.SetInput(false); };
            _scroller.OnRestedOnEnd += OnRestedOnEnd;
        }

        private void OnRestedOnEnd()
        {
            // Only once scrolling has settled is the paper told it has been reached.
            _paper.OnNodeScrolledTo();
            _scroller.SetInput(false);
            _scroller.StopImmediate();
            CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Dreams_FlorenceHand, null);
        }

        private void OnPaperComplete()
        {
            _contentNode.CompleteNode();
            CursorManager.Instance.DisableControllerCursor();

            // Each tween step calls SetBGMVolume, and _bgm.Stop runs as the completion callback,
            // so the emitter stops only after the fade.
            Easing.TweenValue(0.5f, 0f, 1f, Easing.Type.Linear, SetBGMVolume, _bgm.Stop);
        }

        private void SetBGMVolume(float value)
        {
            // VOLUME_PROPERTY names the FMOD event parameter that each tween step writes.
            _bgm.SetParameter(VOLUME_PROPERTY, value);
        }

    }    
}
