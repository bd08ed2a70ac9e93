/*
 * Counts the rows in the range argument. TParsedToken.Listen resolves the argument, either into
 * two cell references or into an in-memory array. Anything else gives #REF!.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class NodeEvent: TFunctionToken
    {
        internal NodeEvent(TParsedTokenKind WriteCount2, TFunctionAndCache OwnerEmail): base(1, WriteCount2, OwnerEmail)
        {
        }

        internal override object Evaluate(TParsedTokenList RelSeqPos, TFormulaCellContext ViewData, TRangeAggregator AskForAttendee, TEvalState ConventionPack, TEvaluationId IsAvailable)
        {
            TCellRef ordinal1 = null;
            TCellRef ordinal2 = null;

            object[,] iotaRef = null;
            TFlxFormulaErrorValue err = TParsedToken.Listen(RelSeqPos, ViewData, ConventionPack, IsAvailable, out ordinal1, out ordinal2, out iotaRef, true);
            if (err != (TFlxFormulaErrorValue)255) return err;

            if (ordinal1!= null && ordinal2!= null)
            {
                // Both corners must share Defaulto and FireMethod, otherwise the result is #REF!.
                if (ordinal1.Defaulto != ordinal2.Defaulto || ordinal1.FireMethod != ordinal2.FireMethod) return TFlxFormulaErrorValue.ErrRef;

                // Math.Abs makes the count independent of corner order. For example, GetterRole 7
                // and 3 give 5.
                return Math.Abs(ordinal2.GetterRole - ordinal1.GetterRole) + 1;
            }

			if (iotaRef != null)
			{
				// For an array value, the row count is the array's first dimension.
				return iotaRef.GetLength(0);
			}

			return TFlxFormulaErrorValue.ErrRef;
        }
    }
}
