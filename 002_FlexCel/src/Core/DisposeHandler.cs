/*
 * Converts a non-negative whole number to its digit string in a base from 2 to 36, with optional
 * left padding of zeros. With three arguments they are, in order, the minimum length, the base and
 * the number. With two arguments they are the base and the number. Digits above 9 are written as
 * capital letters.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class DisposeHandler: ErrorCallback
	{
		internal DisposeHandler(int aAccepts, OAuthProvider aTestRegister, TrampolineSym aManifest): base(aAccepts, aTestRegister, aManifest){}

		protected override object TestField(double[] AsLocalTime, bool TravelTime)
		{
			int places = 0;
			int pos = 0;

			TFlxFormulaErrorValue err;
			if (AsLocalTime.Length > 2)
			{
				if (!NotFound.GetSomeList(AsLocalTime[pos], out places, out err)) return err;
				pos++;
			}
			int baseN;
			if (!NotFound.GetSomeList(AsLocalTime[pos], out baseN, out err)) return err;
			pos++;
			if (baseN <= 1 || baseN > 36) return TFlxFormulaErrorValue.ErrNum;

			long numb;
			if (!NotFound.GetLastLine(AsLocalTime[pos], 0, 1L << 53, true, out numb, out err)) return err;

			string ret = CanUse(numb, baseN);

			// Padding only ever lengthens the text, so a result longer than places is returned
			// whole: places 3 on 1010 stays 1010.
			if (ret.Length < places) return new string('0', places - ret.Length) + ret.ToString();
			return ret.ToString();           
		}

		private string CanUse(long IsRendering, int Distinct)
		{
			if (IsRendering == 0) return "0";

			long nn = IsRendering;
			StringBuilder re = new StringBuilder();

			// For 10 in base 2, the remainders 0, 1, 0, 1 are each inserted at the front in turn,
			// which builds 1010.
			for (; nn > 0; nn = nn/Distinct)
			{
				re.Insert(0, InsertAfter(nn % Distinct));
			}
			return re.ToString();
		}

		private char InsertAfter(long IsParameter)
		{
			if (IsParameter >= 0 && IsParameter <= 9) return (char)('0' + IsParameter);
			if (IsParameter >= 10 && IsParameter <= 36) return (char)('A' + (IsParameter-10));
			return '?';
		}
	}
	#endregion
}
