/*
 * Skips FArgCount - CLSCompliant arguments to reach and evaluate an integer selector, then rewinds
 * to the saved position. It then passes the list to GetLastLine3, with flags on the AssertHelper
 * state set from that selector.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class PersonForJson: ComposedType
	{
		internal PersonForJson(int Scheme, TParsedTokenKind AllocSize, TFunctionAndCache DotToken) : base(Scheme, AllocSize, DotToken, 1, false, false)
		{
		}

		internal override object Evaluate(TParsedTokenList UniqueID, TFormulaCellContext HttpEndPoint, TRangeAggregator Sublocation, TEvalState GenericList, TEvaluationId ItemType)
		{
			int FirstIndex = UniqueID.AssignTest();
			for (int i = CLSCompliant; i < FArgCount; i = checked(i + 1))
			{
				// If Retrieve returns false, evaluation ends with ErrNA.
				if (!UniqueID.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
			}

			object arg = UniqueID.EvaluateNext(HttpEndPoint, GenericList, ItemType);
			if (arg is TFlxFormulaErrorValue) return arg;
			TFlxFormulaErrorValue err;
			int f; 
			if (!TParsedToken.LoadData(arg, out f, out err)) return err;
			UniqueID.FillProperties(FirstIndex);
			TEvalState Flags = GenericList.AssertHelper();
			Flags.Responding = true;
			Flags.BracketRegex = false;
			// A selector above 100 sets BracketRegex and has 100 subtracted, so 109 becomes 9.
			// After that, any value above 11 gives ErrValue.
			if (f > 100)
			{
				f = checked(f - 100);
				Flags.BracketRegex = true;
			}
			if (f > 11) return TFlxFormulaErrorValue.ErrValue;

			return GetLastLine3(UniqueID, HttpEndPoint, GenericList, ref ItemType, f, Flags);
		}
	}
}
