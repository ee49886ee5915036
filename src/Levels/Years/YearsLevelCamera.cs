/*
 * Publishes the first enabled camera of this type as the static Instance and caches its Camera. An
 * instance clears the reference only if it holds it, and ExecuteInEditMode makes this also run in
 * the editor.
 */
using UnityEngine;

namespace Levels.Years
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class YearsLevelCamera : AbstractMonoBehaviour
    {
        public static YearsLevelCamera Instance { get; private set; }


        public Camera Camera { get; private set; }


		protected override void OnEnable()
        {
            base.OnEnable();

            if (Instance == null)
            {
                Instance = this;
            }

			Camera = GetComponent<Camera>();
		}

        protected override void OnDisable()
        {
            base.OnDisable();
            if (Instance == this) { Instance = null; }
        }
    }
}
