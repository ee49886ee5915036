/*
 * Fades a child Text in _showDelay seconds after the parent frame scrolls, and out whenever one of
 * its puzzles completes. Only alpha changes; the colour is kept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Bubbles
{
	public class BubblesLevelHintText : AbstractMonoBehaviour
	{
		[SerializeField] private float _showDelay = 1f;
		[SerializeField] private float _fadeTime = 1f;

		private Text _text;
		private BubblesLevelFrameGroup _frameGroup;

		protected override void Awake()
		{
			base.Awake();
			_text = GetComponentInChildren<Text>();
			// Subscribes in Awake, so a parent BubblesLevelFrameGroup must exist by then.
			_frameGroup = GetComponentInParent<BubblesLevelFrameGroup>();
			_frameGroup.OnFramePuzzleComplete += Hide;
			_frameGroup.OnFrameScrolled += Show;
		}

		protected override void Start()
		{
			base.Start();
			// Starts fully transparent.
			SetTextColor(0f);
		}

		private void Show()
		{
			StartCoroutine(Coroutine_ShowText());
		}

		private void Hide()
		{
			StartCoroutine(Coroutine_HideText());
		}

		private System.Collections.IEnumerator Coroutine_HideText()
		{
			yield return Easing.TweenValue(1f, 0f, _fadeTime, traversalType: Easing.Type.Linear, func: SetTextColor);
		}

		private System.Collections.IEnumerator Coroutine_ShowText()
		{
			yield return new WaitForSeconds(_showDelay);
			yield return Easing.TweenValue(0f, 1f, _fadeTime, traversalType: Easing.Type.Linear, func: SetTextColor);
		}

		private void SetTextColor(float alpha)
		{
			_text.color = new Color(_text.color.r, _text.color.g, _text.color.b, alpha);
		}
	}
}
