/*
 * Returns Math.Sin of the argument in radians; for example, pi/2 gives 1 and 0 gives 0.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class GetResult:TUnaryNumberFunction
	{
		internal GetResult(TParsedTokenKind LocTable, TFunctionAndCache DocumentType):base(LocTable, DocumentType) {}
		
		protected override object MinusKey1(double Appt, bool VolatileChanges)
		{
			return Math.Sin(Appt);
		}
	}
}
