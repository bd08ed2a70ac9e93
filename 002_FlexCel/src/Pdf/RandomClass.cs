/*
 * Turns numbers, colours, rectangles and byte arrays into the text forms used in PDF output. The
 * culture is always invariant and a "-0" result becomes "0".
 */
using System.Globalization;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Text;

namespace FlexCel.Pdf
{
	internal static class RandomClass
	{
		/// <summary>
		/// Clamps to plus or minus 4000000 and rounds to four decimals. For example, 1.23456 gives
		/// "1.2346", 5000000 gives "4000000" and -0.00001 gives "0".
		/// </summary>
		public static string GetResultsAs(double SpaceId)
		{
			if (SpaceId > 4000000) SpaceId = 4000000;
			if (SpaceId < -4000000) SpaceId = -4000000;

			var outString = SpaceId.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
			// Tiny negative values round to "-0", which is written as "0" instead.
			if (outString == "-0") return "0";
			return outString;
		}

		/// <summary>
		/// Same as GetResultsAs but without the clamp, so 5000000 stays "5000000".
		/// </summary>
		public static string TestNewSyntax(double SourceBarValue)
		{
			string outString = SourceBarValue.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
			if (outString == "-0") return "0";
			return outString;
		}

		public static string IsSwitchMode(long MinimumValue)
		{
			return MinimumValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string PropertyTests(FlexCel.Core.TUIColor Repositories)
		{
			// Scales each 0–255 channel to the range 0 to 1. For example, R=128 becomes 128/255,
			// about 0.50196, written as "0.502".
			return GetResultsAs(Repositories.R / 255.0) + " " + GetResultsAs(Repositories.G / 255.0) + " " + GetResultsAs(Repositories.B / 255.0);
		}

		/// <summary>
		/// Writes the corners as left, top, right and bottom, wrapped in array tokens when Variable
		/// is true.
		/// </summary>
		public static string AddLabel(FlexCel.Core.TUIRectangle IsTryCast, bool Variable)
		{
			StringBuilder sb = new StringBuilder();
			if (Variable) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(GetResultsAs(IsTryCast.Left)); sb.Append(' ');
			sb.Append(GetResultsAs(IsTryCast.Top)); sb.Append(' ');
			sb.Append(GetResultsAs(IsTryCast.Right)); sb.Append(' ');
			sb.Append(GetResultsAs(IsTryCast.Bottom));
			if (Variable) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Unlike AddLabel, the last two values are Width and Height rather than Right and Bottom.
		/// </summary>
		public static string ListTables(FlexCel.Core.TUIRectangle SpaRoom3, bool IsGetter)
		{
			StringBuilder sb = new StringBuilder();
			if (IsGetter) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(GetResultsAs(SpaRoom3.Left)); sb.Append(' ');
			sb.Append(GetResultsAs(SpaRoom3.Top)); sb.Append(' ');
			sb.Append(GetResultsAs(SpaRoom3.Width)); sb.Append(' ');
			sb.Append(GetResultsAs(SpaRoom3.Height));
			if (IsGetter) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		public static string DoReads(double[] UselessOption1, bool IsForwardRef)
		{
			StringBuilder sb = new StringBuilder();
			if (IsForwardRef) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			// Spaces go only between values, with none at the end. An empty array gives "" or just
			// the two array tokens.
			for (int i = 0; i < UselessOption1.Length; i++)
			{
				sb.Append(GetResultsAs(UselessOption1[i]));
				if (i < UselessOption1.Length - 1) sb.Append(' ');
			}
			if (IsForwardRef) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		public static string NoContinuation(int[] LoadedAssembly, bool AsDouble)
		{
			StringBuilder sb = new StringBuilder();
			if (AsDouble) sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < LoadedAssembly.Length; i++)
			{
				sb.Append(IsSwitchMode(LoadedAssembly[i]));
				if (i < LoadedAssembly.Length - 1) sb.Append(' ');
			}
			if (AsDouble) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		public static string PostEvents(byte[] StrictMode, bool CurrentFrame)
		{
			// Each byte takes two hex characters, and 4 more slots cover the brackets.
			StringBuilder sb = new StringBuilder(StrictMode.Length * 2 + 4);
			if (CurrentFrame) sb.Append('<');
			for (int i = 0; i < StrictMode.Length; i++)
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", StrictMode[i]);
			if (CurrentFrame) sb.Append('>');
			return sb.ToString();
		}
	}
}
