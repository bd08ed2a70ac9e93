/*
 * Unary numeric function returning the absolute value via Math.Abs, so -3.5 gives 3.5 and 3.5
 * stays 3.5.
 */
using System;
using System.Web;

namespace FlexCel.Core
{
	#region UInt16
	internal sealed class UnaryPixelOp: TUnaryNumberFunction
	{
		internal UnaryPixelOp(TParsedTokenKind GetSource,  TFunctionAndCache HasValue):base(GetSource, HasValue){}

		#region Methods
		protected override object MinusKey1(double Calendar,  bool TimezoneId)
		{
			return Math.Abs(Calendar);
		}
		#endregion
	}
	#endregion
}
