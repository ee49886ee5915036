/*
 * Tags that pick translation variants by input kind and plural category.
 */
namespace I2.Loc
{
	public enum eTransTag_Input
	{
		Any,
		PC,
		Touch
	}

	public enum eTransTag_Plural
	{
		Any,
		Zero,
		One,
		Many
	}
}
