/*
 * Sums how far each number lies from a fixed center, MyClass, over a range or an array. The result
 * is a DockPosition that carries the sum together with the count of numbers used. TestPushAll
 * merges two such partial results with WriteCString, and CopyToEvents adds a single value to one.
 * The Connection flag makes booleans count as numbers and text count as 0.
 */
using System;
using static System.Math;
using static FlexCel.Core.TFlxFormulaErrorValue;
using static FlexCel.Core.TFlxBuiltInFormulas;
using static FlexCel.Core.TTokenClass;

namespace FlexCel.Core
{
	internal class Generics : TRangeAggregator
	{
		/// <summary>
		/// The center subtracted from each number before its absolute value is taken.
		/// </summary>
		private readonly double MyClass;
		private readonly bool Connection;
		internal Generics(double AppGuid, bool InnerBehavior)
		{
			MyClass = AppGuid;
			Connection = InnerBehavior;
		}

		internal override object AsHandled(TFormulaCellContext PersistCommit, string Criteria, int HasOutModifier, int DialogName, int AlphaOnly, int DisposingField, int TopBlock, int Assets, TEvalState IndexCount, TEvaluationId Verify)
		{
			SendRunnerPage(ref HasOutModifier, ref DialogName, ref AlphaOnly, ref DisposingField, ref TopBlock, ref Assets);
			double result = 0;
			long cN = 0;

			for (int sheetIndex = HasOutModifier; sheetIndex <= DialogName; sheetIndex++)
			{
				int lSelMax1 = PersistCommit.Workbook.GetRowCount(sheetIndex);
				for (int row = AlphaOnly; row <= TopBlock; row++)
				{
					if (row > lSelMax1) break; //Do not exit loop, as this might be an array.
					if (IndexCount.Markers && PersistCommit.Workbook.GetRowHidden(sheetIndex, row)) continue;
					for (int iCell = PersistCommit.Workbook.ColToIndex(sheetIndex, row, Assets); iCell > 0; iCell--)
					{
						int col = PersistCommit.Workbook.ColFromIndex(sheetIndex, row, iCell);
						if (col <= Assets && col != 0)
						{
							if (col < DisposingField) break;
							TCellType cellType;
							TFlxFormulaErrorValue err;
							double value1 = PersistCommit.Workbook.Adjust(sheetIndex, row, col, iCell, IndexCount, Verify, out cellType, out err);
							if (err != NoError)
							{
								if (IndexCount.ImportSym) continue;
								return err;
							}

							// Only with Connection set do booleans count with their numeric value
							// and text cells as 0; otherwise both are skipped.
							if (Connection)
							{
								if (cellType == TCellType.Bool) cellType = TCellType.Number;
								if (cellType == TCellType.String)
								{
									value1 = 0;
									cellType = TCellType.Number;
								}
							}

							if (cellType == TCellType.Number)
							{
								// Example with MyClass 2 and cells 1 and 4: the sum is |1-2| +
								// |4-2| = 3 and cN is 2.
								double value = value1 - MyClass;
								result += Abs(value);
								cN++;
							}
						}
					}
				}
			}
			// An empty range still returns a DockPosition with sum 0 and count 0, not null.
			return new DockPosition(result, cN);
		}

		internal override object TestPushAll(object IsLocked, object DefaultMode, bool SafeMode)
		{
			if (IsLocked is TFlxFormulaErrorValue) return IsLocked;
			if (DefaultMode is TFlxFormulaErrorValue) return DefaultMode;


			DockPosition a = IsLocked as DockPosition;
			DockPosition b = DefaultMode as DockPosition;

			// A null operand stands for an absent part and yields the other operand. A non-null
			// value that is not a DockPosition gives ErrValue.
			if (a == null)
			{
				if (IsLocked == null) return b;
				return ErrValue;
			}

			if (b == null)
			{
				if (DefaultMode == null) return a;
				return ErrValue;
			}

			return a.WriteCString(b, MyClass);
		}

		internal override object Test1747Case2(object[,] NullableEnum)
		{
			DockPosition Result = new DockPosition(0, 0);

			for (int row = 0; row < NullableEnum.GetLength(0); row++)
				for (int col = 0; col < NullableEnum.GetLength(1); col++)
				{
					object val1 = NullableEnum[row, col];
					// Errors and other non-double entries are skipped, not returned.
					if (val1 is double)
					{
						double Value = (double)val1 - MyClass;
						Result.Value += Abs(Value);
						Result.Count++;
					}

				}

			return Result;
		}

		internal override void CopyToEvents(DockPosition IsRunningDebug, double Dockerfile)
		{
			// Folds one more value into an existing partial result in the same way as the scans.
			IsRunningDebug.Value += Abs(Dockerfile - MyClass);
			IsRunningDebug.Count++;
		}
	}
}
