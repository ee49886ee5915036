/*
 * Slides a UI panel between the vertical position it had in the editor (open) and a fixed closed
 * height, easing over a quarter second. ToggleState is the only public entry; it starts a
 * coroutine move that marks the panel Animating until it lands. While open, a left click outside
 * the panel's rectangle closes it. Open and Close stop any running move first, so only one move
 * drives the position at a time.
 */
using System.Collections;
using UnityEngine;

public class LevelUIContentPanel: AbstractMonoBehaviour {

	// ################################################### ENUM(s) ###################################################

	public enum State { Closed, Opened, Animating }

	// ################################################# CONSTANT(s) #################################################

	private const float CLOSED_POSITION = 100f;

	// ############################################## PRIVATE VARIABLE(s) ##############################################

	private RectTransform 	_rectTransform;
	/// <summary>
	/// Captured in Awake from the editor layout, so the panel opens to wherever it was placed in
	/// the scene.
	/// </summary>
	private float 			_openY;
	private float 			_closedY;

	// ################################################## PROPERTIE(s) ##################################################

	public State CurrentState { get; private set; }
	public bool ContainsPointer { get; private set; }
	
	// ######################################## PRIVATE/PROTECTED METHOD(s) ########################################

	protected override void Awake () {
		base.Awake();

		_rectTransform 	= GetComponent<RectTransform>();
		// CurrentState still holds its default (Closed, the first enum value) here, so the panel
		// always starts at _closedY.
		_openY 			= _rectTransform.localPosition.y;
		_closedY 		= CLOSED_POSITION;
		
		_rectTransform.SetLocalPosition(null, CurrentState == State.Opened ? _openY : _closedY);
	}

	protected override void LateUpdate () {
		base.LateUpdate();

		// Clicks are ignored while closed or mid-move; this also stops a click that starts an
		// opening move from closing the panel at once.
		if (CurrentState != State.Opened) return;

		if (Input.GetMouseButtonDown((int)Mouse.LEFT) && !RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, Input.mousePosition)) {
			Close();
		}
	}

	// ############################################ PUBLIC METHOD(s) ############################################

	public State ToggleState() {
		// While Animating neither branch runs: the call does nothing and reports Closed, so
		// toggles are dropped until the move ends.
		if (CurrentState == State.Opened) {
			Close();
			return State.Closed;
		}
		else if (CurrentState == State.Closed) {
			Open();
			return State.Opened;
		}

		return State.Closed;
	}

	// ########################################## PRIVATE/PROTECTED METHOD(s) ##########################################

	private void Open() {
		StopAllCoroutines();
		StartCoroutine(Coroutine_Open());
	}

	private void Close() {
		StopAllCoroutines();
		StartCoroutine(Coroutine_Close());
	}


	// ################################################# CO-ROUTINE(s) #################################################

	private IEnumerator Coroutine_Open() {
		yield return StartCoroutine(Coroutine_Move(_openY, 0.25f, State.Opened));
	}

	private IEnumerator Coroutine_Close() {
		yield return StartCoroutine(Coroutine_Move(_closedY, 0.25f, State.Closed));
	}

	/// <summary>
	/// Eases from wherever the panel is now, not from the other end. A move cut short by
	/// StopAllCoroutines therefore resumes smoothly from its current height.
	/// </summary>
	private IEnumerator Coroutine_Move(float targetY, float duration, State targetState) {
		CurrentState = State.Animating;

		Vector2 initialPosition = _rectTransform.localPosition;
		float t = 0;

		while ( t < duration ) {
			// Progress runs from 0 up to just under 1. For example, moving from 100 to 0 with t =
			// 0.125 of 0.25 gives 0.5, and SineInOut puts y at 50.
			float moveY = Easing.Ease(Easing.Type.SineInOut, initialPosition.y, targetY, t/duration);
			
			_rectTransform.SetPosition(null, moveY, null, true);
			t += LocalDeltaTime;
			yield return null;
		}

		// The loop stops before progress reaches 1, so this snaps to the exact target before the
		// state is settled.
		_rectTransform.SetPosition(null, targetY, null, true);
		CurrentState = targetState;
	}

}
