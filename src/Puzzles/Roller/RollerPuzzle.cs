/*
 * Builds a screen-space overlay canvas under the puzzle and places a roller widget on it, passing
 * the size of the first roller image to the roller's Setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Puzzles.Roller
{
	public class RollerPuzzle : AbstractPuzzle
	{

		[Header ("Roller Puzzle")]
		[SerializeField] private Texture[] _rollerImages;
		[SerializeField] private int _segments = 4;
		
		private Canvas _canvas;
		private RollerPuzzleRoller _roller;

		public bool IsPortrait
		{
			get
			{
				return Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// Size of 200x100 used when no first image is assigned.
			float width = 200f;
			float height = 100f;
			if (_rollerImages.Length > 0 && _rollerImages[0] != null)
			{
				width = _rollerImages[0].width;
				height = _rollerImages[0].height;
			}

			_canvas = new GameObject("[RollerPuzzle Canvas]").AddComponent<Canvas>();
			_canvas.transform.SetParent(transform);
			_canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			CanvasScaler scaler = _canvas.gameObject.AddComponent<CanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			// Orientation is read only once, in Awake. With matchWidthOrHeight at 0 the UI scales
			// by width alone, so a 540-wide portrait screen gives a scale of 0.5.
			scaler.referenceResolution = IsPortrait ? new Vector2(1080f, 1920f) : new Vector2(1920f, 1080f);
			scaler.matchWidthOrHeight = 0f;

			_roller = new GameObject("[ROLLER]").AddComponent<RollerPuzzleRoller>();
			_roller.Setup(_canvas.transform, new Vector2(width, height));
		}
	}
}
