using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// The fixed text that formulas are written and read with: boolean words, error literals,
	/// operators and reference punctuation. The text doesn't depend on the culture of the machine,
	/// so a formula reads the same everywhere.
	/// </summary>
	public static class TFormulaMessages
	{
		#region Variables
		private static readonly string[] Tokens = LoadTokens();
		private static readonly Dictionary<TFlxFormulaErrorValue, string> Errors = LoadErrors();
		#endregion

		#region Loading
		private static string[] LoadTokens()
		{
			global::FlexCel.Resources.FormulaTexts res = new global::FlexCel.Resources.FormulaTexts();
			TFormulaToken[] keys = (TFormulaToken[])Enum.GetValues(typeof(TFormulaToken));
			string[] result = new string[keys.Length];
			foreach (TFormulaToken key in keys)
			{
				string s = res.GetText(key.ToString());
				// The intersection operator is a space, which the table can't hold without losing it
				// when the table is trimmed: it is kept there as an empty string.
				if (key == TFormulaToken.fmIntersect && string.IsNullOrEmpty(s)) s = " ";
				result[(int)key] = s;
			}
			return result;
		}

		private static Dictionary<TFlxFormulaErrorValue, string> LoadErrors()
		{
			global::FlexCel.Resources.FormulaTexts res = new global::FlexCel.Resources.FormulaTexts();
			Dictionary<TFlxFormulaErrorValue, string> result = new Dictionary<TFlxFormulaErrorValue, string>();
			foreach (TFlxFormulaErrorValue err in Enum.GetValues(typeof(TFlxFormulaErrorValue)))
			{
				string key = "fm" + err.ToString();
				// Only the error codes that have a literal in the table are written; the others
				// (as ValueOk) are no errors of a cell.
				if (!HasKey(res, key)) continue;
				result[err] = res.GetText(key);
			}
			return result;
		}

		private static bool HasKey(global::FlexCel.Resources.FormulaTexts res, string key)
		{
			try
			{
				res.GetText(key);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		#endregion

		#region Tokens
		/// <summary>
		/// Text of a formula token, for example "TRUE" for <see cref="TFormulaToken.fmTrue"/>.
		/// </summary>
		public static string TokenString(TFormulaToken token)
		{
			return Tokens[(int)token];
		}

		/// <summary>
		/// First character of the text of a formula token, for tokens of one character such as
		/// <see cref="TFormulaToken.fmOpenParen"/>.
		/// </summary>
		public static char TokenChar(TFormulaToken token)
		{
			return Tokens[(int)token][0];
		}
		#endregion

		#region Errors
		/// <summary>
		/// Text of an error value, as "#N/A" for <see cref="TFlxFormulaErrorValue.ErrNA"/>. A code
		/// with no literal gives the literal of unknown errors.
		/// </summary>
		public static string ErrString(TFlxFormulaErrorValue err)
		{
			string result;
			if (Errors.TryGetValue(err, out result)) return result;
			return new global::FlexCel.Resources.FormulaTexts().GetText("fmErrUnknown");
		}

		/// <summary>
		/// Reads an error literal such as "#DIV/0!". Case is ignored.
		/// </summary>
		/// <param name="s">Text to read.</param>
		/// <param name="err">The error when the text is one.</param>
		/// <returns>True if the text is an error literal.</returns>
		public static bool TryStringToErrorValue(string s, out TFlxFormulaErrorValue err)
		{
			err = TFlxFormulaErrorValue.ErrNA;
			if (s == null) return false;
			foreach (KeyValuePair<TFlxFormulaErrorValue, string> e in Errors)
			{
				if (string.Equals(e.Value, s, StringComparison.OrdinalIgnoreCase))
				{
					err = e.Key;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads an error literal such as "#DIV/0!". Case is ignored.
		/// </summary>
		/// <param name="s">Text to read.</param>
		/// <param name="throwIfInvalid">When true, a text that is no error literal throws; when false, it gives #N/A.</param>
		public static TFlxFormulaErrorValue StringToErrorValue(string s, bool throwIfInvalid)
		{
			TFlxFormulaErrorValue result;
			if (TryStringToErrorValue(s, out result)) return result;
			if (throwIfInvalid) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "error code", s);
			return TFlxFormulaErrorValue.ErrNA;
		}

		// The readers below are the ones the formula parsers and file readers call. Each one reads
		// an error literal as the two methods above.

		internal static TFlxFormulaErrorValue LookupPrefix(string s, bool throwIfInvalid) { return StringToErrorValue(s, throwIfInvalid); }
		internal static TFlxFormulaErrorValue ForMember(string s, bool throwIfInvalid) { return StringToErrorValue(s, throwIfInvalid); }
		internal static TFlxFormulaErrorValue BlogCodeSample(string s, bool throwIfInvalid) { return StringToErrorValue(s, throwIfInvalid); }
		internal static TFlxFormulaErrorValue EndChangeLease(string s, bool throwIfInvalid) { return StringToErrorValue(s, throwIfInvalid); }
		internal static TFlxFormulaErrorValue QueueWorkItem(string s, bool throwIfInvalid) { return StringToErrorValue(s, throwIfInvalid); }
		internal static TFlxFormulaErrorValue GetConverters(string s, bool throwIfInvalid) { return StringToErrorValue(s, throwIfInvalid); }
		internal static TFlxFormulaErrorValue TypeForward2(string s, bool throwIfInvalid) { return StringToErrorValue(s, throwIfInvalid); }
		internal static bool InsertComments(string s, out TFlxFormulaErrorValue err) { return TryStringToErrorValue(s, out err); }
		internal static bool OnReceive(string s, out TFlxFormulaErrorValue err) { return TryStringToErrorValue(s, out err); }
		internal static bool ItemQuestion2(string s, out TFlxFormulaErrorValue err) { return TryStringToErrorValue(s, out err); }
		internal static bool ClearServers(string s, out TFlxFormulaErrorValue err) { return TryStringToErrorValue(s, out err); }
		internal static bool ReadAsDecimal(string s, out TFlxFormulaErrorValue err) { return TryStringToErrorValue(s, out err); }
		#endregion

		#region Numbers
		/// <summary>
		/// Writes a number as formula text, with the decimal separator of formulas and no thousands
		/// separator.
		/// </summary>
		public static string FloatToString(double d)
		{
			return d.ToString("R", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads a number written in formula text. Text that is no number throws.
		/// </summary>
		public static double StringToFloat(string s)
		{
			double result;
			if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, s);
			return result;
		}
		#endregion
	}
}
