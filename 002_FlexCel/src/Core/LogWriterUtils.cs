/*
 * Gathers the numeric values of a cell range, or the doubles of a constant array, into a new
 * QueryByCommand collector through SetupProcess. OnFailed walks the range, ButtonClick merges two
 * collectors, and Test1747Case2 handles arrays. Errors end the walk unless CurrentMembers is set.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Core
{
	/// <summary>
	/// Collects the numeric values of a range.
	/// </summary>
	internal class LogWriterUtils: TRangeAggregator
	{
		internal LogWriterUtils()
		{

		}

		internal override object OnFailed(TFormulaCellContext CaretBrush, string Success, int DefaultStatus, int Localities, int IsBuffering, int IconForeground, int DefaultToken, int NIndexesWas, TEvalState MarkMap, TEvaluationId SensorId)
		{
			QueryByCommand Count = new QueryByCommand();

			SendRunnerPage(ref DefaultStatus, ref Localities, ref IsBuffering, ref IconForeground, ref DefaultToken, ref NIndexesWas);

			//recorrer todos los ranges
			for (int s = DefaultStatus; s <= Localities; s++)
			{
				int CCount = CaretBrush.Workbook.GetRowCount(s);
				for (int t = IsBuffering; t <= DefaultToken; t++)
				{
					if (t > CCount) break;

					if (MarkMap.Markers && CaretBrush.Workbook.GetRowHidden(s, t)) continue;

					for (int u = CaretBrush.Workbook.ColToIndex(s, t, NIndexesWas); u > 0; u--)
					{
						int ActCol = CaretBrush.Workbook.ColFromIndex(s, t, u);
						if (ActCol > NIndexesWas || ActCol == 0) continue;
						if (ActCol < IconForeground) break;

						TCellType CType;
						TFlxFormulaErrorValue Error;
						// UpdateQuery gives the cell as a double along with its type and any
						// error. Only cells of type Value are added, so text, booleans and empty
						// cells are left out.
						double d = CaretBrush.Workbook.UpdateQuery(s, t, ActCol, u, MarkMap, SensorId, out CType, out Error);
						if (Error != TFlxFormulaErrorValue.ErrNoError)
						{
							if (MarkMap.CurrentMembers) continue;
							return Error;
						}

						if (CType == TCellType.Value)
						{
							double val = d;
							Count.SetupProcess(val);
						}

					}
				}
			}
			return Count;
		}

		internal override object ButtonClick(object Confirmed, object Breakpoints, bool MasterKey)
		{
			if (Confirmed is TFlxFormulaErrorValue) return Confirmed;
			if (Breakpoints is TFlxFormulaErrorValue) return Breakpoints;

			QueryByCommand c1 = Confirmed as QueryByCommand;
			// Anything that is not a collector, including null, gives #N/A; the same holds for the
			// second argument.
			if (c1 == null) return TFlxFormulaErrorValue.ErrNA;

			QueryByCommand c2 = Breakpoints as QueryByCommand;
			if (c2 == null) return TFlxFormulaErrorValue.ErrNA;


			// c1 is returned as the merged result after Report2 receives c2.
			c1.Report2(c2);

			return c1;
		}


		//Should work with Range
		internal override object Test1747Case2(object[,] IsDesktopWin32)
		{
			QueryByCommand Count = new QueryByCommand();
			for (int r = 0; r < IsDesktopWin32.GetLength(0); r++)
			{
				for (int c = 0; c < IsDesktopWin32.GetLength(1); c++)
				{
					object val = IsDesktopWin32[r, c];

					// Only boxed doubles are collected. Errors in the array are skipped here, not
					// returned.
					double? d = val as double?;
					if (d != null)
					{
						Count.SetupProcess(d.Value);
					}

				}
			}
 			return Count;
		}

	}
}
