// Stand-in for I2 Localization's TermData (I2.Loc): a term and its translation per language, in GetAllLanguages order.
namespace I2.Loc
{
	public class TermData
	{
		public string Term;
		public string[] Languages = new string[0];

		// The stand-in's data holds no tagged variants, so every tag gives the plain translation.
		public string GetTranslation(int idx, eTransTag_Input input = eTransTag_Input.Any, eTransTag_Plural plural = eTransTag_Plural.Any)
		{
			return idx >= 0 && idx < Languages.Length ? Languages[idx] : null;
		}
	}
}
