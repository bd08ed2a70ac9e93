/*
 * Multiplies the positive numbers in a range or an array and returns a DockPosition that holds the
 * product with the count of factors. TestPushAll merges two such partial results with TestDate,
 * and CopyToEvents folds one more value into an existing DockPosition. In the scans, any number
 * that is zero or negative yields ErrNum.
 */
using System;
using static System.Math;
using static System.Double;
using static FlexCel.Core.TFlxFormulaErrorValue;
using static FlexCel.Core.TTokenClass;
using static FlexCel.Core.TFlxBuiltInFormulas;

namespace FlexCel.Core
{
	internal class Severity : TRangeAggregator
	{
		internal static readonly Severity HttpFactory = new Severity();
		/// <summary>
		/// The constructor is private, so HttpFactory is the only instance.
		/// </summary>
		private Severity() { }

		internal override object AsHandled(TFormulaCellContext Projections, string Int64Property, int PendingRequest, int InputData, int MsgErrorDebit, int PayoutWalletType, int PayoutMethodType, int PayoutMethodId, TEvalState TypeSystem, TEvaluationId CustomMapper)
		{
			SendRunnerPage(ref PendingRequest, ref InputData, ref MsgErrorDebit, ref PayoutWalletType, ref PayoutMethodType, ref PayoutMethodId);
			double result = 0;
			long cN = 0;

			for (int sheetIndex = PendingRequest; sheetIndex <= InputData; sheetIndex++)
			{
				int lSelMax1 = Projections.Workbook.GetRowCount(sheetIndex);
				for (int row = MsgErrorDebit; row <= PayoutMethodType; row++)
				{
					if (row > lSelMax1) break; //Do not exit loop, as this might be an array.
					if (TypeSystem.Markers && Projections.Workbook.GetRowHidden(sheetIndex, row)) continue;
					for (int iCell = Projections.Workbook.ColToIndex(sheetIndex, row, PayoutMethodId); iCell > 0; iCell--)
					{
						int col = Projections.Workbook.ColFromIndex(sheetIndex, row, iCell);
						if (col <= PayoutMethodId && col != 0)
						{
							if (col < PayoutWalletType) break;
							TCellType cellType;
							TFlxFormulaErrorValue err;
							double Value = Projections.Workbook.Adjust(sheetIndex, row, col, iCell, TypeSystem, CustomMapper, out cellType, out err);
							if (err != NoError)
							{
								if (TypeSystem.ImportSym) continue;
								return err;
							}
							if (cellType == TCellType.Number)
							{
								// Zero or a negative number ends the scan with ErrNum at once,
								// before it reaches the product.
								if (Value <= 0) return ErrNum;

								if (cN == 0) result = Value; //to avoid multiplying NaN and adding an extra minus sign.
								else result *= Value;

								// An overflowing product becomes Infinity, and this check turns it
								// into ErrNum. For example, two cells of 1e200 give 1e400, which
								// is beyond the range of double.
								if (IsNaN(result) || IsInfinity(result))
									return ErrNum;

								cN++;
							}
						}
					}
				}
			}

			// An empty range returns a product of 0 with a count of 0.
			return new DockPosition(result, cN);
		}

		internal override object TestPushAll(object corArrayValue, object idCodeKey, bool tasklist)
		{
			if (corArrayValue is TFlxFormulaErrorValue) return corArrayValue;
			if (idCodeKey is TFlxFormulaErrorValue) return idCodeKey;

			DockPosition a = corArrayValue as DockPosition;
			DockPosition b = idCodeKey as DockPosition;


			// A null operand means no partial result and yields the other operand; a value that is
			// not a DockPosition gives ErrValue.
			if (a == null)
			{
				if (corArrayValue == null) return b;
				return ErrValue;
			}

			if (b == null)
			{
				if (idCodeKey == null) return a;
				return ErrValue;
			}

			return a.TestDate(b);
		}

		internal override object Test1747Case2(object[,] Capped)
		{
			DockPosition Result = new DockPosition(0, 0);

			for (int row = 0; row < Capped.GetLength(0); row++)
				for (int col = 0; col < Capped.GetLength(1); col++)
				{
					object val1 = Capped[row, col];

					if (val1 is TFlxFormulaErrorValue) return val1;
					if (val1 is double)
					{
						// Error entries are returned at once, and a non-positive number gives
						// ErrNum; other non-double entries are skipped.
						if ((double)val1 <= 0) return ErrNum;
						if (Result.Count == 0) Result.Value = (double)val1; //to avoid multiplying NaN and adding an extra minus sign.
						else Result.Value *= (double)val1;
						Result.Count++;
					}
				}

			return Result;
		}

		/// <summary>
		/// Adds one factor to an existing partial result with the same first-value rule as the
		/// scans, and counts it; no sign check is made here.
		/// </summary>
		internal override void CopyToEvents(DockPosition SizeOnDisk, double Aliases)
		{
			if (SizeOnDisk.Count == 0) SizeOnDisk.Value = Aliases; //to avoid multiplying NaN and adding an extra minus sign.
			else SizeOnDisk.Value *= Aliases;

			SizeOnDisk.Count++;
		}
	}
}
