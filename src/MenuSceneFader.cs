/*
 * Full-screen fade overlay reached through a static Instance; its colour is always opaque and the
 * canvas group alpha sets transparency.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSceneFader : AbstractMonoBehaviour
{
	private const float MIN_EFFECT_ALPHA = 0.01f;

	[SerializeField] private Image _faderImage;
	private CanvasGroup _faderCanvasGroup;

	public static MenuSceneFader Instance { get; private set; }


	protected override void Awake()
	{
		base.Awake();

		// The first instance stays; later ones never replace it, and only the owner clears it.
		if (Instance == null)
			Instance = this;

		_faderCanvasGroup = _faderImage.GetComponent<CanvasGroup>();
		SetFaderAlpha(0f);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (Instance == this)
			Instance = null;
	}


	public void SetFaderAlpha(float alpha)
	{
		// At 0.01 alpha or below the image is switched off rather than drawn.
		_faderImage.enabled = alpha > MIN_EFFECT_ALPHA;
		_faderCanvasGroup.alpha = alpha;
	}

	public void SetFaderColor(Color color)
	{
		_faderImage.color = new Color(color.r, color.g, color.b, 1f);
	}
}
