/*
 * Strips the formatting a number string may carry so that double.TryParse can read what is left,
 * and records in flags what was removed. The constructor chains four steps, each taking the
 * previous step's output: parentheses (SignOutFunc), percent sign (BigInt), currency symbol
 * (Exterior), then a space after the minus sign. For example "($1,234)" in en-US becomes "$1,234"
 * and then "1,234", with SignOutFunc and Exterior set. EncodeDecode in PathIsEmpty reads the flags
 * to scale and negate the parsed value.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	internal struct EnumParser
	{
		internal bool BigInt;
		internal bool Exterior;
		internal bool SignOutFunc;
		internal bool MemberNames;

		/// <summary>
		/// True when the text had a percent sign: the same as BigInt, under the name the number parsing of BaseType reads it by.
		/// </summary>
		internal bool Rotation => BigInt;

		/// <summary>
		/// True when the text was a number in parentheses, a negative amount: the same as SignOutFunc.
		/// </summary>
		internal bool BlockList => SignOutFunc;
		internal EnumParser(string Value, CultureInfo Culture, out string Result)
		{
			BigInt = false;
			Exterior = false;
			SignOutFunc = false;
			MemberNames = false; 

			// An E or e anywhere but the first character marks exponent notation, as in "1e5"; a
			// leading E does not count.
			MemberNames = Value.ToUpperInvariant().IndexOf('E') > 0;
			// Parentheses go first because their inner text is tested for a leading %, currency
			// symbol, digit or decimal separator, which the later steps then remove.
			CheckParentheses(Value, Culture.NumberFormat, out Result);
			string p = Result;
			CheckPercent(p, out Result);
			p = Result;
			CheckCurrency(p, Culture.NumberFormat, out Result);
			p = Result;
			RemoveSpaceAfterSign(p, Culture.NumberFormat.NegativeSign, out Result);

		}

		/// <summary>
		/// Closes the gap between sign and digits, so "- 5" becomes "-5"; any other text is
		/// returned as given.
		/// </summary>
		private static void RemoveSpaceAfterSign(string Value, string NegativeSign, out string Result)
		{
			if (Value.StartsWith(NegativeSign, StringComparison.Ordinal))
			{
				string numStr = Value.Remove(0, NegativeSign.Length);
				if (numStr.Length > 0 && char.IsWhiteSpace(numStr[0]))
				{
					Result = NegativeSign + numStr.Trim();
					return;
				}
			}
			Result = Value;
		}

		private void CheckParentheses(string Value, NumberFormatInfo Format, out string Result)
		{
			SignOutFunc = false;
			string numStr = Value.Trim();
			if (numStr.StartsWith("(", StringComparison.Ordinal) && numStr.EndsWith(")", StringComparison.Ordinal))
			{
				Result = numStr.Substring(1, numStr.Length - 2).Trim();
				// Empty "()" or inner text starting with anything else, such as "(abc)", keeps its
				// parentheses and leaves SignOutFunc false.
				if (Result.Length > 0) 
				{
					if (char.IsDigit(Result[0]) || Result.StartsWith(Format.CurrencySymbol, StringComparison.Ordinal) || 
						Result[0] == '%' || Result.StartsWith(Format.NumberDecimalSeparator, StringComparison.Ordinal))
					{
						SignOutFunc = true;
						return;
					}
				}
			}
			Result = numStr;
		}

		private void CheckPercent(string Value, out string Result)
		{
			string p1 = Value.Trim();
			if (p1.StartsWith("%", StringComparison.Ordinal))
			{
				BigInt = true;
				Result = p1.Substring(1);
				return;
			}
			// Only one percent sign is removed, leading or trailing; "5%" gives "5" with BigInt
			// set, which EncodeDecode turns into a division by 100.
			if (p1.EndsWith("%", StringComparison.Ordinal))
			{
				BigInt = true;
				Result = p1.Substring(0, p1.Length - 1);
				return;
			}
			Result = Value;
			BigInt = false;
		}

		private void CheckCurrency(string Value, NumberFormatInfo Format, out string Result)
		{
			Exterior = false;
			Result = Value;
			if (Format.CurrencySymbol == null) return;
			string p = Value.Trim();
			int index = p.IndexOf(Format.CurrencySymbol, StringComparison.Ordinal);
			if (index >= 0)
			{
				// A leading symbol counts only within the first three characters and after nothing
				// but '-' or '(', so "-$5" gives "-5".
				if (index < 3)
				{
					bool found = true;
					for (int i = 0; i < index; i++)
					{
						if (p[i] != '-' && p[i] != '(') { found = false; break; }
					}
					if (found) { Exterior = true; Result = Value.Remove(index, Format.CurrencySymbol.Length).Trim(); return ; }
				}

				// A trailing symbol counts only near the end, for cultures whose positive pattern
				// puts the symbol after the number (n$ or n $), and only when followed by nothing
				// but '-' or ')'.
				if (index > Value.Length - 3 - Format.CurrencySymbol.Length)
				{
					if (Format.CurrencyPositivePattern == 1 || Format.CurrencyPositivePattern == 3)
					{
						bool found = true;
						for (int i = index + Format.CurrencySymbol.Length; i < p.Length; i++)
						{
							if (p[i] != '-' && p[i] != ')') { found = false; break; }
						}
						if (found) { Exterior = true; Result = Value.Remove(index, Format.CurrencySymbol.Length).Trim(); return; }
					}
				}
			}

		}

	}
}
