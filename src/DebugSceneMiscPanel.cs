/*
 * Hooks a serialized button's click to a handler whose body is empty.
 */
using UnityEngine;

public class DebugSceneMiscPanel : AbstractMonoBehaviour
{
	#region Fields
	[SerializeField]
	private UISimpleButton _saveButterflyButton;
	#endregion

	#region Methods
	protected override void Awake()
	{
		base.Awake();

		_saveButterflyButton.OnClickEvent += OnSaveButterflyPressed;
	}

	private void OnSaveButterflyPressed()
	{
	}
	#endregion
}
