// Character (callers name com.fenterel.bases.util.Character): Java's Character.isJavaIdentifierPart,
// which accepts letters, digits, currency symbols, connecting punctuation (_), combining marks and the
// ignorable control characters.
namespace com.fenterel.bases.util
{
	public class Character
	{
		public static bool isJavaIdentifierPart(char c)
		{
			switch (char.GetUnicodeCategory(c))
			{
				case System.Globalization.UnicodeCategory.UppercaseLetter:
				case System.Globalization.UnicodeCategory.LowercaseLetter:
				case System.Globalization.UnicodeCategory.TitlecaseLetter:
				case System.Globalization.UnicodeCategory.ModifierLetter:
				case System.Globalization.UnicodeCategory.OtherLetter:
				case System.Globalization.UnicodeCategory.LetterNumber:
				case System.Globalization.UnicodeCategory.DecimalDigitNumber:
				case System.Globalization.UnicodeCategory.CurrencySymbol:
				case System.Globalization.UnicodeCategory.ConnectorPunctuation:
				case System.Globalization.UnicodeCategory.NonSpacingMark:
				case System.Globalization.UnicodeCategory.SpacingCombiningMark:
				case System.Globalization.UnicodeCategory.Format:
					return true;
			}
			return (c <= '\u0008') || (c >= '\u000E' && c <= '\u001B') || (c >= '\u007F' && c <= '\u009F');
		}
	}
}
