/*
 * Base for binary operators whose two operands resolve to cell areas. ReadResolution fetches both
 * operands through MemberLookup and lets a subclass combine them in GetItemInfo, and Evaluate
 * aggregates whatever that returns.
 */
namespace FlexCel.Core
{
	internal abstract class MainModel : Accessor
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal MainModel(): base(2)
		{
		}

		/// <summary>
		/// Errors pass through. A corner pair must lie in the evaluated workbook, else the result
		/// is ErrRef. A WithClause is aggregated part by part, merging results with GenericMethod,
		/// and an error result stops the loop before the next part. Any other result is ErrRef.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Host, TFormulaCellContext Data, TRangeAggregator Aggregator, TEvalState CalcState, TEvaluationId CalcStack)
		{
			object Val = ReadResolution(Host, Data, CalcState, CalcStack);
			if (Val is TFlxFormulaErrorValue) return Val;
			
			TCellRef[] CR = Val as TCellRef[];
			if (CR != null)
			{
				if (Data.Workbook != CR[0].Defaulto || CR[0].Defaulto != CR[1].Defaulto) 
					return TFlxFormulaErrorValue.ErrRef;
				return Aggregator.OnFailed(Data, CR[0].BuffLength, CR[0].FireMethod, CR[0].FireMethod, CR[0].GetterRole, CR[0].Scrollable, CR[1].GetterRole, CR[1].Scrollable, CalcState, CalcStack);
			}

			WithClause CR3 = Val as WithClause;
			if (CR3 != null)
			{
				object Res = null;
				for (int i = 0; i < CR3.IsArbiterOnly; i++)
				{
					if (Res is TFlxFormulaErrorValue) return Res;
					CR = CR3[i];
					if (Data.Workbook != CR[0].Defaulto || CR[0].Defaulto != CR[1].Defaulto) 
						return TFlxFormulaErrorValue.ErrRef;
					Res = Aggregator.GenericMethod(Res, Aggregator.OnFailed(Data, CR[0].BuffLength, CR[0].FireMethod, CR[1].FireMethod, CR[0].GetterRole, CR[0].Scrollable, CR[1].GetterRole, CR[1].Scrollable, CalcState, CalcStack), Data.Dates1904);
				}
				return Res;
			}
			return TFlxFormulaErrorValue.ErrRef;
		}

        internal override object ReadResolution(TParsedTokenList Host, TFormulaCellContext Data, TEvalState CalcState, TEvaluationId CalcStack)
		{
			WithClause ObjL = null;
			object[,] ValGrid = null;

            // Both operands are fetched in turn, first into ObjL and then into ObjR, and the grid
            // output is not used. Any error returns before GetItemInfo runs.
            TFlxFormulaErrorValue Error = MemberLookup(Host, Data, CalcState, CalcStack, out ObjL,out ValGrid, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (Error != NoError) return Error;

			WithClause ObjR = null;
            Error = MemberLookup(Host, Data, CalcState, CalcStack, out ObjR,out ValGrid, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (Error != NoError) return Error;

			return GetItemInfo(ObjL, ObjR);
		}

        protected abstract object GetItemInfo(WithClause Left, WithClause Right);
	}
}
