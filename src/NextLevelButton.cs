/*
 * Subscribes to the required Touchable's tap event with a handler whose body is empty.
 */
using UnityEngine;

[RequireComponent(typeof(Touchable))]
public class NextLevelButton : AbstractMonoBehaviour
{
	private Touchable _touchable;

	#region Methods
	protected override void Awake()
	{
		base.Awake();

		_touchable = GetComponent<Touchable>();
		_touchable.OnTapEvent += OnTap;
	}

	private void OnTap(TouchInfo touch)
	{

	}
	#endregion
}
