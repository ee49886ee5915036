/*
 * Keeps a float render-texture canvas and stamps a brush onto it, one material Blit per stamp.
 * Callers pass UV positions to Paint on each frame of a stroke. Paint fills the gap since the last
 * position with evenly spaced stamps, fires haptics by distance travelled, and raises a pitch
 * value from speed. Update clears the Painting flag every frame and decays the sound influences,
 * so SfxVolume and SfxPitch fall back once Paint stops being called. Changing Dimensions rebuilds
 * the canvas and wipes it to white.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Levels.Minigames.Painting
{
	public class PaintingMinigame : AbstractMonoBehaviour
	{
		// Constants

		private const int SIZE_MIN = 16;
		private const int SIZE_MAX = 2048;
		private const int FINGER_ID_NONE = -1;
		private const float PITCH_STRENGTH = 200.0f;
		private const float PITCH_SMOOTHING = 20.0f;

		// Properties

		public Brush CurrentBrush { get; set; }

		public RenderTexture Render
		{
			get { return _renderTexture; }
		}

		public Int2 Dimensions
		{
			get { return _dimensions; }

			set
			{
				// Not clamped here, because OnValidate's 16–2048 limits only apply to inspector
				// edits. The rebuild discards everything painted so far.
				_dimensions = value;
				SetupRenderer();
			}
		}

		public bool Painting { get; private set; }

		public float SfxVolume
		{
			get { return _sfxVolumeInfluence; }
		}

		public float SfxPitch
		{
			get { return _sfxPitchInfluence; }
		}

		// Inspector Fields

		[SerializeField] private Int2 _dimensions = new Int2(1024, 1024);

		// Fields

		private Material _brushMaterial;
		private RenderTexture _renderTexture;

		private int _paintingFingerID = FINGER_ID_NONE;
		private Vector2 _previousPaintPosition;
		/// <summary>
		/// Frame of the last Paint call. Update and Paint compare Time.frameCount against it to
		/// tell whether a stroke is still going on.
		/// </summary>
		private int _previousPaintFrame;

		private float _sfxVolumeInfluence;
		private float _sfxPitchInfluence;

		/// <summary>
		/// Running Manhattan distance painted, in UV units. _previousHapticDelta holds its value at
		/// the last haptic pulse.
		/// </summary>
		private float _totalHapticDelta;
		private float _previousHapticDelta;

		// Methods

		protected override void Awake()
		{
			base.Awake();

			CurrentBrush = new Brush(Brush.GetDefaultTexture());
			_brushMaterial = new Material(Resources.Load<Material>("mat_minigame_painting_brush"));

			SetupRenderer();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			_renderTexture.Release();
			Destroy(_renderTexture);
			Destroy(_brushMaterial);
		}

		protected override void Update()
		{
			base.Update();

			// Cleared every frame and set again by Paint, so it reads true only for frames where
			// Paint has run since this Update.
			Painting = false;

			// Counts as still painting for fewer than 5 frames after the last Paint, and only
			// while the pitch influence is above 0.01.
			bool hasRecentlyPainted = Time.frameCount - _previousPaintFrame < 5 && _sfxPitchInfluence > 0.01f;
			_sfxVolumeInfluence = MathUtils.FrameLerp(_sfxVolumeInfluence, 0.2f, hasRecentlyPainted);
			// Pitch decays toward zero at the same rate Paint uses to raise it.
			_sfxPitchInfluence = Mathf.Lerp(_sfxPitchInfluence, 0.0f, Time.deltaTime * PITCH_SMOOTHING);
		}

		private void SetupRenderer()
		{
			if (_renderTexture != null)
			{
				_renderTexture.Release();
				Destroy(_renderTexture);
				_renderTexture = null;
			}

			// ARGBFloat with no mips. Any previous texture was released first, so a resize doesn't
			// keep the old GPU texture around.
			_renderTexture = new RenderTexture(_dimensions.x, _dimensions.y, 0, RenderTextureFormat.ARGBFloat);
			_renderTexture.autoGenerateMips = false;
			_renderTexture.useMipMap = false;
			_renderTexture.Create();

			Clear(Color.white);
		}

		public void Clear(Color color)
		{
			Graphics.SetRenderTarget(_renderTexture);
			GL.Clear(true, true, color);
			Graphics.SetRenderTarget(null);
		}

		public void Paint(Vector2 uvPosition)
		{
			Painting = true;

			// Make sure the previous position is set to something valid
			if (Time.frameCount - _previousPaintFrame > 2)
			{
				_previousPaintPosition = uvPosition;
			}

			Vector2 delta = _previousPaintPosition - uvPosition;
			_totalHapticDelta += Mathf.Abs(delta.x) + Mathf.Abs(delta.y);
			// Each 0.08 of accumulated movement gives one pulse. Moving 0.03 per call pulses on
			// the third call (0.09 − 0 > 0.08).
			if (_totalHapticDelta - _previousHapticDelta > 0.08f)
			{
				HapticFeedback.Trigger(HapticFeedbackPattern.SelectionChange);
				_previousHapticDelta = _totalHapticDelta;
			}

			// Brush size as a fraction of the canvas. This sets both the shader scale and the
			// spacing of in-between stamps.
			Vector2 canvasDimensions = CurrentBrush.GetCanvasDimensions(_dimensions);

			_brushMaterial.SetFloat("_ScaleX", canvasDimensions.x);
			_brushMaterial.SetFloat("_ScaleY", canvasDimensions.y);
			_brushMaterial.SetTexture("_MainTex", CurrentBrush.Texture);
			_brushMaterial.SetColor("_Color", CurrentBrush.color);
			_brushMaterial.SetFloat("_Rotation", CurrentBrush.rotation);

			// Lerping between painted positions
			int amount = (int)Mathf.Ceil(Vector2.Distance(uvPosition, _previousPaintPosition) / Mathf.Min(canvasDimensions.x, canvasDimensions.y)) * 2;

			if (amount > 0)
			{
				for (int i = 0; i < amount; i++)
				{
					Vector2 lerpedPosition = Vector2.Lerp(_previousPaintPosition, uvPosition, (float)i / amount);
					ApplyPaint(lerpedPosition);
				}
			}

			ApplyPaint(uvPosition);

			// Speed maps to pitch as 200 × distance clamped to 0–1. A step of 0.0025 UV targets
			// 0.5, and 0.005 or more saturates.
			_sfxPitchInfluence = Mathf.Lerp(_sfxPitchInfluence, Mathf.Clamp01(Vector2.Distance(uvPosition, _previousPaintPosition) * PITCH_STRENGTH),
				Time.deltaTime * PITCH_SMOOTHING);

			_previousPaintPosition = uvPosition;
			_previousPaintFrame = Time.frameCount;
		}

		private void ApplyPaint(Vector2 position)
		{
			_brushMaterial.SetFloat("_PositionX", position.x);
			_brushMaterial.SetFloat("_PositionY", position.y);

			// The source is the brush texture and the canvas is the destination. The material
			// carries the position set here plus the scale, colour and rotation set in Paint.
			Graphics.Blit(CurrentBrush.Texture, _renderTexture, _brushMaterial);
		}

		protected virtual void OnValidate()
		{
			// Keeps inspector-edited sizes between 16 and 2048 on each axis.
			_dimensions.x = Mathf.Clamp(_dimensions.x, SIZE_MIN, SIZE_MAX);
			_dimensions.y = Mathf.Clamp(_dimensions.y, SIZE_MIN, SIZE_MAX);
		}

		// Classes

		[Serializable]
		public class Brush
		{
			// Constants

			public static readonly Color COLOR_DEFAULT = Color.black;

			// Properties

			public float Scale { get; set; }
			public Texture Texture { get; private set; }
			public Int2 Dimensions { get; private set; }

			// Fields

			public Color color = COLOR_DEFAULT;
			public float rotation;

			// Methods

			public Brush(Texture texture)
			{
				color = COLOR_DEFAULT;
				Texture = texture;
				// Dimensions is taken from the texture once, and Texture can't be reassigned after
				// construction.
				Dimensions = new Int2(texture.width, texture.height);
				Scale = 1.0f;
			}

			/// <summary>
			/// Brush size relative to the canvas. A 128-pixel texture at Scale 1 on a 1024 canvas
			/// gives 0.125.
			/// </summary>
			public Vector2 GetCanvasDimensions(Int2 canvasDimensions)
			{
				return new Vector2
				{
					x = (float) Dimensions.x / Texture.width * Texture.width * Scale / canvasDimensions.x,
					y = (float) Dimensions.y / Texture.height * Texture.height * Scale / canvasDimensions.y
				};
			}

			public static Texture GetDefaultTexture()
			{
				return Resources.Load<Texture>("img_painting_brush_default");
			}
		}
	}
}
