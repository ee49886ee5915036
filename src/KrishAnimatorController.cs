/*
 * Every 0.7 seconds, sets the Animator's Right_Arm and Left_Arm integer parameters to random
 * poses. The first change comes after the first wait, and the loop repeats as long as the
 * coroutine runs.
 */
using System.Collections;
using UnityEngine;

public class KrishAnimatorController : AbstractMonoBehaviour
{
	private const string RIGHT_ARM_PROPERTY = "Right_Arm";
	private const string LEFT_ARM_PROPERTY = "Left_Arm";

	private const int LEFT_ARM_POSE_COUNT = 3;
	private const int RIGHT_ARM_POSE_COUNT = 3;

	private const float INTERVAL_TIME = 0.7f;

	private Animator _animator;

	protected override void Start()
	{
		base.Start();
		_animator = GetComponent<Animator>();

		StartCoroutine(coroutine_RandomAnimationCycle());
	}

	private void SetRandomAnimation()
	{
		// Integer Random.Range excludes the upper bound, so each arm gets pose 0, 1 or 2.
		_animator.SetInteger(RIGHT_ARM_PROPERTY, Random.Range(0, RIGHT_ARM_POSE_COUNT));
		_animator.SetInteger(LEFT_ARM_PROPERTY, Random.Range(0, LEFT_ARM_POSE_COUNT));
	}

	private IEnumerator coroutine_RandomAnimationCycle()
	{
		while (true)
		{
			yield return new WaitForSeconds(INTERVAL_TIME);
			SetRandomAnimation();
		}
	}
}
