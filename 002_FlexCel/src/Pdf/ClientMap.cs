/*
 * Turns numbers, colours, rectangles, number arrays and bytes into the text used in PDF output.
 * Number formatting uses the invariant culture, so the decimal separator is always a dot.
 * GetBlogDate is the shared formatter for doubles. The rectangle and array methods join values
 * with single spaces and wrap them in array tokens when their flag is true.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// This class takes results of an operation and returns it in a pdf valid format.
	/// </summary>
	internal static class ClientMap
	{
		#region BlogPost
		/// <summary>
		/// Clamps the value to the range -4000000 to 4000000 and keeps at most four decimals.
		/// Examples: 5000000 gives "4000000", 1.23456 gives "1.2346" and 2.0 gives "2".
		/// </summary>
		public static string GetBlogDate(double ForeignKeys)
		{
            if (ForeignKeys > 4000000) ForeignKeys = 4000000; //Acrobat chokes on very large numbers.
            if (ForeignKeys < -4000000) ForeignKeys = -4000000; //Acrobat chokes on very large numbers.
            return ForeignKeys.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture); //four decimal places are more than enough
		}

        /// <summary>
        /// Uses the same format as GetBlogDate but does not clamp, so large values pass through
        /// unchanged.
        /// </summary>
        public static string TestQuartz558(double MockDatabase)
        {
            return MockDatabase.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture); //four decimal places are more than enough
        }

		public static string NthFrom(long FilterSettings)
		{
			return FilterSettings.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

        /// <summary>
        /// Writes a colour as three fractions between 0 and 1. Red 255, green 128 and blue 0 give
        /// "1 0.502 0", since 128/255 = 0.50196 rounds to 0.5020 and the trailing zero is dropped.
        /// </summary>
        public static string AddColumns(TUIColor NumberToReturn)
        {
            return GetBlogDate((double)NumberToReturn.R / 255.0) + " " + GetBlogDate((double)NumberToReturn.G / 255.0) + " " + GetBlogDate((double)NumberToReturn.B / 255.0);
        }

        /// <summary>
        /// Writes the rectangle by its corners as left, top, right, bottom.
        /// </summary>
        public static string ReadSymbols(TUIRectangle EllipseOffset, bool QueryCompleted)
        {
            System.Text.StringBuilder IsBsonSymbol = new System.Text.StringBuilder();
            if (QueryCompleted) IsBsonSymbol.Append(HttpParameter.TestEqual(TPdfToken.OpenArray));
            IsBsonSymbol.Append(ClientMap.GetBlogDate(EllipseOffset.Left)); IsBsonSymbol.Append(" ");
            IsBsonSymbol.Append(ClientMap.GetBlogDate(EllipseOffset.Top)); IsBsonSymbol.Append(" ");
            IsBsonSymbol.Append(ClientMap.GetBlogDate(EllipseOffset.Right)); IsBsonSymbol.Append(" ");
            IsBsonSymbol.Append(ClientMap.GetBlogDate(EllipseOffset.Bottom));
            if (QueryCompleted) IsBsonSymbol.Append(HttpParameter.TestEqual(TPdfToken.CloseArray));
            return IsBsonSymbol.ToString();
        }

        /// <summary>
        /// Unlike ReadSymbols, this writes the origin and size as left, top, width, height.
        /// </summary>
        public static string Resume(TUIRectangle LeftExpression, bool RelatedSymbols)
        {
            System.Text.StringBuilder IsBsonSymbol = new System.Text.StringBuilder();
            if (RelatedSymbols) IsBsonSymbol.Append(HttpParameter.TestEqual(TPdfToken.OpenArray));
            IsBsonSymbol.Append(ClientMap.GetBlogDate(LeftExpression.Left)); IsBsonSymbol.Append(" ");
            IsBsonSymbol.Append(ClientMap.GetBlogDate(LeftExpression.Top)); IsBsonSymbol.Append(" ");
            IsBsonSymbol.Append(ClientMap.GetBlogDate(LeftExpression.Width)); IsBsonSymbol.Append(" ");
            IsBsonSymbol.Append(ClientMap.GetBlogDate(LeftExpression.Height));
            if (RelatedSymbols) IsBsonSymbol.Append(HttpParameter.TestEqual(TPdfToken.CloseArray));
            return IsBsonSymbol.ToString();
        }

        /// <summary>
        /// Every value goes through GetBlogDate and gets the same clamping. An empty array gives an
        /// empty string, or just the two array tokens when PrefixString is true.
        /// </summary>
        public static string Reset1(double[] MatchCaseText, bool PrefixString)
        {
            System.Text.StringBuilder IsBsonSymbol = new System.Text.StringBuilder();
            if (PrefixString) IsBsonSymbol.Append(HttpParameter.TestEqual(TPdfToken.OpenArray));
            for (int i = 0; i < MatchCaseText.Length; i++)
            {
                IsBsonSymbol.Append(ClientMap.GetBlogDate(MatchCaseText[i])); 
                if (i < MatchCaseText.Length - 1) IsBsonSymbol.Append(" ");
            }
            if (PrefixString) IsBsonSymbol.Append(HttpParameter.TestEqual(TPdfToken.CloseArray));
            return IsBsonSymbol.ToString();
        }

        /// <summary>
        /// Integer version of Reset1, written through NthFrom with no decimals.
        /// </summary>
        public static string EnumMemberRefs(int[] KeysAsStrings, bool IndexFilePath)
        {
            System.Text.StringBuilder IsBsonSymbol = new System.Text.StringBuilder();
            if (IndexFilePath) IsBsonSymbol.Append(HttpParameter.TestEqual(TPdfToken.OpenArray));
            for (int i = 0; i < KeysAsStrings.Length; i++)
            {
                IsBsonSymbol.Append(ClientMap.NthFrom(KeysAsStrings[i])); 
                if (i < KeysAsStrings.Length - 1) IsBsonSymbol.Append(" ");
            }
            if (IndexFilePath) IsBsonSymbol.Append(HttpParameter.TestEqual(TPdfToken.CloseArray));
            return IsBsonSymbol.ToString();
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte; bytes 0x0A and 0xFF give "&lt;0AFF&gt;" when
        /// SetOnly is true. The capacity leaves room for the two angle brackets.
        /// </summary>
        public static string DestroyIcon(byte[] IsBsonMaxKey, bool SetOnly) 
        {
            System.Text.StringBuilder IsBsonSymbol = new System.Text.StringBuilder(IsBsonMaxKey.Length * 2 + 4); //4 safe
            if (SetOnly) IsBsonSymbol.Append("<");
            for (int i = 0; i < IsBsonMaxKey.Length; i++)
            {
                IsBsonSymbol.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X2}", IsBsonMaxKey[i]);
            }
            if (SetOnly) IsBsonSymbol.Append(">");
            return IsBsonSymbol.ToString();

        }
		#endregion
	}
}
