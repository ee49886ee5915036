/*
 * On start, writes "version" followed by Application.version into the required Text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugSceneVersionNumber : AbstractMonoBehaviour
{
	#region Methods
	private Text _text;

	protected override void Start()
	{
		base.Start();
		_text = GetComponent<Text>();
		_text.text = $"version {Application.version}";
	}
	#endregion
}
