/*
 * Adds a thin line border as a child of the panel and lets callers set the panel's texture.
 */
using UnityEngine;

namespace Levels.Crash
{
	public class StripPanel : AbstractMonoBehaviour
	{
		[SerializeField] private bool _border = true;
		[SerializeField] private Renderer _panel = null;

		private LineBorder _lineBorder;

		protected override void Awake()
		{
			base.Awake();

			// A border 0.004 thick on a 1×1 panel, placed 0.01 in front of it.
			_lineBorder = LineBorder.Create(new Vector2(1, 1), 0.004f);
			_lineBorder.transform.SetParent(transform, false);
			_lineBorder.transform.SetLocalPosition(0f, 0f, -0.01f);
		}

		public void SetTexture(Texture texture)
		{
			_panel.material.mainTexture = texture;
		}
	}
}
