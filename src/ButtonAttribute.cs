/*
 * Marks methods with a group and a display name. Null arguments become empty strings, so readers
 * of either field never get null.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class ButtonAttribute : Attribute {
	public readonly string Group;
	public readonly string Name;

	public ButtonAttribute()
	{
		Group = "";
		Name = "";
	}
	
	public ButtonAttribute(string group)
	{
		if ( group == null )
			group = "";
		
		Group = group;
		Name = "";
	}

	public ButtonAttribute(string group, string name)
	{
		if ( group == null )
			group = "";

		Group = group;

		if ( name == null )
			name = "";
		
		Name = name;
	}
}
