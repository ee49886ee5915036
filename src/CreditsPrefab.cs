using UnityEngine;
using UnityEngine.UI;

public class CreditsPrefab : AbstractMonoBehaviour
{
	public RectTransform rectTransform => (RectTransform)transform;

	// Lays the credits out now, so their height is known in the same frame.
	public void ForceRebuildLayout()
	{
		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
	}
}
