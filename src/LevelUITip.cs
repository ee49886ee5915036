/*
 * A single hint label that fades its text in when started and can later fade out and destroy
 * itself. Init must run first, because it activates the object, clears the alpha and starts the
 * fade-in. Hide is the way out: a fade to zero and then a delayed destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelUITip : AbstractMonoBehaviour {
	
	// ################################################# CONSTANT(s) #################################################

	private const float FADE_TIME = 1f;

	// ############################################## PRIVATE VARIABLE(s) ##############################################

	private Text _text;

	/// <summary>
	/// Holds the RGB of the tip; the fade coroutine rereads it every frame. A SetColor call made
	/// just after Init therefore takes effect from the next faded frame.
	/// </summary>
	private Color _color;
	
	// ################################################## PROPERTIE(s) ##################################################

	public float TimeOfSpawn { get; private set; }

	public string Text { 
		get { return _text.text; }
		set { _text.text = value; }
	}

	// ######################################## PRIVATE/PROTECTED METHOD(s) ########################################

	protected override void Awake() {
		base.Awake();

		_text = GetComponent<Text>();
	}

	// ############################################ PUBLIC METHOD(s) ############################################

	public void Init(string message) {
		gameObject.SetActive(true);
		
		Text = message;
		// Multiplying black by a zero-alpha white gives fully transparent black, so the fade-in
		// starts invisible.
		_color = Color.black * new Color(1f, 1f, 1f, 0f);
		_text.color = _color;
		TimeOfSpawn = Time.time;

		Show();
	}

	public void Hide() {
		StartCoroutine(Coroutine_CrossFadeAlpha(0f, FADE_TIME));
		// Destruction waits 0.1 s past the fade length so the fade-out can reach zero alpha before
		// the object goes.
		TimeDelayedCallback(FADE_TIME + 0.1f, DestroySelf);
	}

	public void Show() {
		StartCoroutine(Coroutine_CrossFadeAlpha(1f, FADE_TIME));
	}

	private void DestroySelf() {
		Destroy(gameObject);
	}

	public void SetAlignment(TextAnchor textAnchor) {
		_text.alignment = textAnchor;
	}

	public void SetColor(Color color) {
		_color = color;
	}

	// ################################################# CO-ROUTINE(s) #################################################

	private IEnumerator Coroutine_CrossFadeAlpha(float alpha, float duration) {
		// Fades from the current alpha, so a Hide during a fade-in goes down from the level
		// reached. Halfway through a fade-in from 0, alpha is 0.5.
		float originalAlpha = _text.color.a;

		for (float time = 0 ; time < FADE_TIME; time += Time.deltaTime) {
			
			_text.color = new Color(
				_color.r, 
				_color.g, 
				_color.b, 
				Mathf.Lerp(originalAlpha, alpha, time/FADE_TIME)
			);
			yield return null;
		}
		
		_text.color = new Color(
			_color.r, 
			_color.g, 
			_color.b, 
			alpha
		);
	}

}
