using UnityEngine;

/// <summary>
/// Custom inspector attribute that allows you to hide a variable based on boolean property names.
/// </summary>
public class HideAttribute : PropertyAttribute
{
	public string propertyName;

	public HideAttribute(string propertyName)
	{
		this.propertyName = propertyName;
	}
}
