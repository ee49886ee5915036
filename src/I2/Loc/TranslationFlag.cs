/*
 * Byte-sized flags; AutoTranslated_All is 255, so every bit is set.
 */
namespace I2.Loc
{
	public enum TranslationFlag : byte
	{
		AutoTranslated_Normal = 1,
		AutoTranslated_Touch = 2,
		AutoTranslated_All = 255
	}
}
