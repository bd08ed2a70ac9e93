/*
 * Finds the largest number in a cell range, in a pair of partial results, or in an array, and
 * returns null when it finds no number. The range path first asks the workbook's IsOnlyOneWord
 * cache for a result keyed by a StopRunner built from the bounds. Only on a miss does it scan the
 * cells, then it stores the answer with FindEvents. The two static instances differ only in
 * whether booleans and text take part.
 */
using System;
using static System.Math;
using static FlexCel.Core.TFlxFormulaErrorValue;
using static FlexCel.Core.TFlxBuiltInFormulas;
using static FlexCel.Core.TTokenClass;

namespace FlexCel.Core
{
	internal class ConstSpec : TRangeAggregator
	{
		internal static readonly ConstSpec WholeLine = new ConstSpec(false);
		internal static readonly ConstSpec Undostack = new ConstSpec(true);
		/// <summary>
		/// When true, boolean cells count as numbers and text cells count as 0. It also picks the
		/// cache key, so the two modes never share cached results.
		/// </summary>
		private readonly bool DevFabric;
		private ConstSpec(bool ScopeCompleted)
		{
			DevFabric = ScopeCompleted;
		}

		internal override object AsHandled(TFormulaCellContext InsertBanner, string VimTextBuffer, int CurrentVersion, int MaxForwards, int Children, int ItemBox, int LessSource, int Members, TEvalState ListName, TEvaluationId IntoVariable)
		{
			// The six bounds are passed by reference and may change here, so the StopRunner and
			// the loops below use the adjusted values.
			SendRunnerPage(ref CurrentVersion, ref MaxForwards, ref Children, ref ItemBox, ref LessSource, ref Members);
			double result;
			bool first = true;
			StopRunner r = new StopRunner(CurrentVersion, MaxForwards, Children, ItemBox, LessSource, Members, ListName);
			MvxGeoLocation zSaveCell = DevFabric ? MvxGeoLocation.ShortVibrate : MvxGeoLocation.Medium;

			if (InsertBanner.Workbook.IsOnlyOneWord.IsSize(zSaveCell, r, out result))
			{
				return result;
			}

			result = 0;
			for (int sheetIndex = CurrentVersion; sheetIndex <= MaxForwards; sheetIndex++)
			{
				int lSelMax1 = InsertBanner.Workbook.GetRowCount(sheetIndex);
				for (int row = Children; row <= LessSource; row++)
				{
					if (row > lSelMax1) break; //Do not exit loop, as this might be an array.
					if (ListName.Markers && InsertBanner.Workbook.GetRowHidden(sheetIndex, row)) continue;
					// Walks the row's stored cells from the last one at or before column Members
					// back toward the start. Indexes that map to column 0 or past Members are
					// skipped, and the walk stops once a column falls left of ItemBox.
					for (int iCell = InsertBanner.Workbook.ColToIndex(sheetIndex, row, Members); iCell > 0; iCell--)
					{
						int col = InsertBanner.Workbook.ColFromIndex(sheetIndex, row, iCell);
						if (col <= Members && col != 0)
						{
							if (col < ItemBox) break;
							TCellType cellType;
							TFlxFormulaErrorValue err;
							double Value2 = InsertBanner.Workbook.Adjust(sheetIndex, row, col, iCell, ListName, IntoVariable, out cellType, out err);
							if (err != NoError)
							{
								// With ImportSym set, error cells are ignored; otherwise the first
								// error ends the evaluation and is returned.
								if (ListName.ImportSym) continue;
								return err;
							}
							else
							{
								if (cellType == TCellType.Bool && DevFabric) cellType = TCellType.Number;
								if (cellType == TCellType.String && DevFabric)
								{
									Value2 = 0;
									cellType = TCellType.Number;
								}

								if (cellType == TCellType.Number)
								{
									// The first flag keeps the maximum right for all-negative
									// ranges: for -3 then -1 the result is -1, not the starting 0.
									if (first || Value2 > result)
									{
										result = Value2;
										first = false;
									}
								}
							}
						}
					}
				}
			}
			if (first) return null; //No values for range found.

			// Only a completed scan is cached; an error return or an empty range stores nothing.
			InsertBanner.Workbook.IsOnlyOneWord.FindEvents(zSaveCell, r, result);
			return result;
		}

		internal override object TestPushAll(object Dialogs, object CanonicalID, bool RequiredInput)
		{
			if (Dialogs is TFlxFormulaErrorValue) return Dialogs;
			if (CanonicalID is TFlxFormulaErrorValue) return CanonicalID;


			double number1 = 0;
			// A null side stands for a part with no value, so the other side is returned as it is,
			// without conversion.
			if (Dialogs == null) return CanonicalID;
			if (!TParsedToken.Whitespace(Dialogs, out number1, RequiredInput))
				return ErrValue;

			double number2 = 0;
			if (CanonicalID == null) return Dialogs;

			if (!TParsedToken.Whitespace(CanonicalID, out number2, RequiredInput))
				return ErrValue;

			return Max(number1, number2);
		}

		internal override object Test1747Case2(object[,] ExitToken)
		{
			object result = null;

			for (int row = 0; row < ExitToken.GetLength(0); row++)
				for (int col = 0; col < ExitToken.GetLength(1); col++)
				{
					object val1 = ExitToken[row, col];

					if (val1 is TFlxFormulaErrorValue) return val1;
					if (val1 is double)
					{
						double val = (double)val1;
						// Errors are returned at once and other non-double entries are ignored;
						// with no doubles the result stays null.
						if (result == null || (double)result < val) result = val;
					}
				}

			return result;
		}
	}
}
