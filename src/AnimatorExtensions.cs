using System.Collections;
using UnityEngine;

public static class AnimatorExtensions
{
    // Waits, on the behaviour, until the animator's base layer is in the named state.
    public static Coroutine WaitForAnimationToStart(this Animator animator, MonoBehaviour behaviour, string stateName)
    {
        return behaviour.StartCoroutine(coroutine_WaitForAnimationToStart(animator, stateName));
    }

    private static IEnumerator coroutine_WaitForAnimationToStart(Animator animator, string stateName)
    {
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName(stateName))
            yield return null;
    }
}
