/*
 * Property attribute holding fixed comment text and an addSpace flag that defaults to false.
 */
using UnityEngine;

public class CommentAttribute : PropertyAttribute {
	public readonly string text;
	
	public bool addSpace;

	public CommentAttribute(string comment)
	{
		text = comment;
		addSpace = false;
	}
	
	public CommentAttribute(string comment, bool addSpace)
	{
		text = comment;
		this.addSpace = addSpace;
	}
}
