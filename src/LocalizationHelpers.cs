/*
 * Formats integers for the current I2 Localization language. Arabic-named languages get
 * digit-by-digit substitution, Chinese-named languages get numerals for 1 to 20, and all other
 * numbers and languages get the plain ToString result.
 */
using I2.Loc;

public static class LocalizationHelpers
{
    /// <summary>
    /// Matches any language name containing "arabic" or "chinese" in any letter case, so regional
    /// variants count too.
    /// </summary>
    public static bool CurrentLanguageIsArabic { get { return LocalizationManager.CurrentLanguage.ToLower().Contains("arabic"); } }
    public static bool CurrentLanguageIsChinese { get { return LocalizationManager.CurrentLanguage.ToLower().Contains("chinese"); } }

    public static string GetLocalizedNumber(int number)
    {
        if (CurrentLanguageIsArabic)
        {
            return ToArabicNumeral(number);
        }
        if (CurrentLanguageIsChinese)
        {
            return ToChineseNumeral(number);
        }
        return number.ToString();
    }

    /// <summary>
    /// Replaces each decimal digit of number.ToString() with the glyph in its case. Characters with
    /// no case, such as a leading minus sign, are left out.
    /// </summary>
    public static string ToArabicNumeral(this int number)
    {
        string output = "";
        string input = number.ToString();
        for (int i = 0; i < input.Length; i++)
        {
            switch (input[i])
            {
                case '0': output += "٠"; break;
                case '1': output += "١"; break;
                case '2': output += "٢"; break;
                case '3': output += "٣"; break;
                case '4': output += "٤"; break;
                case '5': output += "٥"; break;
                case '6': output += "٦"; break;
                case '7': output += "٧"; break;
                case '8': output += "٨"; break;
                case '9': output += "٩"; break;
            }
        }
        return output;
    }

    /// <summary>
    /// Covers 1 to 20. Zero, negative numbers and anything above 20 return the plain ToString result.
    /// </summary>
    public static string ToChineseNumeral(this int number)
    {
        string output = "";
        switch (number)
        {
            case 1: output += "一";  break;
            case 2: output += "二"; break;
            case 3: output += "三"; break;
            case 4: output += "四"; break;
            case 5: output += "五"; break;
            case 6: output += "六"; break;
            case 7: output += "七"; break;
            case 8: output += "八"; break;
            case 9: output += "九"; break;
            case 10: 
                output += "十";
                break;

            // From 11 to 19 the result is the case-10 glyph followed by the units glyph, so 14
            // gives the case-10 glyph and then the case-4 glyph.
            case 11:
                output += "十";
                output += "一";
                break;

            case 12:
                output += "十";
                output += "二";
                break;

            case 13:
                output += "十";
                output += "三";
                break;

            case 14:
                output += "十";
                output += "四";
                break;

            case 15:
                output += "十";
                output += "五";
                break;

            case 16:
                output += "十";
                output += "六";
                break;

            case 17:
                output += "十";
                output += "七";
                break;

            case 18:
                output += "十";
                output += "八";
                break;

            case 19:
                output += "十";
                output += "九";
                break;

            // 20 reverses that order: the case-2 glyph comes before the case-10 glyph.
            case 20:
                output += "二";
                output += "十";
                break;

            default:
                output = number.ToString();
                break;
        }
        return output;
    }
}
