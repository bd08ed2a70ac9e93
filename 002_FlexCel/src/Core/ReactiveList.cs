/*
 * Turns cell values into text and numbers. Booleans become formula tokens and nested object arrays
 * become array literals. Strings parse as numbers in the current culture, and TryParseDigits reads
 * unsigned decimal integers.
 */
using System;
using System.Text;
using System.Globalization;
using System.Linq;

namespace FlexCel.Core
{
	[Alias("Object", "TCellValue")]
	internal static partial class ReactiveList
	{
		public static string ValueToText(object rsMacro0)
		{
			if (rsMacro0 == null)
			{
				return string.Empty;
			}
			if(rsMacro0 is bool)
			{
				// Booleans use the formula tokens for true and false instead of Convert.ToString,
				// so the text matches formula text.
				return (((bool)rsMacro0)? TFormulaMessages.TokenString(TFormulaToken.fmTrue) : TFormulaMessages.TokenString(TFormulaToken.fmFalse));

			}
			string ret =  Convert.ToString(rsMacro0, CultureInfo.CurrentCulture);
			return ret ?? "";
		}

		internal static string ArrayToText(object value)
		{
			object[] a = value as object[];

			if (a != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray));
				string prefix = string.Empty;

				foreach (object o in a)
				{
					sb.Append(prefix);
					sb.Append(ArrayToText(o));
					// The prefix is empty for the first element and the column separator
					// afterwards, so separators fall only between elements; nested arrays recurse.
					prefix = TFormulaMessages.TokenString(TFormulaToken.fmArrayColSep);
				}

				sb.Append(TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray));
				return sb.ToString();
			}
			return value.ToString();
		}

		public static bool ParseUGate([Keep] object v, [Keep] out double d)
		{
			if (v is double)
			{
				double ret = (double)v;
				d = ret;
				return true;
			}
			d = 0;
			try
			{
				string s = null;
				if (v is TRichString)
				{
					s = v.ToString();
				}
				else
				{
					s = v as string;
				}
				if (s != null)
				{
					// Text is parsed rather than converted, so a non-numeric string returns false
					// instead of throwing.
					return BaseType.TryParseNumber(s, CultureInfo.CurrentCulture, out d);
				}


				if (v is object[,]) return false;
				if (v is TCellRef) return false;
				// A missing argument counts as a number, with d left at 0.
				if (v is TMissingArg) return true;
				if (v is ScriptBundle) return false;

				d = Convert.ToDouble(v, CultureInfo.CurrentCulture);
			}
			catch (InvalidCastException)
			{
				return false;
			}
			return true;
		}


		public static bool TryParseDigits(string s, out int ret)
		{
			ret = 0;

			if (s == null) return false;
			if (s.Length <= 0) return false;

			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] < '0' || s[i] > '9') return false;
				// checked makes overflow throw rather than wrap; signs or spaces return false.
				ret = checked(ret*10 + s[i] - '0');
			}
			return true;

		}
	}

}
