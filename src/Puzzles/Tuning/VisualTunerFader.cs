/*
 * Fades a child Dial renderer's alpha and slides this object vertically in response to the parent
 * CrashPuzzle's show and complete events. Start hides it at once. Show raises it from sinkDistance
 * below its starting y while fading in over fadeTime, and Hide does the reverse. The collider is
 * switched immediately rather than after the tween, so the dial is clickable only while shown.
 */
using Levels.Crash;
using UnityEngine;

namespace Puzzles.Tuning
{
    public class VisualTunerFader : AbstractMonoBehaviour
    {
        public float fadeTime = 1f;
        public float sinkDistance = 0.2f;

        const string ALPHA_PROPERTY = "_Alpha";

        Renderer _dial;
        Vector3  _initialPosition;
        CrashPuzzle _puzzle;
        Collider _collider;

		protected override void Awake()
        {
            base.Awake();

            // Requires a direct child named Dial with a Renderer, and a collider on this object or
            // a child.
            _dial            = transform.Find( "Dial" ).GetComponent<Renderer>();
            _initialPosition = transform.position;
            _collider        = GetComponentInChildren<Collider>();
            _puzzle          = GetComponentInParent<CrashPuzzle>();

            // Without a CrashPuzzle parent nothing subscribes, so the dial stays hidden unless
            // Show is called directly.
            if (_puzzle != null)
            {
	            _puzzle.OnPuzzleShowEvent += Show;
	            _puzzle.OnPuzzleCompleteEvent += Hide;
            }
        }

		protected override void Start()
		{
			base.Start();

			HideImmediate();
		}

		public void HideImmediate()
		{
            SetAlpha(0);
            // Resets the vertical position to the starting y recorded in Awake.
            transform.SetPosition(y: _initialPosition.y);
            _collider.enabled = false;
		}

        public void Show(AbstractPuzzle puzzle)
        {
	        Easing.TweenValue( 0, 1, fadeTime, Easing.Type.QuadOut, SetAlpha );
	        // For example, with a start y of 1.0 and a sinkDistance of 0.2, the dial rises from
	        // 0.8 to 1.0.
	        TweenPosition( new Nullable3( y: _initialPosition.y - sinkDistance ), new Nullable3( y: _initialPosition.y ), fadeTime, Easing.Type.QuadOut, null );
            _collider.enabled = true;
        }

        public void Hide(AbstractPuzzle puzzle)
        {
	        Easing.TweenValue( 1, 0, fadeTime, Easing.Type.QuadOut, SetAlpha );
	        TweenPosition( new Nullable3( y: _initialPosition.y ), new Nullable3( y: _initialPosition.y - sinkDistance ), fadeTime, Easing.Type.QuadOut, null );
            _collider.enabled = false;
        }

        void SetAlpha(float alpha)
        {
			_dial.material.SetFloat( ALPHA_PROPERTY, alpha );
        }
    }
}
