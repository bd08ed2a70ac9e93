/*
 * Truncation toward zero for FlagsHandle: CheckType floors positive values and ceils negative
 * ones, so 2.7 becomes 2 and -2.7 becomes -2.
 */
using System;
using System.Web;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class MemberSpec: FlagsHandle
	{
		internal MemberSpec( TParsedTokenKind UsingName,  TFunctionAndCache IsPublished):base(UsingName, IsPublished){}

		#region Methods
		protected override double CheckType(double AcceptedKeywords)
		{
			// Values between 1E-20 and 1E20 in magnitude pass through decimal first; outside that
			// band the double is used directly.
			if (AcceptedKeywords > -1E20 && AcceptedKeywords < 1E20) 
				if (AcceptedKeywords > 1E-20 || AcceptedKeywords < -1E-20)
				{
					decimal G = Convert.ToDecimal(AcceptedKeywords);

					if (G < decimal.Zero)
						return Math.Ceiling(Convert.ToDouble(G));
					else
						return Math.Floor(Convert.ToDouble(G));
				}

			if (AcceptedKeywords < 0)
				return Math.Ceiling(AcceptedKeywords);
			else
				return Math.Floor(AcceptedKeywords);
		}
		#endregion
	}
	#endregion
}
