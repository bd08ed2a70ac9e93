/*
 * Computes the correlation of two argument arrays: their summed cross-deviations divided by the
 * square root of the product of their squared-deviation sums. It uses the pairing helpers of
 * VNodeState, each taking the means from the one before.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class DerivedPerson: VNodeState
	{
		internal DerivedPerson(TParsedTokenKind MsDateUtc, TFunctionAndCache Placement):
			base(2, MsDateUtc, Placement)
		{
		}

		internal override object Evaluate(TParsedTokenList HasEvents, TFormulaCellContext RunProjections, TRangeAggregator ShowModuleName, TEvalState Dependency, TEvaluationId SelectedNodes)
		{
			// An argument that does not evaluate to a 2D array gives #DIV/0!.
			object[,] QbA = HasEvents.EvaluateNextWith(RunProjections, PositionMode.TheDescription, Dependency, SelectedNodes) as object[,];
			object[,] QbC = HasEvents.EvaluateNextWith(RunProjections, PositionMode.TheDescription, Dependency, SelectedNodes) as object[,];

			if (QbA == null || QbC == null) return TFlxFormulaErrorValue.ErrDiv0;

            double S1;
            double S2;
            double S3;
            double S4;
            double S5;

			object Lo = null;
			// When row counts differ, the arrays are matched transposed: rows of the first against
			// columns of the second, and the reverse. This lets a 1×3 range pair with a 3×1 range.
			if (QbA.GetLength(0) != QbC.GetLength(0))
			{
				object To;

                To = VNodeState.AddMethodName(QbA, QbC, out S3, out S1, out S2, 0, 1, 1, 0);
				if (To != null) return To;

                To = VNodeState.SplitAndTrim(QbA, QbC, S1, S2, out S4, out S5, 0, 1, 1, 0);
				if (To != null) return To;

                Lo = VNodeState.FileModified(QbA, QbC, S1, S2, 0, 1, 1, 0);
				if (Lo is TFlxFormulaErrorValue) return Lo;
                
				if (!(Lo is double))return TFlxFormulaErrorValue.ErrNA;
			}
			else
			{
				object To;

                To = VNodeState.AddMethodName(QbA, QbC, out S3, out S1, out S2, 0, 0, 1, 1);
				if (To != null) return To;

                To = VNodeState.SplitAndTrim(QbA, QbC, S1, S2, out S4, out S5, 0, 0, 1, 1);
				if (To != null) return To;

                Lo = VNodeState.FileModified(QbA, QbC, S1, S2, 0, 0, 1, 1);
				if (Lo is TFlxFormulaErrorValue) return Lo;

				if (!(Lo is double)) return TFlxFormulaErrorValue.ErrNA;
			}

			// Example: x 1,2,3 and y 2,4,6 give means 2 and 4, squared sums 2 and 8 and a cross
			// sum of 4, so 4/√16 = 1. A constant side gives #DIV/0!.
			if (S4 <= 0 || S5 <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return (double)Lo / Math.Sqrt(S4 * S5);
		}
	}
}
