/*
 * Canvas version of the nav button: a CanvasGroup controls its alpha and input, and an Image child
 * with the shared material shows the skin. Size comes from the parent rect, and anchoring pins the
 * rect to an edge or corner of the parent with half its size as margin.
 */
using RektTransform;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class UINavButton : AbstractNavButton
{
	[Header("Required Components")]
	[SerializeField]
	private RectTransform _container;

	[SerializeField]
	private Image _uiImage;

	private RectTransform _rectTransform;

	private RectTransform _parentRectTransform;

	private CanvasGroup _canvasGroup;

	protected override string ShaderName => "_GAME/UI/NavButton UI Image";

	protected override float Alpha
	{
		get
		{
			return _canvasGroup.alpha;
		}
		set
		{
			_canvasGroup.alpha = value;
		}
	}

	protected override void SetPressValue(float value)
	{
		// A full press shifts the container down by 5% of the button height: 5 units for a height
		// of 100.
		Vector3 end = new Vector3(0f, (0f - _rectTransform.GetHeight()) * 0.05f, 0f);
		_container.anchoredPosition = Vector3.Lerp(Vector3.zero, end, value);
	}

	protected override void Validate()
	{
		_rectTransform = GetComponent<RectTransform>();
		// A parent RectTransform is required here, because sizing reads the parent's width and
		// height.
		_parentRectTransform = _rectTransform.parent.GetComponent<RectTransform>();
		if (_canvasGroup == null)
		{
			_canvasGroup = GetComponent<CanvasGroup>();
			if (_canvasGroup == null)
			{
				_canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
			}
		}
		if (_container == null)
		{
			if (base.transform.childCount > 0)
			{
				_container = base.transform.GetChild(0) as RectTransform;
			}
			if (_container == null)
			{
				_container = new GameObject("Container").AddComponent<RectTransform>();
				_container.transform.SetParent(base.transform);
				_container.ResetLocalTransforms();
			}
		}
		// The container is reset to fill the button whether or not it already existed, so pressing
		// only ever offsets it from zero.
		_container.ResetLocalTransforms();
		_container.SetAnchors(Anchors.StretchStretch);
		_container.pivot = new Vector2(0.5f, 0.5f);
		_container.offsetMin = Vector2.zero;
		_container.offsetMax = Vector2.zero;
		if (_uiImage == null)
		{
			_uiImage = _container.GetComponentInChildren<Image>();
			if (_uiImage == null)
			{
				_uiImage = new GameObject("Image").AddComponent<Image>();
				_uiImage.transform.SetParent(_container);
				_uiImage.transform.ResetLocalTransforms();
			}
		}
		_uiImage.rectTransform.ResetLocalTransforms();
		_uiImage.rectTransform.SetAnchors(Anchors.StretchStretch);
		_uiImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
		_uiImage.rectTransform.offsetMin = Vector2.zero;
		_uiImage.rectTransform.offsetMax = Vector2.zero;
		_uiImage.sprite = GetSkinSprite(_skin);
		_uiImage.material = base.Material;
		SetMaterialColors();
	}

	protected override void OnStateChanged()
	{
		base.OnStateChanged();
		// Input and raycast blocking are on only while Visible; hidden and disabled buttons let
		// clicks pass through.
		_canvasGroup.interactable = _state == NavButtonState.Visible;
		_canvasGroup.blocksRaycasts = _state == NavButtonState.Visible;
	}

	public override void SetSizeRelativeToScreenWidth(float percentageOfWidth)
	{
		// The button is square, with its side set to the smaller parent dimension times the
		// fraction: 0.175 of a 800×600 parent gives 105.
		float num = Mathf.Min(_parentRectTransform.GetWidth(), _parentRectTransform.GetHeight()) * percentageOfWidth;
		_rectTransform.SetWidth(num);
		_rectTransform.SetHeight(num);
	}

	public override void AnchorToCameraBounds(ScreenAnchor.VerticalPosition v, ScreenAnchor.HorizontalPosition h)
	{
		// Half the button size becomes the inset margin from the anchored edge.
		Vector2 size = new Vector2(_rectTransform.GetWidth(), _rectTransform.GetHeight()) / 2f;
		RektTransform.MinMax anchors = Anchors.MiddleCenter;
		Vector2 pivot = new Vector2(0.5f, 0.5f);
		Vector2 anchoredPosition = Vector3.zero;
		if (v == ScreenAnchor.VerticalPosition.Top)
		{
			pivot.y = 1f;
			anchors.min.y = 1f;
			anchors.max.y = 1f;
			anchoredPosition.y = 0f - size.y;
		}
		else if (v == ScreenAnchor.VerticalPosition.Bottom)
		{
			pivot.y = 0f;
			anchors.min.y = 0f;
			anchors.max.y = 0f;
			anchoredPosition.y = size.y;
		}
		// The pivot and anchor move to the chosen edge, and the anchored position moves inward by
		// half the size. Example: a 105 px button at bottom right gets (-52.5, 52.5).
		if (h == ScreenAnchor.HorizontalPosition.Right)
		{
			pivot.x = 1f;
			anchors.min.x = 1f;
			anchors.max.x = 1f;
			anchoredPosition.x = 0f - size.x;
		}
		else if (h == ScreenAnchor.HorizontalPosition.Left)
		{
			pivot.x = 0f;
			anchors.min.x = 0f;
			anchors.max.x = 0f;
			anchoredPosition.x = size.x;
		}
		_rectTransform.pivot = pivot;
		_rectTransform.SetAnchors(anchors);
		_rectTransform.anchoredPosition = anchoredPosition;
	}
}
