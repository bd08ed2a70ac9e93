/*
 * Rounds away from zero to an integer, then TYPTYPE steps one further away whenever the subclass's
 * GetSizes accepts that integer. OidGenerator accepts even values, so its results are always odd.
 */
using System;
using System.Web;

namespace FlexCel.Core
{
	#region UInt16
	internal abstract class TYPTYPE:TUnaryNumberFunction
	{
		protected abstract bool GetSizes(double PaneXOffset);

		internal TYPTYPE(TParsedTokenKind Currentdocument,  TFunctionAndCache Etc):base(Currentdocument, Etc){}

		#region Methods
		protected override object MinusKey1(double HasClientSecret,  bool HasAccessScope)
		{
			double Temp1 = 0;
			if (HasClientSecret > 0)
				Temp1 =  Math.Ceiling(HasClientSecret);
			else
				Temp1 =  Math.Floor(HasClientSecret);

			// With OidGenerator, 3.5 rounds to 4, which is even and becomes 5, while 2.3 stays 3.
			// 0 is even and not negative, so it becomes 1.
			if (GetSizes(Temp1))
				if (Temp1 < 0)
					Temp1--;
				else
					Temp1++;

			return Temp1;

		}
		#endregion
	}
	#endregion
	#region UInt16
	internal sealed class OidGenerator: TYPTYPE
	{
		internal OidGenerator(TParsedTokenKind HasClientSecret,  TFunctionAndCache HasAccessScope):base(HasClientSecret, HasAccessScope){}

		#region Methods
		protected override bool GetSizes(double HasMoreResults)
		{
			return (Convert.ToDecimal(HasMoreResults) % 2 == 0);
		}
		#endregion
	}
	#endregion
}
