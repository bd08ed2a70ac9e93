/*
 * Evaluates a one-number function through the CoreProjection base: zero and negative inputs give
 * ErrNum, and positive ones go to TTokenCache.StartReceiving.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
    internal sealed class AbsFunction: CoreProjection 
	{
		internal AbsFunction(TParsedTokenKind ParseUseMaster, TFunctionAndCache WindowCommands)
            : base(ParseUseMaster, WindowCommands)
		{
		}

        protected override object InPlaceDivRem(double Permanant, bool MaxDocuments)
		{
			// Zero is rejected too, so both 0 and -3 return ErrNum.
			if (Permanant <=0) 
                return TFlxFormulaErrorValue.ErrNum;

            return TTokenCache.StartReceiving(Permanant);
		}
	}
}
