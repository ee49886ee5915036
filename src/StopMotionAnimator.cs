/*
 * Steps an Animator by hand at a lower rate. A coroutine started in Awake waits framesToSkip
 * frames while summing local delta time, then advances the animator by that whole sum at once.
 */
using UnityEngine;

public class StopMotionAnimator : AbstractMonoBehaviour
{
	public int framesToSkip = 4;

	private Animator _animator;
	
	protected override void Awake()
	{
		base.Awake();
		
		this._animator = GetComponent<Animator>();
		this._animator.updateMode = AnimatorUpdateMode.Normal;
		this._animator.StopPlayback();
		
		StartCoroutine(animate_cr());
	}
	
	private System.Collections.IEnumerator animate_cr()
	{
		while (true)
		{
			var delta = 0f;

			// framesToSkip must be at least 1, or this loop never yields.
			for(var i = 0; i < framesToSkip; i++)
			{
				yield return null;
				delta += this.LocalDeltaTime;
			}

			this._animator.Update(delta);
		}
	}
}
