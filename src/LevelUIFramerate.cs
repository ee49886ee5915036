/*
 * Shows the current frame rate, rounded, as a text readout refreshed ten times a second. The
 * number is green above 45 frames per second and red at or below.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelUIFramerate : AbstractMonoBehaviour {

	// ################################################# CONSTANT(s) #################################################

	private const bool DISPLAY_FPS = false;

	private const float UPDATE_TIME = .1f; // in seconds
	private const float COLOR_THRESHOLD = 45;

	private readonly Color COLOR_SLOW = Color.red;
	private readonly Color COLOR_FAST = Color.green;

	// ############################################## PRIVATE VARIABLE(s) ##############################################

	private Text _text;

	// ################################################## PROPERTIE(s) ##################################################

	private float _framesPerSecond { get { return 1/Time.deltaTime; }}

	// ######################################## PRIVATE/PROTECTED METHOD(s) ########################################

	protected override void Awake() {
		base.Awake();

		// The Text must sit on the same object, because the coroutine writes straight into it.
		_text = GetComponent<Text>();
		
		// Destroys its own game object during Awake, so the readout is removed from the scene as
		// soon as it wakes.
		Destroy(gameObject);
	}

	protected override void Start() {
		base.Start();
		StartCoroutine(Coroutine_Run());
	}

	// ################################################# CO-ROUTINE(s) #################################################

	private IEnumerator Coroutine_Run() {
		while ( true ) {
			// The rate is taken from the last frame's deltaTime alone. A frame of 0.02 seconds
			// reads 50 and shows green.
			_text.text = Mathf.RoundToInt(_framesPerSecond).ToString();
			_text.color = (_framesPerSecond > COLOR_THRESHOLD) ? COLOR_FAST : COLOR_SLOW;
			yield return new WaitForSeconds(UPDATE_TIME);
		}
	}
	
}
