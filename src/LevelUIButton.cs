/*
 * Fades a CanvasGroup between a normal and a hover alpha as the pointer enters and leaves, and
 * runs on click the callback given through Setup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// To be used with a 1.0 alpha UI element.
/// </summary>
[RequireComponent (typeof(CanvasGroup))]
public class LevelUIButton : AbstractMonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	#region Members

	private float _alphaNormal = 0.7f;
	private float _alphaHovering = 1.0f;

	private CanvasGroup _canvasGroup;
	private Image _image;

	private bool _hovering;
	private System.Action _clickCallback;

	#endregion

	#region Properties

	public bool Disabled { get; set; }

	public float AlphaDisabled { get { return _alphaNormal * 0.5f; } }

	public float AlphaHovering
	{
		get
		{
			// Without a callback the hover alpha equals the normal one, so a button that cannot be
			// clicked shows no hover change.
			return _clickCallback == null ? this.AlphaNormal : _alphaHovering;
		}
		set
		{
			_alphaHovering = value;
			UpdateAlpha();
		}
	}

	public float AlphaNormal
	{
		get
		{
			// Without a callback the normal alpha is halved: the default of 0.7 gives 0.35.
			return _clickCallback == null ? _alphaNormal * 0.5f : _alphaNormal;
		}
		set
		{
			_alphaNormal = value;
			UpdateAlpha();
		}
	}

	public Color Color
	{
		get
		{
			return _image.color;
		}
		set
		{
			_image.color = value;
		}
	}

	public Image Image { get { return _image; } }

	#endregion

	#region Event Handlers

	protected override void Awake()
	{
		base.Awake();
		_canvasGroup = GetComponent<CanvasGroup>();
		_image = GetComponent<Image>();
	}

	protected override void Start()
	{
		base.Start();
		UpdateAlpha();
	}

	/// <summary>
	/// Passing null leaves the button inert and dims it.
	/// </summary>
	public void Setup(System.Action clickCallback)
	{
		_clickCallback = clickCallback;
		UpdateAlpha();
	}

	private void UpdateAlpha()
	{
		// Disabled is read only here, so setting it takes effect at the next hover change, Setup
		// call or alpha change.
		if (Disabled)
		{
			SetAlpha(this.AlphaDisabled);
		}
		else
		{
			SetAlpha(_hovering ? this.AlphaHovering : this.AlphaNormal);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		_hovering = true;
		UpdateAlpha();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		_hovering = false;
		UpdateAlpha();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clicks before Setup do nothing.
		if (_clickCallback != null)
			_clickCallback.Invoke();
	}

	#endregion

	private void SetAlpha(float alpha)
	{
		_canvasGroup.alpha = alpha;
	}
}
