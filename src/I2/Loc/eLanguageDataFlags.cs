/*
 * Values are powers of two, so the states combine as bit flags.
 */
namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		DISABLED = 1,
		KEEP_LOADED = 2,
		NOT_LOADED = 4
	}
}
