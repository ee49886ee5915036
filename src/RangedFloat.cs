/*
 * A serializable start and end pair; Evaluate maps t either through an AnimationCurve whose output
 * lerps between them or through an Easing type.
 */
using UnityEngine;

[System.Serializable]
public class RangedFloat
{
	public float start;
	public float end = 1;
	public Easing.Type ease = Easing.Type.Linear;

	public bool useCurve;
	public AnimationCurve curve;

	public RangedFloat() { }
	public RangedFloat(float start, float end, Easing.Type ease = Easing.Type.Linear)
	{
		this.start = start;
		this.end = end;
		this.ease = ease;
	}
	public RangedFloat(float start, float end, AnimationCurve curve)
	{
		this.start = start;
		this.end = end;
		useCurve = true;
		this.curve = curve;
	}

	public float Evaluate(float t)
	{
		// Mathf.Lerp clamps the curve output to 0..1, so curve overshoot never passes the ends.
		if (useCurve)
			return Mathf.Lerp(start, end, curve.Evaluate(t));

		return Easing.Ease(ease, start, end, t);
	}
}
