/*
 * The kind of text or asset a localization term resolves to.
 */
namespace I2.Loc
{
	public enum eTermType
	{
		Text,
		Font,
		Texture,
		AudioClip,
		GameObject,
		Sprite,
		Material,
		TextMeshPFont,
		Object
	}
}
