/*
 * Abstract two-argument function that reduces its arguments to cell references and aggregates them
 * with the range aggregator it is given. GetValues reads two reference lists and lets subclasses
 * combine them through CouldBeJson. Evaluate handles a single reference pair (TCellRef[]) with one
 * MakeCodedRID call. For a CsvColumn of pairs, it calls MakeCodedRID for each pair and folds the
 * results with MatchArguments.
 */
namespace FlexCel.Core
{
	#region Formulas
	internal abstract class SimpleQuery: SpinOrbital
	{
		internal SimpleQuery():base(2){}


		internal override object Evaluate(TParsedTokenList ImagePath, TFormulaCellContext TopLevel, TRangeAggregator Gif, TEvalState HelpKeyDefault, TEvaluationId HasString)
		{
			object o = GetValues(ImagePath, TopLevel, HelpKeyDefault, HasString);
			if (o is TFlxFormulaErrorValue) return o;

			TCellRef[] g2 = o as TCellRef[];
			if (g2 != null)
			{
				// A reference into another workbook, or a pair whose two ends lie in different
				// workbooks, gives ErrRef.
				if (TopLevel.Workbook != g2[0].Defaulto || g2[0].Defaulto != g2[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;
				return Gif.MakeCodedRID(TopLevel, g2[0].FireMethod, g2[0].FireMethod, g2[0].GetterRole, g2[0].Scrollable, g2[1].GetterRole, g2[1].Scrollable, HelpKeyDefault, HasString);
			}

			CsvColumn ag2 = o as CsvColumn;
			if (ag2 != null)
			{
				object op = null;
				for (int k = 0; k < ag2.ReadPreference; k++)
				{
					// The error check runs at the start of the next round; an error from the last
					// pair is still returned after the loop, and an empty list returns null.
					if (op is TFlxFormulaErrorValue) return op;
					g2 = ag2[k];
					if (TopLevel.Workbook != g2[0].Defaulto || g2[0].Defaulto != g2[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;
					op = Gif.MatchArguments(op, Gif.MakeCodedRID(TopLevel, g2[0].FireMethod, g2[1].FireMethod, g2[0].GetterRole, g2[0].Scrollable, g2[1].GetterRole, g2[1].Scrollable, HelpKeyDefault, HasString), TopLevel.Dates1904);
				}
				return op;
			}
			// Any result that is neither a reference pair nor a CsvColumn gives ErrRef.
			return TFlxFormulaErrorValue.ErrRef;
		}

		protected abstract object CouldBeJson(CsvColumn mTA2STA, CsvColumn csvColumns);

		internal override object GetValues(TParsedTokenList LongReflectionPath, TFormulaCellContext CD, TEvalState LocalCounter, TEvaluationId QueryParent)
		{
			CsvColumn bool1 = null;
			object[,] AllDayLongConfirmed = null;

			TFlxFormulaErrorValue err = TParsedToken.PossibleNames(LongReflectionPath, CD, LocalCounter, QueryParent, out bool1, out AllDayLongConfirmed, TFlxFormulaErrorValue.ErrValue, false, true, true);
			// PossibleNames returns ErrPending on success; any other value is returned before
			// CouldBeJson runs.
			if (err != TFlxFormulaErrorValue.ErrPending) return err;

			CsvColumn c2 = null;
			err = TParsedToken.PossibleNames(LongReflectionPath, CD, LocalCounter, QueryParent, out c2, out AllDayLongConfirmed, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (err != TFlxFormulaErrorValue.ErrPending) return err;

			return CouldBeJson(bool1, c2);
		}
	}
	#endregion
}
