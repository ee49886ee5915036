/*
 * Shows one act heading whose localized term gets the act number appended as a suffix. Setup works
 * out both numeral forms and can start the row hidden, and Show plays the reveal animation. Each
 * localization event re-aligns the text and rebuilds the suffix.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class MenuPanelChaptersActRow : AbstractMonoBehaviour
{
	[SerializeField] private Text _text = null;

	private Localize _localize = null;
	private CanvasGroup _canvasGroup = null;
	private Animator _animator = null;
	private string _romanNumeral;
	private string _arabicNumeral;

	/// <summary>
	/// Reports showing only while animator layer 0 is in the idle_showing state, so it is false
	/// during the reveal transition.
	/// </summary>
	public bool IsShowing => _animator.GetCurrentAnimatorStateInfo(0).IsName("idle_showing");
	
	protected override void Awake()
	{
		base.Awake();

		_canvasGroup = GetComponent<CanvasGroup>();
		_animator = GetComponent<Animator>();
		_localize = _text.GetComponent<Localize>();
		
		// Paired with the unsubscribe in OnDestroy so a destroyed row is not re-localized.
		LocalizationManager.OnLocalizeEvent += UpdateDynamicLocalization;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		LocalizationManager.OnLocalizeEvent -= UpdateDynamicLocalization;
	}

	private void UpdateDynamicLocalization()
	{
		_text.alignment = LocalizationManager.IsRight2Left ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
		
		// Languages whose name contains "arabic" get Arabic-script digits, and all other languages
		// get Roman numerals.
		string numeral = LocalizationManager.CurrentLanguage.ToLower().Contains("arabic") 
			? _arabicNumeral
			: _romanNumeral;
		
		_localize.TermSuffix = LocalizationManager.IsRight2Left ? numeral + " " : " " + numeral;
		_localize.OnLocalize(true);
	}
	
	public void Setup(int actNumber, bool showing)
	{
		_romanNumeral = (actNumber + 1).ToRoman();
		_arabicNumeral = LocalizationHelpers.ToArabicNumeral(actNumber + 1);

		// When showing is true, no state is forced and the animator stays in its default state.
		if (!showing)
		{
			_animator.Play("idle_hidden");
		}
		
		UpdateDynamicLocalization();
	}

	public void Show()
	{
		_animator.SetTrigger("OnShow");
	}
	
}
