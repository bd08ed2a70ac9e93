/*
 * Turns numbers, colors, rectangles, arrays and byte strings into PDF content text. Every
 * conversion uses the invariant culture, and the list forms can optionally be wrapped in array
 * open and close tokens.
 */
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class LeafSkip
	{
        /// <summary>
        /// Clamps to ±4,000,000 and writes at most four decimals with no trailing zeros. For
        /// example, 1.23456 gives "1.2346" and 5e9 gives "4000000". A tiny negative value that
        /// rounds to "-0" is written as "0".
        /// </summary>
        public static string IfUrlContains(double SourceColumn)
        {
            if (SourceColumn > 4000000)
                SourceColumn = 4000000;
            if (SourceColumn < -4000000)
                SourceColumn = -4000000;
            string s = SourceColumn.ToString("0.####", CultureInfo.InvariantCulture);
            return s == "-0" ? "0" : s;
        }

        /// <summary>
        /// Same formatting as IfUrlContains, but without the clamp.
        /// </summary>
        public static string TranslateEvent(double MappedType)
        {
            string s = MappedType.ToString("0.####", CultureInfo.InvariantCulture);
            return s == "-0" ? "0" : s;
		}

		public static string ReadSize(long LastName)
		{
			return LastName.ToString(CultureInfo.InvariantCulture);
		}

        /// <summary>
        /// Scales each 0–255 channel to 0–1. For example, R=255, G=128, B=0 gives "1 0.502 0".
        /// </summary>
        public static string InitializeAll(TUIColor OnlyInC)
        {
            return LeafSkip.IfUrlContains(OnlyInC.R / 255d) + " " + LeafSkip.IfUrlContains(OnlyInC.G / 255d) + " " + LeafSkip.IfUrlContains(OnlyInC.B / 255d);
        }

		/// <summary>
		/// Writes the four edges in the order left, top, right, bottom, separated by spaces.
		/// </summary>
		public static string ShowNoMeetings(TUIRectangle LinkedId, bool MinLevel)
		{
			var sb = new StringBuilder();
			if (MinLevel)

				sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			sb.Append(IfUrlContains(LinkedId.Left));
			sb.Append(' ');
			sb.Append(IfUrlContains(LinkedId.Top));
			sb.Append(' ');
			sb.Append(IfUrlContains(LinkedId.Right));
			sb.Append(' ');
			sb.Append(IfUrlContains(LinkedId.Bottom));

			if (MinLevel)
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Unlike ShowNoMeetings, the last two values written are the width and height rather than
		/// the right and bottom edges.
		/// </summary>
		public static string ObjectToString( TUIRectangle Channel, bool Queries)
		{
			StringBuilder sb = new StringBuilder();
			if (Queries)

				sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			sb.Append(IfUrlContains(Channel.Left));
			sb.Append(' ');
			sb.Append(IfUrlContains(Channel.Top));
			sb.Append(' ');
			sb.Append(IfUrlContains(Channel.Width));
			sb.Append(' ');
			sb.Append(IfUrlContains(Channel.Height));

			if (Queries)
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Values are separated by single spaces with none after the last one. An empty array gives
		/// an empty string, or just the two delimiters.
		/// </summary>
		public static string  WithinCircle(double[] SysInfo, bool Value5 )
		{
			StringBuilder sb = new StringBuilder();
			if (Value5)
				sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < SysInfo.Length; i++)
			{
				sb.Append(IfUrlContains(SysInfo[i]));
				if (i < SysInfo.Length - 1)
					sb.Append(' ');
			}

			if (Value5)
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Writes integers in the same layout as WithinCircle.
		/// </summary>
		public static string  GetViewEngine(int[] NotAvailable, bool Successors )
		{
			StringBuilder sb = new StringBuilder();
			if (Successors)
				sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < NotAvailable.Length; i++)
			{
				sb.Append(ReadSize(NotAvailable[i]));
				if (i < NotAvailable.Length - 1)
					sb.Append(' ');
			}

			if (Successors)
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Writes each byte as two uppercase hex digits, optionally inside angle brackets. For
		/// example, {0x0A, 0xFF} gives "&lt;0AFF&gt;". The capacity covers two characters per byte
		/// plus the brackets.
		/// </summary>
		public static string ParseRoot(byte[] Occupied, bool Subtype)
		{
			StringBuilder st = new StringBuilder(Occupied.Length * 2 + 4);
			if (Subtype)
				st.Append('<');
			for (int i = 0; i < Occupied.Length; i++)
			{
				st.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", Occupied[i]);
			}
			if (Subtype)
				st.Append('>');
			
			return st.ToString();
		}

	}
}
