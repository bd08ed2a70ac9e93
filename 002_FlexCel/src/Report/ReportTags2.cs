/*
 * Report tags that, when evaluated for a cell, record requests into the shared UpdateHelper before
 * deferring to the ReadIndexStats base: formatting, image sizing, placement, fitting and deletion,
 * and row, column or range deletion. The image tags parse their parameter text once in a static
 * Create method. Literal keywords and numbers become stored values, and anything else becomes
 * TOneCellValue expressions that are evaluated per cell. RowColSizeTag is the shared base for the
 * row height and column width tags. Its constructor splits up to five parameters into fixed values
 * or expressions, and its protected getters resolve the per-cell mode, size, adjustments and
 * limits.
 */
#pragma warning disable IDE0060, IDE1006, CA1822
using FlexCel.Core;
using FlexCel.Render;
using System;
using System.Globalization;

namespace FlexCel.Report
{
	#region Format, image and delete tags
	/// <summary>
	/// Applies one fixed ConfigGraph format through result.MaximumEx each time the tag is
	/// evaluated, when that target is present.
	/// </summary>
	internal class FormatCellTag : ReadIndexStats
	{
		internal ConfigGraph Format;

		internal FormatCellTag(string tagName, TOneCellValue value, ConfigGraph format) : base(tagName, TValueType.FormatCell, -1)
		{
			Format = format;
		}

		internal static FormatCellTag Create(string tagName, TOneCellValue value, ConfigGraph format)
		{
			return new FormatCellTag(tagName, value, format);
		}

		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)
		{
			if(result.MaximumEx != null) result.MaximumEx.ApplyWithAlpha(Format);		
			base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
	}

	/// <summary>
	/// Supplies an image size to result.ValueOf: either the values parsed at creation or, when the
	/// first parameter was not an integer, a first value taken from an expression evaluated for
	/// each cell.
	/// </summary>
	internal class ImgSizeTag : ReadIndexStats
	{
		private readonly TOneCellValue FirstExpression;
		internal OpenIdTextBox ImageSize;

		private ImgSizeTag(string tagName, TOneCellValue value, double firstValue, double secondValue, bool isAuto, TOneCellValue firstExpression) : base(tagName, TValueType.ImgSize, -1)
        {
			ImageSize = new OpenIdTextBox(firstValue, secondValue, isAuto);
			FirstExpression = firstExpression;
        }

		/// <summary>
		/// An empty or blank parameter list means automatic size with both values 0. Otherwise the
		/// parameters are split into two parts. The first is kept as an integer if it parses as
		/// one, and becomes an expression otherwise; the second is always converted to a double, so
		/// parts reading 50 and 0.5 store 50 and 0.5 with no expression.
		/// </summary>
		internal static ImgSizeTag Create(ExcelFile xls, SetterBinder binder, PullOperation pull, FlexCelReport report, TOneCellValue value, TRichString tagText, TRichString tagParams)
		{
			bool isAuto = false;
			TOneCellValue firstExpression = null;
			double firstValue = 0;
			double secondValue = 0;
            if (tagParams == null || tagParams.ToString().Trim().Length == 0)
				isAuto = true;
            else
            {
                TRichString[] parts = new TRichString[2];
				RecType.GetModule(tagText, tagParams, parts);
				int fixedValue;
				if (FlexCel.Core.Address.ImplicitGrant(parts[0].ToString(), out fixedValue))
					firstValue = fixedValue;
				else
                {
					int paramPos = -1;
					firstExpression = RecType.GetInterceptor(RecType.LengthIs60(xls, parts[0], ref paramPos), xls, binder, paramPos, pull, report);
				}

				// The second value is parsed with the invariant culture, like the row and column
				// tags, so the decimal separator does not depend on the machine running the report.
				secondValue = Convert.ToDouble(parts[1].ToString(), CultureInfo.InvariantCulture);
            }

			return new ImgSizeTag(tagText.ToString(), value, firstValue, secondValue, isAuto, firstExpression);
        }

		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)
		{
			// A fresh UpdateHelper keeps the expression's output apart from the tag's own result.
			// Its value is converted with the current culture, unlike the invariant parse of the
			// second value at creation.
			if (FirstExpression != null)
			{
				UpdateHelper expressionResult = new UpdateHelper();
				FirstExpression.AndTest(row, col, rowOffset, colOffset, expressionResult);
                // The other two constructor arguments come from the stored ImageSize, so only the
                // first value varies per cell.
                result.ValueOf = new OpenIdTextBox(Convert.ToInt32(expressionResult.FdReservedMask, CultureInfo.CurrentCulture), ImageSize.ToolName, ImageSize.ControlPoints);
			}
			else
				result.ValueOf = ImageSize;

            base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
	}

	/// <summary>
	/// Hands the same BuilderContext, built once from two alignment keywords and two offset
	/// expressions, to result.Assertion on every evaluation; the offset expressions are stored here
	/// unevaluated.
	/// </summary>
	internal class ImgPosTag : ReadIndexStats
	{
		internal BuilderContext ImagePos;
		private ImgPosTag(string tagName, TOneCellValue value, ChainForwarder rowAlign, MyThing colAlign, TOneCellValue rowOffsetExpression, TOneCellValue colOffsetExpression) :
			base(tagName, TValueType.ImgPos, -1)
		{
			ImagePos = new BuilderContext(rowAlign, colAlign, rowOffsetExpression, colOffsetExpression);
		}

		internal static ImgPosTag Create(ExcelFile xls, SetterBinder binder, PullOperation pull, FlexCelReport report, TOneCellValue value, TRichString tagText, TRichString tagParams)
		{
			ChainForwarder rowAlign = ChainForwarder.IconMargin;
			MyThing colAlign = MyThing.Basename;
			TOneCellValue rowOffsetExpression = null;
			TOneCellValue colOffsetExpression = null;

			TRichString[] parts = new TRichString[4];
			// ListTemplates fills up to four parts, and a part left null keeps its default, so a
			// tag giving only a row alignment keeps the default column alignment and has no
			// offsets.
			RecType.ListTemplates(tagText, tagParams, parts, true);
			if (parts[0] != null) rowAlign = GetRowAlign(parts[0].ToString());
			if (parts[1] != null) colAlign = GetColAlign(parts[1].ToString());

			int rowParamPos = -1;
        	int colParamPos = -1;
			if (parts[2] != null) rowOffsetExpression = RecType.GetInterceptor(RecType.LengthIs60(xls, parts[2], ref rowParamPos), xls, binder, rowParamPos, pull, report);
			if (parts[3] != null) colOffsetExpression = RecType.GetInterceptor(RecType.LengthIs60(xls, parts[3], ref colParamPos), xls, binder, colParamPos, pull, report);

			return new ImgPosTag(tagText.ToString(), value, rowAlign, colAlign, rowOffsetExpression, colOffsetExpression);
		}

		/// <summary>
		/// Matches case-insensitively against the top, center and bottom keywords without trimming,
		/// so text with surrounding spaces matches none of them. Null or blank text yields the
		/// default, and any other text raises ErrInvalidImgPosParameter naming the accepted
		/// keywords.
		/// </summary>
		private static ChainForwarder GetRowAlign(string text)
		{
			if (text == null || text.Trim().Length == 0) return ChainForwarder.IconMargin;
			if (string.Equals(text, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return ChainForwarder.BoundElement;
			if (string.Equals(text, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return ChainForwarder.DefinesDefault;
			if (string.Equals(text, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return ChainForwarder.Uimanager;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, text, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return ChainForwarder.IconMargin; //never executed.
		}

		/// <summary>
		/// Same rules as GetRowAlign, using the left, center and right keywords.
		/// </summary>
		private static MyThing GetColAlign(string text)
		{
			if (text == null || text.Trim().Length == 0) return MyThing.Basename;
			if (string.Equals(text, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return MyThing.ReadyHandler;
			if (string.Equals(text, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return MyThing.InnerList;
			if (string.Equals(text, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return MyThing.LogPath;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, text, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return MyThing.Basename; //never executed.
		}

		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)
		{
			result.Assertion = ImagePos;
			
			base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
	}

	/// <summary>
	/// Hands one GrandChild, holding row and column fit modes and two margin expressions, to
	/// result.TooFarBack on each evaluation.
	/// </summary>
	internal class ImgFitTag : ReadIndexStats
	{
		internal GrandChild ImageFit;

		private ImgFitTag(string tagName, TOneCellValue value, SetOperation rowFit, SetOperation colFit, TOneCellValue rowMarginExpression, TOneCellValue colMarginExpression) : 
			base(tagName, TValueType.ImgFit, -1)
		{
			ImageFit = new GrandChild(rowFit, colFit, rowMarginExpression, colMarginExpression);
		}

		internal static ImgFitTag Create(ExcelFile xls, SetterBinder binder, PullOperation pull, FlexCelReport report, TOneCellValue value, TRichString tagText, TRichString tagParams)
		{
			SetOperation rowFit = SetOperation.ThreadRandom;
			SetOperation colFit = SetOperation.ThreadRandom;
			TOneCellValue rowMarginExpression = null;
			TOneCellValue colMarginExpression = null;

			TRichString[] parts = new TRichString[4];
			// Parts are handled as in ImgPosTag: null parts keep ThreadRandom and no margin
			// expression.
			RecType.ListTemplates(tagText, tagParams, parts, true);
			if (parts[0] != null) rowFit = GetRowFit(parts[0].ToString());
			if (parts[1] != null) colFit = GetColFit(parts[1].ToString());

			int rowParamPos = -1;
			int colParamPos = -1;
			if (parts[2] != null) rowMarginExpression = RecType.GetInterceptor(RecType.LengthIs60(xls, parts[2], ref rowParamPos), xls, binder, rowParamPos, pull, report);
			if (parts[3] != null) colMarginExpression = RecType.GetInterceptor(RecType.LengthIs60(xls, parts[3], ref colParamPos), xls, binder, colParamPos, pull, report);

			return new ImgFitTag(tagText.ToString(), value, rowFit, colFit, rowMarginExpression, colMarginExpression);
		}

		/// <summary>
		/// StrInRow, StrDontGrow and StrDontShrink map to NotCapable, BadUri and AddBundles, the
		/// same values TryParseLimit gives the grow and shrink keywords. The error for any other
		/// text names only StrInRow.
		/// </summary>
		private static SetOperation GetRowFit(string text)
		{
			if (text == null || text.Trim().Length == 0) return SetOperation.ThreadRandom;
			if (string.Equals(text, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return SetOperation.NotCapable;
			if (string.Equals(text, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return SetOperation.BadUri;
			if (string.Equals(text, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return SetOperation.AddBundles;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, text, ReportTag.StrInRow);
			return SetOperation.ThreadRandom; //never executed.
		}

		/// <summary>
		/// Mirror of GetRowFit, with StrInCol in place of StrInRow.
		/// </summary>
		private static SetOperation GetColFit(string text)
		{
			if (text == null || text.Trim().Length == 0) return SetOperation.ThreadRandom;
			if (string.Equals(text, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return SetOperation.NotCapable;
			if (string.Equals(text, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return SetOperation.BadUri;
			if (string.Equals(text, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return SetOperation.AddBundles;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, text, ReportTag.StrInCol);
			return SetOperation.ThreadRandom; //never executed.
		}

		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)
		{
			result.TooFarBack = ImageFit;

			base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
	}
	
	/// <summary>
	/// Carries no parameters; evaluating it only sets result.OnProperty.
	/// </summary>
	internal class ImgDeleteTag : ReadIndexStats
	{
		internal ImgDeleteTag(string tagName, TOneCellValue value) :
			base(tagName, TValueType.ImgDelete, -1)
		{
		}
		
		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)
		{
			result.OnProperty = true;

			base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
	}

	internal class DeleteRowTag : ReadIndexStats
	{
		private readonly WriteMode RowRange;

		internal DeleteRowTag(string tagName, TOneCellValue value, WriteMode rowRange) : 
			base(tagName, TValueType.DeleteRow, -1)
		{
			RowRange = rowRange;
		}

        protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)
        {
            if (result.BlinkTimer != null)
            {
				// A new WriteMode is built on each evaluation: the 1-based current row goes first
				// and the 1-based column last, while SetType and Messaging come from the stored
				// RowRange. rowOffset and colOffset take no part, and checked raises
				// OverflowException if row or col is int.MaxValue.
				WriteMode newRange = new WriteMode(checked(row + 1), RowRange.SetType, RowRange.Messaging, checked(col + 1));
				result.BlinkTimer.OpenText(newRange);
            }

            base.ReadXmlString(row, col, rowOffset, colOffset, result);
        }
	}

	internal class DeleteColTag : ReadIndexStats
	{
		private readonly HostBuilder ColRange;

		internal DeleteColTag(string tagName, TOneCellValue value, HostBuilder colRange) :
			base(tagName, TValueType.DeleteCol, -1)
		{
			ColRange = colRange;
		}
		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)
		{
			if (result.BlinkTimer != null)
			{
				// Column counterpart of DeleteRowTag: the 1-based column goes first and the row
				// last, with TextBox and StartOver taken from ColRange.
				HostBuilder newRange = new HostBuilder(checked(col + 1), ColRange.TextBox, ColRange.StartOver, checked(row + 1));
				result.BlinkTimer.OpenText(newRange);
			}

			base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
	}

	internal class DeleteRangeTag : ReadIndexStats
	{
		internal PdbFileHeader Range;

		internal DeleteRangeTag(string tagName, TOneCellValue value, PdbFileHeader range) : 
			base(tagName, TValueType.DeleteRange, -1)
		{
			this.Range = range;
		}
		protected override void ReadXmlString(int row, int col, int rowOffset, int colOffset, UpdateHelper result)
		{
			if (result.BlinkTimer != null)
			{
				// Unlike the row and column tags, the stored range is passed as is, independent of
				// the current cell.
				result.BlinkTimer.OpenText(Range);
			}

			base.ReadXmlString(row, col, rowOffset, colOffset, result);
		}
	}
	#endregion

	#region Abstract Classes


	/// <summary>
	/// Each getter evaluates its ParamValues slot per cell when that slot holds an expression, and
	/// falls back to the matching constant field otherwise.
	/// </summary>
	internal abstract class RowColSizeTag : ReadIndexStats
	{
		/// <summary>
		/// Slot 0 holds a mode-or-size expression, 1 the adjustment, 2 the fixed adjustment, 3 the
		/// minimum and 4 the maximum.
		/// </summary>
		private readonly TOneCellValue[] ParamValues = new TOneCellValue[5];
		private readonly double FixedSize;
		private readonly double Adjustment;
		private readonly int AdjustmentFixed;
		private readonly double MinSize;
		private readonly double MaxSize;
		private readonly OpCodeNames Mode;

		/// <summary>
		/// Filled lazily by the subclasses on their first autofit evaluation and reused afterwards.
		/// </summary>
		protected TXlsCellRange MergedRange;

		/// <summary>
		/// tagParams needs at least five entries, because the autofit branch reads indexes 1 to 4
		/// and the other branch loops over all five. Show and hide modes store nothing else, so
		/// every size field stays 0.
		/// </summary>
		internal RowColSizeTag(string tagName, TOneCellValue value, TValueType valueType, TRichString[] tagParams, ExcelFile xls, SetterBinder binder, PullOperation pull, FlexCelReport report) :
			base(tagName, valueType, -1)
		{
			string modeText = FlexCel.Core.Logger.MakeResult(tagParams[0]).Trim();
			Mode = ParseMode(modeText); 
			switch (Mode)
			{
				case OpCodeNames.Visual:
					{
						string adjustmentText = FlexCel.Core.Logger.MakeResult(tagParams[1]).Trim();
						if (adjustmentText != null && adjustmentText.Length > 0 )
						{
							// Adjustment is given as a percentage, so 10 is stored as 0.1;
							// non-numeric text becomes an expression in slot 1.
							if (FlexCel.Core.Address.AsNumberValue(adjustmentText, CultureInfo.InvariantCulture, out double d))
								Adjustment = d / 100;
							else
                            {
								Adjustment = 0;
								int a = -1;
								ParamValues[1] = RecType.GetInterceptor(RecType.LengthIs60(xls, adjustmentText, ref a), xls, binder, a, pull, report);
							}
						}
						else
							Adjustment = 0;

						string adjustmentFixedText = FlexCel.Core.Logger.MakeResult(tagParams[2]).Trim();
						if (adjustmentFixedText != null && adjustmentFixedText.Length > 0)
						{
							// Convert.ToInt32 rounds to the nearest integer with ties to even, so
							// 2.5 gives 2 and 3.5 gives 4.
							if (FlexCel.Core.Address.AsNumberValue(adjustmentFixedText, CultureInfo.InvariantCulture, out double d))
								AdjustmentFixed = Convert.ToInt32(d);
							else
                            {
								int b = -1;
								AdjustmentFixed = 0;
								ParamValues[2] = RecType.GetInterceptor(RecType.LengthIs60(xls, adjustmentFixedText, ref b), xls, binder, b, pull, report);
							}
                        }
                        else
							AdjustmentFixed = 0;

						ReadMinMax(tagParams, out MinSize, out MaxSize, ParamValues, xls, binder, pull, report);
						break;
                    }
				// Label4 is whatever ParseMode does not recognise as show, hide or autofit. A
				// number such as 15 becomes FixedSize; other text turns every non-null parameter
				// into an expression, so slot 0 then decides mode and size per cell.
				case OpCodeNames.Label4:
					if (FlexCel.Core.Address.AsNumberValue(modeText, CultureInfo.InvariantCulture, out double d1))
					{
						FixedSize = d1;
					}
					else
                    {
						// A null first parameter raises ErrInvalidRowColParameters listing the
						// show, hide and autofit keywords.
						if (tagParams[0] == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);

						for (int i = 0; i < ParamValues.Length; i++)
						{
							if (tagParams[i] != null)
							{
								int a = -1;
								ParamValues[i] = RecType.GetInterceptor(RecType.LengthIs60(xls, tagParams[i].ToString().Trim(), ref a), xls, binder, a, pull, report);
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Parameters 3 and 4 are the minimum and maximum, and both bounds start at 0. Each one
		/// TryParseLimit accepts is applied at once; each it rejects becomes an expression in slot
		/// 3 or 4 for GetMinMax to resolve per cell.
		/// </summary>
		private static void ReadMinMax(TRichString[] tagParams, out double minSize, out double maxSize, TOneCellValue[] paramValues, ExcelFile xls, SetterBinder binder, PullOperation pull, FlexCelReport report)
		{
			minSize = 0;
			maxSize = 0;

			for (int i = 0; i < 2; i++)
			{
				if (!TryParseLimit(FlexCel.Core.Logger.MakeResult(tagParams[3 + i]).Trim(), out double d, out SetOperation k))
				{
					int a = -1;
					paramValues[i + 3] = RecType.GetInterceptor(RecType.LengthIs60(xls, tagParams[3 + i], ref a), xls, binder, a, pull, report);
				}
				else
					ApplyLimit(ref minSize, ref maxSize, i, d, k);
            }
		}

		/// <summary>
		/// Returns true for the don't-shrink and don't-grow keywords, for null or empty text (size
		/// 0) and for numbers, and false only for other non-empty text. limit stays NotCapable
		/// unless a keyword matched case-insensitively.
		/// </summary>
		private static bool TryParseLimit(string text, out double size, out SetOperation limit)
		{
			size = 0;
			limit = SetOperation.NotCapable;
			if (string.Equals(text, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) limit = SetOperation.AddBundles;
			else if (string.Equals(text, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) limit = SetOperation.BadUri;
			else
            {
				if (text != null && text.Length > 0)
				{
					if (FlexCel.Core.Address.AsNumberValue(text, CultureInfo.InvariantCulture, out double d))
						size = d;
					else
						return false;
				}
			}
			return true;
		}


		/// <summary>
		/// With an expression in slot 0, the mode is re-parsed from its per-cell value. A value of
		/// 18 yields Label4, and GetSize then evaluates the same expression again to get the size.
		/// </summary>
		protected OpCodeNames GetMode(int row, int col, int rowOffset, int colOffset)
		{
			if (ParamValues[0] != null)
			{
				UpdateHelper valueResult = new UpdateHelper();
				ParamValues[0].AndTest(row, col, rowOffset, colOffset, valueResult);
				return ParseMode(FlexCel.Core.Logger.MakeResult(valueResult.FdReservedMask));
			}

			return Mode;
		}

		private static OpCodeNames ParseMode(string text)
		{
			if (string.Equals(text, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return OpCodeNames.NoCheckpoints;
			if (string.Equals(text, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return OpCodeNames.BindingType;
			if (string.Equals(text, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase)) return OpCodeNames.Visual;
			return OpCodeNames.Label4;
		}

		/// <summary>
		/// Starts from the constructor's bounds and lets each expression override its own bound. A
		/// null result sets that bound to 0, and text TryParseLimit rejects raises
		/// ErrInvalidRowColParameters4.
		/// </summary>
		protected void GetMinMax(int row, int col, int rowOffset, int colOffset, out double minSize, out double maxSize)
		{
			minSize = MinSize;
			maxSize = MaxSize;
			for (int i = 0; i < 2; i++)
			{
				if (ParamValues[i + 3] != null)
				{
					UpdateHelper valueResult = new UpdateHelper();
					ParamValues[i + 3].AndTest(row, col, rowOffset, colOffset, valueResult);
					if (valueResult.FdReservedMask == null)
						SetLimit(0, i, ref minSize, ref maxSize);
					else
					{
						if (!TryParseLimit(valueResult.FdReservedMask.ToString().Trim(), out double d, out SetOperation k))
							FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, valueResult.FdReservedMask, ReportTag.StrDontShrink, ReportTag.StrDontGrow);

						ApplyLimit(ref minSize, ref maxSize, i, d, k);
					}
				}
			}
        }

		/// <summary>
		/// A keyword acts on its own bound whichever index it came from: don't-shrink sets minSize
		/// to -1 and don't-grow sets maxSize to -1, even when given in the maximum slot. A plain
		/// size of 0 leaves both bounds unchanged; any other size goes to the bound chosen by
		/// index.
		/// </summary>
		private static void ApplyLimit(ref double minSize, ref double maxSize, int index, double size, SetOperation limit)
		{
			switch (limit)
			{
				case SetOperation.AddBundles:
					minSize = -1;
					break;
				case SetOperation.BadUri:
					maxSize = -1;
					break;
				default:
					if (size != 0)
						SetLimit(size, index, ref minSize, ref maxSize);
					break;
			}
		}

		/// <summary>
		/// Index 0 is the minimum and 1 the maximum; any other index raises ErrInternal.
		/// </summary>
		private static void SetLimit(double size, int index, ref double minSize, ref double maxSize)
		{
			switch (index)
			{
				case 0:
					minSize = size;
					break;
				case 1:
					maxSize = size;
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// A null expression result gives 0, a number is returned as is, and other text raises
		/// ErrInvalidRowColParameters. Without an expression, FixedSize is returned, which is 0
		/// unless the mode text was numeric.
		/// </summary>
		protected double GetSize(int row, int col, int rowOffset, int colOffset)
		{
			if (ParamValues[0] != null)
			{
				UpdateHelper valueResult = new UpdateHelper();
				ParamValues[0].AndTest(row, col, rowOffset, colOffset, valueResult);
				if (valueResult.FdReservedMask == null) return 0;
				if (FlexCel.Core.Address.AsNumberValue(valueResult.FdReservedMask.ToString(), CultureInfo.InvariantCulture, out double d))
				{
					return d;
				}
				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, valueResult.FdReservedMask.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
			}
			return FixedSize;
		}

		/// <summary>
		/// Per-cell counterpart of the constructor's parsing: null or blank gives 0, 25 gives 0.25,
		/// and non-numeric text raises ErrInvalidRowColParameters2.
		/// </summary>
		protected double GetAdjustment(int row, int col, int rowOffset, int colOffset)
		{
			if (ParamValues[1] != null)
			{
				UpdateHelper valueResult = new UpdateHelper();
				ParamValues[1].AndTest(row, col, rowOffset, colOffset, valueResult);
				if (valueResult.FdReservedMask == null) return 0;
				string adjustmentText = valueResult.FdReservedMask.ToString().Trim();
				if (adjustmentText != null && adjustmentText.Length > 0)
				{
					if (FlexCel.Core.Address.AsNumberValue(adjustmentText, CultureInfo.InvariantCulture, out double d))
					{
						return d / 100;
					}
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, adjustmentText);
				}
				else
					return 0;
			}
			return Adjustment;
		}

		/// <summary>
		/// Same pattern for the fixed adjustment, rounded with Convert.ToInt32; non-numeric text
		/// raises ErrInvalidRowColParameters3.
		/// </summary>
		protected int GetAdjustmentFixed(int row, int col, int rowOffset, int colOffset)
		{
			if (ParamValues[2] != null)
			{
				UpdateHelper valueResult = new UpdateHelper();
				ParamValues[2].AndTest(row, col, rowOffset, colOffset, valueResult);
				if (valueResult.FdReservedMask == null) return 0;
				string adjustmentFixedText = valueResult.FdReservedMask.ToString().Trim();
				if (adjustmentFixedText != null && adjustmentFixedText.Length > 0)
				{
					if (FlexCel.Core.Address.AsNumberValue(adjustmentFixedText, CultureInfo.InvariantCulture, out double d))
					{
						return Convert.ToInt32(d);
					}
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, adjustmentFixedText);
				}
				else
					return 0;
			}

			return AdjustmentFixed;
		}

		/// <summary>
		/// The base is disposed first, and the expressions held in ParamValues are disposed only
		/// when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				for (int i = 0; i < ParamValues.Length; i++)
				{
					if (ParamValues[i] != null) ParamValues[i].Dispose();
				}
			}
		}
	}



	
	#endregion
}
