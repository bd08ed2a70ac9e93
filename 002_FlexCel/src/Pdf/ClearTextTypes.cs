/*
 * Holds a font choice pair and the helpers that turn numbers, colors, rectangles, arrays and bytes
 * into PDF text. Every number goes through invariant-culture formatting, so the output is the same
 * whatever the machine's locale. Most of the other helpers build on CoordToString.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.Pdf;

    internal struct VenuesResponse
    {
        public TUnlicensedFontAction Socket;
        public string PortStart;
        /// <summary>
        /// Falls back to "Arial" when PortStart is null or empty.
        /// </summary>
        internal string TransformBytes()
        {
            if (!String.IsNullOrEmpty(PortStart))
                return PortStart;
            else
                return "Arial";
        }

        /// <summary>
        /// Default value: action Error with an empty name, so TransformBytes on it gives "Arial".
        /// </summary>
        internal static VenuesResponse Reparse()
        {
            return new VenuesResponse { Socket = TUnlicensedFontAction.Error, PortStart = "" };
        }
    }

	static internal class PdfConvert
	{
		public static string CoordToString(double n)
		{
			// Clamps to plus or minus 4e6 before formatting, so 5e6 becomes "4000000".
			if (n > 4e6) n = 4e6;
			if (n < -4e6) n = -4e6;

			// Keeps at most four decimals and drops trailing zeros, so 1.23456 gives "1.2346" and
			// 2.50 gives "2.5".
			string s = n.ToString("0.####", CultureInfo.InvariantCulture);

			// Tiny negatives such as -0.00001 round to "-0" and are written as "0".
			if (s == "-0")
				return "0";
			return s;
		}

		/// <summary>
		/// Same formatting as CoordToString but without the clamp.
		/// </summary>
		public static string DoubleToString(double pos)
		{
			string s = pos.ToString("0.####", CultureInfo.InvariantCulture);

			if (s == "-0")
				return "0";
			return s;
		}

		public static string LongToString(Int64 i)
		{
			return i.ToString(CultureInfo.InvariantCulture);
		}

		public static string ColorToString(TUIColor color)
		{
			// Scales each channel from 0..255 to 0..1, so R 255, G 128, B 0 gives "1 0.502 0".
			return CoordToString(color.R / (double)255) + " " +
					CoordToString(color.G / (double)255) + " " +
					CoordToString(color.B / (double)255);
		}

		public static string RectToString(TUIRectangle r, bool IncludeParenthesis)
		{
			StringBuilder sb = new StringBuilder();
			if (IncludeParenthesis)
				sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			// Order is left, top, right, bottom; RectSizeToString writes width and height in place
			// of the last two.
			sb.Append(PdfConvert.CoordToString(r.Left)); sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(r.Top)); sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(r.Right)); sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(r.Bottom));

			if (IncludeParenthesis)
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return sb.ToString();
		}
		public static string RectSizeToString(TUIRectangle r, bool IncludeParenthesis)
		{
			StringBuilder sb = new StringBuilder();
			if (IncludeParenthesis)
				sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			sb.Append(PdfConvert.CoordToString(r.Left)); sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(r.Top)); sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(r.Width)); sb.Append(' ');
			sb.Append(PdfConvert.CoordToString(r.Height));

			if (IncludeParenthesis)
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return sb.ToString();
		}

		public static string ArrayToString(double[] array, bool IncludeParenthesis)
		{
			StringBuilder sb = new StringBuilder();
			if (IncludeParenthesis)
				sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < array.Length; i++)
			{
				sb.Append(PdfConvert.CoordToString(array[i]));
				// Spaces go only between items, so an empty array gives an empty string or just
				// the brackets.
				if (i < array.Length - 1)
					sb.Append(' ');
			}

			if (IncludeParenthesis)
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return sb.ToString();
		}

		public static string IntArrayToString(int[] fieldKey, bool IncludeParenthesis)
		{
			StringBuilder sb = new StringBuilder();
			if (IncludeParenthesis)
				sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < fieldKey.Length; i++)
			{
				sb.Append(PdfConvert.LongToString(fieldKey[i]));
				if (i < fieldKey.Length - 1)
					sb.Append(' ');
			}

			if (IncludeParenthesis)
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return sb.ToString();
		}

		public static string HexToString(byte[] bytes, bool IncludeParenthesis)
		{
			// Capacity covers two hex digits per byte plus the angle brackets.
			StringBuilder sb = new StringBuilder(bytes.Length * 2 + 4);
			if (IncludeParenthesis)
				sb.Append('<');

			for (int i = 0; i < bytes.Length; i++)
			{
				// Each byte becomes two uppercase hex digits, so 0x0A and 0xFF give "<0AFF>" when
				// the brackets are on.
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", bytes[i]);
			}

			if (IncludeParenthesis)
				sb.Append('>');

			return sb.ToString();
		}
	}
