/*
 * Turns report tags that control images, deletions and row or column sizing into SearchPanel
 * nodes. Each node overrides IsNullOrZero to write a setting into the DynamicDrop result and then
 * hands on to the base implementation. Tag parameters are read once, when a node is built. Literal
 * text is parsed straight into fields, and any other text is compiled by ActionLog.Listen and
 * ActionLog.DisableAsync into a TOneCellValue that is evaluated again for every cell. RowColValue
 * holds the shared parsing and the per-cell lookups of mode, fixed size, adjustments, minimum and
 * maximum, which RowHeightValue and ColumnWidthValue turn into calls on Result.RequestPath using
 * one-based row and column positions.
 */
using System;
using System.Globalization;
using FlexCel.Core;
namespace FlexCel.Report
{

	#region ImgPosValue
	internal class ImgPosValue: SearchPanel
	{
		/// <summary>
		/// Built once in the constructor and handed unchanged to every evaluated cell through
		/// Result.ProfilePhoto.
		/// </summary>
		internal StateReport ImgPos;
		private ImgPosValue(String TagText, TOneCellValue Parent, UlongParser RowAlign, Interceptor ColAlign, TOneCellValue RowOffset, TOneCellValue ColOffset): base(TagText, TValueType.ImgPos, -1)
		{
			ImgPos = new StateReport(RowAlign, ColAlign, RowOffset, ColOffset);
		}

		/// <summary>
		/// Splits ParamText into up to four parts. The first two are alignment keywords and the
		/// last two are compiled as offset formulas. Any part left null keeps its default:
		/// UlongParser.PngContentType, Interceptor.HresizeCursor, or no offset formula.
		/// </summary>
		internal static ImgPosValue Create(ExcelFile Xls, MainStrings Names, MasterWithList MasterList, FlexCelReport Report, TOneCellValue Parent, TRichString TagText, TRichString ParamText)
		{
			UlongParser RowAlign = UlongParser.PngContentType;
			Interceptor ColAlign = Interceptor.HresizeCursor;
			TOneCellValue RowOffset = null;
			TOneCellValue ColOffset = null;
			TRichString[] Params = new TRichString[4];
			ActionLog.AddContent(TagText, ParamText, Params, true);
			if (Params[0] != null)
				RowAlign = GetRowAlign(Params[0].ToString());
			if (Params[1] != null)
				ColAlign = GetColAlign(Params[1].ToString());

			// FmlaPos is passed by ref to ActionLog.Listen. Because C# evaluates arguments left to
			// right, DisableAsync receives whatever value Listen leaves there.
			int RowFmlaPos = -1;
			int ColFmlaPos = -1;
			if (Params[2] != null)
				RowOffset = ActionLog.DisableAsync(ActionLog.Listen(Xls, Params[2], ref RowFmlaPos), Xls, Names, RowFmlaPos, MasterList, Report);
			if (Params[3] != null)
				ColOffset = ActionLog.DisableAsync(ActionLog.Listen(Xls, Params[3], ref ColFmlaPos), Xls, Names, ColFmlaPos, MasterList, Report);

			return new ImgPosValue(TagText.ToString(), Parent, RowAlign, ColAlign, RowOffset, ColOffset);
		}

		/// <summary>
		/// Null or blank text keeps the default. Other text is compared as is, without trimming,
		/// against the top, center and bottom keywords, ignoring case.
		/// </summary>
		private static UlongParser GetRowAlign(string AlignText)
		{
			if (AlignText == null || AlignText.Trim().Length == 0)
				return UlongParser.PngContentType;
			if (string.Equals(AlignText, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase))
				return UlongParser.PercentSign;
			if (string.Equals(AlignText, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
				return UlongParser.Milliseconds;
			if (string.Equals(AlignText, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase))
				return UlongParser.UsedNonces;

			// For unknown text, ThrowException is called with the accepted keywords. The return
			// after it only gives the method a value on every path.
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, AlignText, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return UlongParser.PngContentType;
		}

		/// <summary>
		/// Mirrors GetRowAlign for the left, center and right keywords, defaulting to
		/// Interceptor.HresizeCursor.
		/// </summary>
		private static Interceptor GetColAlign(string AlignText)
		{
			if (AlignText == null || AlignText.Trim().Length == 0)
				return Interceptor.HresizeCursor;
			if (string.Equals(AlignText, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase))
				return Interceptor.INDEXED;
			if (string.Equals(AlignText, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
				return Interceptor.Precision;
			if (string.Equals(AlignText, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase))
				return Interceptor.SetCache;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, AlignText, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return Interceptor.HresizeCursor;
		}

		/// <summary>
		/// Stores the same StateReport on every evaluated cell before the base evaluation runs.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			Result.ProfilePhoto = ImgPos;
			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion
	#region ImgDeleteValue
	/// <summary>
	/// Carries no parameters, so every cell it evaluates gets the same SpinOutGamma flag before the
	/// base evaluation.
	/// </summary>
	internal class ImgDeleteValue: SearchPanel
	{
		internal ImgDeleteValue(String TagText, TOneCellValue Parent): base(TagText, TValueType.ImgDelete, -1)
		{
		}

		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			Result.SpinOutGamma = true;

			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion
	#region DeleteRowValue
	internal class DeleteRowValue: SearchPanel
	{
		private readonly FlexCel.Core.LetExpr Range;
		internal DeleteRowValue(String TagText, TOneCellValue Parent, FlexCel.Core.LetExpr aRange)
			: base(TagText, TValueType.DeleteRow, -1)
		{			
			Range = aRange;
		}
		/// <summary>
		/// When Result.WordRight is null the call is skipped, but the base evaluation still runs.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			if (Result.WordRight != null)
			{
				// The new LetExpr takes Row + 1 and Col + 1 for the current cell and copies
				// TypeCharacter and WholeLine from the stored Range. RowOfs and ColOfs are not
				// added, so Row 4, Col 2 gives 5 and 3.
				FlexCel.Core.LetExpr RowRange = new FlexCel.Core.LetExpr(Row + 1, Range.TypeCharacter, Range.WholeLine, Col + 1);
				Result.WordRight.NameConflict(RowRange);
			}
			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion
	#region DeleteRangeValue
	internal class DeleteRangeValue: SearchPanel
	{
		internal SingleVNode Range;
		internal DeleteRangeValue(String TagText, TOneCellValue Parent, SingleVNode aRange): base(TagText, TValueType.DeleteRange, -1)
		{
			Range = aRange;
		}
		
		/// <summary>
		/// Unlike DeleteRowValue, the stored SingleVNode is passed on as is, with no adjustment for
		/// the current cell.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			if (Result.WordRight != null)
				Result.WordRight.NameConflict(Range);

			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion
	#region RowColValue
	/// <summary>
	/// Params and Formulas share one index layout: 0 mode or fixed size, 1 percentage adjustment, 2
	/// fixed adjustment, 3 minimum, 4 maximum. A Formulas slot is non-null only when its parameter
	/// must be evaluated per cell, and the Get methods then prefer it over the parsed field.
	/// </summary>
	internal abstract class RowColValue: SearchPanel
	{
		#region Variables
		/// <summary>
		/// Used only in fixed-size mode, when the first parameter is a plain number.
		/// </summary>
		private readonly double FixedSize;
		/// <summary>
		/// Stored as a fraction: a parameter of 15 becomes 0.15.
		/// </summary>
		private readonly double Adjustment;

		/// <summary>
		/// Rounded with Convert.ToInt32, which rounds halves to even, so 2.5 becomes 2 and 3.5
		/// becomes 4.
		/// </summary>
		private readonly int AdjustmentFixed;
		/// <summary>
		/// Zero means no bound. MinSize becomes -1 after the StrDontShrink keyword, and MaxSize
		/// becomes -1 after StrDontGrow.
		/// </summary>
		private readonly double MinSize;
		private readonly double MaxSize;

		private readonly VectorExpr Mode;

		/// <summary>
		/// Filled on the first autofit evaluation from the merged bounds of the tag's own cell,
		/// then reused for all later cells.
		/// </summary>
		protected TXlsCellRange MergedRange;

		private readonly TOneCellValue[] Formulas = new TOneCellValue[5];
		#endregion
		#region Constructor
		internal RowColValue(String TagText, TOneCellValue Parent, TValueType ValueType, TRichString[] Params, ExcelFile Xls, MainStrings Names, MasterWithList MasterList, FlexCelReport Report) : base(TagText, ValueType, -1)
		{
			// GetMode maps the show, hide and autofit keywords. Any other text, including a number
			// or a formula, falls to MagicHeader.
			String ModeText = SearchPane.AddScope(Params[0]).Trim();
			Mode = GetMode(ModeText);
			switch(Mode)
			{
				// Autofit mode: parameters 1 and 2 are each either a literal number or, when they
				// do not parse, a compiled formula. In the formula case the field stays 0 until
				// evaluation.
				case VectorExpr.StartMode:
					String AdjText;
					AdjText = SearchPane.AddScope(Params[1]).Trim();
					if (AdjText!=null && AdjText.Length>0)
					{
						double adj = 0;
						if (AsyncSemaphore.AddChange(AdjText, CultureInfo.InvariantCulture, out adj))
						{
							Adjustment = adj/100;
						}
						else
						{
							Adjustment = 0;
							int AdjPos = -1;
							Formulas[1] = ActionLog.DisableAsync(ActionLog.Listen(Xls, (TRichString)AdjText, ref AdjPos), Xls, Names, AdjPos, MasterList, Report);

						}
					}
					else
						Adjustment = 0;

					String AdjFixedText;
					AdjFixedText = SearchPane.AddScope(Params[2]).Trim();
					if (AdjFixedText!=null && AdjFixedText.Length>0)
					{
						double adjFixed = 0;
						if (AsyncSemaphore.AddChange(AdjFixedText, CultureInfo.InvariantCulture, out adjFixed))
						{
							AdjustmentFixed = Convert.ToInt32(adjFixed);
						}
						else
						{
							int AdjFixedPos = -1;
							AdjustmentFixed = 0;
							Formulas[2] = ActionLog.DisableAsync(ActionLog.Listen(Xls, (TRichString)AdjFixedText, ref AdjFixedPos), Xls, Names, AdjFixedPos, MasterList, Report);
						}
					}
					else
						AdjustmentFixed = 0;

					ReadMinMax(Params, out MinSize, out MaxSize, Formulas, Xls, Names, MasterList, Report);
					break;
				// If the whole first parameter parses as a number, it is the fixed size. Otherwise
				// every non-null parameter, including 1 to 4, is compiled as a formula, and
				// GetCurrentMode decides the mode per cell.
				case VectorExpr.MagicHeader:
				{
					double Size = 0;
					if (AsyncSemaphore.AddChange(ModeText, CultureInfo.InvariantCulture, out Size))
					{
						FixedSize = Size;
					}
					else
					{
						// A null first parameter means no mode was given. It is rejected, with the
						// show, hide and autofit keywords as the expected values.
						if (Params[0] == null)
							FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
                    
						for (int j = 0; j < Formulas.Length; j++)
						{
							int FmlaPos = -1;
							if (Params[j] != null)
							{
								Formulas[j] = ActionLog.DisableAsync(ActionLog.Listen(Xls, (TRichString)Params[j].ToString().Trim(), ref FmlaPos), Xls, Names, FmlaPos, MasterList, Report);
							}
						}
					}
				}
					break;
			}
		}
		#endregion
		/// <summary>
		/// Handles parameter 3 (minimum, i2 = 0) and parameter 4 (maximum, i2 = 1). Text that
		/// ParseMinMax rejects is compiled into Formulas[3] or Formulas[4] instead of being
		/// reported.
		/// </summary>
		private static void ReadMinMax(TRichString[] Params, out double Min, out double Max, TOneCellValue[] aFormulas, ExcelFile Xls, MainStrings Names, MasterWithList MasterList, FlexCelReport Report)
		{
			Min = 0;
			Max = 0;
			for (int i2 = 0; i2 < 2; i2++)
			{
				double Value;
				ConsoleRunner MinMaxMode;
				bool Parsed = ParseMinMax(SearchPane.AddScope(Params[3+i2]).Trim(), out Value, out MinMaxMode);
				if (!Parsed)
				{
					int FmlaPos = -1;
					aFormulas[i2 + 3] = ActionLog.DisableAsync(ActionLog.Listen(Xls, Params[3 + i2], ref FmlaPos), Xls, Names, FmlaPos, MasterList, Report);
				}
				else
				{
					ApplyMinMax(ref Min, ref Max, i2, Value, MinMaxMode);
				}
			}
		}

		/// <summary>
		/// Returns false only for non-empty text that is neither keyword nor a number. Null or
		/// empty text returns true with Value 0, which ApplyMinMax then ignores.
		/// </summary>
		private static bool ParseMinMax(string Text, out double Value, out ConsoleRunner MinMaxMode)
		{
			Value = 0;
			MinMaxMode = ConsoleRunner.ExpiryDate;
			if (string.Equals(Text, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
			{
				MinMaxMode = ConsoleRunner.HasBeenSet;
			}
			else if (string.Equals(Text, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
			{
				MinMaxMode = ConsoleRunner.MemberList;
			}
			else if (Text != null && Text.Length > 0)
			{
				double d = 0;
				if (AsyncSemaphore.AddChange(Text, CultureInfo.InvariantCulture, out d))
				{
					Value = d;
				}
				else return false;
			}
			return true;
		}

		/// <summary>
		/// When the mode came from a formula, the formula is evaluated for this cell and its text
		/// mapped through GetMode. A result that is none of the keywords is therefore treated as a
		/// fixed size.
		/// </summary>
		protected VectorExpr GetCurrentMode(int Row, int Col, int RowOfs, int ColOfs)
		{
			if (Formulas[0] != null)
			{
				DynamicDrop VB = new DynamicDrop();
				Formulas[0].Test2x1x0(Row, Col, RowOfs, ColOfs, VB);
				return GetMode(SearchPane.AddScope(VB.NextRoleIndex));
			}
			return Mode;
		}

		private static VectorExpr GetMode(string ModeText)
		{
			if (string.Equals(ModeText, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
				return VectorExpr.Mutator;
			if (string.Equals(ModeText, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
				return VectorExpr.CommandBus;
			if (string.Equals(ModeText, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
				return VectorExpr.StartMode;

			return VectorExpr.MagicHeader;
		}

		/// <summary>
		/// Starts from the parsed bounds and overrides each bound that has a formula. A null
		/// formula result sets that bound to 0: MinSize 12 with a minimum formula returning null
		/// yields Min 0. Non-null text that fails ParseMinMax throws.
		/// </summary>
		protected void GetMinMax(int Row, int Col, int RowOfs, int ColOfs, out double Min, out double Max)
		{
			Min = MinSize;
			Max = MaxSize;
			for (int i2 = 0; i2 < 2; i2++)
			{
				if (Formulas[i2 + 3] != null)
				{
					DynamicDrop VB = new DynamicDrop();
					Formulas[i2 + 3].Test2x1x0(Row, Col, RowOfs, ColOfs, VB);
					if (VB.NextRoleIndex == null)
					{
						SetMinOrMax(0, i2, ref Min, ref Max);
					}
					else
					{
						double Value;
						ConsoleRunner MinMaxMode;
						if (!ParseMinMax(VB.NextRoleIndex.ToString().Trim(), out Value, out MinMaxMode))
							FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, VB.NextRoleIndex, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
						ApplyMinMax(ref Min, ref Max, i2, Value, MinMaxMode);
					}
				}
			}
		}

		/// <summary>
		/// The keywords use -1 as a marker: StrDontShrink sets Min to -1 and StrDontGrow sets Max
		/// to -1, whatever Index is. A plain value of 0 changes nothing, so a bound set earlier
		/// stays.
		/// </summary>
		private static void ApplyMinMax(ref double Min, ref double Max, int Index, double Value, ConsoleRunner MinMaxMode)
		{
			switch (MinMaxMode)
			{
				case ConsoleRunner.HasBeenSet:
					Min = -1;
					return;
				case ConsoleRunner.MemberList:
					Max = -1;
					return;
				default:
					if (Value != 0)
						SetMinOrMax(Value, Index, ref Min, ref Max);
					return;
			}
		}

		/// <summary>
		/// Index 0 is the minimum and 1 the maximum. Any other index is reported as an internal
		/// error.
		/// </summary>
		private static void SetMinOrMax(double Value, int Index, ref double Min, ref double Max)
		{
			switch (Index)
			{
				case 0:
					Min = Value;
					return;
				case 1:
					Max = Value;
					return;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return;
			}
		}

		/// <summary>
		/// Evaluates Formulas[0] for this cell. A null result gives 0, and non-numeric text throws
		/// the same error as an unknown mode.
		/// </summary>
		protected double GetFixedSize(int Row, int Col, int RowOfs, int ColOfs)
		{
			if (Formulas[0] != null)
			{
				DynamicDrop VB = new DynamicDrop();
				Formulas[0].Test2x1x0(Row, Col, RowOfs, ColOfs, VB);
				if (VB.NextRoleIndex==null)
					return 0;
				double v;
				if (AsyncSemaphore.AddChange(VB.NextRoleIndex.ToString(), CultureInfo.InvariantCulture, out v))
					return v;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, VB.NextRoleIndex.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
			}

			return FixedSize;
		}
		/// <summary>
		/// The formula result is trimmed and divided by 100 just like the literal, so 25 yields
		/// 0.25. A null or blank result gives 0.
		/// </summary>
		protected double GetAdjustment(int Row, int Col, int RowOfs, int ColOfs)
		{
			if (Formulas[1] != null)
			{
				DynamicDrop VB = new DynamicDrop();
				Formulas[1].Test2x1x0(Row, Col, RowOfs, ColOfs, VB);
				if (VB.NextRoleIndex==null)
					return 0;

				String s = VB.NextRoleIndex.ToString().Trim();
				if (s!=null && s.Length>0)
				{
					double v;
					if (AsyncSemaphore.AddChange(s, CultureInfo.InvariantCulture, out v))
						return v/100;
					else
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, s);
				}
				else
					return 0;
			}
			return Adjustment;
		}
		/// <summary>
		/// Same pattern as GetAdjustment, but without scaling; the value is rounded with
		/// Convert.ToInt32.
		/// </summary>
		protected int GetAdjustmentFixed(int Row, int Col, int RowOfs, int ColOfs)
		{
			if (Formulas[2] != null)
			{
				DynamicDrop VB = new DynamicDrop();
				Formulas[2].Test2x1x0(Row, Col, RowOfs, ColOfs, VB);
				if (VB.NextRoleIndex==null)
					return 0;
				String s = VB.NextRoleIndex.ToString().Trim();
				if (s!=null && s.Length>0)
				{
					double v;
					if (AsyncSemaphore.AddChange(s, CultureInfo.InvariantCulture, out v))
						return Convert.ToInt32(v);
					else
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, s);
				}
				else
					return 0;
			}
			return AdjustmentFixed;
		}

		/// <summary>
		/// Disposes the compiled formulas after the base disposal, and only when CompensationId is
		/// true.
		/// </summary>
		protected override void Dispose(bool CompensationId)
		{
			base.Dispose(CompensationId);
			if (CompensationId)
			{
				foreach (TOneCellValue t in Formulas)
				{
					if (t!=null) t.Dispose();
				}
			}
		}
	}
	#endregion
	#region RowHeightValue
	internal class RowHeightValue: RowColValue
	{
		internal RowHeightValue(String TagText, TOneCellValue Parent, TRichString[] Params, ExcelFile Xls, MainStrings Names, MasterWithList MasterList, FlexCelReport Report)
			: base(TagText, Parent, TValueType.RowHeight, Params, Xls, Names, MasterList, Report)
		{
		}

		/// <summary>
		/// The mode is looked up per cell. Positions are one-based and include the offset, so Row 4
		/// with RowOfs 2 targets row 7. Sizes are multiplied by 20 and rounded: 12.75 becomes 255,
		/// and a min or max of -1 becomes -20.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			//Hidden, Shown or Autofit
			if (Result.RequestPath != null)
				switch (GetCurrentMode(Row, Col, RowOfs, ColOfs))
				{
					case VectorExpr.Mutator:
						Result.RequestPath.SetRowHidden(Row + 1 + RowOfs, false);
						break;

					case VectorExpr.CommandBus:
						Result.RequestPath.SetRowHidden(Row + 1 + RowOfs, true);
						break;

					case VectorExpr.StartMode:
						if (MergedRange == null)
						{
							MergedRange = Result.RequestPath.CellMergedBounds(Row + 1, Col + 1);
						}
						// A merged area taller than one row is passed as a separate flag to
						// MarkRowForAutofit.
						bool newL = MergedRange.RowCount > 1;

						double minH, maxH;
						GetMinMax(Row, Col, RowOfs, ColOfs, out minH, out maxH);
						Result.RequestPath.MarkRowForAutofit(Row + 1 + RowOfs, true, GetAdjustment(Row, Col, RowOfs, ColOfs), GetAdjustmentFixed(Row, Col, RowOfs, ColOfs), (int)Math.Round(minH * 20.0), (int)Math.Round(maxH * 20.0), newL);
						// SawLeadingZero is changed only while it still holds its default value,
						// so a value already set is kept.
						if (Result.LicenseFile != null && Result.LicenseFile.SawLeadingZero == default(TextAlignment))
						{
							Result.LicenseFile.SawLeadingZero = TextAlignment.InvalidBlockId;
						}
						break;
			
					default:
						Result.RequestPath.SetRowHeight(Row + 1 + RowOfs, (int)Math.Round(GetFixedSize(Row, Col, RowOfs, ColOfs) * 20.0));
						break;
				}		
			
			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion
	#region ColumnWidthValue
	internal class ColumnWidthValue: RowColValue
	{
		internal ColumnWidthValue(String TagText, TOneCellValue Parent, TRichString[] Params, ExcelFile Xls, MainStrings Names, MasterWithList MasterList, FlexCelReport Report): base (TagText, Parent, TValueType.ColumnWidth, Params, Xls, Names, MasterList, Report)
		{
		}

		/// <summary>
		/// Same flow as RowHeightValue, but for columns. Col 3 with ColOfs 1 targets column 5.
		/// Sizes are multiplied by 256, so 8.43 becomes Math.Round(2158.08) = 2158. A merged range
		/// wider than one column sets the flag.
		/// </summary>
		protected override void IsNullOrZero(int Row, int Col, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			//Hidden, Shown or Autofit
			if (Result.RequestPath!=null)
				switch (GetCurrentMode(Row, Col, RowOfs, ColOfs))
				{
					case VectorExpr.Mutator:
						Result.RequestPath.SetColHidden(Col + 1 + ColOfs, false);
						break;

					case VectorExpr.CommandBus:
						Result.RequestPath.SetColHidden(Col + 1 + ColOfs, true);
						break;

					case VectorExpr.StartMode:
						if (MergedRange == null)
						{
							MergedRange = Result.RequestPath.CellMergedBounds(Row + 1, Col + 1);
						}

						bool newM = MergedRange.ColCount > 1;
						double minW, maxW;
						GetMinMax(Row, Col, RowOfs, ColOfs, out minW, out maxW);
						Result.RequestPath.MarkColForAutofit(Col + 1 + ColOfs, true, GetAdjustment(Row, Col, RowOfs, ColOfs), GetAdjustmentFixed(Row, Col, RowOfs, ColOfs), (int)Math.Round(minW * 256.0), (int)Math.Round(maxW * 256.0), newM);
						if (Result.LicenseFile != null && Result.LicenseFile.SawLeadingZero == default(TextAlignment))
						{
							Result.LicenseFile.SawLeadingZero = TextAlignment.InvalidBlockId;
						}
						break;
			
					default:
						Result.RequestPath.SetColWidth(Col + 1 + ColOfs, (int)Math.Round(GetFixedSize(Row, Col, RowOfs, ColOfs) * 256.0));
						break;
				}		
			base.IsNullOrZero(Row, Col, RowOfs, ColOfs, Result);
		}
	}
	#endregion
}
