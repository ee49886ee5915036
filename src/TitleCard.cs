/*
 * Shows the title card for the current level: the localized level name, a chapter line with the
 * level number, and a line image, all colored from the level's info. Awake wraps the three
 * serialized objects in TextRenderer and ImageRenderer helpers, which hide whether a UI or a
 * world-space component draws them. Start then reads LevelManager.CurrentLevel and pushes terms,
 * number affixes and colors through those helpers. When the current language is Arabic, Start also
 * shifts and resizes elements, outlines the chapter text and, when no background color is enabled,
 * masks it.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class TitleCard : AbstractMonoBehaviour
{
    /// <summary>
    /// Wraps a text object's Localize component so that setting the term, prefix or suffix
    /// re-localizes the text at once. Setting Color writes to whichever text component was found.
    /// </summary>
    public class TextRenderer
    {
        private Text _uiText;
        private TextMesh _textMesh;

        private Localize _localizer;
        private LocalizationParamsManager _paramsManager;

        public Localize Localizer
        {
            get { return _localizer; }
        }
        public LocalizationParamsManager ParamsManager
        {
            get { return _paramsManager; }
        }

        private string _term;
        public string LocTerm
        {
            get { return _term; }
            set
            {
                _term = value;
                UpdateText();
            }
        }

        private string _prefix;
        public string Prefix
        {
            get { return _prefix; }
            set
            {
                _prefix = value;
                UpdateText();
            }
        }

        private string _suffix;
        public string Suffix
        {
            get { return _suffix; }
            set
            {
                _suffix = value;
                UpdateText();
            }
        }

        private Color _color;
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                UpdateColor();
            }
        }

        public TextRenderer(GameObject gameObject)
        {
            _localizer = gameObject.GetComponent<Localize>();
            // A new params manager is added each time a renderer is built for the object;
            // parameter values such as the Chinese chapter number go through it.
            _paramsManager = gameObject.AddComponent<LocalizationParamsManager>();

            // A UI Text takes precedence over a TextMesh when both exist, and the starting color
            // is read from the one chosen.
            _uiText = gameObject.GetComponent<Text>();
            if (_uiText != null)
            {
                _color = _uiText.color;
                return;
            }

            _textMesh = gameObject.GetComponent<TextMesh>();
            if (_textMesh != null)
            {
                _color = _textMesh.color;
                return;
            }

            Debug.LogWarning("[TitleCard.TextRenderer]".Colored(MoreColors.Orange) + " No text renderer components detected. Text string controls will not function!", gameObject);
        }

        /// <summary>
        /// All three parts are pushed together so each setter leaves Localize consistent.
        /// OnLocalize(true) then makes the visible text refresh immediately.
        /// </summary>
        private void UpdateText()
        {
            _localizer.Term = _term;
            _localizer.TermPrefix = _prefix;
            _localizer.TermSuffix = _suffix;
            _localizer.OnLocalize(true);
        }

        private void UpdateColor()
        {
            if (_uiText != null)
            {
                _uiText.color = _color;
            }
            if (_textMesh != null)
            {
                _textMesh.color = _color;
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as TextRenderer but handles color only, preferring a UI Image over
    /// a SpriteRenderer.
    /// </summary>
    public class ImageRenderer
    {
        private Image _image;
        private SpriteRenderer _spriteRenderer;

        private Color _color;
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                UpdateColor();
            }
        }

        public ImageRenderer(GameObject gameObject)
        {
            _image = gameObject.GetComponent<Image>();
            if (_image != null)
            {
                _color = _image.color;
                if (LocalizationHelpers.CurrentLanguageIsArabic)
                {
                    // For Arabic, a UI image is raised 30 units in local y, once, when the
                    // renderer is built.
                    _image.rectTransform.SetLocalPosition(y: _image.rectTransform.localPosition.y + 30);
                }

                return;
            }

            _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            if (_spriteRenderer != null)
            {
                _color = _spriteRenderer.color;
                return;
            }

            Debug.LogWarning("[TitleCard.BackgroundRenderer]".Colored(MoreColors.Orange) + " No renderer components detected. Color controls will not function!", gameObject);
        }

        private void UpdateColor()
        {
            if (_image != null)
            {
                _image.color = _color;
            }
            if (_spriteRenderer != null)
            {
                _spriteRenderer.color = _color;
            }
        }
    }
    

    [SerializeField] private GameObject _titleText;
    [SerializeField] private GameObject _chapterText;
    [SerializeField] private GameObject _lineImage;
    [SerializeField] private ToggleColor _backgroundColor;

    private TextRenderer _titleRenderer;
    private TextRenderer _chapterRenderer;
    private ImageRenderer _backgroundRenderer;

    protected override void Awake()
    {
        base.Awake();
        _titleRenderer = new TextRenderer(_titleText);
        _chapterRenderer = new TextRenderer(_chapterText);
        _backgroundRenderer = new ImageRenderer(_lineImage);
    }

    protected override void Start()
    {
        base.Start();

        // Get info about current level
        if (LevelManager.CurrentLevel == null)
        {
            // Without a current level or its LevelInfo nothing is set, so the card keeps what the
            // scene authored.
            Debug.LogError("[TitleCard] LevelManager has no record of CurrentLevel\r\n");
            return;
        }
        if (LevelManager.CurrentLevel.LevelInfo == null)
        {
            Debug.LogError("[TitleCard] LevelManager.CurrentLevel has no LevelInfo\r\n");
            return;
        }

        var levelInfo = LevelManager.CurrentLevel.LevelInfo;

        // Set level title text
        _titleRenderer.LocTerm = levelInfo.DisplayNameLocalizationTerm;
        _titleRenderer.Color = levelInfo.TitleTextColor;
        // Make some text changes if Arabic
        if (LocalizationManager.CurrentLanguage.ToLower().Contains("arabic"))
        {
            // Raises the title and makes its rect 50 units taller for Arabic script.
            _titleText.transform.SetPosition(y: _titleText.transform.position.y + 0.024414062f);
            RectTransform rectTransform = _titleText.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + 50);
            Outline chapterOutline = _chapterText.AddComponent<Outline>();
            chapterOutline.effectDistance = new Vector2(10, 2);
            
            // With a background color enabled, the line image moves under this object as its first
            // sibling, so it is drawn before the other children. The outline then takes the
            // background color.
            if (_backgroundColor.enabled)
            {
                _lineImage.transform.SetParent(transform);
                _lineImage.transform.SetSiblingIndex(0);
                chapterOutline.effectColor = _backgroundColor.value;
            }
            else
            {
                // Otherwise the outline is white with alpha 1 of 255, and the chapter text gets a
                // Mask.
                chapterOutline.effectColor = new Color32(255, 255, 255, 1);

                _chapterText.AddComponent<Mask>();

                Image yellowLabel = _lineImage.GetComponent<Image>();
                // The line image's material is copied so the shared material asset is not changed,
                // and stencil 2 is set on the material used for rendering. This runs through
                // FrameDelayedCallback rather than at once.
                FrameDelayedCallback(() =>
                {
                    yellowLabel.material = new Material(yellowLabel.material) { name = "Modified material" };
                    yellowLabel.materialForRendering.SetFloat("_Stencil", 2);
                });
            }

        }

        // Set level chapter text
        string levelNumber = LocalizationHelpers.GetLocalizedNumber(levelInfo.Index + 1);
        // The chapter number is the 1-based index in localized digits. Chinese passes it as the
        // NUMBER parameter, Arabic places it before a trailing space as the suffix, and other
        // languages put it after a space with a period, e.g. Index 2 gives " 3.".
        if (LocalizationHelpers.CurrentLanguageIsChinese)
        {
            _chapterRenderer.ParamsManager.SetParameterValue("NUMBER", levelNumber, true);
        }
        else if (LocalizationHelpers.CurrentLanguageIsArabic)
        {
            _chapterRenderer.Suffix = levelNumber + " ";
        }
        else
        {
            _chapterRenderer.Suffix = " " + levelNumber + ".";
            
        }

        // The term is set after the suffix, so the final refresh already includes the suffix.
        _chapterRenderer.LocTerm = "general/chapter";
        _chapterRenderer.Color = levelInfo.ChapterTextColor;

        // Set background image color
        _backgroundRenderer.Color = levelInfo.ChapterTextColor;
    }
}
