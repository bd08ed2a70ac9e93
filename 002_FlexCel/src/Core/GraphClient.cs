/*
 * Converts a Roman numeral string, in either case, to its value. Null, empty or blank text gives
 * 0, and any character other than a numeral gives #VALUE!. A leading minus negates the result.
 * Each symbol is added, or subtracted when the symbol after it is larger.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class GraphClient : ManProcSymMips
	{
		internal GraphClient(OAuthProvider aCustomMapper, TrampolineSym aLookupIndex): 
			base(aCustomMapper, aLookupIndex){}

		protected override object CanPaste(string CanExecute, bool FormIndex)
		{
			if (string.IsNullOrEmpty(CanExecute)) return 0;
			string h = CanExecute.Trim();
			if (string.IsNullOrEmpty(h)) return 0;

			bool isNeg = false;
			int pos = 0;
			if (h.StartsWith("-"))
			{
				isNeg = true;
				pos++;
				if (h.Length < 2) return TFlxFormulaErrorValue.ErrNum;
			}

			double k = 0;
			double r = -1;

			for (int i = pos; i < h.Length; i++)
			{
				double y;
				switch (h[i])
				{
					case 'I':
					case 'i':
						y = 1;
						break;
					case 'V':
					case 'v':
						y = 5;
						break;
					case 'X':
					case 'x':
						y = 10;
						break;
					case 'L':
					case 'l':
						y = 50;
						break;
					case 'C':
					case 'c':
						y = 100;
						break;
					case 'D':
					case 'd':
						y = 500;
						break;
					case 'M':
					case 'm':
						y = 1000;
						break;

					default:
						return TFlxFormulaErrorValue.ErrValue;

				}
				if (r != -1)
				{
					//do the substraction of the previous number...
					if (r < y)
					{
						k -= r;
					}
					else k += r;
				}
				r = y;     
			}
			// The last symbol has no symbol after it, so it is added.
			if (r != -1) k += r;

			if (isNeg) return -k;
			return k;

		}

	}
	#endregion
}
