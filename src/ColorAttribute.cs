/*
 * Property attribute holding a colour; one value makes opaque grey, e.g. 0.5 gives (0.5, 0.5, 0.5,
 * 1).
 */
using UnityEngine;

public class ColorAttribute : PropertyAttribute {
	public Color color;

	public ColorAttribute(float w)
	{
		color = new Color(w, w, w, 1);
	}

	public ColorAttribute(float r, float g, float b)
	{
		color = new Color(r, g, b, 1);
	}

	public ColorAttribute(float r, float g, float b, float a)
	{
		color = new Color(r, g, b, a);
	}
}
