/*
 * Lays out and draws chart data labels, and turns date-axis values into comparable units.
 * TagReader builds on FakeRoute and keeps the series array (Weights) and a ThreeSettings (Macro).
 * Mixins sends free labels through EnumParamProps and per-point labels from NormalBlendOp
 * collections into VisitChildren. VisitChildren builds the text with GetBindings and DataAssign,
 * measures, aligns and draws it, and may draw a leader line to BindableBase.GrfMode. BsonDouble
 * truncates date values to day, month or year, tracks their minimum and maximum, and keeps index
 * maps between source order and sorted order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
	/// <summary>
	/// Data-label renderer for one chart; drawing state such as NextRoleIndex, IEnumeratorOfT,
	/// Element and DataScopeUris comes from FakeRoute, and AddObject and DeferredQuery replace
	/// parts of it between drawings.
	/// </summary>
	internal class TagReader : FakeRoute
	{
		internal ChartSeries[] Weights; //used for colors, names and data values for MD

		/// <summary>
		/// Only used in VisitChildren when either token has Resources set; AddObject can replace it
		/// after construction.
		/// </summary>
		private ThreeSettings Macro;
		/// <summary>
		/// The first eight arguments go to FakeRoute unchanged; serSeries and lOvr are kept for
		/// label text and the optional Macro adjustments.
		/// </summary>
		internal TagReader(DestItem drForeColor, ExcelFile exlLastPage,AlbumCase g, ExcelChart exlStartPage, TUIRectangle rLastModified, CorMethodAttr cmaStart,
			double noDefObj, TChartOptions[] lCOpt, ChartSeries[] serSeries, ThreeSettings lOvr) : base (drForeColor, exlLastPage, g, exlStartPage, rLastModified, cmaStart, noDefObj, lCOpt)
		{
			Weights = serSeries;
			Macro = lOvr;
		}

		/// <summary>
		/// Runs in two passes: labels not linked to a data label are placed on their own, then each
		/// series' per-point labels are drawn in point-index order.
		/// </summary>
		internal void Mixins(TDataLabel[] cLabelN, MyEndpoint ddAxis, Int32JsonToken[] mxFirstMsg, Int32JsonToken[] jtrMessage)
		{
			if (cLabelN != null)
			{
				for (int i = 0; i < cLabelN.Length; i++)
				{
					// Labels linked to TLinkOption.DataLabel are skipped here because they are
					// drawn by the per-series loop below.
					if (cLabelN[i].LinkedTo != TLinkOption.DataLabel) 
						EnumParamProps(cLabelN[i]);
				}
			}

			//Path for the labels.
			for (int s = 0; s < Weights.Length; s++)
			{
				// A null collection means this series has no labels to draw, so the series is
				// skipped.
				NormalBlendOp l = ddAxis.FromDouble(s, Weights[s].ChartOptionsIndex);
				if (l == null) continue;
				// Reset for every series; VisitChildren writes the last drawn label rectangle into
				// it through ref.
				TUIRectangle xlabel = TUIRectangle.Empty;
				// Loops up to and including Standard, the highest key ever added; gaps in the keys
				// read as null through the NormalBlendOp indexer and are skipped.
				for (int i = 0; i <= l.Standard; i++)
				{
					BindableBase pl = l[i];
					if (pl == null) continue;
					if (pl.EmptyNode.LabelOptions.Deleted) continue;
					// A label that points past the end of Weights is never drawn; a negative index
					// instead falls back to the series being looped.
					if (pl.EmptyNode.SeriesIndex >= Weights.Length) continue;

					// Passed as rootDefFont, so it is used only when the label has no font of its
					// own.
					TFlxChartFont defFont = DoRTBootstrap.DefaultLabelFont;

					int displayedSeriesIndex = pl.EmptyNode.SeriesIndex;
					if (displayedSeriesIndex < 0) displayedSeriesIndex = s; 

					// i becomes the point index and CharSetAnsi becomes the percent value used by
					// GetBindings, since VisitChildren passes labIndex and zoomRatio on as
					// TriggerState and uProxyA.
					VisitChildren(pl.EmptyNode, displayedSeriesIndex, Weights[s].ChartOptionsIndex, pl.ExpandPos, i, pl.CharSetAnsi, pl.PolyType, pl.LastException, pl.MaxIterCnt, pl.CatchSym, pl, pl.NLength, pl.Visitor, defFont, ref xlabel);
				}
			}

		}

		/// <summary>
		/// Returns the label text, or null to signal that nothing should be drawn; any part that
		/// DataAssign rejects makes the whole label null.
		/// </summary>
		internal TRichString GetBindings(Int32JsonToken cliRouting, TDataLabel sStrings, int postTime, int postACallsCount, int TriggerState, double uProxyA)
		{
			// Bar is the fallback when no chart options exist for postACallsCount; the type only
			// changes how DataAssign treats #N/A.
			TChartType ct = TChartType.Bar;
			if (SelectForLock != null && postACallsCount < SelectForLock.Length) ct = SelectForLock[postACallsCount].ChartType;

			switch(sStrings.LabelOptions.DataType)
			{
				// Manual text uses only the first entry of LabelValues; a rich string is returned
				// as it is, anything else is formatted.
				case TLabelDataValue.Manual:
				{
					object[] iLabel = sStrings.LabelValues;
					if (iLabel == null || iLabel.Length == 0) return null;
					TRichString v = iLabel[0] as TRichString;
					if (v != null) return v;
					return DataAssign(iLabel[0], sStrings.NumberFormat, ct);
				}
				case TLabelDataValue.SeriesInfo:
					// A label linked to the chart title shows the series title with an empty
					// format; a missing title returns null so no label is drawn.
					if (sStrings.LinkedTo == TLinkOption.ChartTitle)
					{
						object seriesNameValue = null;
						if (postTime >= 0 && postTime < Weights.Length) seriesNameValue = Weights[postTime].TitleValue;
						if (seriesNameValue == null) return null; //Cell with error
						string nf = string.Empty;
						return DataAssign(seriesNameValue, nf, ct);
					}
					else
					{
						// Parts are joined with "; " unless the label options set their own
						// separator.
						TRichString sep = new TRichString("; ");
						if (sStrings.LabelOptions.Separator != null)
							sep = new TRichString(sStrings.LabelOptions.Separator);

						TRichString result = null;
						if (sStrings.LabelOptions.ShowSeriesName)
						{
							// The first part starts the result and each later part is prefixed
							// with the separator.
							if (result == null) result = new TRichString(); else result += sep;
							object name = null;
							if (postTime >= 0 && postTime < Weights.Length) name = RuntimeVersion.ScaleSize(Weights[postTime].TitleValue, Weights[postTime].SeriesNumber);
							if (name != null)
							{
								// The series name gets its format from IncludeTest with an empty
								// label format and no per-value format.
								string format = DtoChildObject.IncludeTest(string.Empty, null, cliRouting);

								TRichString name2 = DataAssign(name, format, ct);
								if (name2 == null) return null;
								result += name2;
							}
						}
						if (sStrings.LabelOptions.ShowCategories)
						{
							if (result == null) result = new TRichString(); else result += sep;
							if (postTime >= 0 && postTime < Weights.Length)
							{
								object[] catsValues = Weights[postTime].CategoriesValues;
								object name = null;
								if (catsValues != null)
								{
									// Categories come from CategoriesValues when present; an
									// out-of-range index leaves the name null and nothing is
									// appended.
									if (TriggerState >= 0 && 
										TriggerState < catsValues.Length)
									{
										name = catsValues[TriggerState];
									}
								}
								else
								{
									// Without cached categories, CurrentList.Reformat supplies the
									// text for this point index and the returned color is
									// discarded.
									string nameStr;
									TUIColor dummy = TUIColor.Empty;								
									CurrentList.Reformat(cliRouting, TriggerState, 1, out dummy, out nameStr);
									name = nameStr;
								}

								if (name != null)
								{
									string valueFormat = null;
									string[] catFormat = Weights[postTime].CategoriesFormats;
									// A per-point format is taken only when CategoriesFormats has
									// an entry at this index.
									if (catFormat != null && TriggerState >= 0 && TriggerState < catFormat.Length)
									{
										valueFormat = catFormat[TriggerState];
									}							

									string format = null;
									// With percents shown the format stays null, so the category
									// is formatted without the label's number format.
									if (!sStrings.LabelOptions.ShowPercents)
									{
										format = DtoChildObject.IncludeTest(sStrings.NumberFormat, valueFormat, cliRouting);
									}

									TRichString name2 = DataAssign(name, format, ct);
									if (name2 == null) return null;									
									result += name2;
								}
							}
						}

						bool shVal = sStrings.LabelOptions.ShowValues;
						// The value is also checked when only percents are shown and uProxyA is 0;
						// for example ShowValues false, ShowPercents true, uProxyA 0 and a #N/A
						// value on a line chart make DataAssign return null, so the whole label is
						// dropped even though the value would not be appended.
						if (shVal ||  (sStrings.LabelOptions.ShowPercents && uProxyA == 0))
						{
							if (shVal)
							{
								if (result == null) result = new TRichString(); else result += sep;
							}

							if (postTime >= 0 && postTime < Weights.Length)
							{
								object[] valValues = Weights[postTime].DataValues;
								if (valValues != null)
								{
									if (TriggerState >= 0 && TriggerState < valValues.Length)
									{
										string valueFormat = null;
										string[] vFormat = Weights[postTime].DataFormats;
										if (vFormat != null && TriggerState >= 0 && TriggerState < vFormat.Length)
										{
											valueFormat = vFormat[TriggerState];
										}							
										string format = null;
										if (!sStrings.LabelOptions.ShowPercents)
										{
											format = DtoChildObject.IncludeTest(sStrings.NumberFormat, valueFormat, cliRouting);
										}

										TRichString val = DataAssign(valValues[TriggerState], format, ct);
										if (val == null) return null;									

										// The value text is appended only when values are shown;
										// in the percent-only case above it served just as a
										// plottability check.
										if (shVal) result += val; 
									}
								}
							}
						}

						if (sStrings.LabelOptions.ShowPercents)
						{
							if (result == null) result = new TRichString();
							else
							{
								// A percent after a category with no value goes on a new line,
								// giving "Q1\n25%" rather than "Q1; 25%".
								if (sStrings.LabelOptions.ShowCategories && !sStrings.LabelOptions.ShowValues)
									result += new TRichString("\n");
								else
									result += sep;
							}

							string format = DtoChildObject.IncludeTest(sStrings.NumberFormat, null, cliRouting);
							// With no format the percent uses "0%", so a uProxyA of 0.25 renders
							// as "25%".
							if (format == null || format.Length == 0) format = "0%";

							TRichString val = DataAssign(uProxyA, format, ct);
							if (val == null) return null;
							result += val;
						}
						return result;
					}
				default:
					return null;
			}

		}

		//sets the final format of the data.
		//returns null if the cell value cannot be plotted.
		TRichString DataAssign(object textValue, string format, TChartType chartType)
		{
			// Empty cells follow DoRTBootstrap.PlotEmptyCells: NotPlotted gives null, Zero formats
			// 0, and any other mode falls through to formatting the null value itself.
			TUIColor foreColor = TUIColor.Empty;

			bool barChart = chartType == TChartType.Bar;
			if (textValue == null)
			{
				switch(DoRTBootstrap.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted:
						return null;                        
					case TPlotEmptyCells.Zero:
						return TFlxNumberFormat.FormatValue(0, format, ref foreColor, Element);
				}
			}

			// #N/A is dropped on non-bar charts and formatted as the value on bar charts; every
			// other error value is shown as a formatted 0.
			if (textValue is TFlxFormulaErrorValue)
			{
				TFlxFormulaErrorValue er = (TFlxFormulaErrorValue) textValue;
				if (er == TFlxFormulaErrorValue.ErrNA)
				{
					if (!barChart) return null;
				}
				else
					return TFlxNumberFormat.FormatValue(0, format, ref foreColor, Element);
			}

			return TFlxNumberFormat.FormatValue(textValue, format, ref foreColor, Element); 
		}

		//Position of the label taking into account the reference point. Before rotating.
		private TUIRectangle PopScanbeam(TDataLabel lb, double rWidth, double rHeight)
		{
            // TextOptions X and Y are read as fractions of 4000 of IEnumeratorOfT; for example
            // Left 10, Width 400 and X 2000 give a left edge of 10 + 400 * 2000 / 4000 = 210.
            return new TUIRectangle(
                IEnumeratorOfT.Left + IEnumeratorOfT.Width * lb.TextOptions.X / 4000,
                IEnumeratorOfT.Top + IEnumeratorOfT.Height * lb.TextOptions.Y / 4000,
                 rWidth, rHeight);
		}

		/// <summary>
		/// One fifth of the width, for example 500 gives 100; VisitChildren uses it as label width
		/// when adjHAlign is not RunOnce.
		/// </summary>
		internal static double TestPrimaryKey(TUIRectangle r)
		{
            return r.Width / 5;
		}

		/// <summary>
		/// Same 1/4000 offset as PopScanbeam but relative to r, with a width of one fifth of r and
		/// r's full height.
		/// </summary>
		internal static TUIRectangle TryRaven(TUIRectangle r, TDataLabel lb)
		{
            TUIRectangle t = new TUIRectangle(
                r.Left + r.Width * lb.TextOptions.X / 4000,
                r.Top + r.Height * lb.TextOptions.Y / 4000,
                 TestPrimaryKey(r), r.Height);
			return t;
		}

		//Returns trye if x,y was changed.
		internal static bool VisitKeywords(TUIRectangle chartRect, TUIRectangle hdX, BindableBase sf, bool chValManual, double xCorrec, double yCorrec)
		{
			// Only MDPARENT moves the anchor; every other mode returns false and leaves ExpandPos
			// unchanged.
			TChartLabelPosition p = sf.EmptyNode.TextOptions.Position;
			switch(p.TopLeftMode)
			{
				case TChartLabelPositionMode.MDFX:
					return false;
				case TChartLabelPositionMode.MDABS:
					return false;
				case TChartLabelPositionMode.MDPARENT:
					if (chValManual) return false; //absolute position of label overrides absolute of manual points
                    // The offset scales hdX by X1 / 1000; for example xCorrec 1, width 200 and X1
                    // 100 move the anchor 20 to the right.
                    sf.ExpandPos.X += xCorrec * hdX.Width * p.X1 / 1000;
                    // Each coordinate is clamped to chartRect after its shift, so the anchor never
                    // leaves the chart area.
                    if (sf.ExpandPos.X < chartRect.X) sf.ExpandPos.X = chartRect.X;
                    if (sf.ExpandPos.X > chartRect.Right) sf.ExpandPos.X = chartRect.Right;
                    
                    sf.ExpandPos.Y += yCorrec * hdX.Height * p.Y1 / 1000;
                    if (sf.ExpandPos.Y < chartRect.Y) sf.ExpandPos.Y = chartRect.Y;
                    if (sf.ExpandPos.Y > chartRect.Bottom) sf.ExpandPos.Y = chartRect.Bottom;
                    return true;
				case TChartLabelPositionMode.MDKTH:
					return false;
				case TChartLabelPositionMode.MDCHART:
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Lays out a label that has no data point of its own, relative to the current drawing
		/// area.
		/// </summary>
		internal void EnumParamProps(TDataLabel lb)
		{
			if (lb == null) return;

			// A label without LabelOptions is still drawn; only an explicit Deleted flag stops it.
			if (lb.LabelOptions != null && lb.LabelOptions.Deleted) return;

			TUIRectangle normalR = PopScanbeam(lb, IEnumeratorOfT.Width, IEnumeratorOfT.Height);
			normalR.Width = (IEnumeratorOfT.Right - normalR.Left - 10); //less likely to move the left anchor point		

			TUIRectangle lParent = TUIRectangle.Empty;
			// RunOnce and ValidHmac keep normalR's size, zero alignment factors leave the anchor
			// at its left and top, and a null sf and null tokens skip the leader line and Macro
			// steps; the rectangle written to lParent is not used.
			VisitChildren(lb, lb.SeriesIndex, 0, normalR, 0, 0, ParameterType.RunOnce, _COR_IL_MAP.ValidHmac, 0, 0, null, null, null, null, ref lParent);
		}

		/// <summary>
		/// Order matters: text is built and measured, aligned around lbRect, the frame is drawn,
		/// then the text, and last the optional leader line; parentLabelRect receives the aligned
		/// text rectangle.
		/// </summary>
		internal void VisitChildren(TDataLabel lbTag, int sIndex, int chOption, TUIRectangle lbRect, 
			int labIndex, double zoomRatio, ParameterType adjHAlign, _COR_IL_MAP adjVAlign, double hAlignAdj, double vAlignAdj,
			 BindableBase sf, Int32JsonToken jtrEnableTag, Int32JsonToken jtrStop, TFlxChartFont rootDefFont, ref TUIRectangle parentLabelRect)
		{
			if (lbTag == null) return;

			int textRotation = 0;
			// Any mode other than RunOnce resets the width to a fifth of the area, and any mode
			// other than ValidHmac resets the height to the full area height.
			if (adjHAlign != ParameterType.RunOnce) lbRect.Width = TestPrimaryKey(IEnumeratorOfT);
			if (adjVAlign != _COR_IL_MAP.ValidHmac) lbRect.Height = IEnumeratorOfT.Height;

			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;
			if (lbTag.TextOptions != null)
			{
				hAlign = lbTag.TextOptions.HAlign;
				vAlign = lbTag.TextOptions.VAlign;
				textRotation =lbTag.TextOptions.Rotation;
			}

			TUIFont f;
			
			// The label's own font wins; otherwise rootDefFont, then the default label font, both
			// scaled by LoggerName.
			if (lbTag.TextOptions != null && lbTag.TextOptions.Font != null)
			{
				f = DataScopeUris.TagType(lbTag.TextOptions.Font.Font, lbTag.TextOptions.Font.Scale * LoggerName);
			}
			else
			{
				TFlxChartFont fnt = DoRTBootstrap.DefaultLabelFont;
				if (rootDefFont != null) fnt = rootDefFont;
				f = DataScopeUris.TagType(fnt.Font, fnt.Scale * LoggerName);
			}                            


			TRichString value = GetBindings(null, lbTag, sIndex, chOption, labIndex, zoomRatio);
			// Returning here leaves parentLabelRect unchanged, so the caller keeps the previous
			// label's rectangle.
			if (value == null) return;

			bool isHPopServer;
			// The stored rotation goes through BsonInt64.PossibleNames to get the angle t in
			// degrees plus a flag; sine and cosine are computed once and reused by the layout and
			// Macro calls.
			double t = BsonInt64.PossibleNames(textRotation, out isHPopServer);

			double sind = Math.Sin(t * Math.PI / 180);
			double cosd = Math.Cos(t * Math.PI / 180);

			TUISize textSize;
			TokenElement boundaryCycles;
			ServiceBuilder layers;

			bool hAlignLocked;
			ErrorCodes textHAlign = ErrorCodes.OutputModel;
			HttpEntity textVAlign = HttpEntity.FdPinvokeImpl;
			BsonInt64.UpdateSeat(hAlign, ref textHAlign, out hAlignLocked);
			BsonInt64.AbortCopyAsync(vAlign, t, ref textVAlign);

			CV_EXPROCFLAGS.IsEmptyColor(NextRoleIndex, DataScopeUris, LoggerName, lbRect, 0, true, t, isHPopServer, value, f, null, out textSize, out boundaryCycles, out layers);

			// Text that produced no lines draws nothing, not even the frame.
			if (boundaryCycles.Count <= 0) return;


			double[] horzVolume; double[] verRes;
            TUIRectangle textRect = CV_EXPROCFLAGS.FixRootDest(out horzVolume, out verRes, value, textVAlign, ref textHAlign, 0, t, lbRect, 
				0, textSize, hAlignLocked, isHPopServer, sind, cosd, boundaryCycles, Element.Linespacing, vAlign);

			// The measured rectangle is grown by 2.5 and 5 before alignment, so the shifts below
			// and the frame use the padded size.
			textRect.Inflate(2.5f, 5);
			double hAccess = 0;
			// BaseDictionary shifts by the full width, Import by half, others by hAlignAdj; for
			// example lbRect.Left 100, textRect.Left 90 and width 40 with Import give hAccess -10
			// and lbRect.X 80, matching the moved text's left edge.
			switch(adjHAlign)
			{
				case ParameterType.BaseDictionary:
					hAccess = lbRect.Left - textRect.Left - textRect.Width;
					lbRect.X -= textRect.Width;
					break;
				case ParameterType.Import:
					hAccess = lbRect.Left - textRect.Left - textRect.Width/2;
					lbRect.X -= textRect.Width/2;
					break;
				default:
					hAccess = lbRect.Left - textRect.Left - textRect.Width * hAlignAdj;
					lbRect.X -= textRect.Width * hAlignAdj;
					break;
			}

			double vAccess = 0;
			// The vertical shift mirrors the horizontal one: full height for PrettyPrinter, half
			// for YyDgoto, and a vAlignAdj fraction otherwise.
			switch(adjVAlign)
			{
				case _COR_IL_MAP.PrettyPrinter:
					vAccess = lbRect.Top - textRect.Top - textRect.Height;
					lbRect.Y -= textRect.Height;
					break;
				case _COR_IL_MAP.YyDgoto:
					vAccess = lbRect.Top - textRect.Top - textRect.Height/2;
					lbRect.Y -= textRect.Height/2;
					break;
				default:
					vAccess = lbRect.Top - textRect.Top - textRect.Height * vAlignAdj;
					lbRect.Y -= textRect.Height * vAlignAdj;
					break;
			}

            // Moves textRect and its line position arrays by the computed offsets together, so
            // text and frame stay aligned.
            CV_EXPROCFLAGS.ScanGetter(ref textRect, horzVolume, verRes, hAccess, vAccess);
            // Recorded before any Macro adjustment, so the caller sees the aligned rectangle and
            // not the adjusted one.
            parentLabelRect = textRect;

			// && binds tighter than ||, so Macro runs when either token is present and has
			// Resources set.
			if (jtrEnableTag != null && jtrEnableTag.Resources || jtrStop != null && jtrStop.Resources)
			{
				Macro.GetByIndex(jtrEnableTag, jtrStop, ref lbRect);
                Macro.IsLoginRequest(jtrEnableTag, jtrStop, ref textRect, ref horzVolume, ref verRes,
                    boundaryCycles, sind, cosd);
			}

            // The frame is drawn before the text so the fill lies under the letters.
            DrawVString(textRect, lbTag);
        
			TUIColor labelColor = Colors.Black;
			if (lbTag.TextOptions != null && lbTag.TextOptions.TextColor != null) labelColor = lbTag.TextOptions.TextColor.FgColor;

			// TestCase and ParseMetadata bracket the single WriteOperand call; keep them paired
			// around any added drawing.
			NextRoleIndex.TestCase();
			CV_EXPROCFLAGS.WriteOperand(Element, NextRoleIndex, DataScopeUris, LoggerName, true, ref lbRect, ref IEnumeratorOfT, ref lbRect, ref textRect, 0, 
				hAlign, vAlign, t, labelColor, new FindReferences(TFlxFontStyles.None),
				value, textSize, boundaryCycles, f, layers, horzVolume, verRes, TFlxReadingOrder.Context, 1);
			NextRoleIndex.ParseMetadata();

			// The leader line needs both a point record and its GenderEncoder flag; free labels
			// pass null and never get one.
			if (sf != null && sf.GenderEncoder == true)
			{
				DrawVString(sf, textRect);
			}
		}

		/// <summary>
		/// Brush and pen both come from the label frame and are disposed as soon as the rectangle
		/// is drawn.
		/// </summary>
		private void DrawVString(TUIRectangle rectangle, TDataLabel lb)
		{
			using(TUIBrush br = DtoChildObject.TypeAttribute(NextRoleIndex, Element, rectangle, lb.Frame, TUIColor.Empty))
			{
				using(TUIPen pen = CurrentList.BuildLambda(lb.Frame, TUIColor.Empty))
				{
					NextRoleIndex.GetResource(pen, br, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
				}
			}
		}

		/// <summary>
		/// Squared distance, enough for comparing which point is nearer; for example (0,0) and
		/// (3,4) give 25.
		/// </summary>
		private static double GetStringValue(TPointF p1, TPointF p2)
		{
			return (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
		}

		/// <summary>
		/// Picks the edge midpoint of textRect nearest GrfMode, checking left, right, top, then
		/// bottom; strict &lt; keeps the earlier edge on ties.
		/// </summary>
		private void DrawVString(BindableBase sf, TUIRectangle textRect)
		{
			TPointF closestPoint = new TPointF(textRect.Left, (textRect.Top + textRect.Bottom) / 2);
			TPointF line2 = new TPointF(closestPoint.X - 5,  closestPoint.Y);
			TPointF midPoint = new TPointF(textRect.Right, (textRect.Top + textRect.Bottom) / 2);
			if (GetStringValue(midPoint, sf.GrfMode) < GetStringValue(closestPoint, sf.GrfMode))
			{
				closestPoint = midPoint; line2 = new TPointF(closestPoint.X  + 5 , closestPoint.Y);
			}

			midPoint = new TPointF((textRect.Right + textRect.Left) / 2, textRect.Top);
			if (GetStringValue(midPoint, sf.GrfMode) < GetStringValue(closestPoint, sf.GrfMode))
			{
				closestPoint = midPoint; line2 = new TPointF(closestPoint.X , closestPoint.Y - 5);
			}

			midPoint = new TPointF((textRect.Right + textRect.Left) / 2, textRect.Bottom);
			if (GetStringValue(midPoint, sf.GrfMode) < GetStringValue(closestPoint, sf.GrfMode))
			{
				closestPoint = midPoint; line2 = new TPointF(closestPoint.X , closestPoint.Y + 5);
			}

			using(TUIPen pen = CurrentList.EmitInt(sf.CharsAll, null))
			{
				// Draws GrfMode to a point 5 units outside the chosen edge, then onto the edge
				// midpoint, using a pen built from CharsAll.
				NextRoleIndex.InheritsFrom(pen, new TPointF[]{sf.GrfMode, line2, closestPoint});
			}
		}
		/// <summary>
		/// Swaps the drawing target and Macro, so later calls to Mixins or EnumParamProps use the
		/// new ones.
		/// </summary>
		internal void AddObject(AlbumCase gr, ThreeSettings lOvr)
		{
			NextRoleIndex = gr;
			Macro = lOvr;
		}

		/// <summary>
		/// Sets the area that PopScanbeam, TestPrimaryKey and EnumParamProps measure against; call
		/// before laying out labels for a new area.
		/// </summary>
		internal void DeferredQuery(TUIRectangle r)
		{
            IEnumeratorOfT = r;
        }
    }
	/// <summary>
	/// Value pair compared field by field, with a hash built from both fields by
	/// TableJoin.SetLifetime, so equal pairs match as dictionary keys.
	/// </summary>
	internal struct MongoAdmin
	{
		private int mCount;
		private int endpPointer;

		public MongoAdmin(int segCount, int endpOffset)
		{
			mCount = segCount;
			endpPointer = endpOffset;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is MongoAdmin)) return false;
			MongoAdmin s1 = (MongoAdmin) obj;
			return mCount == s1.mCount && endpPointer == s1.endpPointer;
		}

		public override int GetHashCode()
		{
			return TableJoin.SetLifetime(new int[] { mCount, endpPointer });
		}
	}
	/// <summary>
	/// Per-series label records keyed by point index; Standard holds the highest key added and is
	/// the loop bound in Mixins.
	/// </summary>
	internal class NormalBlendOp: Dictionary<int, BindableBase>
	{
		internal int Standard;

		/// <summary>
		/// Hides the Dictionary indexer so a missing key yields null instead of throwing
		/// KeyNotFoundException.
		/// </summary>
		internal new BindableBase this[int inx]
		{
			get
			{
				BindableBase bind;
				if (!TryGetValue(inx, out bind)) return null;
				return bind;
			}
		}

		internal void MaybeDestroy(int sInx, BindableBase pl)
		{
			// Standard is updated before Add, so a duplicate key still raises Standard before Add
			// throws ArgumentException.
			if (sInx > Standard) Standard = sInx;
			Add(sInx, pl);
		}
	}

	/// <summary>
	/// Placement record for one point's label: anchor rectangle, label, percent value, alignment
	/// modes and factors, optional leader line data and tokens.
	/// </summary>
	internal class BindableBase : ICloneable
	{
		internal TUIRectangle ExpandPos;
		internal TDataLabel EmptyNode;
		internal double CharSetAnsi;
		internal bool GenderEncoder;
		internal ChartLineOptions CharsAll;
		internal ParameterType PolyType;
		internal _COR_IL_MAP LastException;
		internal double MaxIterCnt;
		internal double CatchSym;
		internal TPointF GrfMode;
        internal Int32JsonToken NLength;
        internal Int32JsonToken Visitor;


        internal BindableBase(TUIRectangle Maximize, TDataLabel NamespaceCount, double LibraryVersion)
		{
			ExpandPos = Maximize;
			EmptyNode = NamespaceCount;
			CharSetAnsi = LibraryVersion;
			// These defaults make VisitChildren keep the anchor rectangle's size unless a caller
			// sets other modes.
			PolyType = ParameterType.RunOnce;	
			LastException = _COR_IL_MAP.ValidHmac;	
		}
		#region ICloneable Members

		public object Clone()
		{
			// MemberwiseClone copies fields shallowly; the label and line options are cloned so
			// edits to the copy do not reach the original, while both tokens stay shared.
			BindableBase c = (BindableBase) MemberwiseClone();
			if (EmptyNode != null) c.EmptyNode = (TDataLabel) EmptyNode.Clone();	
			if (CharsAll != null) c.CharsAll = (ChartLineOptions) CharsAll.Clone();
			return c;
		}


		#endregion
	}

	/// <summary>
	/// Field container with no behavior; every array and value is filled by the code that creates
	/// it.
	/// </summary>
	internal class DefRangeSym2
	{
        internal TPointF[] Credentials, SubTypes, SingleNodeJs, ASCENDING;
		internal bool[] ObjectId, Initializer;
		internal double ZeroPosition;
        internal TChartDropBars Endregion;
	}

	/// <summary>
	/// Used for caching the labels for MD.
	/// </summary>
	internal struct MvxCommand
	{
		internal ChartSeries DetailColumn;
		internal TPointF[] IsDateTime;
		internal ChartSeriesOptions TwitterSearch;
		internal Int32JsonToken Demand, MsgAddEvent;

		/// <summary>
		/// Stores the five arguments without checks; null arrays and options are kept as given.
		/// </summary>
		internal MvxCommand(ChartSeries NoConflicts, TPointF[] Selector, ChartSeriesOptions Confidence, Int32JsonToken Allocation, Int32JsonToken ADateTime)
		{
			DetailColumn = NoConflicts;
			IsDateTime = Selector;
			TwitterSearch = Confidence;
			Demand = Allocation;
			MsgAddEvent = ADateTime;
		}
	}

	/// <summary>
	/// Contains values for ordering DateTime axes
	/// </summary>

	internal class BsonDouble
	{
		private int[] LeftMargins, Packed; //There is no Linq, we must do a dirty hack.
		private ExcelFile CanSetText;
		/// <summary>
		/// Lowest value on the axis.
		/// </summary>
		internal double Pending;
		/// <summary>
		/// Highest value on the axis.
		/// </summary>
		internal double UnsafeScope;

		/// <summary>
		/// The workbook is kept for its OptionsDates1904 setting, which NDCTest needs when
		/// converting dates.
		/// </summary>
		internal BsonDouble(ExcelFile HasResources)
		{
			CanSetText = HasResources;
		}

		/// <summary>
		/// Converts the dates to numerical values.
		/// </summary>
		/// <param name="AutoScroll">Chart series.</param>
		/// <param name="Employees">DateUnits in wich the axis is.</param>
		/// <param name="SecretColumn">Array of values.</param>
		/// <returns>True if all values were dates and false if not.</returns>
		internal bool SetHint(ChartSeries AutoScroll, BaseDomain Employees, object[] SecretColumn)
		{
			// Null input returns false without touching the maps or Pending and UnsafeScope, so
			// values from an earlier call remain.
			if (SecretColumn == null) return false;
			bool allDates = true;

			List<OneEndpoint> sortList = new List<OneEndpoint>(SecretColumn.Length); 
			bool firstValue = true;

			for (int i = 0; i < SecretColumn.Length; i++)
			{
				if (SecretColumn[i] == null) continue;
				// Nulls are skipped without effect, but any other non-double entry makes the
				// result false; for example {1.0, null, "x"} returns false.
				if (!(SecretColumn[i] is double))
				{
					allDates = false; continue;
				}

				double doubleValue = (double) SecretColumn[i];

				sortList.Add(new OneEndpoint(i, doubleValue));
				// Minimum and maximum use the truncated unit values, while sortList keeps the raw
				// value with its source index and is ordered by OneEndpoint's own comparison.
				if (firstValue)
				{
					Pending = NDCTest(doubleValue, Employees);
					UnsafeScope = Pending;
					firstValue = false;
				}
				else
				{
					double ddVal = NDCTest(doubleValue, Employees);
					if (ddVal < Pending) Pending = ddVal;
					if (ddVal > UnsafeScope) UnsafeScope = ddVal;										
				}
			}

			sortList.Sort();

			// Both maps are sized to the full input, including skipped entries, so any source
			// index can be looked up.
			LeftMargins = new int[SecretColumn.Length];
			Packed = new int[SecretColumn.Length];

			// Positions with no plotted value stay -1, so ReplaceWhere leaves those indexes
			// unchanged. Example: 5 values with 2 nulls sort 3 entries, so slots 3 and 4 of Packed
			// and the two null slots of LeftMargins hold -1.
			for (int j = 0; j < LeftMargins.Length; j++)
			{
				LeftMargins[j] = -1;
				Packed[j] = -1;
			}

			for (int i = 0; i < sortList.Count; i++)
			{
				// Packed maps a sorted position to its source index. LeftMargins is the reverse,
				// mapping a source index to its sorted position. Non-double values were never
				// added, so their LeftMargins slot keeps the -1 set above.
				Packed[i] = sortList[i].SignedExpiry;
				LeftMargins[sortList[i].SignedExpiry] = i;
			}
			
			return allDates;
		}
	

		/// <summary>
		/// Maps a source index to its sorted position; with no maps, an index past the end or an
		/// unplotted slot, the index comes back unchanged, so with LeftMargins {1, 0, -1} inputs 0,
		/// 2 and 5 give 1, 2 and 5.
		/// </summary>
		internal int ReplaceWhere(int ReturnType)
		{
			if (LeftMargins == null) return ReturnType;
			if (ReturnType >= LeftMargins.Length) return ReturnType;
			if (LeftMargins[ReturnType] < 0) return ReturnType;
			return LeftMargins[ReturnType];
		}

		/// <summary>
		/// Returns max - min
		/// </summary>
		internal double VisualLines
		{
			get
			{
				// Zero when SetHint saw no doubles or all truncated values are equal.
				return UnsafeScope - Pending;
			}
		}

		/// <summary>
		/// Converts the double value using dateUnits.
		/// </summary>
		/// <param name="BaseAdress">Original value.</param>
		/// <param name="TriggerKey">DateUnits.</param>
		/// <returns>The double representing the dateType.</returns>
		internal double NDCTest(double BaseAdress, BaseDomain TriggerKey)
		{
			// Converters floors to a whole day, so 45000.75 gives 45000; SourceFile snaps to the
			// first day of the month and ChainStack to January 1, both through the workbook's 1904
			// setting; other units return the value unchanged.
			switch(TriggerKey)
			{
				case BaseDomain.Converters:
					return Math.Floor(BaseAdress);
				case BaseDomain.SourceFile:
				{
					DateTime dt = FlxDateTime.FromOADate(BaseAdress, CanSetText.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(dt.Year, dt.Month, 1), CanSetText.OptionsDates1904);
				}
				case BaseDomain.ChainStack:
					return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(BaseAdress, CanSetText.OptionsDates1904).Year, 1,1),CanSetText.OptionsDates1904);
			}
			return BaseAdress;
		}

		/// <summary>
		/// Converts the double value using dateUnits.
		/// </summary>
		/// <param name="Departures">Original value.</param>
		/// <param name="ConnectionMode">DateUnits.</param>
		/// <param name="Executor">Number of units to travel from value</param>
		/// <param name="Ascending">Use 1904 dates.</param>
		/// <returns>The double representing the dateType plus numberToTravel.</returns>
		internal static double TestWhereBIsD(double Departures, BaseDomain ConnectionMode, int Executor, bool Ascending)
		{
			// Adds Executor days, months or years through DateTime, so month and year steps follow
			// calendar rules, for example January 31 plus one month lands on the last day of
			// February.
			switch(ConnectionMode)
			{
				case BaseDomain.Converters:            
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Departures,Ascending).AddDays(Executor), Ascending);

				case BaseDomain.SourceFile:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Departures,Ascending).AddMonths(Executor), Ascending);
				case BaseDomain.ChainStack:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Departures,Ascending).AddYears(Executor), Ascending);
			}
			return Departures;
		}


		/// <summary>
		/// Approximate length of one unit in days: 30 for SourceFile, 365 for ChainStack and 1 for
		/// anything else.
		/// </summary>
		internal static int ReadPIMapping(BaseDomain IsMapReduce)
		{
			switch(IsMapReduce)
			{
				case BaseDomain.SourceFile:
					return 30;
				case BaseDomain.ChainStack:
					return 365;
				default:
					return 1;
			}
		}
    }
	/// <summary>
	/// Used for caching the labels for MD.
	/// </summary>
	internal struct MvxTrace
	{
        internal bool MdReuseSlot, EmitTotal, ClassLayouts;
		internal TPointF[] SystemLogger;

		internal MvxTrace(bool BaseType, bool AllowFunctionLevel, bool Better)
		{
			MdReuseSlot = BaseType;
			EmitTotal = AllowFunctionLevel;
			ClassLayouts = Better;
			// SystemLogger starts null and is not a constructor argument; only the three flags
			// come from the caller.
			SystemLogger = null;
		}
	}

}
