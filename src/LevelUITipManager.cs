/*
 * Spawns hint labels by cloning a template tip under this object, with a chosen text, alignment
 * and color (black by default).
 */
using UnityEngine;

public class LevelUITipManager : AbstractMonoBehaviour {

	// ################################################# CONSTANT(s) #################################################

	private static readonly Color DEFAULT_COLOR = Color.black;

	// ################################################# VARIABLE(s) ################################################

	[SerializeField]
	private LevelUITip _tipTemplate;

	// ######################################## PRIVATE/PROTECTED METHOD(s) ########################################

	protected override void Awake() {
		base.Awake();

		// The template is hidden so it never shows itself and its clones start inactive until Init
		// turns them on.
		_tipTemplate.gameObject.SetActive(false);
	}

	// ############################################ PUBLIC METHOD(s) ############################################

	public LevelUITip CreateTip(string message, TextAnchor textAnchor = TextAnchor.UpperCenter, Color? color = null) {
		LevelUITip tip = Instantiate(_tipTemplate);
		// Passing false keeps the clone's local layout values, placing it relative to this object
		// rather than keeping its world position.
		tip.transform.SetParent(transform, false);
		tip.Init(message);
		tip.SetColor(color ?? DEFAULT_COLOR);
		tip.SetAlignment(textAnchor);
		
		return tip;
	}

}
