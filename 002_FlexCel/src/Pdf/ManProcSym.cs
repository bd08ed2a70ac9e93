/*
 * Formats numbers, colors, rectangles, arrays and bytes as invariant-culture text for PDF output,
 * optionally wrapped in the array open and close tokens; most double output goes through
 * PerformPaste, which clamps the range.
 */
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Provides formatting functions for floating-point values that meet
	/// the internationalization requirements of the Pdf file format.
	/// </summary>
	internal static class ManProcSym
	{
		#region Doubles
		/// <summary>
		/// Clamps to ±4e6 and keeps at most four decimals with no trailing zeros: 5e6 gives
		/// "4000000", 1.23456 gives "1.2346" and 0.00001 gives "0".
		/// </summary>
		internal static string PerformPaste(double InProgress)
		{
			if (InProgress > 4e6) InProgress = 4e6;
			if (InProgress < -4e6) InProgress = -4e6;
			return InProgress.ToString("0.####", CultureInfo.InvariantCulture);
		
		}

		/// <summary>
		/// Uses the same format as PerformPaste but without the range clamp.
		/// </summary>
		internal static string WithCount(double SwapDelta)
		{
			return SwapDelta.ToString("0.####", CultureInfo.InvariantCulture);
		}

		internal static string NullLoggerTest(long Object2)
		{
			return Object2.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Scales each 0–255 channel to 0–1, so (255, 128, 0) gives "1 0.502 0".
		/// </summary>
		internal static string PatchAsync(TUIColor ChildObject)
		{
			return PerformPaste(ChildObject.R/255.0) + " " 
				+ PerformPaste(ChildObject.G/255.0) + " " 
				+ PerformPaste(ChildObject.B/255.0);
		}

		/// <summary>
		/// Writes the four edges in the order left, top, right, bottom.
		/// </summary>
		internal static string HandleContains(TUIRectangle InputCount, bool MaximumAge)
		{
			System.Text.StringBuilder value = new System.Text.StringBuilder();
			if (MaximumAge) value.Append(NameMatcher.CreateMiniNode(TPdfToken.OpenArray));
			value.Append(PerformPaste(InputCount.Left)); value.Append(" ");
			value.Append(PerformPaste(InputCount.Top)); value.Append(" ");
			value.Append(PerformPaste(InputCount.Right)); value.Append(" ");
			value.Append(PerformPaste(InputCount.Bottom));
			if (MaximumAge) value.Append(NameMatcher.CreateMiniNode(TPdfToken.CloseArray));
			return value.ToString();
		}

		/// <summary>
		/// Unlike HandleContains, the last two values are width and height rather than right and
		/// bottom.
		/// </summary>
		internal static string TaggedError(TUIRectangle MimeType, bool Centimeters)
		{
			System.Text.StringBuilder value = new System.Text.StringBuilder();
			if (Centimeters) value.Append(NameMatcher.CreateMiniNode(TPdfToken.OpenArray));
			value.Append(PerformPaste(MimeType.Left)); value.Append(" ");
			value.Append(PerformPaste(MimeType.Top)); value.Append(" ");
			value.Append(PerformPaste(MimeType.Width)); value.Append(" ");
			value.Append(PerformPaste(MimeType.Height));
			if (Centimeters) value.Append(NameMatcher.CreateMiniNode(TPdfToken.CloseArray));
			return value.ToString();
		}

		/// <summary>
		/// Values are separated by single spaces with none after the last; an empty array gives an
		/// empty string, or just the bracket tokens when Credentials is true.
		/// </summary>
		internal static string ViewCache(double[] FalseExpr, bool Credentials)
		{
			System.Text.StringBuilder value = new System.Text.StringBuilder();
			if (Credentials) value.Append(NameMatcher.CreateMiniNode(TPdfToken.OpenArray));
			for (int i = 0; i < FalseExpr.Length; i++)
			{
				value.Append(PerformPaste(FalseExpr[i]));
				if (i < FalseExpr.Length - 1)
					value.Append((" "));
			}
			if (Credentials) value.Append(NameMatcher.CreateMiniNode(TPdfToken.CloseArray));
			return value.ToString();
		}

		/// <summary>
		/// Uses the same layout as ViewCache, for integers written without a decimal part.
		/// </summary>
		internal static string CoalesceTest(int[] BadExtension, bool ErrorPrinter)
		{
			System.Text.StringBuilder value = new System.Text.StringBuilder();
			if (ErrorPrinter) value.Append(NameMatcher.CreateMiniNode(TPdfToken.OpenArray));
			for (int i = 0; i < BadExtension.Length; i++)
			{
				value.Append(NullLoggerTest(BadExtension[i]));
				if (i < BadExtension.Length - 1)
					value.Append((" "));
			}
			if (ErrorPrinter) value.Append(NameMatcher.CreateMiniNode(TPdfToken.CloseArray));
			return value.ToString();
		}

		#endregion

		#region Hex and Ascii
		/// <summary>
		/// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} becomes "&lt;0AFF&gt;" with
		/// AssemblyId true; the initial capacity covers the digits plus the brackets.
		/// </summary>
		internal static string EmitOperator(byte[] Database, bool AssemblyId)
		{
			System.Text.StringBuilder value = new System.Text.StringBuilder(Database.Length * 2 + 4);
			if (AssemblyId) value.Append("<");
			for (int i = 0; i < Database.Length; i++)
			{
				value.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", Database[i]);	
			}
			if (AssemblyId) value.Append(">");
			return value.ToString();
		}

		#endregion
		
	}
}
