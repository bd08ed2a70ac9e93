/*
 * Converts chart titles and legends between the general chart model (TDataLabel, TChartLegend,
 * TChartTextOptions) and the xlsx-side objects stored on this chart, and reads trendlines back
 * out. SetTitle goes through AddNewJoin, which rebuilds the title from the label's text, deleted
 * flag, frame, manual layout and overlap flag. ResolveDbPath picks between a formula reference and
 * rich text, and TestStringCtor and ConvertBlock turn text options into body properties and
 * first-paragraph formatting. GetChartLegend and SetChartLegend do the same mapping in both
 * directions for the legend, with SetDetails supplying default layout modes when they are missing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FlexCel.XlsAdapter;
using FlexCel.Core;
using FlexCel.Report;
using System.Runtime;

namespace FlexCel.XlsAdapter
{
	public partial class XlsxChart : XlsBaseChart
    {
        /// <summary>
        /// Justified and JustLow both map to justify, and any value not listed here falls back to
        /// left.
        /// </summary>
        private static THFlxAlignment ToSpeakString(TDrawingAlignment causeId)
        {
            switch (causeId)
            {
                case TDrawingAlignment.Left:
                    return THFlxAlignment.left;
                case TDrawingAlignment.Center:
                    return THFlxAlignment.center;
                case TDrawingAlignment.Right:
                    return THFlxAlignment.right;
                case TDrawingAlignment.Justified:
                    return THFlxAlignment.justify;
                case TDrawingAlignment.Distributed:
                    return THFlxAlignment.distributed;
                case TDrawingAlignment.JustLow:
                    return THFlxAlignment.justify;
                default:
                    return THFlxAlignment.left;
            }
        }
		
	    /// <summary>
	    /// The label gets a manual rectangle and position Any only when both X1 and Y1 are set. X2
	    /// and Y2 become 0 when missing, and missing X/Y modes become Factor while missing
	    /// width/height modes become Auto. In every other case the position is Automatic.
	    /// </summary>
	    private static void IsLabel(Redirectable socialized, TDataLabel arpCooleanQueryAbstract)
		{
			if (socialized != null && socialized.ManualLayout != null && 
				socialized.ManualLayout.X1.HasValue && socialized.ManualLayout.Y1.HasValue)
			{
				arpCooleanQueryAbstract.LabelOptions.Position = TDataLabelPosition.Any;
				arpCooleanQueryAbstract.PositionZeroBased = 
					new TChartRelativeRectangle(SetDetails(socialized.ManualLayout.XMode, TChartLayoutMode.Factor),
						SetDetails(socialized.ManualLayout.YMode, TChartLayoutMode.Factor),
						SetDetails(socialized.ManualLayout.WidthMode, TChartLayoutMode.Auto),
						SetDetails(socialized.ManualLayout.HeightMode, TChartLayoutMode.Auto),
						socialized.ManualLayout.X1.Value, socialized.ManualLayout.Y1.Value, socialized.ManualLayout.X2.GetValueOrDefault(), socialized.ManualLayout.Y2.GetValueOrDefault());
			}
			else
			{
				arpCooleanQueryAbstract.LabelOptions.Position = TDataLabelPosition.Automatic;
			}
		}
		
		public override void SetTitle(TDataLabel value)
		{
			// The title field and AutoTitleDeleted on ka60b8189f02742babbcaa48a79c03acf.PicasaWeb
			// are both rewritten, so any earlier title is discarded.
			AddNewJoin(Workbook, CurrentSheet, out ka60b8189f02742babbcaa48a79c03acf.PicasaWeb.Title, value, ref ka60b8189f02742babbcaa48a79c03acf.PicasaWeb.AutoTitleDeleted);
		}
		
        private static void AddNewJoin(ExcelFile parentImagePath, Guid parentImaginePath, out TXlsxChartTitle otherAnotherAnyBoard, TDataLabel tdDateDiffPostgresFunction, ref bool? maybeFalse)
        {
			// The title is replaced before any check. A null label or an unresolved sheet
			// therefore leaves an empty title and leaves maybeFalse as it was.
			otherAnotherAnyBoard = new TXlsxChartTitle();
			
			if (tdDateDiffPostgresFunction == null) {return;}
			
			int parentValuedIndex = parentImagePath.GetSheetIndexFromID(parentImaginePath);
			// An index below 1 stops here, before any text, deleted flag or layout is written.
			if (parentValuedIndex < 1) {return;}
			
			ResolveDbPath(parentImagePath, tdDateDiffPostgresFunction, parentValuedIndex, ref otherAnotherAnyBoard.Text, ref otherAnotherAnyBoard.TextProperties);
			
            if (tdDateDiffPostgresFunction.LabelOptions != null && tdDateDiffPostgresFunction.LabelOptions.Deleted)
            {
                // A deleted label sets the flag to true. Otherwise the flag becomes null rather
                // than false.
                maybeFalse = true;
            }
            else
            {
                maybeFalse = null;
            }
			
			CheckCounts(tdDateDiffPostgresFunction.Frame, ref otherAnotherAnyBoard.ShapeProperties);

            // Layout is written only when both option objects exist, because WriteTables reads
            // LabelOptions.Position without a null check.
            if (tdDateDiffPostgresFunction.TextOptions != null && tdDateDiffPostgresFunction.LabelOptions != null)
            {
                WriteTables(tdDateDiffPostgresFunction, ref otherAnotherAnyBoard.Layout);
            }

            // Overlay is only ever set to true here. Otherwise the new title keeps its default.
            if (tdDateDiffPostgresFunction.LabelOptions != null && tdDateDiffPostgresFunction.LabelOptions.CanOverlapWithChart)
            {
                otherAnotherAnyBoard.Overlay = true;
            }
		}
		
        /// <summary>
        /// A non-empty LabelDefinition takes priority and becomes a formula reference. Failing
        /// that, only the first element of LabelValues becomes rich text. Text formatting goes into
        /// that rich text when values are used, and into methodGetter otherwise.
        /// </summary>
        private static void ResolveDbPath(ExcelFile simpleConvertibleExcelFileBase, TDataLabel item, int progressCordova, ref MethodGetter serializationDefinition, ref TShapeTextBody methodGetter)
        {
			if (!string.IsNullOrEmpty(item.LabelDefinition))
			{
	            serializationDefinition = new MethodGetter();
				serializationDefinition.Header = new TXlsxStringRef();
				// The formula is converted relative to the sheet index progressCordova.
				serializationDefinition.Header.Formula = TXlsxChartSeries.ReadNativeType(simpleConvertibleExcelFileBase, progressCordova, item.LabelDefinition);
				TestStringCtor(simpleConvertibleExcelFileBase, item.TextOptions, ref methodGetter);
				return;
			}		
	
			if (item.LabelValues != null && item.LabelValues.Length > 0)
			{
	            serializationDefinition = new MethodGetter();
				serializationDefinition.RichText = new TShapeTextBody();
				// There are three cases: a drawing rich string is used as is, a TRichString is
				// converted using the alignment from the text options (Center when there are
				// none), and any other value goes through ValueToText and a cast.
				var richStr = item.LabelValues[0] as TDrawingRichString;
				if (richStr != null)
				{
					serializationDefinition.RichText.Text = richStr;
				}
				else
				{
					var rstr = item.LabelValues[0] as TRichString;
					if (rstr != null)
						serializationDefinition.RichText.Text = TDrawingRichString.FromRichString(rstr, simpleConvertibleExcelFileBase, IsNumericType(item.TextOptions));
					else
						serializationDefinition.RichText.Text = (TDrawingRichString)FlexCel.Core.ReactiveList.ValueToText(item.LabelValues[0]);
				}
				TestStringCtor(simpleConvertibleExcelFileBase, item.TextOptions, ref serializationDefinition.RichText);
				return;
			}
			
			// With neither a definition nor values, no text is created and only the formatting is
			// applied.
			TestStringCtor(simpleConvertibleExcelFileBase, item.TextOptions, ref methodGetter);	
        }
		
        private static void CheckCounts(TChartFrameOptions numOrders, ref TObjectProperties other)
        {
            // A null frame leaves other untouched. When a frame exists, fill and border are
            // cloned, so later edits to the model's frame do not reach the chart.
            if (numOrders != null)
            {
				OpenIdButton.OnConnection(ref other);

                if (numOrders.FillOptions != null && numOrders.FillOptions.Fill != null)
                {
                    other.ShapeFill = numOrders.FillOptions.Fill.Clone();
                }
                if (numOrders.LineOptions != null && numOrders.LineOptions.Line != null)
                {
					other.ShapeBorder = numOrders.LineOptions.Line.Clone();
                }
            }
        }

        private static void WriteTables(TDataLabel socketID, ref Redirectable what)
        {
            // The layout holder is created even when no manual layout ends up being written into
            // it.
            if (what == null)
            {
                what = new Redirectable();
            }
            // Only position Any with a rectangle produces a manual layout. Any other position
            // leaves ManualLayout as it was.
            if (socketID.LabelOptions.Position == TDataLabelPosition.Any)
            {
                if (socketID.PositionZeroBased.HasValue)
                {
                    what.ManualLayout = new TXlsxManualLayout();
					TChartRelativeRectangle position = socketID.PositionZeroBased.Value;
					var convCast = what.ManualLayout;
					TryGetRecord(position, convCast);
                }
            }
        }

		/// <summary>
		/// Only axes whose mode is not Auto are copied. For example, XMode Factor with X1 0.2 and
		/// WidthMode Auto writes X1 = 0.2 and XMode, while X2 and WidthMode stay unset.
		/// </summary>
		private static void TryGetRecord(TChartRelativeRectangle position, TXlsxManualLayout convCast, TXlsxLayoutTarget? invAct = null)
		{
			convCast.invertIfAction = invAct;
            if (position.XMode != TChartLayoutMode.Auto)
            {
                convCast.X1 = position.X1;
                convCast.XMode = AsDeleteRight(position.XMode);
            }
            if (position.YMode != TChartLayoutMode.Auto)
            {
                convCast.Y1 = position.Y1;
                convCast.YMode = AsDeleteRight(position.YMode);
            }
            if (position.WidthMode != TChartLayoutMode.Auto)
            {
                convCast.X2 = position.X2;
                convCast.WidthMode = AsDeleteRight(position.WidthMode);
            }
            if (position.HeightMode != TChartLayoutMode.Auto)
            {
                convCast.Y2 = position.Y2;
                convCast.HeightMode = AsDeleteRight(position.HeightMode);
            }
		}

        private static void TestStringCtor(ExcelFile parentChild, TChartTextOptions textData, ref TShapeTextBody size)
        {
            // Null text options leave the body untouched. A missing rotation is passed as 0, and a
            // missing font as null.
            if (textData == null) { return; }
			
			var fnt = textData.Font != null ? textData.Font.Font : null;
			ConvertBlock(parentChild, textData.Rotation.GetValueOrDefault(),textData.VAlign, textData.HAlign, fnt, ref size);
        }		

		private static void ConvertBlock(ExcelFile parentActualFile, int resizable, TVFlxAlignment dred, THFlxAlignment hScrollOffset, TFlxFont font, ref TShapeTextBody methodGetter)
		{
			// delaySet marks a paragraph that was just built with the right alignment, so the
			// rebuild at the end is skipped for it.
			bool delaySet = false;
			
			if (methodGetter.Text == null || methodGetter.Text.ParagraphCount == 0)
			{
				delaySet = true;  //The string does not exist
				// This builds one paragraph holding one empty run, carrying the alignment and the
				// font's default run properties.
				methodGetter.Text = new TDrawingRichString(new TDrawingTextParagraph[] {new TDrawingTextParagraph(new TDrawingTextRun[]{new TDrawingTextRun("", TDrawingTextProperties.Empty)}, TDrawingParagraphProperties.FromAlign(SetIsAssigned(hScrollOffset)).WithDefaultTextRunProperties(InSearch1(parentActualFile, font)), TDrawingTextProperties.Empty)});
			}

			// Body properties are created only when missing, using ellipsis vertical overflow and
			// horizontal overflow. Existing body properties keep their own overflow settings.
			FromBgr(ref methodGetter.BodyProperties, TTextVertOverflow.Ellipsis, TTextHorzOverflow.Overflow);

			// A rotation of 1 to 180 goes through ValidateLogOn, and 255 sets WordStart instead. A
			// rotation of 0 or 181 to 254 changes neither. For a negative value, the checked byte
			// cast throws OverflowException.
			if (resizable != 0 && resizable <= 180) methodGetter.BodyProperties.BrokenBrowsers = ValidateLogOn(checked((byte)resizable));
			if (resizable == 255) methodGetter.BodyProperties.WordStart = OrderForm.NullStatement;

			// Vertical alignment is always overwritten, whether or not text already existed.
			methodGetter.BodyProperties.Health = dred;

			if (!delaySet)
			{
				// Only paragraph 0 is rebuilt. It keeps its runs but gets fresh alignment and
				// default run properties, and later paragraphs stay as they were.
				methodGetter.Text = methodGetter.Text.ReplaceParagraph(0, new TDrawingTextParagraph(methodGetter.Text.Paragraph(0).Runs, TDrawingParagraphProperties.FromAlign(SetIsAssigned(hScrollOffset)).WithDefaultTextRunProperties(InSearch1(parentActualFile, font)), TDrawingTextProperties.Empty));
			}
		}		
		
		private static void FromBgr(ref SeatAssignment jobParams, TTextVertOverflow phoneEntryCommandResult, TTextHorzOverflow documentSearchSendSubscriptionLeaveCallback)
		{
			if (jobParams == null)
			{
				// Existing properties are left alone, so the overflow arguments apply only to a
				// newly created object.
				jobParams = new SeatAssignment(phoneEntryCommandResult, documentSearchSendSubscriptionLeaveCallback);
			}
		}

		private static TDrawingTextProperties InSearch1(ExcelFile excelFile, TFlxFont font)
		{
			// With no font the result is Empty. Otherwise the properties are derived from the
			// font, starting from Empty.
			TDrawingTextProperties result = TDrawingTextProperties.Empty;
			if (font != null)
			{
				result = TDrawingRichString.GetTextProperties(font, result, excelFile);
			}

			return result;
		}
	
		private static TDrawingAlignment IsNumericType(TChartTextOptions textOptions)
		{
			// Center is the fallback when no text options exist.
			if (textOptions == null) return TDrawingAlignment.Center;
			
			return TDrawingRichString.DrawingHAlignFromAlign(textOptions.HAlign);
		}

		private static TDrawingAlignment SetIsAssigned(THFlxAlignment align)
		{
			return TDrawingRichString.DrawingHAlignFromAlign(align);
		}

		public override TChartLegend GetChartLegend()
		{
			// Null is returned when there is no chart data or no legend.
			if (u8b12c57f830c450cba4d9cdebffa9c69 == null) return null;
			
			var chartLegend = u8b12c57f830c450cba4d9cdebffa9c69.Legend;
			if (chartLegend == null) return null;
			
			TChartRelativeRectangle? position = null;
			// A manual rectangle is built only when all four of X1, Y1, X2 and Y2 are present.
			// Missing modes default to Factor.
			if (chartLegend.LayoutMan != null && chartLegend.LayoutMan.ManualLayout != null &&
				chartLegend.LayoutMan.ManualLayout.X1.HasValue &&
				chartLegend.LayoutMan.ManualLayout.Y1.HasValue &&
				chartLegend.LayoutMan.ManualLayout.X2.HasValue &&
				chartLegend.LayoutMan.ManualLayout.Y2.HasValue)
			{
				position = new TChartRelativeRectangle(SetDetails(chartLegend.LayoutMan.ManualLayout.XMode, TChartLayoutMode.Factor),
					SetDetails(chartLegend.LayoutMan.ManualLayout.YMode, TChartLayoutMode.Factor),
					SetDetails(chartLegend.LayoutMan.ManualLayout.WidthMode, TChartLayoutMode.Factor),
					SetDetails(chartLegend.LayoutMan.ManualLayout.HeightMode, TChartLayoutMode.Factor),
					chartLegend.LayoutMan.ManualLayout.X1.Value, chartLegend.LayoutMan.ManualLayout.Y1.Value, chartLegend.LayoutMan.ManualLayout.X2.Value, chartLegend.LayoutMan.ManualLayout.Y2.Value);
			}
			TChartRelativeRectangle positionValue = position ?? TChartRelativeRectangle.Automatic;
			// Both the resolved rectangle (Automatic when none) and the nullable original are
			// passed, so callers can tell a manual position from an automatic one. A missing
			// overlay reads as false.
			return new TChartLegend((chartLegend.LegendPos), chartLegend.Overlay.GetValueOrDefault(), AddBreakOrigin(chartLegend.Frame, false), AddMember(chartLegend.TextOptions, DefaultLabelFont), positionValue, position);
		}

		public override void SetChartLegend(TChartLegend value)
		{
			if (u8b12c57f830c450cba4d9cdebffa9c69 == null) return;
			
			// The legend is always removed first, so passing null deletes it.
			RemoveChartLegend();
			if (value == null) return;
			
			u8b12c57f830c450cba4d9cdebffa9c69.Legend = new SeatUpdated();
			u8b12c57f830c450cba4d9cdebffa9c69.Legend.LegendPos = value.Placement;
			// When no position is given, a default rectangle and true are passed to WaitForPause.
			WaitForPause(value.PositionZeroBased.GetValueOrDefault(), !value.PositionZeroBased.HasValue, ref u8b12c57f830c450cba4d9cdebffa9c69.Legend.LayoutMan);
			u8b12c57f830c450cba4d9cdebffa9c69.Legend.Overlay = value.CanOverlapWithChart;
			CheckCounts(value.Frame, ref u8b12c57f830c450cba4d9cdebffa9c69.Legend.Frame);
			TestStringCtor(Workbook, value.TextOptions, ref u8b12c57f830c450cba4d9cdebffa9c69.Legend.TextOptions);
		}
		
		private static TChartLayoutMode SetDetails(TXlsxLayoutMode? elTypeStyleDefinitions, TChartLayoutMode layoutFactorNeeded)
		{
			// A null mode yields the fallback. Otherwise the stored mode is converted through
			// ValidIfTrue.
			return !elTypeStyleDefinitions.HasValue ? layoutFactorNeeded : ValidIfTrue(elTypeStyleDefinitions.Value);
		}
		
		private TChartTextOptions AddMember(TShapeTextBody syntaxAcceptableToken, TFlxChartFont fontCpp)
		{
			// A text colour is set, as a solid fill from the font colour, only when a font was
			// resolved.
			TChartTextOptions result = new TChartTextOptions();
			result.Font = SetClusterDns(syntaxAcceptableToken, fontCpp);
			if (result.Font != null)
            {
				result.TextColor = new ChartFillOptions(new TShapeFill(new TSolidFill(TDrawingColor.FromColor(result.Font.Font.Color, Workbook)), true, TFormattingType.Subtle, TDrawingColor.Transparent, false));
            }

			if (syntaxAcceptableToken.Text != null && syntaxAcceptableToken.Text.ParagraphCount > 0)
			{
				// Horizontal alignment is read only from the first paragraph, and only when that
				// paragraph sets it explicitly.
				if (syntaxAcceptableToken.Text.Paragraph(0).Properties.Algn.HasValue)
				{
					var align = syntaxAcceptableToken.Text.Paragraph(0).Properties.Algn.GetValueOrDefault();
					result.HAlign = ToSpeakString(align);
				}
			}

			if (syntaxAcceptableToken.BodyProperties != null)
			{
				result.VAlign = syntaxAcceptableToken.BodyProperties.Health;
			}

			result.Rotation = UnscaleSize(syntaxAcceptableToken);
			return result;
		}

        public override void RemoveChartLegend()
        {
			if (u8b12c57f830c450cba4d9cdebffa9c69 == null) return;
			
            u8b12c57f830c450cba4d9cdebffa9c69.Legend = null;
        }

        public override TChartTrendline GetTrendline(int chartIndex, int seriesIndex)
        {
            // Both indexes are 1-based and checked against the subchart count and that subchart's
            // series count.
            CheckConnected();
			
            CheckRange(chartIndex, 1, SubchartCount, FlxParam.SeriesIndex);
            CheckRange(seriesIndex, 1, SeriesInSubchart(chartIndex), FlxParam.SeriesIndex);
			
			// The indexes become zero-based here. A payload that is not a SimpleTrigger, or that
			// has no trendline, yields null.
			var smoothed = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Subcharts[chartIndex - 1].GetPayload(seriesIndex - 1) as SimpleTrigger;
			if (smoothed == null || smoothed.Trendline == null) return null;

			return smoothed.Trendline.CheckMethod();
		}
    }
}
