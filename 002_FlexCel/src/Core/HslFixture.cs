/*
 * Parses a Roman numeral string into a number, ignoring case and allowing an optional leading
 * minus. Blank input gives 0, and any character that is not a numeral letter gives ErrValue.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A function that converts a roman number into an arabic number.
	/// </summary>
	internal sealed class HslFixture: BoolConstant
	{
		internal HslFixture(TParsedTokenKind HashIds, TFunctionAndCache IndentingIds)
			: base(HashIds, IndentingIds)
		{
		}

		protected override object ParseScript(string buildCommonJsStart, bool hasCallbackOpts)
		{
			if (string.IsNullOrEmpty(buildCommonJsStart)) return 0;
			string comparison = buildCommonJsStart.Trim();
			if ( string.IsNullOrEmpty(comparison)) return 0;

			bool wasNegative = false;
			int startIndex = 0;
			if (comparison.StartsWith("-"))
			{
				wasNegative = true;
				startIndex = checked(startIndex + 1);
				// A minus sign on its own gives ErrNum.
				if (comparison.Length < 2)
					return TFlxFormulaErrorValue.ErrNum; 
			}

			double res = 0;
			// Cur holds the previous letter's value, with -1 meaning no letter yet. Cur is
			// subtracted when a larger letter follows and added otherwise, so XIV adds 10,
			// subtracts 1 and finally adds 5, giving 14. Only this pairwise rule is applied, so IM
			// gives 999.
			double Cur = -1;

			for (int i = startIndex; i < comparison.Length; i++)
			{
				double m = 0;
				switch (comparison[i])
				{
					case 'i':
					case 'I':
						m = 1;
						break;
					case 'v':
					case 'V':
						m = 5;
						break;
					case 'x':
					case 'X':
						m = 10;
						break;
					case 'l':
					case 'L':
						m = 50;
						break;
					case 'c':
					case 'C':
						m = 100;
						break;
					case 'd':
					case 'D':
						m = 500;
						break;
					case 'm':
					case 'M':
						m = 1000;
						break;
					default:
						return TFlxFormulaErrorValue.ErrValue;
				}
				if (Cur != -1)
				{
					if (Cur < m)
						res = res - Cur;
					else
						res = res + Cur;
				}
				Cur = m;
			}
			if (Cur != -1)
				res = res + Cur;
			
			if (wasNegative)
				return -res;

			return res;
		}
	}
}
