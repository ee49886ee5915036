/*
 * Chooses how imported spreadsheet data meets existing terms: none, replace, merge or add new.
 */
namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}
}
