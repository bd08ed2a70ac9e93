/*
 * Turns row, column and sheet tags in a report template into sizing and visibility changes on the
 * output sheet. SubDest2 parses the tag arguments once when it is constructed. Plain numbers and
 * keywords are stored in fields, and any other text becomes a TOneCellValue kept in Values,
 * indexed by argument position. At evaluation time the getters evaluate those stored values
 * against the current row and column and fall back to the fixed fields. The Service2 and VarReader
 * subclasses apply the result to one row or one column, and ManualMapper sets sheet visibility
 * from a keyword fixed at construction.
 */
#region Using directives
using System;
using System.Globalization;

using FlexCel.Core;

#endregion

namespace FlexCel.Report
{
	/// <summary>
	/// Holds up to five tag arguments: 0 the action or fixed size, 1 the adjustment, 2 the fixed
	/// adjustment, 3 the minimum and 4 the maximum. A slot in Values that is not null is evaluated
	/// on every call and overrides the matching constant field.
	/// </summary>
	internal abstract class SubDest2: TTagValue
	{
		#region Variables
		private readonly TRowColSizeAction FixedAction;
		private readonly TOneCellValue[] Values = new TOneCellValue[5];
		private readonly double FixedSize, Adjustment;
		private readonly int AdjustmentFixed;
		private readonly double MinSize;
		private readonly double MaxSize;
		/// <summary>
		/// Caches the merged bounds of the tag cell the first time autofit runs, so later
		/// evaluations of this tag reuse the same bounds.
		/// </summary>
		protected TXlsCellRange MergedRange;
		#endregion

		internal SubDest2(string range, TOneCellValue rangeValue, TValueType type, TRichString[] argString, ExcelFile xls, TLevelExpressions virtualTable, TBand lastLabelContext, FlexCelReport report): 
			base(range, type, -1)
		{
			// Any text that is not show, hide or autofit, including an expression, is parsed as
			// Size. The Size branch then tells a numeric size apart from an expression.
			string s = FlexCel.Core.ReactiveList.ValueToText(argString[0]).Trim();

			FixedAction = ParseAction(s);

			switch (FixedAction)
			{
				case TRowColSizeAction.Autofit:
					{
						// A numeric adjustment is stored divided by 100, so "110" becomes 1.1.
						// Text that is not a number is compiled into Values[1] and resolved per
						// cell.
						string posString = FlexCel.Core.ReactiveList.ValueToText(argString[1]).Trim();
						if (posString != null && posString.Length > 0)
						{
							double posTwips;
							if (BaseType.TryParseNumber(posString, CultureInfo.InvariantCulture, out posTwips))
							{
								Adjustment = posTwips / 100;
							}
							else
							{
								Adjustment = 0;
								int cellIndex = -1;
								Values[1] = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, (TRichString)posString, ref cellIndex), xls, virtualTable, cellIndex, lastLabelContext, report);
							}
						}
						else
						{
							Adjustment = 0;
						}

						// The fixed adjustment is rounded to an int with Convert.ToInt32, so "2.6"
						// becomes 3. Text that is not a number goes to Values[2].
						posString = FlexCel.Core.ReactiveList.ValueToText(argString[2]).Trim();
						if (posString != null && posString.Length > 0)
						{
							double posInt;
							if (BaseType.TryParseNumber(posString, CultureInfo.InvariantCulture, out posInt))
							{
								AdjustmentFixed = Convert.ToInt32(posInt);
							}
							else
							{
								int cellIndex = -1;
								AdjustmentFixed = 0;
								Values[2] = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, (TRichString)posString, ref cellIndex), xls, virtualTable, cellIndex, lastLabelContext, report);
							}
						}
						else
						{
							AdjustmentFixed = 0;
						}

						ReadMinMax(argString, out MinSize, out MaxSize, Values, xls, virtualTable, lastLabelContext, report);				
						break;
					}
				case TRowColSizeAction.Size:
					{
						double sizeInTwips;
						// A numeric first argument becomes a constant FixedSize and Values stays
						// empty, so later getters return the constant.
						if (BaseType.TryParseNumber(s, CultureInfo.InvariantCulture, out sizeInTwips))
						{
							FixedSize = sizeInTwips;
							break;
						}
						if (argString[0] == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
						// When the first argument is an expression, every non-null argument among
						// the first five is compiled. Values[0] then makes GetAction and
						// GetFixedSize evaluate it on each call.
						for (int i = 0; i < Values.Length; i++)
						{
							int cellIndex = -1;
							if (argString[i] != null)
							{
								Values[i] = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, (TRichString)argString[i].ToString().Trim(), ref cellIndex), xls, virtualTable, cellIndex, lastLabelContext, report);
							}
						}
						break;
					}
			}
		}

		/// <summary>
		/// Reads argument 3 as the minimum and argument 4 as the maximum. Each one that
		/// TryParseMinMax rejects is compiled into values[3 + i] instead of setting a constant.
		/// </summary>
		private static void ReadMinMax(TRichString[] argString, out double localMinSizeInTwips, out double localMaxSizeInTwips, TOneCellValue[] values, ExcelFile xls, TLevelExpressions virtualTable, TBand lastLabelContext, FlexCelReport report)
		{
			localMinSizeInTwips = 0;
			localMaxSizeInTwips = 0;

			for (int i = 0; i < 2; i++)
			{
				double id;
				TImageSizeMode idShrink;
				string s = FlexCel.Core.ReactiveList.ValueToText(argString[3 + i]).Trim();
				if (!TryParseMinMax(s, out id, out idShrink))
				{
					int cellIndex = -1;
					values[3 + i] = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, argString[3 + i], ref cellIndex), xls, virtualTable, cellIndex, lastLabelContext, report);
				}
				else
				{
					ApplyMinMax(ref localMinSizeInTwips, ref localMaxSizeInTwips, i, id, idShrink);
				}
			}	
		}

		/// <summary>
		/// Returns false only for non-empty text that is neither a keyword nor a number. Empty text
		/// returns true with id 0 and mode Fit, which ApplyMinMax treats as no limit.
		/// </summary>
		private static bool TryParseMinMax(string s, out double id, out TImageSizeMode idShrink)
		{
			id = 0;
			idShrink = TImageSizeMode.Fit;

			if (string.Equals(s, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) 
			{
				idShrink = TImageSizeMode.DontShrink;
			}
			else if (string.Equals(s, ReportTag.StrDontGrow , StringComparison.OrdinalIgnoreCase)) 
			{
				idShrink = TImageSizeMode.DontGrow;
			}
			else if (s != null && s.Length > 0)
			{
				double posDouble;
				if (BaseType.TryParseNumber(s, CultureInfo.InvariantCulture, out posDouble))
				{
					id = posDouble;
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Unknown evaluated text maps to Size. With Size, GetFixedSize evaluates Values[0] again
		/// and needs it to be numeric.
		/// </summary>
		protected TRowColSizeAction GetAction(int logicalRow, int logicalCol, int offsetRow, int offsetCol)
		{
			if (Values[0] != null)
			{
				TReportValue pgm = new TReportValue();
				Values[0].Evaluate(logicalRow, logicalCol, offsetRow, offsetCol, pgm);
				return ParseAction(FlexCel.Core.ReactiveList.ValueToText(pgm.Value));
			}
			return FixedAction;
		}

		private static TRowColSizeAction ParseAction(string s)
		{
			if (string.Equals(s, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return TRowColSizeAction.Show;
			if (string.Equals(s, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return TRowColSizeAction.Hide;
			if (string.Equals(s, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase)) return TRowColSizeAction.Autofit;
			return TRowColSizeAction.Size;
		}

		/// <summary>
		/// Starts from the constant bounds and overrides one bound per compiled argument. An
		/// expression that evaluates to null resets its bound to 0, and any text other than a
		/// keyword or a number is reported as ErrInvalidRowColParameters4.
		/// </summary>
		protected void GetMinMax(int logicalRow, int logicalCol, int offsetRow, int offsetCol, out double localMinSizeInTwips, out double localMaxSizeInTwips)
		{
			localMinSizeInTwips = MinSize;
			localMaxSizeInTwips = MaxSize;
			
			for (int i = 0; i < 2; i++)
			{
				if (Values[3 + i] != null)
				{
					TReportValue pgm = new TReportValue();
					Values[3 + i].Evaluate(logicalRow, logicalCol, offsetRow, offsetCol, pgm);
					if (pgm.Value == null)
					{
						SetMinMax(0, i, ref localMinSizeInTwips, ref localMaxSizeInTwips);
						continue;
					}
					double id;
					TImageSizeMode idShrink;
					if (!TryParseMinMax(pgm.Value.ToString().Trim(), out id, out idShrink))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, pgm.Value, ReportTag.StrDontShrink, ReportTag.StrDontGrow);	

					ApplyMinMax(ref localMinSizeInTwips, ref localMaxSizeInTwips, i, id, idShrink);
				}
			}
		}

		/// <summary>
		/// DontShrink marks the minimum as -1 and DontGrow marks the maximum as -1. A nonzero
		/// number sets the minimum when i is 0 and the maximum when i is 1, while 0 leaves the
		/// bound unchanged.
		/// </summary>
		private static void ApplyMinMax(ref double localMinSizeInTwips, ref double localMaxSizeInTwips, int i, double id, TImageSizeMode idShrink)
		{
			switch (idShrink)
			{
				case TImageSizeMode.DontShrink:
					localMinSizeInTwips = -1;
					break;
				case TImageSizeMode.DontGrow:
					localMaxSizeInTwips = -1;
					break;
				default:
					if (id != 0) SetMinMax(id, i, ref localMinSizeInTwips, ref localMaxSizeInTwips);
					break;
			}
			return;
		}

		/// <summary>
		/// Only i values 0 and 1 are valid. Any other value reports ErrInternal.
		/// </summary>
		private static void SetMinMax(double value, int i, ref double localMinSizeInTwips, ref double localMaxSizeInTwips)
		{
			switch (i)
			{
				case 0:
					localMinSizeInTwips = value;
					break;
				case 1:
					localMaxSizeInTwips = value;
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// A null expression result yields size 0. Text that is not a number is reported with the
		/// same error as an invalid first argument, since that argument holds both the action and
		/// the size.
		/// </summary>
		protected double GetFixedSize(int logicalRow, int logicalCol, int offsetRow, int offsetCol)
		{
			if (Values[0] != null)
			{
				TReportValue pgm = new TReportValue();
				Values[0].Evaluate(logicalRow, logicalCol, offsetRow, offsetCol, pgm);
				if (pgm.Value == null)
				{
                    return 0;
                }
				double posTwips;
				if (BaseType.TryParseNumber(pgm.Value.ToString(), CultureInfo.InvariantCulture, out posTwips))
				{
                    return posTwips;
                }
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, pgm.Value.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
				}
			}

			return FixedSize;
		}
		
		/// <summary>
		/// Evaluated values are divided by 100 like the constant form, so 150 yields 1.5. Null or
		/// blank results give 0, and text that is not a number reports ErrInvalidRowColParameters2.
		/// </summary>
		protected double GetAdjustment(int logicalRow, int logicalCol, int offsetRow, int offsetCol)
		{
			if (Values[1] != null)
			{
				TReportValue pgm = new TReportValue();
				Values[1].Evaluate(logicalRow, logicalCol, offsetRow, offsetCol, pgm);
				if (pgm.Value == null)
				{
                    return 0;
                }
				string aS = pgm.Value.ToString().Trim();
				if (aS != null && aS.Length > 0)
				{
					double auth;
					if (BaseType.TryParseNumber(aS, CultureInfo.InvariantCulture, out auth))
					{
                        return auth / 100;
                    }
					else
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, aS);
					}
				}
				else
				{
                    return 0;
                }
			}
			return Adjustment;
		}
		
		/// <summary>
		/// Evaluated values are rounded with Convert.ToInt32. Null or blank results give 0, and
		/// text that is not a number reports ErrInvalidRowColParameters3.
		/// </summary>
		protected int GetAdjustmentFixed(int logicalRow, int logicalCol, int offsetRow, int offsetCol)
		{
			if (Values[2] != null)
			{
				TReportValue pgm = new TReportValue();
				Values[2].Evaluate(logicalRow, logicalCol, offsetRow, offsetCol, pgm);
				if (pgm.Value == null)
				{
                    return 0;
                }
				string aS = pgm.Value.ToString().Trim();
				if (aS != null && aS.Length > 0)
				{
					double auth;
					if (BaseType.TryParseNumber(aS, CultureInfo.InvariantCulture, out auth))
					{
                        return Convert.ToInt32(auth);
                    }
					else
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, aS);
					}
				}
				else
				{
                    return 0;
                }
			}
			return AdjustmentFixed;
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes every compiled argument that is not null after the base class has released its
		/// own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				foreach (TOneCellValue toc in Values)
				{
					if (toc != null) toc.Dispose();
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Handles row features
	/// </summary>
	internal class Service2: SubDest2
	{
		
		internal Service2(string range, TOneCellValue rangeValue, TRichString[] argString, ExcelFile xls, TLevelExpressions virtualTable, TBand lastLabelContext, FlexCelReport report): base(range, rangeValue, TValueType.RowHeight, argString, xls, virtualTable, lastLabelContext, report){}
		

		/// <summary>
		/// Every case targets row + 1 + rowOffset, turning the 0-based template row into a 1-based
		/// sheet row shifted by the band offset. For example, row 4 with offset 10 targets sheet
		/// row 15.
		/// </summary>
		protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue pgm)
		{
			if (pgm.Xls != null)
			{
				switch (GetAction(row, col, rowOffset, colOffset))
				{
					case TRowColSizeAction.Show:
						pgm.Xls.SetRowHidden(row + 1 + rowOffset, false);
						break;
					case TRowColSizeAction.Hide:
						pgm.Xls.SetRowHidden(row + 1 + rowOffset, true);
						break;
					case TRowColSizeAction.Autofit:
						if (MergedRange == null) MergedRange = pgm.Xls.CellMergedBounds(row + 1, col + 1);
						// The autofit is applied across all columns when the tag cell is merged
						// over more than one row.
						bool applyToAllCols = MergedRange.RowCount > 1;
						double localMinSizeInTwips, localMaxSizeInTwips;
						GetMinMax(row, col, rowOffset, colOffset, out localMinSizeInTwips, out localMaxSizeInTwips);
						// The minimum and maximum are multiplied by 20 and rounded, so 12.5
						// becomes 250. A bound of -1 becomes -20.
						pgm.Xls.MarkRowForAutofit(row + 1 + rowOffset, true, GetAdjustment(row, col, rowOffset, colOffset), GetAdjustmentFixed(row, col, rowOffset, colOffset), (int)Math.Round((localMinSizeInTwips * 20)), (int)Math.Round((localMaxSizeInTwips * 20)), applyToAllCols);
						// Sets the report's autofit mode to OnlyMarked only when it still has its
						// default value, so a mode already chosen is kept.
						if (pgm.Autofit != null && pgm.Autofit.AutofitType == default(TAutofitType)) pgm.Autofit.AutofitType = TAutofitType.OnlyMarked;
						break;
					default:
						// The fixed height is also multiplied by 20 and rounded. For example, 15
						// becomes 300.
						pgm.Xls.SetRowHeight(row + 1 + rowOffset, (int)Math.Round((GetFixedSize(row, col, rowOffset, colOffset) * 20)));
						break;

				}
			}
			base.DoEvaluate(row, col, rowOffset, colOffset, pgm);
		}

	}

	/// <summary>
	/// Handles col features
	/// </summary>
	internal class VarReader: SubDest2
	{

		internal VarReader(string range, TOneCellValue rangeValue, TRichString[] argString, ExcelFile xls, TLevelExpressions virtualTable, TBand lastLabelContext, FlexCelReport report): base(range, rangeValue, TValueType.ColumnWidth, argString, xls, virtualTable, lastLabelContext, report){}
		
		/// <summary>
		/// Mirrors the row logic for the column col + 1 + colOffset. Widths and bounds are
		/// multiplied by 256 instead of 20, so width 10 becomes 2560.
		/// </summary>
		protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue pgm)
		{
			if (pgm.Xls != null)
			{
				switch (GetAction(row, col, rowOffset, colOffset))
				{
					case TRowColSizeAction.Show:
						pgm.Xls.SetColHidden(col + 1 + colOffset, false);
						break;
					case TRowColSizeAction.Hide:
						pgm.Xls.SetColHidden(col + 1 + colOffset, true);
						break;
					case TRowColSizeAction.Autofit:
						if (MergedRange == null) MergedRange = pgm.Xls.CellMergedBounds(row + 1, col + 1);
						// The autofit is applied across all rows when the tag cell is merged over
						// more than one column.
						bool applyToAllRows = MergedRange.ColCount > 1;
						double localMinSizeInTwips, localMaxSizeInTwips;
						GetMinMax(row, col, rowOffset, colOffset, out localMinSizeInTwips, out localMaxSizeInTwips);
						pgm.Xls.MarkColForAutofit(col + 1 + colOffset, true, GetAdjustment(row, col, rowOffset, colOffset), GetAdjustmentFixed(row, col, rowOffset, colOffset), (int)Math.Round((localMinSizeInTwips * 256)), (int)Math.Round((localMaxSizeInTwips * 256)), applyToAllRows);
						if (pgm.Autofit != null && pgm.Autofit.AutofitType == default(TAutofitType)) pgm.Autofit.AutofitType = TAutofitType.OnlyMarked;
						break;
					default:
						pgm.Xls.SetColWidth(col + 1 + colOffset, (int)Math.Round((GetFixedSize(row, col, rowOffset, colOffset) * 256)));
						break;
				}
			}
			base.DoEvaluate(row, col, rowOffset, colOffset, pgm);
		}

	}

	/// <summary>
	/// Handles sheet features
	/// </summary>
	internal class ManualMapper: TTagValue
	{
		/// <summary>
		/// Fixed when the tag is constructed. Unlike the row and column tags, an expression is not
		/// evaluated per cell here.
		/// </summary>
		private TXlsSheetVisible Visibility;

		internal ManualMapper(string item, TOneCellValue itemValue, TRichString[] argString, ExcelFile xls, TLevelExpressions virtualTable, TBand lastLabelContext, FlexCelReport report): base(item, TValueType.SheetVisible, -1)
		{
			string s = FlexCel.Core.ReactiveList.ValueToText(argString[0]).Trim();
			Visibility = ParseVisibility(s);
		}


		/// <summary>
		/// Only show, hide and the very-hide keyword are accepted, compared without regard to case.
		/// Any other text reports ErrInvalidSheetVisibleParameters together with the allowed
		/// keywords.
		/// </summary>
		private static TXlsSheetVisible ParseVisibility(string s)
		{
			if (string.Equals(s, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Visible;
			if (string.Equals(s, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.Hidden;
			if (string.Equals(s, ReportTag.StrVeryHide, StringComparison.OrdinalIgnoreCase)) return TXlsSheetVisible.VeryHidden;
			FlxMessages.ThrowException(FlxErr.ErrInvalidSheetVisibleParameters,  s, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrVeryHide);
			return TXlsSheetVisible.Visible;
		}

		protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue pgm)
		{
			if (pgm.Xls != null)
			{
				// Sets visibility on whichever sheet pgm.Xls currently has active, and only when
				// an output file is present.
				pgm.Xls.SheetVisible = Visibility;
			}
			base.DoEvaluate(row, col, rowOffset, colOffset, pgm);
		}

	}
}
