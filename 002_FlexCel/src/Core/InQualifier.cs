/*
 * Returns true only when every argument, and every cell of an array argument, converts to true;
 * with no arguments the result is true.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Schema;

namespace FlexCel.Core
{
	internal sealed class InQualifier: TFunctionToken
	{
		internal InQualifier( int RequestOptions, TParsedTokenKind RawJson, TFunctionAndCache IsUnix)
			: base(RequestOptions, RawJson, IsUnix)
		{
		}

		#region TParsedType Members

		internal override object Evaluate(TParsedTokenList LocationsBag, TFormulaCellContext ZoomOut, TRangeAggregator Mutator, TEvalState OtherSub, TEvaluationId Jobdatamap)
		{
			bool r = true;

			for (int i = 0; i < FArgCount; i++)
			{
				// Arguments are evaluated in order, and the first error is returned at once,
				// whether it is a whole argument or one array cell.
				object TargetKeyword = LocationsBag.EvaluateNextWith(ZoomOut, NodeRemoved.InvokeAccessor, OtherSub, Jobdatamap);

				if (TargetKeyword is TFlxFormulaErrorValue) return TargetKeyword;
				object[,] Arr = TargetKeyword as object[,];
				if (!ReferenceEquals(Arr, null)) //Arr is the results of all expressions
				{
					for (int row = 0; row < Arr.GetLength(0); row++)
						for (int col = 0; col < Arr.GetLength(1); col++)
						{
							if (Arr[row, col] is TFlxFormulaErrorValue) return Arr[row, col];
							bool b;
							if (!CtorNullString(Arr[row, col], out b)) return TFlxFormulaErrorValue.ErrValue;
							// A false cell does not stop the loop, so an error in a later cell or
							// argument still wins: TRUE then {TRUE,FALSE} gives false, but adding
							// an error argument after them gives that error.
							if (b == false) r = false;
						}
				}
				else
				{
					bool b;
					if (!CtorNullString(TargetKeyword, out b)) return TFlxFormulaErrorValue.ErrValue;
					if (!b) r = false;
				}
			}

			return r;

		}
		#endregion
	}
}
