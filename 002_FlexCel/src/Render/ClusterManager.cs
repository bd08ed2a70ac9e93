/*
 * Draws chart data labels. It builds each label's text from series values, categories, names and
 * percents, then measures it and places it against an anchor rectangle. It shifts automatic labels
 * to limit overlap, draws a frame and the text, and can add a leader line back to the data point.
 * GetClientRules is the entry point: it draws standalone labels through GetDbMetadata, then draws
 * each series' per-point labels through DrawSeriesLabel into BogusOneInput. BogusOneInput in turn
 * uses TestMerge, FormatLabelValue, PlaceLabel, DrawLabelFrame and DrawLeaderLine. DebuggeeState,
 * Violet, IsoDateFormat and TextOptionsCache are the shared state; CountDocs and CheckedHandler
 * replace them between draws.
 */
using System;
using FlexCel.Core;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 0618

namespace FlexCel.Render
{
	internal class ClusterManager : SpritedCss
	{
		/// <summary>
		/// Length of the short straight stub that DrawLeaderLine adds beside a label before the
		/// line turns toward the data point, in the same units as the label bounds.
		/// </summary>
		internal const double Salt2 = 5.0;

		/// <summary>
		/// Series data indexed by series position. TestMerge range-checks seriesIndex against this
		/// length before reading it, and GetClientRules uses one entry per series to look up its
		/// label layout.
		/// </summary>
		internal ChartSeries[] DebuggeeState;
		/// <summary>
		/// Used only in BogusOneInput, and only when an axis has Field0 set, to adjust the label
		/// rectangle and line offsets; CountDocs can swap it.
		/// </summary>
		private TypeIconCache TextOptionsCache;

		internal ClusterManager(AttachCommand ioBox, ExcelFile xls, SourceWithList iRef, ExcelChart fChart, TUIRectangle iRect, Bundles iDrawingCache, double fCurrentDefaultAxisFont, TChartOptions[] iChartOptions, ChartSeries[] iSeries, TypeIconCache iTextOptionsCache):
			base(ioBox, xls, iRef, fChart, iRect, iDrawingCache, fCurrentDefaultAxisFont, iChartOptions)
		{
			DebuggeeState = iSeries;
			TextOptionsCache = iTextOptionsCache;
		}

		/// <summary>
		/// Standalone labels (not linked to a data label) are drawn first, each with its own fresh
		/// DebuggerPopup. Per-point labels then share one DebuggerPopup per series, so labels of
		/// different series are not checked against each other.
		/// </summary>
		internal void GetClientRules(TDataLabel[] dataLabels, ZoomBlurData labelLayout, Language[] primaryAxes, Language[] secondaryAxes)
		{
			if (dataLabels != null)
				for (int i = 0; i < dataLabels.Length; i++)
					if (dataLabels[i].LinkedTo != TLinkOption.DataLabel)
						GetDbMetadata(dataLabels[i]);

			for (int i = 0; i < DebuggeeState.Length; i++)
			{
				// A null result means the series has no label layout, and it is skipped.
				TargetEndpoint dl = labelLayout.ReplaceWith(i, DebuggeeState[i].ChartOptionsIndex);
				if (dl != null)
				{
					DebuggerPopup iDataLabelList = new DebuggerPopup();

					// Starts one past the last index so that, when no point triggers the split,
					// the backward loop below does nothing. Example: FirstEventId 5 and point 3
					// triggers the split, so the forward pass draws 0,1,2 and the backward pass
					// draws 5,4,3.
					int fFirstHiddenIndex = dl.FirstEventId + 1;
					for (int j = 0; j <= dl.FirstEventId; j++)
					{
						// Entries that are not WhitespaceNode become null here; DrawSeriesLabel
						// ignores them.
						WhitespaceNode p = dl[j] as WhitespaceNode;
						if (p != null && p.Rectyp != null)
						{
							// The split point is the first point whose ParentWindow.X lies left of
							// its region's Pack2 value. It is not drawn here because the break
							// comes before the draw call; the backward pass draws it instead.
							if ((p.ParentWindow.X < p.Rectyp.Pack2))
							{
								fFirstHiddenIndex = j;
								break;
							}
						}
						DrawSeriesLabel(i, p, iDataLabelList, j, true);
					}

					// Called only when a backward pass will follow, before its first label is
					// added to the list.
					if (fFirstHiddenIndex <= dl.FirstEventId)
						iDataLabelList.IsDbReference();
					for (int j = dl.FirstEventId; j >= fFirstHiddenIndex; j--)
					{
						WhitespaceNode p = dl[j] as WhitespaceNode;
						DrawSeriesLabel(i, p, iDataLabelList, j, false);
					}
				}
			}
		}

		/// <summary>
		/// Skips null positions, deleted labels and labels whose SeriesIndex is not below the
		/// series count. A negative SeriesIndex falls back to dataIndex. The series'
		/// ChartOptionsIndex becomes the group index, and the point's own fields supply the
		/// rectangle, percent, modes, anchors and axes. The default font passed on is always
		/// SingleLine.DefaultLabelFont.
		/// </summary>
		private void DrawSeriesLabel(int dataIndex, WhitespaceNode labelPos, DebuggerPopup labelList, int index, bool forward)
		{
			if (labelPos != null && !labelPos.ForceEnv.LabelOptions.Deleted && labelPos.ForceEnv.SeriesIndex < DebuggeeState.Length)
			{
				TFlxChartFont defFont = SingleLine.DefaultLabelFont;

				int iActualSeries = labelPos.ForceEnv.SeriesIndex;
				if (iActualSeries < 0) iActualSeries = dataIndex;

				BogusOneInput(labelPos.ForceEnv, iActualSeries, DebuggeeState[dataIndex].ChartOptionsIndex, labelPos.TestModel,
					index, labelPos.GssymStream, labelPos.ParentHost, labelPos.Recovering, labelPos.CountryRow, labelPos.NullString, labelPos, labelPos.IMUsed, labelPos.Progress, defFont, labelList, forward);
			}
		}

		/// <summary>
		/// The group index picks the chart type from UndoStack, defaulting to Bar when out of
		/// range. Manual labels return their first value: a rich string as is, anything else
		/// formatted. SeriesInfo labels join the enabled parts with the separator ("; " unless one
		/// is set). Any part whose formatting yields null makes the whole label null. Other data
		/// types give null.
		/// </summary>
		internal TRichString TestMerge(Language axisData, TDataLabel sLabel, int seriesIndex, int groupIndex, int valueIndex, double percentValue)
		{
			TChartType chartType = TChartType.Bar;
			if (UndoStack != null && groupIndex < UndoStack.Length) chartType = UndoStack[groupIndex].ChartType;

			switch(sLabel.LabelOptions.DataType  )
			{
				case TLabelDataValue.Manual:
					Object[] myLabels = sLabel.LabelValues;
					if (myLabels == null || myLabels.Length == 0) return null;

					TRichString iRichText = myLabels[0] as TRichString;
					if (iRichText != null) return iRichText;
					return FormatLabelValue(myLabels[0], sLabel.NumberFormat, chartType);

				case TLabelDataValue.SeriesInfo:
					// A label linked to the chart title shows only the series title, formatted
					// with an empty format, or nothing if the title is missing.
					if (sLabel.LinkedTo == TLinkOption.ChartTitle) 
					{
						Object iTitle = null;
						if (seriesIndex >= 0 && seriesIndex < DebuggeeState.Length) iTitle = DebuggeeState[seriesIndex].TitleValue;
						if (iTitle != null) return FormatLabelValue(iTitle, string.Empty, chartType);
						else return null;
					}
					TRichString iSep = new TRichString("; ");
					if (sLabel.LabelOptions.Separator != null) iSep = new FlexCel.Core.TRichString(sLabel.LabelOptions.Separator);

					TRichString result = null;
					if (sLabel.LabelOptions.ShowSeriesName)
					{
						// The separator goes in only when something has already started the
						// result. The result is started even if the value below turns out to be
						// null.
						if (result == null) result = new TRichString(); else result += iSep;
						Object iSeriesName = null;
						if (seriesIndex >= 0 && seriesIndex < DebuggeeState.Length) iSeriesName = LocalMinima.TestCopy(DebuggeeState[seriesIndex].TitleValue, DebuggeeState[seriesIndex].SeriesNumber);
						if (iSeriesName != null)
						{
							string iFormat = Service2.SortBundles(String.Empty, null, axisData);
							TRichString t = FormatLabelValue(iSeriesName, iFormat, chartType);
							if (t == null) return null;
							result += t;
						}
					}


					if (sLabel.LabelOptions.ShowCategories)
					{
						if (result == null) result = new TRichString(); else result += iSep;
						if (seriesIndex >= 0 && seriesIndex < DebuggeeState.Length)
						{
							Object[] myCatValues = DebuggeeState[seriesIndex].CategoriesValues;
							Object val = null;
							System.String[] myCatFormats = DebuggeeState[seriesIndex].CategoriesFormats;

							// The series' own category values are preferred. Without them the text
							// comes from CachedChunk.Redden for this index, and its colour output
							// is discarded.
							if (myCatValues != null)
							{
								if (valueIndex >= 0 && valueIndex < myCatValues.Length)
								{
									val = myCatValues[valueIndex];
								}
							}
							else
							{
								TUIColor color = TUIColor.Empty;
								string catText;
								CachedChunk.Redden(axisData, valueIndex, 1.0, out color, out catText);
								val = catText;
							}

							if (val != null)
							{
								System.String numberFormat = null;
								if (myCatFormats != null)
								{
									if (valueIndex >= 0 && valueIndex < myCatFormats.Length)
									{
										numberFormat = myCatFormats[valueIndex];
									}
								}
								// When percents are also shown, the category is formatted with a
								// null format. Otherwise SortBundles combines the label's
								// NumberFormat with the cell's own format.
								TRichString t = FormatLabelValue(val, sLabel.LabelOptions.ShowPercents? null : Service2.SortBundles(sLabel.NumberFormat, numberFormat, axisData), chartType);
								if (t == null) return null;
								result += t;
							}
						}
					}

					bool showValues = sLabel.LabelOptions.ShowValues;
					// This block is entered when values are shown, or when percents are shown and
					// the percent is exactly 0. In the second case the value is formatted only as
					// a check: a null result (an empty cell not plotted, or #N/A on a non-bar
					// chart) drops the label, and nothing is appended.
					if (showValues || sLabel.LabelOptions.ShowPercents && percentValue == 0.0)
					{
						if (showValues)
						{
							if (result == null) result = new TRichString(); else result += iSep;
						}
						
						if (seriesIndex >= 0 && seriesIndex < DebuggeeState.Length)
						{
							Object[] myValValues = DebuggeeState[seriesIndex].DataValues;
							if (myValValues != null && valueIndex >= 0 && valueIndex < myValValues.Length)
							{
								System.String dataNumberFormat = null;
								System.String[] myValFormats = DebuggeeState[seriesIndex].DataFormats;
								if (myValFormats != null && valueIndex >= 0 && valueIndex < myValFormats.Length)
								{
									dataNumberFormat = myValFormats[valueIndex];
								}

								TRichString t = FormatLabelValue(myValValues[valueIndex], sLabel.LabelOptions.ShowPercents? null : Service2.SortBundles(sLabel.NumberFormat, dataNumberFormat, axisData), chartType);
								if (t == null) return null;
								if (showValues) result += t;
							}                              
						}
					}

					// The percent part uses a newline instead of the separator when categories are
					// shown without values. Its format comes from the label's NumberFormat,
					// falling back to "0%". Under Excel percent formatting, 0.25 then reads "25%".
					if (sLabel.LabelOptions.ShowPercents)
					{
						if (result == null) result = new TRichString();
						else if (sLabel.LabelOptions.ShowCategories && !sLabel.LabelOptions.ShowValues) result += new TRichString("\n");
						else result += iSep;
						
						String pNF = Service2.SortBundles(sLabel.NumberFormat, null, axisData);
						if (pNF == null || pNF.Length == 0) pNF = "0%";
						TRichString t = FormatLabelValue(percentValue, pNF, chartType);
						if (t == null) return null;

						result += t;
					}
					return result;
				default:
					return null;
			}
		}

		/// <summary>
		/// A null value follows PlotEmptyCells: NotPlotted gives null and Zero formats 0; any other
		/// mode formats the null itself. #N/A gives null except on bar charts, where the error
		/// value is formatted. Any other error value formats as 0. The colour result of formatting
		/// is ignored.
		/// </summary>
		private TRichString FormatLabelValue(Object value, string numberFormat, TChartType chartType)
		{
			TUIColor tColor = TUIColor.Empty;
            bool isBar = chartType == TChartType.Bar;
			if (value == null) switch(SingleLine.PlotEmptyCells)
			{
				case TPlotEmptyCells.NotPlotted: return null;
				case TPlotEmptyCells.Zero: return TFlxNumberFormat.FormatValue(0, numberFormat, ref tColor, NewLineChars);
			}

            if (value is TFlxFormulaErrorValue)
            {
                TFlxFormulaErrorValue err = (TFlxFormulaErrorValue)value;
                if (err == TFlxFormulaErrorValue.ErrNA)
                {
                    if (!isBar) return null;
                }
                else
                {
                    return TFlxNumberFormat.FormatValue(0, numberFormat, ref tColor, NewLineChars);                    
                }
            }


			return TFlxNumberFormat.FormatValue(value, numberFormat, ref tColor, NewLineChars);

		}


		/// <summary>
		/// TextOptions X and Y are offsets in 1/4000ths of Violet's size. Example: Violet left 100,
		/// width 400, X 1000 gives a left edge of 100 + 400 * 1000 / 4000 = 200.
		/// </summary>
		private TUIRectangle GetLabelRect(TDataLabel sDatalabel, double LabelWidth, double LabelHeight)
		{
			return new TUIRectangle(Violet.Left + Violet.Width * sDatalabel.TextOptions.X / 4000.0, Violet.Top + Violet.Height * sDatalabel.TextOptions.Y / 4000.0, LabelWidth, LabelHeight);			
		}

		/// <summary>
		/// One fifth of the bounds width, used as the label width whenever a horizontal placement
		/// mode is set.
		/// </summary>
		internal static double Stylize(TUIRectangle bounds)
		{
			return bounds.Width / 5.0;
		}

		/// <summary>
		/// Same 1/4000 offset as GetLabelRect, but measured against tbounds, with a fifth of its
		/// width and its full height.
		/// </summary>
		internal static TUIRectangle UrlEncodeChar(TUIRectangle tbounds, TDataLabel sLabel)
		{
			TUIRectangle BarLabelRect = new TUIRectangle(tbounds.Left + tbounds.Width * sLabel.TextOptions.X / 4000.0, 
				tbounds.Top + tbounds.Height * sLabel.TextOptions.Y / 4000.0, Stylize(tbounds), tbounds.Height);
			return BarLabelRect;
		}


		/// <summary>
		/// Only MDPARENT with a non-default font moves TestModel, and only that case returns true.
		/// X1 and Y1 are thousandths of the parent size scaled by the graph size, and the result is
		/// clamped into BarLabelRect. Example: parent width 200, graphWidth 1, X1 100 moves X by
		/// 20.
		/// </summary>
		internal static bool TrickyCast2(TUIRectangle BarLabelRect, TUIRectangle parentRect, WhitespaceNode labelPos, bool isDefaultFont, double graphWidth, double graphHeight) //returns true if value is set.
		{
			TChartLabelPosition lPos = labelPos.ForceEnv.TextOptions.Position;

			switch (lPos.TopLeftMode)
			{
				case TChartLabelPositionMode.MDPARENT:
					if (isDefaultFont) break;
					labelPos.TestModel.X += graphWidth* parentRect.Width * lPos.X1 / 1000.0;
					if (labelPos.TestModel.X < BarLabelRect .X) labelPos.TestModel.X = BarLabelRect.X;
					if (labelPos.TestModel.X > BarLabelRect.Right) labelPos.TestModel.X = BarLabelRect.Right;

					labelPos.TestModel.Y += graphHeight* parentRect.Height * lPos.Y1 / 1000.0;
					if (labelPos.TestModel.Y < BarLabelRect.Y) labelPos.TestModel.Y = BarLabelRect.Y;
					if (labelPos.TestModel.Y > BarLabelRect.Bottom) labelPos.TestModel.Y = BarLabelRect.Bottom;
					return true;
				case TChartLabelPositionMode.MDFX: break;
				case TChartLabelPositionMode.MDABS: break;
				case TChartLabelPositionMode.MDKTH: break;
				case TChartLabelPositionMode.MDCHART: break;
				default: break;
			}

			return false;
		}

		/// <summary>
		/// Labels already marked deleted are not drawn. Whether BogusOneInput keeps the width set
		/// below depends on whether SaveId and ToDate are their enums' default values.
		/// </summary>
		internal void GetDbMetadata(TDataLabel sLabel)
		{
			if (sLabel == null) return;
			if (sLabel.LabelOptions != null && sLabel.LabelOptions.Deleted) return;

			TUIRectangle BarLabelRect = GetLabelRect(sLabel, Violet.Width, Violet.Height);
            // The width runs from the label's left edge to 10 units short of Violet's right edge.
            BarLabelRect.Width = Violet.Right - BarLabelRect.Left - 10;//We have a margin between top and right data label.
			DebuggerPopup iDataLabelList = new DebuggerPopup();
			BogusOneInput(sLabel, sLabel.SeriesIndex, 0, BarLabelRect, 0, 0, BlobAttributes.SaveId, CFormatString.ToDate, 0, 0, null, null, null, null, iDataLabelList, true);
		}

		/// <summary>
		/// Lays out and draws one label. It resolves alignment, rotation and font, builds and
		/// measures the text, and places it. For automatic positions it may re-anchor inside a pie
		/// region and shift the label to reduce overlap. It records the final frame in labelList,
		/// then draws the frame, the text and an optional leader line.
		/// </summary>
		internal void BogusOneInput(TDataLabel sLabel, int seriesIndex, int groupIndex, TUIRectangle BarLabelRect, int valueIndex, Double percentValue, 
			BlobAttributes hPosMode, CFormatString vPosMode, double topLeftAdj, double bottomRightAdj, WhitespaceNode labelPos, Language primaryAxis, Language secondaryAxis, TFlxChartFont defFont, DebuggerPopup labelList, bool forward)
		{
			if (sLabel == null) return;

			int iRotation = 0;
			// A non-default mode replaces the incoming size: the width becomes a fifth of Violet
			// and the height becomes Violet's full height.
			if (hPosMode != default(BlobAttributes)) BarLabelRect.Width = Stylize(Violet);
			if (vPosMode != default(CFormatString)) BarLabelRect.Height = Violet.Height;

			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;


			if (sLabel.TextOptions != null)
			{
				hAlign = sLabel.TextOptions.HAlign;
				vAlign = sLabel.TextOptions.VAlign;
				iRotation = sLabel.TextOptions.Rotation; 
			}

			bool lefttoright;
			TUIFont tFont;
			// A label font and the default font are both scaled by their own Scale and the zoom.
			if (sLabel.TextOptions != null && sLabel.TextOptions.Font != null) tFont = MockModule2.ShouldExecute(sLabel.TextOptions.Font.Font, sLabel.TextOptions.Font.Scale * HistoryPointer); else
			{
				TFlxChartFont iDefFont = SingleLine.DefaultLabelFont;
				if (defFont != null) iDefFont = defFont;

				tFont = MockModule2.ShouldExecute(iDefFont.Font, iDefFont.Scale * HistoryPointer);
			}


			// The text is built with no axis data. A null result ends the call before anything is
			// drawn or added to labelList.
			TRichString iText = TestMerge(null, sLabel, seriesIndex, groupIndex, valueIndex, percentValue);
            if (iText == null) return;

			bool verticalText;
			// Rulesets turns the stored rotation into an angle in degrees plus a vertical-text
			// flag; the sine and cosine below convert that angle from degrees.
			double aValue = Procedure.Rulesets(iRotation, out verticalText);

			double sinAngle = Math.Sin(aValue * Math.PI / 180);
			double cosAngle = Math.Cos(aValue * Math.PI / 180);

			TUISize mySize;
			BsonChunkPool fParagraph;
			DtoObject lineData;
			ModelDto2 hAlignMode = ModelDto2.DisableCaches;
			UpdateQuery vAlignMode = UpdateQuery.GetOrPost;
			Procedure.AddToSelf(hAlign, ref hAlignMode, out lefttoright);
			Procedure.Adjust(vAlign, aValue, ref vAlignMode);

			// Measures and breaks the text into lines; with no lines there is nothing to place or
			// draw.
			StringHeap.TestTwoNulls(IsoDateFormat, MockModule2, HistoryPointer, BarLabelRect, 0, true, aValue, verticalText, iText, tFont, null, out mySize, out fParagraph, out lineData);
			if (fParagraph.Count <= 0) return;

			double[] offsetLeft;
			double[] offsetTop;
			TUIRectangle markRect;
			double offsetInRectTop;
			double offsetInRectLeft;

			PlaceLabel(ref BarLabelRect, hPosMode, vPosMode, topLeftAdj, bottomRightAdj, vAlign, lefttoright, iText, verticalText, aValue, sinAngle, cosAngle, mySize, fParagraph, ref hAlignMode, vAlignMode, out offsetLeft, out offsetTop, out markRect, out offsetInRectLeft, out offsetInRectTop);

			StringHeap.AsMapKeys(ref markRect, offsetLeft, offsetTop, offsetInRectLeft, offsetInRectTop);
			
			offsetInRectTop = 0;
			offsetInRectLeft = 0;
			bool calcOffset1 = false;
			// For automatic positions inside a region, the first placement is kept only if all
			// four frame corners fall inside the region's angular range. Otherwise the label is
			// re-anchored at InlineKeyword and placed again using the region's own modes and
			// anchors; calcOffset1 records this.
			if (IsAutomaticPosition(sLabel.LabelOptions.Position) && labelPos != null && labelPos.Rectyp != null 
				&& !WriteUInt32(markRect, labelPos.Rectyp.Pack2, labelPos.Rectyp.RepeatCount, labelPos.Rectyp.TileSize, labelPos.Rectyp.StateComplete, labelPos.Rectyp.ShardRouter))
			{
				BarLabelRect = labelPos.Rectyp.InlineKeyword;

                if (hPosMode != default(BlobAttributes)) BarLabelRect.Width = Stylize(Violet);
                if (vPosMode != default(CFormatString)) BarLabelRect.Height = Violet.Height;

				PlaceLabel(ref BarLabelRect, labelPos.Rectyp.ColumnJobClass, labelPos.Rectyp.Markers, labelPos.Rectyp.Ldarga, labelPos.Rectyp.CorProcess, vAlign, lefttoright, iText, verticalText, aValue, sinAngle, cosAngle, mySize, fParagraph, ref hAlignMode, vAlignMode, out offsetLeft, out offsetTop, out markRect, out offsetInRectLeft, out offsetInRectTop);

				StringHeap.AsMapKeys(ref markRect, offsetLeft, offsetTop, offsetInRectLeft, offsetInRectTop);
				
				offsetInRectTop = 0;
				offsetInRectLeft = 0;
				calcOffset1 = true;
			}

			bool calculatedOffset2 = false;

			// The overlap shift applies only after a re-anchor and when OnGetPing accepts the
			// frame. The offset is clamped so the frame stays inside Violet, and the right and
			// bottom clamps win when the frame is larger than Violet. Example: markRect.X 5,
			// Violet.X 10, offset -2 gives a left edge of 3, so the offset becomes 5.
			if (IsAutomaticPosition(sLabel.LabelOptions.Position) && labelList.AddLocation())
			{
				if (calcOffset1 && labelList.OnGetPing(markRect))
				{
					labelList.WrapAccessor(labelPos.Rectyp.Pack2, labelPos.Rectyp.RepeatCount, markRect, out offsetInRectLeft, out offsetInRectTop, forward);

					if (markRect.X + offsetInRectLeft < Violet.X) offsetInRectLeft = Violet.X - markRect.X;
					if (markRect.Y + offsetInRectTop < Violet.Y) offsetInRectTop = Violet.Y - markRect.Y;

					if (markRect.Right + offsetInRectLeft > Violet.Right) offsetInRectLeft = Violet.Right - markRect.Right;
					if (markRect.Bottom + offsetInRectTop > Violet.Bottom) offsetInRectTop = Violet.Bottom - markRect.Bottom;

					BarLabelRect.X += offsetInRectLeft;
					BarLabelRect.Y += offsetInRectTop;

					calculatedOffset2 = true;
					StringHeap.AsMapKeys(ref markRect, offsetLeft, offsetTop, offsetInRectLeft, offsetInRectTop);
					offsetInRectTop = 0;
					offsetInRectLeft = 0;
				}
			}

			// Receives the frame after any shift, so it reflects where the label is actually
			// drawn.
			labelList.HasKeys(markRect);


			// && binds tighter than ||, so either axis with Field0 set enables the cache
			// adjustments.
			if (primaryAxis != null && primaryAxis.Field0 || secondaryAxis != null && secondaryAxis.Field0)
			{
				TextOptionsCache.CreateMultiple(primaryAxis, secondaryAxis, ref BarLabelRect);
				TextOptionsCache.LoadComments(primaryAxis, secondaryAxis, ref markRect, ref offsetLeft, ref offsetTop, fParagraph, sinAngle, cosAngle);
			}
			
			DrawLabelFrame(markRect, sLabel);

			// Text is black unless the label sets its own text colour.
			TUIColor tColor = Colors.Black;

			if (sLabel.TextOptions != null && sLabel.TextOptions.TextColor != null) tColor = sLabel.TextOptions.TextColor.FgColor;

			// TestReIndex and ToTextRun bracket the text drawing call on the same target.
			IsoDateFormat.TestReIndex();
			StringHeap.PutBlockAsync(NewLineChars, IsoDateFormat, MockModule2, HistoryPointer, true,
				ref BarLabelRect, ref Violet, ref BarLabelRect, ref markRect, 0.0, hAlign, vAlign, aValue, tColor, new Manifest(TFlxFontStyles.None),
				iText, mySize, fParagraph, tFont, lineData, offsetLeft, offsetTop, TFlxReadingOrder.Context, 1.0);
			IsoDateFormat.ToTextRun();

			// A leader line is drawn only when the position asks for one and the label was placed
			// manually or re-anchored.
			if (labelPos != null && labelPos.SuspensionHost)
			{
				if (!IsAutomaticPosition(sLabel.LabelOptions.Position) || calcOffset1) 
					DrawLeaderLine(labelPos, markRect, calculatedOffset2, labelList);
			}
		}

		/// <summary>
		/// Both AutoPie and Automatic count as automatic placement.
		/// </summary>
		private bool IsAutomaticPosition(TDataLabelPosition iLabelPosition)
		{
			return (iLabelPosition == TDataLabelPosition.AutoPie || iLabelPosition == TDataLabelPosition.Automatic); 
		}

		/// <summary>
		/// NextToken measures the text box at the anchor, then Inflate grows it by 2.5 and 1.25.
		/// The anchor rectangle is then moved left or up by all, half or an anchor fraction of that
		/// box. offsetInRect values hold the same shift measured from the box. Example: box width
		/// 40 moves X by 40 for IpLeft, 20 for ParamCount, and 10 for an hAnchor of 0.25.
		/// </summary>
		private void PlaceLabel(ref TUIRectangle BarLabelRect, BlobAttributes hPosMode, CFormatString vPosMode, double hAnchor, double vAnchor, TVFlxAlignment vAlign, bool lefttoright, TRichString iText, bool verticalText, double aValue, double sinAngle, double cosAngle, TUISize mySize, BsonChunkPool fParagraph, ref ModelDto2 hAlignMode, UpdateQuery vAlignMode, out double[] offsetLeft, out double[] offsetTop, out TUIRectangle labelBounds, out double offsetInRectLeft, out double offsetInRectTop)
		{
			labelBounds = StringHeap.NextToken(out offsetLeft, out offsetTop, iText, vAlignMode, ref hAlignMode, 0, aValue, BarLabelRect, 0, mySize, lefttoright, verticalText, sinAngle, cosAngle, fParagraph, NewLineChars.Linespacing, vAlign);
			labelBounds.Inflate(2.5, 1.25);

			offsetInRectLeft = 0;
			BlobAttributes hMode = hPosMode;
			switch (hMode)
			{
				case BlobAttributes.IpLeft:
					offsetInRectLeft = BarLabelRect.Left - labelBounds.Left - labelBounds.Width;
					BarLabelRect.X -= labelBounds.Width;
					break;
				case BlobAttributes.ParamCount:
					offsetInRectLeft = BarLabelRect.Left - labelBounds.Left - labelBounds.Width / 2;
					BarLabelRect.X -= labelBounds.Width / 2;
					break;
				default:
					offsetInRectLeft = BarLabelRect.Left - labelBounds.Left - labelBounds.Width * hAnchor;
					BarLabelRect.X -= labelBounds.Width * hAnchor;
					break;
			}

			offsetInRectTop = 0;
			CFormatString vMode = vPosMode;
			switch (vMode)
			{
				case CFormatString.Prelude:
					offsetInRectTop = BarLabelRect.Top - labelBounds.Top - labelBounds.Height;
					BarLabelRect.Y -= labelBounds.Height;
					break;
				case CFormatString.RootStatement:
					offsetInRectTop = BarLabelRect.Top - labelBounds.Top - labelBounds.Height / 2;
					BarLabelRect.Y -= labelBounds.Height / 2;
					break;
				default:
					offsetInRectTop = BarLabelRect.Top - labelBounds.Top - labelBounds.Height * vAnchor;
					BarLabelRect.Y -= labelBounds.Height * vAnchor;
					break;
			}
		}
		
		/// <summary>
		/// True only when every corner of labelRect lies strictly inside the angular range (in
		/// radians, as Atan2 returns) around the centre.
		/// </summary>
		public static bool WriteUInt32(TUIRectangle labelRect, double centerX, double centerY, double size, double minAngle, double maxAngle)
		{
			if (!IsInAngle(centerX, centerY, labelRect.Left, labelRect.Top, minAngle, maxAngle)) return false;
			if (!IsInAngle(centerX, centerY, labelRect.Right, labelRect.Top, minAngle, maxAngle)) return false;
			if (!IsInAngle(centerX, centerY, labelRect.Left, labelRect.Bottom, minAngle, maxAngle)) return false;
			if (!IsInAngle(centerX, centerY, labelRect.Right, labelRect.Bottom, minAngle, maxAngle)) return false;
			return true;
		}

		private static bool IsInAngle(double centerX, double centerY, double x, double y, double minAngle, double maxAngle)
		{
			// A corner exactly at the centre has no angle and counts as outside.
			if (centerX == x && centerY == y) return false;
            double angle = NormalizeAngle(Math.Atan2(y - centerY, x - centerX), minAngle, maxAngle);
			return (angle > minAngle) && (angle < maxAngle);
		}

        /// <summary>
        /// Adds or subtracts full turns to bring the angle into the range. Example: range 0 to π/2
        /// with -π/4 first becomes 7π/4, then falls back to -π/4 and fails the range test.
        /// </summary>
        private static double NormalizeAngle(double value, double minAngle, double maxAngle)
        {
            double Angle = value;
            while (Angle < minAngle) Angle += (Math.PI * 2);
            while (Angle > maxAngle) Angle -= (Math.PI * 2);
            return Angle;
        }

		/// <summary>
		/// The brush and pen are built from the label's frame settings and disposed once the
		/// rectangle is drawn.
		/// </summary>
		private void DrawLabelFrame(TUIRectangle fLabelMarkBounds, TDataLabel dataLabel)
		{
			using (TUIBrush fillBrush = Service2.TestJournal(IsoDateFormat, NewLineChars, fLabelMarkBounds, dataLabel.Frame, TUIColor.Empty))
			{
				using (TUIPen frmPen = CachedChunk.GenUnboxArg(dataLabel.Frame, TUIColor.Empty))
				{
					IsoDateFormat.IDString(frmPen, fillBrush, fLabelMarkBounds.X, fLabelMarkBounds.Y, fLabelMarkBounds.Width, fLabelMarkBounds.Height);
				}
			}
		}

        /// <summary>
        /// Squared distance, enough for comparisons without a square root.
        /// </summary>
        private static double DistanceSquared(TPointF point, TPointF origin)
        {
            return ((point.X - origin.X) * (point.X - origin.X) + (point.Y - origin.Y) * (point.Y - origin.Y));
        }

        /// <summary>
        /// Picks an attachment point on the label side facing the data point (ParentWindow). That
        /// is the middle of the left or right edge, or of the top or bottom edge, each with a
        /// Salt2-long stub toward the point. When both fit, the lower ExtensionTest4 quadrant wins,
        /// and a tie goes to the nearer one. Example: point (100,100) with label left edge 130
        /// gives stub (125, mid).
        /// </summary>
        private void DrawLeaderLine(WhitespaceNode labelPos, TUIRectangle labelBounds, bool hasExtraLabelOffset, DebuggerPopup labelPositions)
        {
            TPointF sideDot = TPointF.Empty;
            TPointF sideLine = TPointF.Empty;
            TPointF endDot = TPointF.Empty;
            TPointF endLine = TPointF.Empty;

            if (labelBounds.Left > labelPos.ParentWindow.X)
            {
                sideDot = new TPointF(labelBounds.Left, (labelBounds.Top + labelBounds.Bottom) / 2);
                sideLine = new TPointF(sideDot.X - Salt2, sideDot.Y);
                // The stub end is clamped so it never passes the data point.
                sideLine.X = ClampBetween(labelPos.ParentWindow.X, sideDot.X, sideLine.X);
            }
            if (labelBounds.Right < labelPos.ParentWindow.X)
            {
                sideDot = new TPointF(labelBounds.Right, (labelBounds.Top + labelBounds.Bottom) / 2);
                sideLine = new TPointF(sideDot.X + Salt2, sideDot.Y);
                sideLine.X = ClampBetween(labelPos.ParentWindow.X, sideDot.X, sideLine.X);
            }

            if (labelBounds.Top > labelPos.ParentWindow.Y)
            {
                endDot = new TPointF((labelBounds.Right + labelBounds.Left) / 2, labelBounds.Top);
                endLine = new TPointF(endDot.X, endDot.Y - Salt2);
                endLine.Y = ClampBetween(labelPos.ParentWindow.Y, endDot.Y, endLine.Y);
            }
            if (labelBounds.Bottom < labelPos.ParentWindow.Y)
            {
                endDot = new TPointF((labelBounds.Right + labelBounds.Left) / 2, labelBounds.Bottom);
                endLine = new TPointF(endDot.X, endDot.Y + Salt2);
                endLine.Y = ClampBetween(labelPos.ParentWindow.Y, endDot.Y, endLine.Y);
            }

            TPointF fPoint;
            TPointF fSecondPoint;
            if (sideDot == TPointF.Empty)
            {
                // When the label overlaps the data point on both axes, no attachment point exists
                // and no line is drawn.
                if (endDot == TPointF.Empty) return;
                fPoint = endDot;
                fSecondPoint = endLine;
            }
            else if (endDot != TPointF.Empty)
            {
                int sdQuadrant = labelPositions.ExtensionTest4(sideDot, labelPos.ParentWindow);
                int edQuadrant = labelPositions.ExtensionTest4(endDot, labelPos.ParentWindow);
                if (sdQuadrant < edQuadrant)
                {
                    fPoint = sideDot;
                    fSecondPoint = sideLine;
                }
                else if (sdQuadrant > edQuadrant)
                {
                    fPoint = endDot;
                    fSecondPoint = endLine;
                }
                else if (DistanceSquared(sideDot, labelPos.ParentWindow) < DistanceSquared(endDot, labelPos.ParentWindow))
                {
                    fPoint = sideDot;
                    fSecondPoint = sideLine;
                }
                else
                {
                    fPoint = endDot;
                    fSecondPoint = endLine;
                }
            }
            else
            {
                fPoint = sideDot;
                fSecondPoint = sideLine;
            }


            // A bend through the stub end is used only when the data point is farther from the
            // stub end than the stub is long.
            bool bTwoSegment = DistanceSquared(labelPos.ParentWindow, fSecondPoint) > DistanceSquared(fSecondPoint, fPoint);
            // 196 is 14 squared, so without an overlap shift a line under 14 units (scaled by
            // HistoryPointer) is skipped. Example: HistoryPointer 1 and distance 10 draws nothing.
            if (!hasExtraLabelOffset && DistanceSquared(fPoint, labelPos.ParentWindow) < 196.0 * HistoryPointer * HistoryPointer) return; //don't draw

            using (TUIPen frmPen = CachedChunk.ReadAsInt32Int(labelPos.DarkBlue, null))
            {
				int nPoints = bTwoSegment ? 3 : 2;
				TPointF[] fPoints = new TPointF[nPoints];
                fPoints[0] = labelPos.ParentWindow;
                if (bTwoSegment)
                {
                    fPoints[1] = fSecondPoint;
                    fPoints[2] = fPoint;
                }
                else
                {
                    fPoints[1] = fPoint;
                }

                IsoDateFormat.LayoutWidgets(frmPen, fPoints);
            }
        }

        /// <summary>
        /// Clamps dotPos between the two bounds whichever is larger. Example: bounds 130 and 100
        /// with dotPos 95 returns 100; dotPos 125 stays 125.
        /// </summary>
        private double ClampBetween(double LeftBound, double RightBound, double dotPos)
        {
            if (LeftBound < RightBound)
            {
                if (dotPos > RightBound) return RightBound;
                if (dotPos < LeftBound) return LeftBound;
            }
            else
            {
                if (dotPos > LeftBound) return LeftBound;
                if (dotPos < RightBound) return RightBound;
            }
            return dotPos;
        }

		/// <summary>
		/// Replaces the drawing target and the text options cache used by later draws.
		/// </summary>
		internal void CountDocs(SourceWithList iRef, TypeIconCache iTextOptionsCache)
		{
			IsoDateFormat = iRef;
			TextOptionsCache = iTextOptionsCache;
		}

		/// <summary>
		/// Sets Violet, the bounds that label offsets, widths and overlap clamping are measured
		/// against.
		/// </summary>
		internal void CheckedHandler(TUIRectangle chartBounds) 
		{
			this.Violet = chartBounds;
		}
	}
	#pragma warning restore 0618
}
