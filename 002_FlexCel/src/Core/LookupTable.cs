/*
 * Resolves a lookup position with LookupUtils.FindPosition and hands it to the subclass's
 * GetQueryOrForm. A non-null early result from FindPosition is returned as is. An array of
 * positions is evaluated cell by cell into a matching array, and any other case evaluates the
 * single position.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class LookupTable : TypedBaseLookup
    {
        internal override object TryGetType(TTokenArgs args, TCalcState calcState, TCalcStack calcStack, TWorkbookInfo wi, TCellRange cellRange)
        {
			double dPosition = 0;
			object[,] arrPosition;

			// dPosition must be initialized because it is passed by ref.
			object retType = LookupUtils.FindPosition(args, calcState, wi, cellRange, ref dPosition, out arrPosition);
			if (retType != null) return retType;
			if (arrPosition != null)
			{
				object[,] ret = new object[arrPosition.GetLength(0), arrPosition.GetLength(1)];

				for (int r = 0; r < ret.GetLength(0); r++)
				{
					for (int c = 0; c < ret.GetLength(1); c++)
					{
						// Cells that VerifyRowCol rejects are skipped, and this loop writes
						// nothing to them.
						if (!LookupUtils.VerifyRowCol(ref ret, ref arrPosition, r, c, out dPosition, calcState.MatchMode)) continue;
						try
						{
							ret[r, c] = GetQueryOrForm(dPosition, calcState.MatchMode);
						}
						catch (FlexCelException)
						{
							ret[r, c] = TFlxFormulaErrorValue.ErrNA;
						}
						catch (FormatException)
						{
							ret[r, c] = TFlxFormulaErrorValue.ErrValue;
						}
						catch (OverflowException)
						{
							ret[r, c] = TFlxFormulaErrorValue.ErrNum;
						}
						catch (ArithmeticException)
						{
							ret[r, c] = TFlxFormulaErrorValue.ErrValue;
						}
						catch (ArgumentOutOfRangeException)
						{
							ret[r, c] = TFlxFormulaErrorValue.ErrNum;
						}

					}
				}

				return LookupUtils.ReturnArray(ret);
			}

			return GetQueryOrForm(dPosition, calcState.MatchMode);
        }


		protected abstract object GetQueryOrForm(double iPos, bool matchMode);

		protected LookupTable(TFunctionId functionId, TFunctionData functionData) : base(1, functionId, functionData)
		{
		}
    }
}
