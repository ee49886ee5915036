/*
 * Fades a caption in or out by tweening one alpha value that is applied to both its background
 * material and its text. Labels start fully transparent. Show always tweens up from 0 and Hide
 * down from 1, whatever the current alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Growing3
{
    public class GrowingLevelLabel : AbstractMonoBehaviour
    {
        [SerializeField]
        private Renderer _background;

        [SerializeField]
        private Text _text;

        protected override void Start()
        {
            base.Start();
            SetAlpha(0f);
        }

        public void Show(float time = 1f)
        {
            Debug.Log("Showing that label!! " + name, this);
            Easing.TweenValue(0f, 1f, time, Easing.Type.Linear, SetAlpha);
        }

        public void Hide(float time = 1f)
        {
            Easing.TweenValue(1f, 0f, time, Easing.Type.Linear, SetAlpha);
        }

        /// <summary>
        /// Only alpha changes; each colour's RGB is read back and kept.
        /// </summary>
        private void SetAlpha(float alpha)
        {
            _background.material.color = new Color(_background.material.color.r, _background.material.color.g, _background.material.color.b, alpha);
            _text.color = new Color(_text.color.r, _text.color.g, _text.color.b, alpha);
        }
    }
}
