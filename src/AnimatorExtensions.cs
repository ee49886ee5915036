using System.Collections;
using UnityEngine;

public static class AnimatorExtensions
{
	// Waits, on the behaviour, until the animator's base layer is in the named state.
	public static Coroutine WaitForAnimationToStart(this Animator animator, MonoBehaviour behaviour, string stateName)
	{
		return behaviour.StartCoroutine(waitForAnimationToStart_cr(animator, stateName));
	}

	private static IEnumerator waitForAnimationToStart_cr(Animator animator, string stateName)
	{
		while (!animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
			yield return null;
	}
}
