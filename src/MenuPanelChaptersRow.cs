/*
 * Drives one chapter button. Setup binds a level, sets its localized name and number, and picks a
 * complete, incomplete or hidden idle animation. Each frame the container eases down while the
 * button is held and eases back up once it is released. A press sets a black one-second loading
 * fade and loads the level's scene. On every localization event the icon, spacer and name are
 * reordered and aligned for the reading direction, and the number is rebuilt with that language's
 * numerals and font.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelChaptersRow : AbstractMonoBehaviour
{
	private const float PRESS_DISTANCE = 5f;
	private const int FONT_SIZE = 60;
	private const int FONT_SIZE_SMALL = 45;

	[SerializeField] private Text _text = null;
	[SerializeField] private Text _textNumber = null;
	[SerializeField] private RectTransform _container = null;
	[SerializeField] private RectTransform _checkmark = null;

	/// <summary>
	/// These three share one parent, and their sibling order is swapped to mirror the row.
	/// </summary>
	[SerializeField] private Transform _iconElement = null; // used for swapping the order for RTL language
	[SerializeField] private Transform _spaceElement = null; // used for swapping the order for RTL language
	[SerializeField] private Transform _nameElement = null; // used for swapping the order for RTL language

	private Localize _textLocalizer = null;
	private Vector2 _startPosition = Vector2.zero;
	private Vector2 _pressPosition = Vector2.zero;
	private float _pressInfluence = 0f;
	private Animator _animator = null;
	private CanvasGroup _canvasGroup = null;
	private CanvasGroup _checkmarkCanvasGroup = null;
	private LevelManagerLevel _level = null;
	private int _levelNumber = -1;
	
	public UISimpleButton Button { get; private set; }
	public RectTransform RectTransform => _container;
	public LevelManagerLevel Level => _level;
	
	protected override void Awake()
	{
		base.Awake();
		
		_textLocalizer = _text.GetComponent<Localize>();
		_animator = GetComponent<Animator>();
		_canvasGroup = GetComponent<CanvasGroup>();
		_checkmarkCanvasGroup = _checkmark.GetComponent<CanvasGroup>();
		
		Button = GetComponent<UISimpleButton>();
		Button.OnClickEvent += OnPress;
		
		_startPosition = _container.anchoredPosition;
		// The pressed position sits PRESS_DISTANCE (5) units below the anchored start, and Update
		// blends between the two.
		_pressPosition = _startPosition + new Vector2(0f, -PRESS_DISTANCE);
		
		LocalizationManager.OnLocalizeEvent += SetRightToLeft;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		LocalizationManager.OnLocalizeEvent -= SetRightToLeft;
	}
	
	protected override void Update()
	{
		base.Update();

		// ease in/out press anim
		float speed = 0.2f;
		Easing.Type easeType = Easing.Type.SineOut;

		if (Button.IsBeingPressed)
		{
			speed = 0.2f;
			easeType = Easing.Type.SineOut;
		}
		
		// _pressInfluence moves toward the pressed state at the given speed. Its eased value then
		// places the container between the start and pressed positions.
		_pressInfluence = _pressInfluence.FrameLerp(speed, Button.IsBeingPressed);
		_container.anchoredPosition = Vector2.LerpUnclamped(_startPosition, _pressPosition,
			Easing.Ease(easeType, 0f, 1f, _pressInfluence));
	}
	
	private void OnPress()
	{
		// These loading-screen settings are static, so they must be set before LoadScene starts
		// the transition.
		RenmelorLoadingScreen.LoaderFadeInAndOutColor = Color.black;
		RenmelorLoadingScreen.OverrideLoaderFadeInTime = true;
		RenmelorLoadingScreen.LoaderFadeInTime = 1f;
		
		SceneLoader.LoadScene(_level.SceneID);
	}

	private void SetRightToLeft()
	{
		if (LocalizationManager.IsRight2Left)
		{
			// Right-to-left puts the name first and the icon last, the reverse of the
			// left-to-right order.
			_nameElement.SetSiblingIndex(0);
			_spaceElement.SetSiblingIndex(1);
			_iconElement.SetSiblingIndex(2);

			_text.alignment = TextAnchor.MiddleRight;
		}
		else
		{
			_iconElement.SetSiblingIndex(0);
			_spaceElement.SetSiblingIndex(1);
			_nameElement.SetSiblingIndex(2);

			_text.alignment = TextAnchor.MiddleLeft;
		}
		
		SetLocalisedNumberText();
	}
	
	public void Setup(LevelManagerLevel level, bool showing, bool complete)
	{
		_level = level;
		// Display numbers are one-based, so a level with Index 0 shows as 1.
		_levelNumber = level.Index + 1;
		
		_textLocalizer.Term = level.DisplayNameLocalizationTerm;
		_textLocalizer.OnLocalize(true);

		SetLocalisedNumberText();

		// A row that is not showing always plays idle_hidden, whatever its completion state.
		if (showing & complete)
		{
			_animator.Play("idle_complete");
		}
		else if (showing && !complete)
		{
			_animator.Play("idle_incomplete");
		}
		else
		{
			_animator.Play("idle_hidden");
		}
		
		// Applies the current language's layout and numerals now, without waiting for a localize
		// event.
		SetRightToLeft();
	}

	public void Complete()
	{
		_animator.SetTrigger("OnComplete");
	}

	public void Show()
	{
		_animator.SetTrigger("OnShow");
	}

	private void SetLocalisedNumberText()
	{
		// The font comes from the localized term fonts/normal. It is looked up in localization
		// assets first, then in ResourceManager.
		string fontPath = LocalizationManager.GetTermTranslation("fonts/normal");
		var font = LocalizationManager.FindAsset(fontPath) as Font;

		if (font == null)
		{
			font = ResourceManager.pInstance.GetAsset<Font>(fontPath);
		}

		_textNumber.font = font;
		// The size is reset each time so the small Chinese size does not carry over to another
		// language.
		_textNumber.fontSize = FONT_SIZE;

		if (LocalizationManager.CurrentLanguage.ToLower().Contains("arabic"))
		{
			_textNumber.text = _levelNumber.ToArabicNumeral();
		}
		else if (LocalizationManager.CurrentLanguage.ToLower().Contains("chinese"))
		{
			_textNumber.text = _levelNumber.ToChineseNumeral();

			// Numbers above ten drop to 45 so the longer Chinese numerals fit, while ten and below
			// stay at 60.
			if (_levelNumber > 10)
			{
				_textNumber.fontSize = FONT_SIZE_SMALL;
			}
		}
		else
		{
			_textNumber.text = _levelNumber.ToString();
		}
	}
}
