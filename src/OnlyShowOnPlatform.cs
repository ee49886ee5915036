/*
 * On awake, sets its GameObject active from the Steam flag alone; the other flags aren't read.
 */
using UnityEngine;

public class OnlyShowOnPlatform : AbstractMonoBehaviour
{
	[SerializeField] private bool _switch;
	[SerializeField] private bool _steam;
	[SerializeField] private bool _gog;
	[SerializeField] private bool _macAppStore;

	protected override void Awake()
	{
		gameObject.SetActive(_steam);
	}
}
