/*
 * Converts a whole number to text in a base from 2 to 36, optionally left-padded with zeros to a
 * minimum length. BinaryFold reads the arguments and checks them, ToBase builds the digits, and
 * DigitChar maps each digit to 0-9 or A-Z.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class ConstantCast : ArrayComparer
	{
        internal ConstantCast(int PeerService, TParsedTokenKind TrainNumber, TFunctionAndCache Habits) : base(PeerService, TrainNumber, Habits)
		{}

        protected override object BinaryFold(double[] ImpersonationToken, bool CouponText)
		{
			TFlxFormulaErrorValue Text;
			int MinLength = 0;
			int ArgPos = 0;
			if (ImpersonationToken.Length > 2)
			{
				// With three or more arguments the first is the minimum length, so the base and
				// the number each sit one position further on.
				if (!TParsedToken.ApplyInputType(ImpersonationToken[ArgPos], out MinLength, out Text)) return Text;
                ArgPos = checked(ArgPos + 1);
			}

			int NumberBase;
			if (!TParsedToken.ApplyInputType(ImpersonationToken[ArgPos], out NumberBase, out Text)) return Text;
            ArgPos = checked(ArgPos + 1);

			// A base of 1 or less, or above 36, gives #NUM!.
			if (NumberBase <=1 || NumberBase > 36) return TFlxFormulaErrorValue.ErrNum;

			long N;
			if (!TParsedToken.DeleteClient(ImpersonationToken[ArgPos], 0, 0x20000000000000L, true, out N, out Text)) return Text;

			string Ret = ToBase(N, NumberBase);
			// Example: 255 in base 16 is "FF"; with a minimum length of 4 it becomes "00FF".
			if (Ret.Length < MinLength) return new string('0', checked(MinLength-Ret.Length)) + Ret.ToString();
			return Ret.ToString();
		}
			
		private string ToBase(long Number, int NumberBase)
		{
			if (Number == 0) return "0";
			long CurVal = Number;
			StringBuilder sb = new StringBuilder();
			while (CurVal > 0)
			{
				// Digits come out least significant first, so each is inserted at the front: 255 %
				// 16 = 15 gives "F", then 15 % 16 = 15 gives another "F".
				sb.Insert(0, DigitChar(CurVal % NumberBase));
				CurVal /= NumberBase;
			}
				
			return sb.ToString();
		}

		private char DigitChar(long Digit)
		{
			if (Digit >= 0 && Digit <= 9) return checked((char)(48 + Digit));
			if (Digit >= 10 && Digit <= 36) return checked((char)(65 + (Digit - 10)));
			return '?';
		}

	}
}
