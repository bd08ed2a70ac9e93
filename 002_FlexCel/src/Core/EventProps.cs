/*
 * Converts a non-negative whole number to its digits in a base from 2 to 36, optionally
 * left-padding with zeros. AsActionResult validates the inputs, WriteZero builds the digit string,
 * and GetFirstLine maps each digit value to '0'-'9' or 'A'-'Z'.
 */
using System.Text;

namespace FlexCel.Core
{
	internal sealed class EventProps : Type1Point1
	{
		internal EventProps(int EmployerIds, TParsedTokenKind ArrowVisible, TFunctionAndCache GlobalSettings): base(EmployerIds, ArrowVisible, GlobalSettings)
		{
		}

		protected override object AsActionResult(double[] PersistNull, bool Battery)
		{
			TFlxFormulaErrorValue err;
			int dec = 0;
			int index = 0;
			// With three values, element 0 is the minimum length for zero padding, and the base
			// and the number follow it.
			if (PersistNull.Length > 2)
			{
				if (!TParsedToken.ApplyInputType(PersistNull[index], out dec, out err))
					return err;
				index++;
			}
			if (!TParsedToken.ApplyInputType(PersistNull[index], out int b, out err))
				return err;
			index++;
			// A base outside 2..36 gives #NUM!.
			if (b <= 1 || b > 36) return TFlxFormulaErrorValue.ErrNum;

			long a;

			if (!TParsedToken.TestEditGreen(PersistNull[index], 0, 9007199254740992 /*2^53*/, true, out a, out err))
				return err;

			string res = WriteZero(a, b);
			if (res.Length < dec)
			{
				return new string('0', dec - res.Length) + res.ToString();
			}

			return res.ToString();
		}

		string WriteZero(long cNumber, int cRadix)
		{
			if (cNumber == 0L)
				return "0";
			long number = cNumber;
			StringBuilder result = new StringBuilder();
			// Digits are produced lowest first and prepended, so 255 in base 16 gives 15 ('F')
			// twice, which is "FF", and with padding 4 the result is "00FF".
			while (number > 0L)
			{
				result.Insert(0, GetFirstLine(number % cRadix));
				number /= cRadix;
			}
			return result.ToString();
		}

		char GetFirstLine(long digit)
		{
			if (digit >= 0 && digit <= 9) return (char)(48 + digit);
			if (digit >= 10 && digit <= 36) return (char)(65 + (digit - 10));
			return '?';
		}
	}
}
