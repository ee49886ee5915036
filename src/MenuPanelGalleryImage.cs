/*
 * Shows one gallery thumbnail, or a blank filler cell. SetupImage sizes the sprite from the item's
 * own RectTransform, which Awake caches, so it must run after Awake. It also wires the click to a
 * callback that receives the item's details and gallery index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelGalleryImage : AbstractMonoBehaviour
{
    #region Inspector Variables

    [SerializeField]
    private UISimpleButton _button;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private RawImage _outline;

    #endregion
    #region Member Variables

    public UISimpleButton Button => _button;
    public RectTransform RectTransform { get; private set; }
    public RectTransform RowRectTransform { get; set; } // The row this item belongs to

    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Cached once here; SetupImage reads its sizeDelta, so calling SetupImage before Awake
        // would hit a null reference.
        RectTransform = GetComponent<RectTransform>();
    }

    public void SetupImage(GalleryImages.Details details, int galleryIndex, System.Action<GalleryImages.Details, int> onClick)
    {
        _image.sprite = details.Image;

        // Scale the image so that its shorter side fills the item
        float scale = details.Size.x < details.Size.y ? RectTransform.sizeDelta.x / details.Size.x : RectTransform.sizeDelta.y / details.Size.y;
        _image.rectTransform.sizeDelta = details.Size * scale;
        _image.rectTransform.localPosition = details.Offset;

        // The lambda captures details and galleryIndex, so each click reports the values given at
        // setup time.
        _button.OnClickEvent += () => onClick(details, galleryIndex);
    }

    /// <summary>
    /// Turns off the button, sprite and outline but leaves the object active, so the cell still
    /// takes up its grid slot.
    /// </summary>
    public void DisableImage()
    {
        _button.enabled = false;
        _image.enabled = false;
        _outline.enabled = false;
    }
}
