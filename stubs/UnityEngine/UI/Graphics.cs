// Stand-in for Unity UI (UnityEngine.UI): Graphic, Image, RawImage and Text hold their values; nothing is drawn.
using System;
using System.Collections;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material _defaultGraphicMaterial;
		[SerializeField] private Color _color = Color.white;
		[SerializeField] private Material _material;
		[NonSerialized] private CanvasRenderer _canvasRenderer;
		[NonSerialized] private Coroutine _fade;

		public static Material defaultGraphicMaterial => _defaultGraphicMaterial ??= new Material(Shader.Find("UI/Default"));
		public virtual Material defaultMaterial => defaultGraphicMaterial;
		/// <summary>
		/// The color and material setters only store the value in this stub. Unity's Graphic also
		/// marks its vertices or its material dirty when the value changes, so the graphic is
		/// rebuilt.
		/// </summary>
		public virtual Color color { get => _color; set => _color = value; }
		public virtual Material material { get => _material != null ? _material : defaultMaterial; set => _material = value; }
		public virtual Material materialForRendering => material;
		[field: SerializeField] public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentsInParent<Canvas>().FirstOrDefault(c => c.isActiveAndEnabled);
		public CanvasRenderer canvasRenderer { get { if (!_canvasRenderer) _canvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); return _canvasRenderer; } }

		/// <summary>
		/// Empty in this stub. In Unity it schedules the graphic's mesh to be rebuilt.
		/// </summary>
		public virtual void SetVerticesDirty() { }

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => CrossFadeColor(new Color(1, 1, 1, alpha), duration, ignoreTimeScale, true, false);
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			if (!useRGB && !useAlpha) return;
			Color from = canvasRenderer.GetColor();
			Color to = useRGB ? targetColor : new Color(from.r, from.g, from.b, targetColor.a);
			if (!useAlpha) to.a = from.a;
			if (_fade != null) StopCoroutine(_fade);
			_fade = null;
			if (duration <= 0 || !isActiveAndEnabled) canvasRenderer.SetColor(to);
			else _fade = StartCoroutine(Fade_cr(from, to, duration, ignoreTimeScale));
		}
		private IEnumerator Fade_cr(Color from, Color to, float duration, bool ignoreTimeScale)
		{
			for (float t = 0; t < duration;)
			{
				t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				canvasRenderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(t / duration)));
				yield return null;
			}
		}

		// The raycast filters above the graphic (canvas groups, masks) must all let the point through.
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled) return false;
			bool ignoreParentGroups = false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (Component c in t.GetComponents<Component>())
				{
					if (c is Canvas cv && cv.overrideSorting) stop = true;
					if (!(c is ICanvasRaycastFilter filter)) continue;
					if (c is CanvasGroup g)
					{
						if (!g.enabled || ignoreParentGroups) continue;
						ignoreParentGroups = g.ignoreParentGroups;
					}
					if (!filter.IsRaycastLocationValid(sp, eventCamera)) return false;
				}
				if (stop) break;
			}
			return true;
		}
	}

	/// <summary>
	/// Empty in this stub. Unity's MaskableGraphic adds the maskable flag and the clipping and
	/// cull-state members.
	/// </summary>
	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] private float _fillAmount = 1;
		[field: SerializeField] public Sprite sprite { get; set; }
		public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
	}

	public class RawImage : MaskableGraphic
	{
		[field: SerializeField] public Texture texture { get; set; }
		[field: SerializeField] public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] private string _text = "";
		public virtual string text { get => _text; set => _text = value ?? ""; }
		[field: SerializeField] public Font font { get; set; }
		[field: SerializeField] public int fontSize { get; set; } = 14;
		[field: SerializeField] public FontStyle fontStyle { get; set; }
		[field: SerializeField] public TextAnchor alignment { get; set; }
		[field: SerializeField] public bool alignByGeometry { get; set; }
	}
}
