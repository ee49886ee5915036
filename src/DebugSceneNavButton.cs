/*
 * Stores a target GameObject through Setup and shows its name. A click on the sibling
 * UISimpleButton raises OnPressEvent with that target.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugSceneNavButton : AbstractMonoBehaviour
{
	#region Fields
	[SerializeField]
	private Text _text;

	private GameObject _target;
	private UISimpleButton _button;

	public event System.Action<GameObject> OnPressEvent;
	#endregion

	#region Methods
	protected override void Awake()
	{
		base.Awake();

		_button = GetComponent<UISimpleButton>();
		_button.OnClickEvent += OnPressed;
	}

	private void OnPressed()
	{
		OnPressEvent?.Invoke(_target);
	}

	public void Setup(GameObject target)
	{
		_target = target;
		_text.text = target.name;
	}
	#endregion
}
