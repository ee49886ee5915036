/*
 * Screen transition between content nodes with three modes. The color modes tween a full-screen
 * fader to opaque, switch the level camera to the target region while the screen is covered, then
 * tween back. Crossfade renders the old view into a texture and fades that overlay out over the
 * new view. Progress is reported through Update, so listeners see 0 to 1 across the whole
 * transition. Sub-coroutines run on _csm, because this serializable class is created with new and
 * cannot start them itself.
 */
using System.Collections;
using UnityEngine;

namespace Renmelor.CSM
{
    [System.Serializable]
    public class FadeTransition : AbstractTransition
    {
        #region InspectorProperties
        public Mode mode;
        
        //	Normal
        public float duration = 0.5f; // used for crossfade and basic color fade

        //	Advanced fade
        public float durationStart  = 0.25f;
        public float durationEnd    = 0.25f;

        /// <summary>
        /// Only read in Advanced mode; otherwise the fader takes the main camera's background
        /// color.
        /// </summary>
        public bool     useCustomColor  = false;
        public Color    customColor     = Color.white;
        #endregion

        public override string Label
        {
            get{ return "Fade (" + mode.ToString() + ")"; }
        }

        protected override IEnumerator coroutine_Transition()
        {
            // The default branch is reachable only for a mode value outside the enum, and it falls
            // back to the basic color fade.
            switch( mode )
            {
                case Mode.Crossfade:
                    yield return _csm.StartCoroutine(coroutine_Crossfade());
                    break;

                case Mode.Color:
                    yield return _csm.StartCoroutine(coroutine_ColorBasicFade());
                    break;

                case Mode.Advanced:
                    yield return _csm.StartCoroutine(coroutine_ColorAdvancedFade());
                    break;

                default:
                    Debug.LogWarning($"[{nameof(FadeTransition)}] " +
                        "Mode '' has not yet been configured\r\n" +
                        "Defaulting to ColorFade".Colored(MoreColors.DimGray));
                    
                    yield return _csm.StartCoroutine(coroutine_ColorBasicFade());
                    break;
            }
        }

        //	====================================================================
        //	COROUTINES
        //	--------------------------------------------------------------------
        //	All fade:
        //		|black in  | switch | black out|
        //		simply overlays a color over the camera
        //	--------------------------------------------------------------------

        IEnumerator coroutine_ColorBasicFade()
        {
            //	black in
            LevelUI.Instance.SetFaderAlpha(0);
            LevelUI.Instance.SetFaderColor(Camera.main.backgroundColor);
            // Each half takes half of duration: with 0.5, the screen covers in 0.25 s and clears
            // in 0.25 s.
            yield return _csm.StartCoroutine(coroutine_TweenFaderAlpha(0, 1, duration * 0.5f, ColorFadeIn));
            //	switch
            LevelCamera.Instance.Set(_to.CameraRegion);
            //	fade out
            yield return _csm.StartCoroutine(coroutine_TweenFaderAlpha(1, 0, duration * 0.5f, ColorFadeOut));
        }

        IEnumerator coroutine_ColorAdvancedFade()
        {
            LevelUI.Instance.SetFaderAlpha(0);
            LevelUI.Instance.SetFaderColor(useCustomColor ? customColor : Camera.main.backgroundColor);

            yield return _csm.StartCoroutine(
                coroutine_TweenFaderAlpha(0, 1, durationStart, ColorFadeIn)
            );

            // The camera moves only after the fader is fully opaque, so the jump is hidden.
            LevelCamera.Instance.Set(_to.CameraRegion);

            yield return _csm.StartCoroutine(
                coroutine_TweenFaderAlpha(1, 0, durationEnd, ColorFadeOut)
            );
        }

        IEnumerator coroutine_TweenFaderAlpha(float start, float end, float time, System.Action<float> updateCallback)
        {
            float t = 0;
            // Time advances by deltaTime after each frame, so the last frame inside the loop can
            // fall short of end. The lines after the loop force the end value and report 1, and a
            // time of 0 or less skips the loop entirely.
            while( t < time )
            {
                float f = t / time;
                LevelUI.Instance.SetFaderAlpha( Easing.Ease( Easing.Type.Linear, start, end, f ) );
                updateCallback?.Invoke(f);
                t += Time.deltaTime;
                yield return null;
            }
            LevelUI.Instance.SetFaderAlpha( end );
            updateCallback?.Invoke(1);
            yield return null;
        }

        void ColorFadeIn( float value )
        {
            // Maps fade-in to progress 0..0.5 and fade-out to 0.5..1; for example, fade-out at 0.4
            // reports 0.7.
            Update( value * 0.5f );
        }
        void ColorFadeOut( float value )
        {
            Update( 0.5f + value * 0.5f );
        }

        IEnumerator coroutine_Crossfade()
        {
            // A copy of the level camera at its current pose becomes the source of the outgoing
            // image.
            Camera oldCamera = Object.Instantiate( LevelCamera.Instance.Camera, LevelCamera.Instance.Camera.transform.position, LevelCamera.Instance.Camera.transform.rotation );
            {
                // Screen-sized texture with no depth buffer.
                RenderTexture rt = new RenderTexture( Screen.width, Screen.height, 0 );
                oldCamera.targetTexture = rt;

                LevelUI.Instance.SetCrossfaderAlpha(1);
                LevelUI.Instance.SetCrossfaderImage(rt);
                // The camera switches at once, and the opaque overlay hides the switch until its
                // alpha falls.
                LevelCamera.Instance.Set(_to.CameraRegion);

                float t = 0;
                float time = duration;
                while( t < time )
                {
                    float f = t / time;
                    Update(f);
                    // The overlay fades from 1 to 0 as progress goes from 0 to 1, uncovering the
                    // new view.
                    LevelUI.Instance.SetCrossfaderAlpha(1 - f);
                    t += Time.deltaTime;
                    yield return null;
                }
                LevelUI.Instance.SetCrossfaderAlpha(0);
                LevelUI.Instance.SetCrossfaderImage(null);

                // Cleanup after the fade: the camera copy is destroyed and the texture is
                // released.
                Object.Destroy( oldCamera.gameObject );
                rt.Release();
            }
            Update( 1 );
            yield return null;
        }

        //	====================================================================
        #region Types
        public enum Mode
		{
            /// <summary>
            /// Crossfade uses duration; Color splits duration in half; Advanced uses durationStart,
            /// durationEnd and the optional custom color.
            /// </summary>
            Crossfade,
			Color,
			Advanced,
			
		}
        #endregion
    }
}
