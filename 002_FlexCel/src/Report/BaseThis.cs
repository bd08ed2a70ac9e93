/*
 * Implements report tags that control one row's height or one column's width: show, hide, autofit
 * with adjustments and size limits, or a fixed size. The shared base parses the tag arguments once
 * in its constructor. A literal argument is stored in a readonly field. Any other argument becomes
 * an expression value in ParamValues, which the Get... helpers evaluate per cell, falling back to
 * the field when no expression exists. FooBarView applies the result to rows and CoreTick to
 * columns, and both finish by calling the base PercentEncode.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region BaseThis

	internal abstract class BaseThis:OAuthStrings
	{
		readonly BsonChunkPool Operation;
		readonly double AutofitAdjustment;
		readonly double FixedSize;
		readonly int AutofitAdjustmentFixed;
		readonly double MinSize;
		readonly double MaxSize;
		/// <summary>
		/// Slots by argument position: 0 operation or fixed size, 1 percent adjustment, 2 fixed
		/// adjustment, 3 minimum, 4 maximum. A slot is non-null only when its argument was not read
		/// as a literal.
		/// </summary>
		readonly TOneCellValue[] ParamValues = new TOneCellValue[5];  
		/// <summary>
		/// Filled by the subclasses on their first autofit call and reused afterwards, so the
		/// merged bounds of the first cell seen apply to every later call on this instance.
		/// </summary>
		protected TXlsCellRange CachedMergedRange;

		internal BaseThis(string TagText, TOneCellValue CellValue, TValueType ValueType, TRichString[] Args, ExcelFile Workbook, MouseHover Hover, 
			PanoramaTile Tile, FlexCelReport FlxReport):
			base(TagText, ValueType, -1)
		{
			// Args[0] picks the mode. Text that is not show, hide or autofit (compared
			// case-insensitively) falls to the fixed-size case.
			string SOperationType = FileInfoHelper.TestOneTwo(Args[0]).Trim();

			Operation = ParseOperation(SOperationType);

			switch (Operation)
			{
				case BsonChunkPool.DateOfBirthRow:
					string SAdjustment = FileInfoHelper.TestOneTwo(Args[1]).Trim();
					if (SAdjustment != null && SAdjustment.Length > 0)
					{
						double DAdjustment;
						// A literal percentage is stored as a factor, so "110" gives 1.1. Other
						// text is turned into an expression value in slot 1, and the field stays
						// 0.
						if (CopyDataStruct.CreateResolved(SAdjustment, System.Globalization.CultureInfo.InvariantCulture, out DAdjustment))
							AutofitAdjustment = DAdjustment / 100;
						else
						{
							AutofitAdjustment = 0;
							int ParamIndex = -1;
							ParamValues[1] = AtomController.TestEndArray(AtomController.DoneAsync(Workbook, SAdjustment, ref ParamIndex), Workbook, Hover, ParamIndex, Tile, FlxReport);
						}
					}
					else AutofitAdjustment = 0; //default
					
					string SAdjustmentFixed = FileInfoHelper.TestOneTwo(Args[2]).Trim();
					if (SAdjustmentFixed != null && SAdjustmentFixed.Length > 0)
					{
						double DAdjustment;
						// Convert.ToInt32 rounds to the nearest integer with halves to even, so
						// "2.5" gives 2.
						if (CopyDataStruct.CreateResolved(SAdjustmentFixed, System.Globalization.CultureInfo.InvariantCulture, out DAdjustment))
							AutofitAdjustmentFixed = System.Convert.ToInt32(DAdjustment);
						else
						{
							int ParamIndex = -1;
							AutofitAdjustmentFixed = 0;
							ParamValues[2] = AtomController.TestEndArray(AtomController.DoneAsync(Workbook, SAdjustmentFixed, ref ParamIndex), Workbook, Hover, ParamIndex, Tile, FlxReport);
						}
					}
					else AutofitAdjustmentFixed = 0; //default

					ReadMinMaxSizes(Args, out MinSize, out MaxSize, ParamValues, Workbook, Hover, Tile, FlxReport);
					break;
				case BsonChunkPool.CommitCount:
					double DFixedSize;
					// A numeric first argument such as "15" is the fixed size. Otherwise every
					// non-null argument, the first included, becomes an expression value, so
					// GetOperation decides the mode again for each cell from slot 0.
					if (CopyDataStruct.CreateResolved(SOperationType, System.Globalization.CultureInfo.InvariantCulture, out DFixedSize))
						FixedSize = DFixedSize;
					else
					{
						if (Args[0] == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
						for (int Index = 0; Index < ParamValues.Length; Index++)
						{
							int ParamIndex = -1;
							if (Args[Index] != null)
								ParamValues[Index] = AtomController.TestEndArray(AtomController.DoneAsync(Workbook, Args[Index].ToString().Trim(), ref ParamIndex), Workbook, Hover, ParamIndex, Tile, FlxReport);
						}
					}

					break;
				default:
					break;
			}
		}
	
		/// <summary>
		/// Both limits start at 0. Args[3] is the minimum and Args[4] the maximum. A keyword, empty
		/// text or a number is applied at once; anything else goes to slot 3 or 4 for evaluation
		/// per cell.
		/// </summary>
		private static void ReadMinMaxSizes(TRichString[] Args, out double Min, out double Max, TOneCellValue[] Values, ExcelFile Workbook, MouseHover Hover, PanoramaTile Tile, FlexCelReport FlxReport)
		{
			Min = 0;
			Max = 0;

			for (int Index = 0; Index < 2 /*ExColumns*/; Index++)
			{
				string SParameter = FileInfoHelper.TestOneTwo(Args[3 + Index]).Trim();

				double DValue;
				MainWindow SizeLimit;
				if (!TryParseSizeParam(SParameter, out DValue, out SizeLimit))
				{
					int ParamIndex = -1;
					Values[Index+3] = AtomController.TestEndArray(AtomController.DoneAsync(Workbook, Args[3 + Index], ref ParamIndex), Workbook, Hover, ParamIndex, Tile, FlxReport);
				}
				else SetSizeLimit(ref Min, ref Max, Index, DValue, SizeLimit);
			}
		}

		/// <summary>
		/// Returns true for the don't-shrink and don't-grow keywords, for empty text (value 0) and
		/// for an invariant-culture number. It returns false only for other non-empty text, which
		/// callers treat as an expression or an error.
		/// </summary>
		private static bool TryParseSizeParam(string SParameter, out double dValue, out MainWindow SizeLimit)
		{
			dValue = 0;
			SizeLimit = MainWindow.VirtualMethod;

			if (string.Equals(SParameter, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
			{
				SizeLimit = MainWindow.ReadyHandler;
			}
			else if (string.Equals(SParameter, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
			{
				SizeLimit = MainWindow.Mirror;
			}
			else if (SParameter != null && SParameter.Length > 0)
			{
				double DValue;
				if (CopyDataStruct.CreateResolved(SParameter, System.Globalization.CultureInfo.InvariantCulture, out DValue))
				{
					dValue = DValue;
				}
				else return false;
			}
			return true;
		}

		/// <summary>
		/// Without an expression in slot 0, the constructor's mode is used. Otherwise the
		/// expression is evaluated for this cell and its text is parsed again: "hide" hides, while
		/// "12" falls to fixed size and GetFixedSize then reads the number.
		/// </summary>
		protected BsonChunkPool GetOperation(int Row, int Col, int RowOffset, int ColOffset)
		{
			if (ParamValues[0] == null) return Operation;

			MvxStoreSetup Payload = new ();
			
			ParamValues[0].GetFakeEvents(Row, Col, RowOffset, ColOffset, Payload);
			return ParseOperation(FileInfoHelper.TestOneTwo(Payload.VarianceMask));
		}

		private static BsonChunkPool ParseOperation(string SOperationType)
		{
			
			if (string.Equals(SOperationType, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return BsonChunkPool.Isunaligned;
			if (string.Equals(SOperationType, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return BsonChunkPool.EmptyStream;
			if (string.Equals(SOperationType, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase)) return BsonChunkPool.DateOfBirthRow;
			return BsonChunkPool.CommitCount;
		}

		/// <summary>
		/// Starts from the constructor limits and overrides each limit that has an expression. A
		/// null result resets that limit to 0, a keyword or number goes through SetSizeLimit, and
		/// other text raises an error naming both keywords.
		/// </summary>
		protected void GetMinMaxSize(int Row, int Col, int RowOffset, int ColOffset, out double Min, out double Max)
		{
			Min = MinSize;
			Max = MaxSize;
			for (int index = 0; index < 2 /*ExColumns*/; index++)
			{
				if (ParamValues[3+index] != null)
				{
					MvxStoreSetup Payload = new();
					ParamValues[3+index].GetFakeEvents(Row, Col, RowOffset, ColOffset, Payload);
					if (Payload.VarianceMask == null)
						SetSizeByIndex(0, index, ref Min, ref Max);
					else 
					{
						double DValue;
						MainWindow SizeLimit;

						if (!TryParseSizeParam(Payload.VarianceMask.ToString().Trim(), out DValue, out SizeLimit))
						{
							FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, Payload.VarianceMask, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
						}
						SetSizeLimit(ref Min, ref Max, index, DValue, SizeLimit);
					}
				}
			}
		}

		/// <summary>
		/// Don't-shrink sets Min to -1 and don't-grow sets Max to -1, whatever the index. A number
		/// of 0 leaves both limits untouched.
		/// </summary>
		private static void SetSizeLimit(ref double Min, ref double Max, int Index, double DValue, MainWindow SizeLimit)
		{
			if (SizeLimit == MainWindow.ReadyHandler)
			{
				Min = -1;
				return;
			}

			if (SizeLimit == MainWindow.Mirror)
			{
				Max = -1;
				return;
			}

			if (DValue != 0)
			{
				SetSizeByIndex(DValue, Index, ref Min, ref Max);
			}
		}

		private static void SetSizeByIndex(double Value, int Index, ref double Min, ref double Max)
		{
			switch (Index)
			{
				case 0:
					Min = Value;
					break;
				case 1:
					Max = Value;
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// A null expression result gives 0, a number is returned as is, and other text raises the
		/// invalid parameter error.
		/// </summary>
		protected double GetFixedSize(int Row, int Col, int RowOffset, int ColOffset)
		{
			if (ParamValues[0] != null)
			{
				MvxStoreSetup Payload = new ();
				ParamValues[0].GetFakeEvents(Row, Col, RowOffset, ColOffset, Payload);
				if (Payload.VarianceMask == null) return 0;
				
				double DValue;
				if (CopyDataStruct.CreateResolved(Payload.VarianceMask.ToString(), System.Globalization.CultureInfo.InvariantCulture, out DValue))
					return DValue;
				
				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, Payload.VarianceMask.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
			}

			return FixedSize;
		}

		/// <summary>
		/// Follows the same pattern, but reads a percentage: "90" returns 0.9, and empty text
		/// returns 0.
		/// </summary>
		protected double GetAutofitAdjustment(int Row, int Col, int RowOffset, int ColOffset)
		{
			if (ParamValues[1] != null)
			{
				MvxStoreSetup Payload = new ();
				ParamValues[1].GetFakeEvents(Row, Col, RowOffset, ColOffset, Payload);
				if (Payload.VarianceMask == null) return 0;

				string SValue = Payload.VarianceMask.ToString().Trim();
				if (SValue != null && SValue.Length > 0)
				{
					double DValue;
					if (CopyDataStruct.CreateResolved(SValue, System.Globalization.CultureInfo.InvariantCulture, out DValue))
						return DValue / 100.0;
					
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, SValue);
				}
				return 0;//Default
			}
			return AutofitAdjustment;
		}

		protected int GetAutofitAdjustmentFixed(int Row, int Col, int RowOffset, int ColOffset)
		{
			if (ParamValues[2] != null)
			{
				MvxStoreSetup Payload = new ();
				ParamValues[2].GetFakeEvents(Row, Col, RowOffset, ColOffset, Payload);
				if (Payload.VarianceMask == null) return 0;

				string SValue = Payload.VarianceMask.ToString().Trim();
				if (SValue != null && SValue.Length > 0)
				{
					double DValue;
					if (CopyDataStruct.CreateResolved(SValue, System.Globalization.CultureInfo.InvariantCulture, out DValue))
						return System.Convert.ToInt32(DValue);

					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, SValue);
				}
				return 0;//Default
			}
			return AutofitAdjustmentFixed;
		}

		/// <summary>
		/// The base object is disposed first, then each stored expression value.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			base.Dispose(Disposing);
			if (Disposing)
			{
				for (int Index = 0; Index < ParamValues.Length; Index++)
				{
					if (ParamValues[Index] != null)
						ParamValues[Index].Dispose();
				}
			}
		}
	}

	#endregion BaseThis

	#region RowThis
		
	internal class FooBarView: BaseThis
	{
		internal FooBarView(string TagText, TOneCellValue CellValue, TRichString[] Args, ExcelFile Workbook, MouseHover Hover, PanoramaTile Tile, FlexCelReport FlxReport):
			base(TagText, CellValue, TValueType.RowHeight, Args, Workbook, Hover, Tile, FlxReport)
		{
		}

		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Payload)
		{
			// Without a workbook in Payload.Chunks nothing changes, but the base PercentEncode
			// still runs.
			if (Payload.Chunks != null)
			{
				switch (GetOperation(Row, Col, RowOffset, ColOffset))
				{
					case BsonChunkPool.Isunaligned:
						// The target row is Row + 1 + RowOffset, so Row 4 with RowOffset 2 targets
						// row 7.
						Payload.Chunks.SetRowHidden(Row + 1 + RowOffset, false);
						break;

					case BsonChunkPool.EmptyStream:
						Payload.Chunks.SetRowHidden(Row + 1 + RowOffset, true);
						break;

					case BsonChunkPool.DateOfBirthRow:
						// Merged bounds are read at the template cell without offsets. The row
						// counts as merged when the merge spans more than one row.
						CachedMergedRange ??= Payload.Chunks.CellMergedBounds(Row + 1, Col + 1);
						bool IsMerged = CachedMergedRange.RowCount > 1;

						GetMinMaxSize(Row, Col, RowOffset, ColOffset, out double MinHeight, out double MaxHeight);
						// Limits are scaled by 20 and rounded, so 12.5 becomes 250 and a -1
						// keyword limit becomes -20.
						Payload.Chunks.MarkRowForAutofit(Row + 1 + RowOffset, true,
								GetAutofitAdjustment(Row, Col, RowOffset, ColOffset),
								GetAutofitAdjustmentFixed(Row, Col, RowOffset, ColOffset),
								(int)Math.Round(MinHeight * 20), (int)Math.Round(MaxHeight * 20), IsMerged);

							// Set only while NormalMode still holds its default, so a value set
							// earlier is kept.
							if (Payload.TooFarBack != null
								&& Payload.TooFarBack.NormalMode == default(StdAdoDelegate))
								Payload.TooFarBack.NormalMode = StdAdoDelegate.RunCommand;

							break;


					default:
						// A fixed height of 15 is written as 300.
						Payload.Chunks.SetRowHeight(Row + 1 + RowOffset, (int)Math.Round(GetFixedSize(Row, Col, RowOffset, ColOffset) * 20));
						break;

				}
			}
			base.PercentEncode(Row, Col, RowOffset, ColOffset, Payload);		
		}

	}
	#endregion RowThis
	#region ColThis
		
	/// <summary>
	/// Column counterpart of FooBarView: it acts on column Col + 1 + ColOffset, checks merges by
	/// column count and scales sizes by 256, so a width of 10 becomes 2560.
	/// </summary>
	internal class CoreTick: BaseThis
	{
		internal CoreTick(string TagText, TOneCellValue CellValue, TRichString[] Args, ExcelFile Workbook, MouseHover Hover, PanoramaTile Tile, FlexCelReport FlxReport):
			base(TagText, CellValue, TValueType.ColumnWidth, Args, Workbook, Hover, Tile, FlxReport)
		{
		}

		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Payload)
		{
			if (Payload.Chunks != null)
			{
				switch (GetOperation(Row, Col, RowOffset, ColOffset))
				{
					case BsonChunkPool.Isunaligned:
						Payload.Chunks.SetColHidden(Col + 1 + ColOffset, false);
						break;

					case BsonChunkPool.EmptyStream:
						Payload.Chunks.SetColHidden(Col + 1 + ColOffset, true);
						break;

					case BsonChunkPool.DateOfBirthRow:
						CachedMergedRange ??= Payload.Chunks.CellMergedBounds(Row + 1, Col + 1);
						bool IsMerged = CachedMergedRange.ColCount > 1;

						GetMinMaxSize(Row, Col, RowOffset, ColOffset, out double MinWidth, out double MaxWidth);
						Payload.Chunks.MarkColForAutofit(Col + 1 + ColOffset, true,
								GetAutofitAdjustment(Row, Col, RowOffset, ColOffset),
								GetAutofitAdjustmentFixed(Row, Col, RowOffset, ColOffset),
								(int)Math.Round(MinWidth * 256), (int)Math.Round(MaxWidth * 256), IsMerged);

							if (Payload.TooFarBack != null
								&& Payload.TooFarBack.NormalMode == default(StdAdoDelegate))
								Payload.TooFarBack.NormalMode = StdAdoDelegate.RunCommand;

							break;


					default:
						Payload.Chunks.SetColWidth(Col + 1 + ColOffset, (int)Math.Round(GetFixedSize(Row, Col, RowOffset, ColOffset) * 256));
						break;
				}
			}
			base.PercentEncode(Row, Col, RowOffset, ColOffset, Payload);		}
	}
	#endregion ColThis
}
