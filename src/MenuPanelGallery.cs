using I2.Loc;
using RektTransform;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelGallery : AbstractMenuPanel
{
    #region Inspector Variables

    [Header("Gallery Images"), SerializeField]
    private GalleryImages _galleryImages;

    [Header("Items"), SerializeField]
    private Transform _listParent = null;
    [SerializeField]
    private MenuPanelGalleryRow _rowTemplate = null;
    [SerializeField]
    private MenuPanelGalleryImage _imageTemplate = null;

    [Header("Large Image Items"), SerializeField]
    private CanvasGroup _largeImageGroup = null;
    [SerializeField]
    private Image _largeImage;
    [SerializeField]
    private UINavButton _descriptionButton = null;
    [SerializeField]
    private Button _minimiseButton = null;
    [SerializeField]
    private UINavButton _largeImageBackButton = null;
    [SerializeField]
    private CanvasGroup _descriptionGroup = null;
    [SerializeField]
    private Text _translationText = null;
    [SerializeField]
    private LayoutElement _textBackgroundElement = null;

    [Header("Scrolling Arrows"), SerializeField]
    private CanvasGroup _arrowGroup = null;
    [SerializeField]
    private UISimpleButton _leftArrow;
    [SerializeField]
    private UISimpleButton _rightArrow;

    [Header("UI")]
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private RectTransform _scrollRectList;
    private RectTransform _selectedRowRect;

    [Header("Selection"), SerializeField]
    private Transform _selectionTransform = null;

    #endregion
    #region Member Variables

    private const float SELECTION_SCALE_FACTOR = 1.3f; // The scale factor for the selection - times by item size to get real size
    private const int COLUMN_COUNT = 4; // The constant number of columns of items in the gallery

    // Arrow Hiding
    private const float ARROW_HIDE_DELAY = 1f; // The delay in seconds before the scrolling arrows begin fading away after not being moved
    private float _arrowHideTime = 0f; // The current time of inactivity for the arrows
    private Coroutine _arrowHideCoroutine = null; // A reference to the arrow hide coroutine
    private Vector3 _lastMousePosition; // The last position of the mouse cursor

    // List
    private MenuPanelGalleryImage[] _images = null; // All of the gallery items in the list
    private MenuPanelGalleryImage[] _dummyImages = null; // Dummy items do not show images, they are simply used to make sure items are aligned correctly according to the grid layout design

    // Large Image
    private bool LargeImageShown => _largeImageGroup.alpha > 0; // Returns true if a gallery image is currently being shown as a large image
    private RectTransform _canvas; // The root canvas - used to calculate large image width/height settings
    private Coroutine _largeImageCoroutine; // A reference to the fade coroutine for the large image group

    // Description
    private Coroutine _descriptionCoroutine; // A reference to the fade coroutine for the description group
    private bool _descriptionShown; // Determines if the description is currently being shown

    // Font
    private Font _descriptionFont = null;

    protected override int GetItemsCount => _images?.Length ?? 0;

    // Swipe
    [Header("Large Image Swipe"), SerializeField]
    private float _swipeMaxTime; // Set in inspector. The maximum time allowed to be able to swipe in seconds.
    [SerializeField]
    private float _swipeMinDist; // Set in inspector. The minimum distance allowed to be able to swipe in pixels.

    private float _swipeStartTime; // Measures when the player starts swiping.
    private float _swipeEndTime; // Measures when the player ends swiping.
    private Vector3 _swipeStartPos; // Records where the swipe started.
    private Vector3 _swipeEndPos; // Records where the swipe ended.
    private float _swipeDistance; // Stores the distance for calculations.
    private float _swipeTime; // Stores the time for calculations.

    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Rows - Row buttons don't have hover effects - The selection overlay handles this
        int rowCount = (int)System.Math.Ceiling((double)_galleryImages.ImageDetails.Length / COLUMN_COUNT);
        _images = new MenuPanelGalleryImage[_galleryImages.ImageDetails.Length];
        _dummyImages = new MenuPanelGalleryImage[rowCount * COLUMN_COUNT - _images.Length];
        int index = 0;
        for (int i = 0; i < rowCount; i++)
        {
            MenuPanelGalleryRow row = Instantiate(_rowTemplate, _listParent);
            RectTransform rowRect = row.GetComponent<RectTransform>();

            for (int a = 0; a < COLUMN_COUNT; a++)
            {
                // If this is an image, set it up
                if (index < _images.Length)
                {
                    MenuPanelGalleryImage galleryImage = Instantiate(_imageTemplate, row.transform);
                    galleryImage.RowRectTransform = rowRect;
                    _images[index] = galleryImage;
                }
                // If this is a dummy, create it
                else
                {
                    int dummyIndex = index - _images.Length;
                    _dummyImages[dummyIndex] = Instantiate(_imageTemplate, row.transform);
                }
                index++;
            }
        }
        _rowTemplate.gameObject.SetActive(false);
        _imageTemplate.gameObject.SetActive(false);

        // Setup Large Image Group
        _largeImageGroup.alpha = 0f;
        _largeImageGroup.blocksRaycasts = _largeImageGroup.interactable = false;

        // Setup Back Buttons
        _largeImageBackButton.OnClickEvent += HideLargeImage;

        // Setup Description Button
        _descriptionButton.OnClickEvent += ToggleDescriptionVisibility;
        _minimiseButton.onClick.AddListener(HideLargeImage);

        // Setup Scrolling Arrows
        _leftArrow.OnClickEvent += () => ChangeLargeImage(-1);
        _rightArrow.OnClickEvent += () => ChangeLargeImage(1);
    }

    protected override void Start()
    {
        base.Start();

        // Define Canvas
        _canvas = _largeImage.rectTransform.GetRootCanvas().GetComponent<RectTransform>();

        // Setup Selected Item
        SetItemHoverState(SelectedIndex, true);
        InputTypeChanged(GameCore.Instance.CurrentInput);

        // Setup Items
        for (int i = 0; i < _galleryImages.ImageDetails.Length; i++)
        {
            _images[i].SetupImage(_galleryImages.ImageDetails[i], i, ShowLargeImage);
        }
        foreach (MenuPanelGalleryImage dummy in _dummyImages)
        {
            dummy.DisableImage();
        }
        SetSelectionSize();
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Events
        Menu.AspectEnforcer.OnAspectScaled += OnAspectScaled;
        Menu.AspectEnforcer.ScaleAspectToCanvasSize();

        // Assets
        string fontTermPath = LocalizationManager.GetTermTranslation("fonts/clean");
        _descriptionFont = LocalizationManager.FindAsset(fontTermPath) as Font;
        if (_descriptionFont == null)
        {
            _descriptionFont = ResourceManager.pInstance.GetAsset<Font>(fontTermPath);
        }

        if (MenuSceneMusic.Instance == null)
        {
            MenuSceneMusic.Init();
        }
    }

    protected override void OnHide()
    {
        base.OnHide();

        Menu.AspectEnforcer.OnAspectScaled -= OnAspectScaled;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Menu.AspectEnforcer.OnAspectScaled -= OnAspectScaled;
    }
    #region Input

    protected override void InputTypeChanged(GameCore.InputType inputType)
    {
        base.InputTypeChanged(inputType);

        _arrowGroup.gameObject.SetActive(inputType != GameCore.InputType.MouseKeyboard);
        _selectionTransform.gameObject.SetActive(inputType == GameCore.InputType.Controller);
        _largeImageBackButton.SetState(inputType == GameCore.InputType.MouseKeyboard ? NavButtonState.Navigated_Inactive : NavButtonState.Inactive);
        _descriptionButton.SetState(inputType == GameCore.InputType.MouseKeyboard ? NavButtonState.Navigated_Inactive : NavButtonState.Inactive);
    }
    #endregion
    protected override void Update()
    {
        base.Update();

        // Scroll Rect Content Height
        _scrollRect.content.SetHeight(_scrollRectList.GetHeight());

        // Override all mouse/keyboard if using controller
        if (GameCore.UsingController)
        {
            return;
        }

        // If the player holds down left-click, mark the current position as the swipe start. When button is released, the swipe will be calculated and executed.
        if (Input.GetMouseButtonDown(0))
        {
            _swipeStartTime = Time.time;
            _swipeStartPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            _swipeEndTime = Time.time;
            _swipeEndPos = Input.mousePosition;
            _swipeDistance = (_swipeEndPos - _swipeStartPos).magnitude;
            _swipeTime = _swipeEndTime - _swipeStartTime;

            if (LargeImageShown && _swipeTime < _swipeMaxTime && _swipeDistance > _swipeMinDist)
            {
                HandleImageSwipe();
            }
        }

        // Arrow Moving
        if (Input.mousePosition != _lastMousePosition || TouchInputManager.Instance.IsTouching)
        {
            // Reset Arrows
            ResetImageScrollingArrows();

            // Update Last Position
            _lastMousePosition = Input.mousePosition;
        }
        // Arrow Fading
        else if (_arrowGroup.alpha > 0.995f && _arrowHideTime > ARROW_HIDE_DELAY)
        {
            // Start Fading Out Image Scrolling Arrows
            _arrowHideCoroutine = TweenValue(1f, 0f, 0.6f, Easing.Type.Linear, (float value) => _arrowGroup.alpha = value, () => _arrowHideCoroutine = null);
        }
        // Increment Idle Time
        else
        {
            _arrowHideTime += Time.deltaTime;
        }

        // Update last known position
        _lastMousePosition = Input.mousePosition;
    }

    protected override void LateUpdate()
    {
        if (!ControllerInputEnabled)
        {
            return;
        }

        // Large Image
        if (LargeImageShown)
        {
            // Can't do anything while fading
            if (_largeImageCoroutine != null)
            {
                return;
            }

            // Left/Right Actions - Change Image
            if (ControllerUtils.Left || ControllerUtils.LeftBumperDown || ControllerUtils.LeftTriggerDown)
            {
                ChangeLargeImage(-1);
            }
            else if (ControllerUtils.Right || ControllerUtils.RightBumperDown || ControllerUtils.RightTriggerDown)
            {
                ChangeLargeImage(1);
            }

            // Back Action - Hide Image
            if (ControllerUtils.ButtonBack)
            {
                HideLargeImage();
            }

            // Confirm Action - Toggle Description
            if (ControllerUtils.ButtonConfirm)
            {
                ToggleDescriptionVisibility();
            }
        }
        // Gallery Grid 
        else
        {
            // Calculate New Index
            int index = ControllerUtils.GetArrayGridInput(SelectedIndex, GetItemsCount, COLUMN_COUNT);
            if (index != SelectedIndex)
            {
                SetSelectedIndex(index);
            }

            // Run Back Button Event
            if (ControllerUtils.ButtonBack)
            {
                OnBackButtonClicked();
            }
        }
    }

    #region Change Large Image

    /// <summary>
    /// From current index, changes the large image to the one at the given index-change value. Positive values go right, negative go left.
    /// Overflowing causes the gallery index to snap to min and max values to prevent underflow.
    /// </summary>
    private void ChangeLargeImage(int indexChange)
    {
        // Calculate New Selected Item
        int index = SelectedIndex + indexChange;
        index = Mathf.Clamp(index, 0, GetItemsCount - 1);

        if (index != SelectedIndex)
        {
            SetItemHoverState(SelectedIndex, false);
            SetItemHoverState(index, true);
            SelectedIndex = index;
            ShowLargeImageVisual(_galleryImages.ImageDetails[SelectedIndex], false);
            PlayButtonHover();
        }
    }

    #endregion

    /// <summary>
    /// A method that runs the swipe function, depending on the direction of the swipe.
    /// </summary>
    private void HandleImageSwipe()
    {
        Vector2 distance = _swipeEndPos - _swipeStartPos;
        if (Mathf.Abs(distance.x) > Mathf.Abs(distance.y))
        {
            if (distance.x > 0)
            {
                ChangeLargeImage(-1);
            }
            else
            {
                ChangeLargeImage(1);
            }
        }
    }

    #region On Back Button

    protected override void OnBackButtonClicked()
    {
        // If the large image is shown, go back to the gallery
        if (LargeImageShown)
        {
            HideLargeImage();
        }
        // If the gallery is being shown, treat as normal back button (return to menu home panel)
        else
        {
            base.OnBackButtonClicked();
        }
    }

    #endregion

    protected override void SetItemHoverState(int index, bool isHovered)
    {
        _images[index].Button.SetHoveredState(isHovered);
        if (isHovered)
        {
            _selectionTransform.position = _images[index].transform.position;

            // If the row following the selected index doesn't contain the scrollRect selectedRowRect, set the new selected row rect and scroll to center it
            if (_selectedRowRect != _images[index].RowRectTransform)
            {
                _selectedRowRect = _images[index].RowRectTransform;
                _scrollRect.ScrollToCeneter(_selectedRowRect);
            }
        }
    }

    #region Ratio and Size

    private void OnAspectScaled(RectTransform rect)
    {
        _canvas = rect;
        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRectList);
        SetSelectionSize();
    }

    private void SetSelectionSize()
    {
        if (_images.Length == 0)
        {
            return;
        }
        RectTransform rect = _selectionTransform as RectTransform;
        float size = _images[0].RectTransform.GetWidth() * SELECTION_SCALE_FACTOR;
        rect.SetWidth(size);
        rect.SetHeight(size);
    }

    #endregion
    #region Large Image

    private void ShowLargeImage(GalleryImages.Details details, int galleryIndex)
    {
        SelectedIndex = galleryIndex;
        _largeImageGroup.blocksRaycasts = true;
        BackButtonControllerEnabled = false;
        ShowLargeImageVisual(details, true);

        if (_largeImageCoroutine != null)
        {
            StopCoroutine(_largeImageCoroutine);
        }
        _largeImageCoroutine = Easing.TweenValue(_largeImageGroup.alpha, 1f,
            0.4f, Easing.Type.Linear,
            (float value) => _largeImageGroup.alpha = value,
            () =>
            {
                _largeImageGroup.interactable = true;
                _largeImageCoroutine = null;
            });
    }

    /// <summary>
    /// Updates the large image group to show the visuals of the given Details value, including the translation (if there is one).
    /// The forceVisible bool will make it so that if there is no description, the fade in won't happen.
    /// </summary>
    private void ShowLargeImageVisual(GalleryImages.Details details, bool forceVisible)
    {
        // Translation
        _translationText.text = LocalizationManager.GetTermTranslation(details.TranslationID);
        _translationText.font = _descriptionFont;

        // Translation Show if none
        if (forceVisible)
        {
            bool show = !string.IsNullOrEmpty(details.TranslationID);
            _descriptionGroup.alpha = show ? 1 : 0;
            _descriptionShown = show;
        }

        // Translation Background
        _textBackgroundElement.preferredWidth = -1f;
        _textBackgroundElement.preferredHeight = -1f;
        Canvas.ForceUpdateCanvases();
        if (_translationText.rectTransform.sizeDelta.y > 80f)
        {
            // If the text height is more than the normal background height, set background to other height
            _textBackgroundElement.preferredHeight = 100f;
        }
        else
        {
            // Vanilla background value
            _textBackgroundElement.preferredHeight = -1;
        }

        // Reset Hover State - Removes selection overlay from view
        _images[SelectedIndex].Button.SetHoveredState(false);

        // Sprite
        _largeImage.sprite = details.Image;

        // Calculate Size
        float aspectWidth = _canvas.rect.width - 20f;
        float aspectHeight = _canvas.rect.height - 20f;
        float ratioWidth = aspectWidth / details.Size.x;
        float ratioHeight = aspectHeight / details.Size.y;

        // Image Scrolling Arrow Activation
        ResetImageScrollingArrows();
        _leftArrow.gameObject.SetActive(SelectedIndex != 0);
        _rightArrow.gameObject.SetActive(SelectedIndex != GetItemsCount - 1);

        // Set Size
        if (ratioWidth < ratioHeight)
        {
            _largeImage.rectTransform.sizeDelta = new Vector2(aspectWidth, aspectWidth * (details.Size.y / details.Size.x));
        }
        else
        {
            _largeImage.rectTransform.sizeDelta = new Vector2(aspectHeight * (details.Size.x / details.Size.y), aspectHeight);
        }
    }

    /// <summary>
    /// Resets the given image scrolling arrow fade coroutine and activates the CanvasGroup that the image is linked to.
    /// </summary>
    private void ResetImageScrollingArrows()
    {
        // Clear Coroutine
        if (_arrowHideCoroutine != null)
        {
            StopCoroutine(_arrowHideCoroutine);
        }
        _arrowHideCoroutine = null;

        // Activate Image
        _arrowGroup.alpha = 1;
        _arrowHideTime = 0;
    }

    private void HideLargeImage()
    {
        _largeImageGroup.interactable = false;

        if (_largeImageCoroutine != null)
        {
            StopCoroutine(_largeImageCoroutine);
        }
        _largeImageCoroutine = Easing.TweenValue(_largeImageGroup.alpha, 0,
            0.4f, Easing.Type.Linear,
            (float value) => _largeImageGroup.alpha = value,
            () =>
            {
                _images[SelectedIndex].Button.SetHoveredState(true);
                _largeImageGroup.blocksRaycasts = false;
                BackButtonControllerEnabled = true;
                _largeImageCoroutine = null;
            });
    }

    private void ToggleDescriptionVisibility()
    {
        if (_descriptionCoroutine != null || string.IsNullOrEmpty(_translationText.text))
        {
            return;
        }

        _descriptionShown = !_descriptionShown;
        _descriptionCoroutine = Easing.TweenValue(_descriptionGroup.alpha, _descriptionShown ? 1 : 0,
            0.3f, Easing.Type.Linear,
            (float value) => _descriptionGroup.alpha = value,
            () => _descriptionCoroutine = null);
    }

    #endregion
}
