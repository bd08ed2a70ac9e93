/*
 * Lays out and draws data labels for chart points, including their frames and leader lines.
 * SetSnapshot walks each series' point tags and hands each visible label to PopOnBigWorks.
 * PopOnBigWorks builds the text with GetAddressKind, measures and places it with PositionLabel,
 * and retries auto-positioned labels that fall outside their sector. It then nudges the label
 * through the per-series HttpCompleted object, keeps it within the visible rectangle, and draws
 * the frame, text and leader line. State shared across calls lives in inherited members (the
 * canvas ConnectionName, the bounds VerFEBuild, the visible rect NSpinOrbitals) plus LabelPainter,
 * and GetMember and TestHsl can swap the canvas, painter and bounds between rendering calls.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Passes all layout inputs to PointData and keeps only the series array, an optional
	/// per-series value override, the flag used when building number formats, and the painter used
	/// for the FromDate adjustments and for leader lines.
	/// </summary>
	internal class CountedTagger: PointData
	{
		#region Fields
		/// <summary>
		/// Indexed by row (series position); its Length is the bound for every row check here. Each
		/// entry supplies ChartOptionsIndex, TitleValue, SeriesNumber, CategoriesValues/Formats and
		/// DataValues/Formats.
		/// </summary>
		internal ChartSeries[] JobBlockTime;

		/// <summary>
		/// When non-null, ValuesOverride[row] replaces the series' DataValues as the source for
		/// value labels, using the same row and column indexes; it is set only in the constructor.
		/// </summary>
		private readonly object[][] ValuesOverride;
		/// <summary>
		/// Passed to every Wireup.UsesVariable call that builds a number format for series-name,
		/// category, value and percent parts.
		/// </summary>
		private bool FormatFlag;
		/// <summary>
		/// Used for drawing the leader line, and for rect adjustments only when data or otherData
		/// has FromDate set; GetMember can replace it after construction.
		/// </summary>
		[Borrower]
		private MemberIcon LabelPainter;

		internal const double CheckpointByte = 5d;

		#endregion

		#region Constructors

		/// <summary>
		/// The js and ed arrays are stored as references, not copied, so later changes by the
		/// caller show up in the labels built here.
		/// </summary>
		internal CountedTagger(SecureModule xls, ExcelFile obj, DbiDbgHdr graphics, ExcelChart chart, TUIRectangle dataRect, TUIRectangle plotRect, TUIRectangle chartRect, SubClass fullSize,
			double zoom, TChartOptions[] chartOpt, ChartSeries[] js, object[][] ed, MemberIcon painter, bool baseOption1, bool baseOption2, bool formatFlag): base(xls, obj, graphics, chart, dataRect, plotRect, chartRect, fullSize,
			zoom, chartOpt, baseOption1, baseOption2)
		{
			this.JobBlockTime = js;
			this.ValuesOverride = ed;
			
			this.LabelPainter = painter;
			this.FormatFlag = formatFlag;
		}
		
		#endregion

		#region Update
		/// <summary>
		/// Draws the optional standalone label first, then the point labels of every series.
		/// tags.TestMapUInt32 yields the tag list for series k, whose Indexer is the highest valid
		/// index; sc[-1] serves as the parent label source for all points of that series.
		/// </summary>
		internal void SetSnapshot(TDataLabel label, MongoUser tags, TUIRectangle[][] rectangle)
		{
			if (label != null)
			{				
				// Uses the default title font and the label's own EnclosingRect as the anchor,
				// because useOutsideSize is false.
				this.Recalculate(label, null, EXTERN.DefaultTitleFont, TUIRectangle.Empty, false);
			}

			for (int k = 0; k < this.JobBlockTime.Length; k++)
			{
				ArraySeq_bool sc = tags.TestMapUInt32(k, this.JobBlockTime[k].ChartOptionsIndex);
				if(sc != null)
				{
					// One HttpCompleted per series, shared by both passes below and passed on as
					// outList, so every label of the series is placed against the same object.
					HttpCompleted routes = new HttpCompleted();

					// Starts past the last index so that, if no point breaks the forward loop, the
					// backward loop runs zero times and CreateManifest is not called.
					int firstOfset = sc.Indexer + 1;
					ContainsADest prevT = sc[-1];
					// Forward pass with forceResolve true, stopping at the first point whose
					// anchor X is left of Retargetable.CodeOnly (the centerX used by SetMethod).
					// Example: Indexer 4 and point 2 is the first such point: points 0 and 1 go
					// forward, then 4, 3, 2 go backward.
					for (int i = 0; i <= sc.Indexer; i++)
					{
						ContainsADest t = sc[i];
						if (t != null && t.Retargetable != null && t.BulkIndex.X < t.Retargetable.CodeOnly)
						{
							firstOfset = i;
							break;
						}
						TagPoint(k, t, prevT, routes, i, true, GetLabelRect(rectangle, t, i));

					}

					// CreateManifest runs only when a backward pass follows, between the two
					// passes.
					if (firstOfset <= sc.Indexer) 
						routes.CreateManifest();

					// Backward pass from the last point down to the breaking point, with
					// forceResolve false.
					for (int i = sc.Indexer; i >= firstOfset; i--)
					{
						ContainsADest t = sc[i];
						TagPoint(k, t, prevT, routes, i, false, GetLabelRect(rectangle, t, i));
					}
				}
			}	
		}

		/// <summary>
		/// Picks rects[SendStream][index], returning Empty for a null token or when either index is
		/// out of range. Example: rects has 2 rows and SendStream is 3, giving Empty.
		/// </summary>
		private static TUIRectangle GetLabelRect(TUIRectangle[][] rects, ContainsADest token, int index)
		{
			if (token == null || token.SendStream < 0 || token.SendStream >= rects.Length)
				return TUIRectangle.Empty; 

			if (index < 0 || index >= rects[token.SendStream].Length)
				return TUIRectangle.Empty;

			return rects[token.SendStream][index];

		}

		/// <summary>
		/// Skips null tags, deleted labels and labels whose SeriesIndex is not below the series
		/// count. A negative SeriesIndex passes that check and then falls back to row. In
		/// PopOnBigWorks, ChartOptionsIndex becomes ch (which picks the chart type) and pos becomes
		/// the value column for GetAddressKind.
		/// </summary>
		private void TagPoint(int row, ContainsADest t, ContainsADest prevT, HttpCompleted routes, int pos, bool inverse, TUIRectangle labelRect)
		{
			if (t != null && !t.UpperBounds.LabelOptions.Deleted && t.UpperBounds.SeriesIndex < this.JobBlockTime.Length)
			{
				TFlxChartFont font = EXTERN.DefaultLabelFont;

				int sn = t.UpperBounds.SeriesIndex;
				if (sn < 0) sn = row;
				
				// The parent label is used later only as the frame source when this point's label
				// has no Frame of its own.
				TDataLabel parentLabel = prevT == null ? null : prevT.UpperBounds;

				PopOnBigWorks(t.UpperBounds, parentLabel, sn, this.JobBlockTime[row].ChartOptionsIndex, t.COMMITTING, pos, t.MethodDef,
					t.Thisadjust, t.InitObject, t.EnumMember, t.IsLoop, t,
					t.GenDelimeters, t.Aborted, font, routes, inverse, null, false, labelRect);
				
			}
		}

		/// <summary>
		/// Builds the label text for series row, value column and chart options index ch. It
		/// returns null when there is nothing to show, or when any included part formats to null;
		/// the whole label is then hidden. PopOnBigWorks always passes data as null.
		/// </summary>
		internal TRichString GetAddressKind(StubAdapter data, TDataLabel chIndex, int row, int ch, int column, double av)
		{
			// Bar is the fallback when Thumbnail is missing or ch is out of range; the chart type
			// matters only for how FormatValue treats #N/A.
			TChartType chartType = TChartType.Bar;
			if (Thumbnail != null && ch < Thumbnail.Length)
				chartType = Thumbnail[ch].ChartType;

			switch(chIndex.LabelOptions.DataType)
			{
				// Manual labels join their stored LabelValues with single spaces, formatted with
				// the label's NumberFormat.
				case TLabelDataValue.Manual:
					object[] labelValues = chIndex.LabelValues;
					TRichString vals = JoinValues(labelValues, chIndex.NumberFormat, chartType);
					if (vals == null) return null;
					return vals;
				
				// A label linked to the chart title shows only the series TitleValue with an empty
				// format. Otherwise the parts are appended in this order: series name, categories,
				// values, percent.
				case TLabelDataValue.SeriesInfo:
					if (chIndex.LinkedTo == TLinkOption.ChartTitle)
					{
						object t = null;
						if (row >= 0 && row < this.JobBlockTime.Length) t = this.JobBlockTime[row].TitleValue;
						if (t == null) return null;
						string ns = string.Empty;
						return FormatValue(t, ns, chartType);
					}
					// Separator defaults to "; " and goes only between parts: each part either
					// starts vals3 or prepends the separator. Example: series name plus value
					// gives "Name; 12".
					TRichString separator = new TRichString("; ");
					if (chIndex.LabelOptions.Separator != null)
						separator = new TRichString(chIndex.LabelOptions.Separator);

					TRichString vals3 = null;

					if (chIndex.LabelOptions.ShowSeriesName)
					{
						if (vals3 == (TRichString)null) vals3 = new TRichString(); else vals3 += separator;

						object t = null;
						// A row outside the series array leaves t null, so the separator may
						// already have been added with nothing after it.
						if (row >= 0 && row < this.JobBlockTime.Length) t = SparkleProcess.GetMarshalInfo(this.JobBlockTime[row].TitleValue, this.JobBlockTime[row].SeriesNumber);
						if (t != null)
						{
							string ns = Wireup.UsesVariable(string.Empty, null, data, this.FormatFlag);
							TRichString s = FormatValue(t, ns, chartType);
							if (s == (TRichString)null) return null;
							vals3 += s;
						}						
					}

					if (chIndex.LabelOptions.ShowCategories)
					{
						if (vals3 == (TRichString)null) vals3 = new TRichString(); else vals3 += separator;

						if (row>= 0 && row < this.JobBlockTime.Length)
						{
							// Category text comes from CategoriesValues[column] when the array
							// exists; otherwise PopupWidth.BuildMetadata supplies it from data.
							// Its number format is built only when percents are not shown;
							// otherwise ns stays null.
							object[] cats = this.JobBlockTime[row].CategoriesValues;
							object t = null;
							if (cats != null)
							{
								if (column >= 0 && column < cats.Length)
									t = cats[column];
							}
							else
							{
								string s = null;
								TUIColor c = TUIColor.Empty;

								PopupWidth.BuildMetadata(data, column, 1,
									out c, out s);
								t = s;
							}
							if (t != null)
							{
								string format = null;

								string[] catF = this.JobBlockTime[row].CategoriesFormats;
								if ( catF != null && column >= 0 && column < catF.Length)
									format = catF[column];


								string ns = null;
								if (!chIndex.LabelOptions.ShowPercents)
									ns = Wireup.UsesVariable(chIndex.NumberFormat, format, data, this.FormatFlag);

								TRichString s = FormatValue(t, ns, chartType);
								if (s == (TRichString)null) return null;
								vals3 += s;
							}
						}
					}

					// && binds tighter than ||, so this runs for ShowValues, or for percent-only
					// labels when av is 0. In the second case the value is formatted but not
					// appended, and a null result still hides the whole label.
					if (chIndex.LabelOptions.ShowValues || chIndex.LabelOptions.ShowPercents && av == 0)
					{
						if (chIndex.LabelOptions.ShowValues)
						{
							if (vals3 == (TRichString)null) vals3 = new TRichString();
							else vals3 += separator;
						}

						if (row >= 0 && row < this.JobBlockTime.Length)
						{
							// ValuesOverride, when set, takes precedence over the series' own
							// DataValues for the same row.
							object[] vals2 = this.ValuesOverride != null ? this.ValuesOverride[row] : this.JobBlockTime[row].DataValues;
							if (vals2 != null && column >= 0 && column < vals2.Length)
							{
								string format = null;

								string[] datF = this.JobBlockTime[row].DataFormats;
								if (datF != null && column >= 0 && column < datF.Length)
									format = datF[column];

								string ns = null;
								if (!chIndex.LabelOptions.ShowPercents)
									ns = Wireup.UsesVariable(chIndex.NumberFormat, format, data, this.FormatFlag);

								TRichString s = FormatValue(vals2[column], ns, chartType);
								if (s == (TRichString)null) return null;
								if (chIndex.LabelOptions.ShowValues) vals3 += s;
							}
						}
					}

					// Categories without values are followed by a line break instead of the
					// separator. Example: "Q1\n25%", but "Q1; 10; 25%" when values are also shown.
					if (chIndex.LabelOptions.ShowPercents)
					{
						if (vals3 == (TRichString)null) vals3 = new TRichString();
						else if (chIndex.LabelOptions.ShowCategories && !chIndex.LabelOptions.ShowValues)
							vals3 += new TRichString("\n");
						else 
							vals3 += separator;

						// An empty or null format falls back to "0%"; with that format, av 0.25
						// renders as "25%".
						string format = Wireup.UsesVariable(chIndex.NumberFormat, null, data, this.FormatFlag);

						if (format == null || format.Length == 0)
							format = "0%";

						TRichString s = FormatValue(av, format, chartType);
						if (s == (TRichString)null) return null;
						vals3 += s;
					}

					return vals3;
			}
			// Any other data type produces no text, so PopOnBigWorks falls back to globalText.
			return null;
		}

		/// <summary>
		/// Joins items with single spaces: rich strings are taken as they are, null items and empty
		/// results are skipped, and other values are formatted. Only a null or empty array gives
		/// null; if every item is skipped, an empty string is returned. Example: ["A", null, 3]
		/// gives "A 3", with 3 formatted.
		/// </summary>
		private TRichString JoinValues(object[] val, string format, TChartType ch)
		{
			if (val == null || val.Length == 0) return null;
			TRichString res = (TRichString)"";
			for (int i = 0; i < val.Length; i++)
			{
				TRichString rich = val[i] as TRichString;
				if (rich != (TRichString) null)
				{
					if (!rich.IsEmpty)
					{
						if (res.Length > 0) res += (TRichString)" ";
						res += rich;
					}
					continue;
				}
				if (val[i] == null)
                    continue;
				TRichString s = FormatValue(val[i], format, ch);
				if (s != (TRichString)null && !s.IsEmpty)
				{
					if (res.Length > 0) res += (TRichString)" ";
					res += s;
				}
			}
			return res;
		}

		/// <summary>
		/// Empty cells follow EXTERN.PlotEmptyCells: NotPlotted gives null, Zero formats 0, and any
		/// other setting formats the null value itself. #N/A gives null except on bar charts, where
		/// it is formatted as-is; other errors are formatted as 0.
		/// </summary>
		private TRichString FormatValue(object value, string format, TChartType chType)
		{
			TUIColor clr = TUIColor.Empty;

			bool isBar = (chType == TChartType.Bar);

			if (value == null)
			{
				switch (EXTERN.PlotEmptyCells)
				{
					case TPlotEmptyCells.NotPlotted: return null;
					case TPlotEmptyCells.Zero: return TFlxNumberFormat.FormatValue(0, format, ref clr, EpochId, false);
				}
			}

			if (value is TFlxFormulaErrorValue)
			{
				if ((TFlxFormulaErrorValue)value == TFlxFormulaErrorValue.ErrNA) 
				{
					if (!isBar) return null;
				}
				else
				{
					return TFlxNumberFormat.FormatValue(0, format, ref clr, EpochId, false);
				}
			}			
			return TFlxNumberFormat.FormatValue(value, format, ref clr, EpochId, false);
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Default label width is one fifth of the given width. Example: width 500 gives 100.
		/// </summary>
		internal static double BitwiseOrTest(TUIRectangle rect) 
		{
			return rect.Width / 5;
		}

		/// <summary>
		/// Builds the anchor rectangle for a label. A manual layout (PositionZeroBased) uses
		/// CalcRect, and when WidthMode or HeightMode is left at its default, the width falls back
		/// to a fifth of clipRect and the height to clipRect's full height. Otherwise the anchor
		/// comes from CalcLabelPosition, with a fifth of dataRect's width and its full height.
		/// </summary>
		internal static SimpleQuery FloatToInteger(TUIRectangle clipRect, TUIRectangle dataRect, TUIRectangle scaleRect, TPointF point, 
			TDataLabel label, double xScale, double yScale, bool swapAxes)
		{
			if (label.PositionZeroBased.HasValue)
			{
				TChartRelativeRectangle trr = label.PositionZeroBased.Value;
				TPointF pt = new TPointF(point.X, point.Y);

				TUIRectangle rcA = trr.CalcRect(pt, clipRect, xScale, yScale);

				double w = trr.WidthMode == default(TChartLayoutMode)? BitwiseOrTest(clipRect): rcA.Width;
				double h = trr.HeightMode == default(TChartLayoutMode)? clipRect.Height: rcA.Height;

				return new SimpleQuery(new TUIRectangle(rcA.X, rcA.Y, w, h), trr.XMode == TChartLayoutMode.Edge, trr.YMode == TChartLayoutMode.Edge);
			}

			TPointF p = CalcLabelPosition(label.PositionXls, clipRect, dataRect, scaleRect, point, xScale, yScale, swapAxes);
			return new SimpleQuery(new TUIRectangle(p.X, p.Y, BitwiseOrTest(dataRect), dataRect.Height));
		}

		/// <summary>
		/// Coordinates marked 0 to 4000 map linearly into dataRect. Example: Point (2000,1000) in a
		/// 400x200 rect at the origin gives (200,50). Otherwise Point is an offset from point in
		/// thousandths of scaleRect's size, scaled by xScale/yScale, with axes swapped and negated
		/// when swapAxes is set, and clamped to clipRect. Example: X 100, xScale 1, width 500,
		/// point.X 100 gives 150.
		/// </summary>
		private static TPointF CalcLabelPosition(TXlsChartLabelPosition position, TUIRectangle clipRect, TUIRectangle dataRect, TUIRectangle scaleRect, 
			TPointF point, double xScale, double yScale, bool swapAxes)
		{
			if (position.PointIs0to4000)
			{
				return new TPointF(dataRect.Left + dataRect.Width * position.Point.X / 4000, dataRect.Top + dataRect.Height * position.Point.Y / 4000);
			}
			else
			{
				double a2 = swapAxes ? -xScale : xScale;
				double p2 = swapAxes ? -yScale : yScale;
				double x = swapAxes ? position.Point.Y : position.Point.X;
				double y = swapAxes ? position.Point.X : position.Point.Y;

				double xp = point.X + a2 * scaleRect.Width * x / 1000;
				if (xp < clipRect.X) xp = clipRect.X;
				if (xp > clipRect.Right) xp = clipRect.Right;
				double yp = point.Y + p2 * scaleRect.Height * y / 1000;
				if (yp < clipRect.Y) yp = clipRect.Y;
				if (yp > clipRect.Bottom) yp = clipRect.Bottom;

				return new TPointF(xp, yp);
			}
		}


		/// <summary>
		/// Lays out a standalone label that has no point tag. useOutsideSize selects outsideSize as
		/// the anchor and is also passed as recalculate, so in that mode only the frame is drawn
		/// and EnclosingRect is updated; the visibility fit and the text drawing are skipped.
		/// </summary>
		internal void Recalculate(TDataLabel label, string globalText, TFlxChartFont font, TUIRectangle outsideSize, bool useOutsideSize)
		{
			if (label == null) return;
			if (label.LabelOptions == null || label.LabelOptions.Deleted) return;
			if (label.TextOptions == null) return;

			TUIRectangle rect;
			if (useOutsideSize) rect = outsideSize;
			else rect = label.EnclosingRect;

			HttpCompleted routes = new HttpCompleted();
			PopOnBigWorks(label, null, label.SeriesIndex, 0, new SimpleQuery(rect), 0, 0d, OuterDest.DateTimeNull, Win32Point.IsAssigned, 0d, 0d, null,
				null, null, font, routes, true, globalText, useOutsideSize, TUIRectangle.Empty);
		}

		/// <summary>
		/// The label pipeline: size the anchor, resolve alignment and font, and build the text
		/// (falling back to globalText). It then measures and positions the text, retries
		/// auto-positioned labels outside their sector and applies the outList offset, store
		/// EnclosingRect, fit into the visible rect, and draws the frame, the text and the leader
		/// line. It returns early, drawing nothing, when the text is empty or when measuring yields
		/// no entries.
		/// </summary>
		internal void PopOnBigWorks(TDataLabel label, TDataLabel parentLabel, int seriesIndex, int pointIndex, SimpleQuery rect, int valueIndex, double value, OuterDest type,
			Win32Point def, double angle, double sn, ContainsADest pointTag, StubAdapter data, StubAdapter otherData, TFlxChartFont font, HttpCompleted outList, bool forceResolve, string globalText, bool recalculate, TUIRectangle outsideSize)
		{
			if (label == null) return;

			int ang = 0;
			// A non-default type forces the anchor width to a fifth of VerFEBuild; a non-default
			// def forces its height to VerFEBuild's height.
			if (type != default(OuterDest))
				rect.WindowsDash.Width = BitwiseOrTest(VerFEBuild);
			if (def != default(Win32Point))
				rect.WindowsDash.Height = VerFEBuild.Height;

			THFlxAlignment hAlign = THFlxAlignment.center;
			TVFlxAlignment vAlign = TVFlxAlignment.center;

			if (label.TextOptions != null)
			{
				hAlign = label.TextOptions.HAlign;
				vAlign = label.TextOptions.VAlign;
				ang = label.TextOptions.Rotation;				
			}

			TUIFont fm;
			TUITextDecoration d;
			if (label.TextOptions != null && label.TextOptions.Font != null)
			{
				// Font priority is the label's own font, then the font argument, then
				// EXTERN.DefaultLabelFont, each scaled by ModifierRole.
				fm = BoundRoutes.EnqueuWorkItem(label.TextOptions.Font.Font, label.TextOptions.Font.Scale * ModifierRole);
				d = ExcelFont.ConvertTextDecoration(label.TextOptions.Font.Font);
			}
			else
			{
				TFlxChartFont fn = EXTERN.DefaultLabelFont;
				if (font != null) fn = font;
				fm = BoundRoutes.EnqueuWorkItem(fn.Font, fn.Scale * ModifierRole);
				d = ExcelFont.ConvertTextDecoration(fn.Font);
			}

			// Text is built with data null. When neither it nor globalText has content, nothing is
			// drawn and EnclosingRect keeps its old value.
			TRichString ticks = GetAddressKind(null, label, seriesIndex, pointIndex, valueIndex, value);
			if (ticks == (TRichString)null || string.IsNullOrEmpty(ticks.Value)) 
			{
				if (string.IsNullOrEmpty(globalText))
					return;
				else
					ticks = (TRichString)globalText;
			}

			ContinueOrigin r = new ContinueOrigin(ticks, TFlxReadingOrder.Context);
			if (r.FnDo12 == (TRichString)null) return;

			bool repl;
			// rotation is used only to turn the canvas around the text center and to compute the
			// rotated bounds. swellBy stays 0, so layout is unrotated, with sinRot 0 and cosRot 1.
			double rotation = SubSubSubDest.GetTaskWebLink(ang, out repl, false);
			double swellBy = 0.0;

			double sinRot = Math.Sin(swellBy * 3.141592653589793 / 180d);
			double cosRot = Math.Cos(swellBy * 3.141592653589793 / 180d);

			UnionEnitity group = UnionEnitity.SequentialId;
			AXUtilities hPlacement = AXUtilities.Compressed;

			SubSubSubDest.VisitComment(hAlign, ref group, out bool isRotated);
			SubSubSubDest.Exclude(vAlign, swellBy, ref hPlacement);

			// Measures the text into metrics, xs and list; an empty xs means there is nothing to
			// draw.
			LookupTable.GetScale(ConnectionName, BoundRoutes, ModifierRole, rect.WindowsDash, 0.0, true, swellBy, repl, r, fm, null, out TUISize metrics, out FileScanJob xs, out LetExpr list);
			if (xs.Count <= 0) return;

			PositionLabel(ref rect.WindowsDash, type, def, angle, sn,
				vAlign, isRotated, 
				r, repl, swellBy, sinRot, cosRot, metrics, xs, ref group, hPlacement, out double[] allDests, out double[] siblingRefs, out TUIRectangle textRect, out double xOff, out double yOff);

			// The offsets are applied once to the text rect and reference arrays, then reset so
			// later SetReadRole calls do not apply them again.
			LookupTable.SetReadRole(ref textRect, allDests, siblingRefs, xOff, yOff);
			xOff = 0;
			yOff = 0;

			bool reorientWasCalled = false;
			// Runs for Automatic or AutoPie labels whose point carries Retargetable data, when the
			// text rect is not wholly inside the angular sector that SetMethod tests. The anchor
			// is then replaced by Retargetable.Bubbles and the label is placed again with
			// Retargetable's own placement values.
			if (IsAutoPosition(label.LabelOptions.Position) && pointTag != null && pointTag.Retargetable != null
				&& !SetMethod(textRect, pointTag.Retargetable.CodeOnly, pointTag.Retargetable.Awaiter, pointTag.Retargetable.AmbiguousMatch, pointTag.Retargetable.YyToken, pointTag.Retargetable.IsFalse))
			{
				rect.WindowsDash = pointTag.Retargetable.Bubbles;
				if (type != default(OuterDest))
					rect.WindowsDash.Width = BitwiseOrTest(VerFEBuild);
				if (def != default(Win32Point))
					rect.WindowsDash.Height = VerFEBuild.Height;

				PositionLabel(ref rect.WindowsDash, pointTag.Retargetable.Sorted, pointTag.Retargetable.VboxInputSpin, pointTag.Retargetable.DefaultUser, pointTag.Retargetable.RecoverField, 
					vAlign, isRotated, r, repl, 
					swellBy, sinRot, cosRot, metrics, xs, ref group, hPlacement, out allDests, out siblingRefs, out textRect, out xOff, out yOff);

				LookupTable.SetReadRole(ref textRect, allDests, siblingRefs, xOff, yOff);
				xOff = 0;
				yOff = 0;
				reorientWasCalled = true;
			}

			bool rezized = false;

			// The outList offset applies only after that retry. The offsets are clamped so the
			// text stays inside VerFEBuild. Example: X 5, bound 10, xOff -10 would give -5, so
			// xOff becomes 5. The right and bottom checks run last and take precedence.
			if (IsAutoPosition(label.LabelOptions.Position) && outList.CheckEof()
				&& reorientWasCalled && outList.ApplyModifiers(textRect))
			{
				outList.ResolveTypeRef(pointTag.Retargetable.CodeOnly, pointTag.Retargetable.Awaiter, textRect, out xOff, out yOff, forceResolve);
				if (textRect.X + xOff < VerFEBuild.X)
					xOff = VerFEBuild.X - textRect.X;
				if (textRect.Y + yOff < VerFEBuild.Y)
					yOff = VerFEBuild.Y - textRect.Y;
				if (textRect.Right + xOff > VerFEBuild.Right)
					xOff = VerFEBuild.Right - textRect.Right;
				if (textRect.Bottom + yOff > VerFEBuild.Bottom)
					yOff = VerFEBuild.Bottom - textRect.Bottom;

				rect.WindowsDash.X += xOff;
				rect.WindowsDash.Y += yOff;

				rezized = true;
				LookupTable.SetReadRole(ref textRect, allDests, siblingRefs, xOff, yOff);
				xOff = 0;
				yOff = 0;
			}

			// Every label that reaches this point is reported to outList with its final text rect.
			outList.OnTextEntering(textRect);

			// Painter adjustments apply only when either data source has FromDate set and neither
			// UnlockedValue nor SelectionMode is set on rect.
			if ((data != null && data.FromDate) || (otherData != null && otherData.FromDate))
			{
				if (!rect.UnlockedValue && !rect.SelectionMode)
				{
					LabelPainter.ArraySByte(data, otherData, ref rect.WindowsDash);
					LabelPainter.CompareLambda(data, otherData, ref textRect, ref allDests, ref siblingRefs, xs, sinRot, cosRot);
				}
			}

			// Stored before the visibility fit, so EnclosingRect holds the pre-fit position;
			// Recalculate later reads it as the anchor.
			label.EnclosingRect = textRect;				

			bool needsRotating = (rotation != 0);
			if (!recalculate)
			{
				// The rotated bounding box decides visibility: a box fully outside NSpinOrbitals
				// skips drawing, otherwise the label is shifted to fit.
				TUIRectangle boundRect = GetRotatedBounds(textRect, rotation);
				if (boundRect.FullyOutside(NSpinOrbitals))
					return; //Don't paint - would be outside visible rect.

				FitInsideVisibleRect(boundRect, ref textRect, ref rect.WindowsDash, ref allDests, ref siblingRefs, ref rezized);
			}

			// A label without its own Frame borrows the parent label's frame when one exists.
			TDataLabel drawLabel = label.Frame == null && parentLabel != null? parentLabel: label;

			// Captured after the fit, which may have moved rect.WindowsDash, and used as the clip
			// rectangle for the text.
			TUIRectangle rectF = rect.WindowsDash;
			// TrimGenId and WaitForTimer rotate the canvas about the text center before drawing;
			// TestGet after drawing closes the pair, in the same way as in DrawLabelText.
			if (needsRotating)
			{
				ConnectionName.TrimGenId();
				ConnectionName.WaitForTimer(textRect.Left + textRect.Width / 2, textRect.Top + textRect.Height / 2, rotation);
			}
				
			OnRender(textRect, drawLabel, swellBy);

			if (!recalculate)
			{
				DrawLabelText(label, rectF, textRect, hAlign, vAlign, swellBy, metrics, xs, fm, d, list, allDests, siblingRefs);
			}

			if (needsRotating)
				ConnectionName.TestGet();

			// Leader lines are drawn only for tags with OneWayToSource, and for auto-positioned
			// labels only after the retry. The painter adjusts a copy, textRectA, so textRect
			// itself is left as drawn.
			if (pointTag != null && pointTag.OneWayToSource)
			{
				TUIRectangle textRectA = textRect;

				if (!IsAutoPosition(label.LabelOptions.Position) || reorientWasCalled)
				{
					if ((data != null && data.FromDate) || (otherData != null && otherData.FromDate))
					{
						if (!rect.UnlockedValue && !rect.SelectionMode)
							LabelPainter.CompareLambda(data, otherData, ref textRectA, ref allDests, ref siblingRefs, xs, sinRot, cosRot);
					}
					
					DrawLeaderLine(data, otherData, pointTag, textRectA, rezized, outList, outsideSize);
				}
			}
		}

		/// <summary>
		/// Rotates all four corners about the rect center and takes their min and max. Example: a
		/// 40x10 rect centered at (50,50) turned 90 degrees gives X 45..55 and Y 30..70.
		/// </summary>
		private TUIRectangle GetRotatedBounds(TUIRectangle actualRect, double ang)
		{
			double sin = Math.Sin(ang * 3.141592653589793 / 180d);
			double cos = Math.Cos(ang * 3.141592653589793 / 180d);

			TPointF rotationPoint = new TPointF(actualRect.Left + actualRect.Width / 2, actualRect.Top + actualRect.Height / 2);

			TPointF p1 = RotatePoint(sin, cos, actualRect.Location, rotationPoint);
			TPointF p2 = RotatePoint(sin, cos, actualRect.BottomRight, rotationPoint);
			TPointF p3 = RotatePoint(sin, cos, new TPointF(actualRect.Left, actualRect.Bottom), rotationPoint);
			TPointF p4 = RotatePoint(sin, cos, new TPointF(actualRect.Right, actualRect.Top), rotationPoint);
			TUIRectangle boundRect = TUIRectangle.FromLTRB(Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X),
									Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y),
									Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X),
									Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y));
			return boundRect;
		}

		/// <summary>
		/// Standard 2D rotation about center. Example: an offset of (1,0) at 90 degrees becomes
		/// (0,1).
		/// </summary>
		private TPointF RotatePoint(double sin, double cos, TPointF point, TPointF center)
		{
			double xpos = point.X - center.X;
			double ypos = point.Y - center.Y;

			TPointF pt1 = new TPointF(center.X + xpos * cos - ypos * sin,
				center.Y + xpos * sin + ypos * cos);
			return pt1;
		}

		/// <summary>
		/// Text color starts as the theme's Dark1 and is replaced only by a solid TextColor fill;
		/// any other fill type leaves Dark1. VerFEBuild and clipRect both go to ConvertToUInt as
		/// bounds.
		/// </summary>
		private void DrawLabelText(TDataLabel label, TUIRectangle clipRect, TUIRectangle textRect, THFlxAlignment hAlign, 
			TVFlxAlignment vAlign, double swellBy, TUISize metrics, FileScanJob xs, TUIFont fm, TUITextDecoration decoration, LetExpr ls, double[] allDests, double[] siblingRefs)
		{
			TUIColor textColor = EpochId.GetColorTheme(TThemeColor.Dark1).ToColor(EpochId);
			if (label.TextOptions != null && label.TextOptions.TextColor != null)
			{
				TSolidFill sf = label.TextOptions.TextColor.Fill.GetFill(EpochId) as TSolidFill;
				if (sf != null)
					textColor = sf.Color.ToColor(EpochId);
			}
			ConnectionName.TrimGenId();

			LookupTable.ConvertToUInt(EpochId, ConnectionName, BoundRoutes, ModifierRole, XrdsPublisher1, clipRect,
				VerFEBuild, clipRect, textRect, 0, hAlign, vAlign, swellBy, textColor, new PortFinder(TFlxFontStyles.None), metrics, xs, fm, decoration, ls, allDests, siblingRefs, 1);

			ConnectionName.TestGet();
		}

		/// <summary>
		/// Each edge is compared with the unmoved range, and the label rect, text rect and
		/// reference arrays are shifted by the overshoot, X arrays with X and Y arrays with Y. A
		/// range exceeding NSpinOrbitals on both sides gets both shifts added. moved set to true
		/// lets a short leader line be drawn later.
		/// </summary>
		private void FitInsideVisibleRect(TUIRectangle range, ref TUIRectangle textRect, ref TUIRectangle labelRect, ref double[] xRefs, ref double[] yRefs, ref bool moved)
		{
			if (range.X < NSpinOrbitals.X)
			{
				double sepOffset = NSpinOrbitals.X - range.X;
				labelRect.X += sepOffset;
				OffsetAll(xRefs, sepOffset);
				textRect.X += sepOffset;
				moved = true;
			}
			
			if (range.Y < NSpinOrbitals.Y)
			{
				double sepOffset = NSpinOrbitals.Y - range.Y;
				labelRect.Y += sepOffset;
				OffsetAll(yRefs, sepOffset);
				textRect.Y += sepOffset;
				moved = true;
			}
			
			if (range.Right > NSpinOrbitals.Right)
			{
				double sepOffset = range.Right - NSpinOrbitals.Right;
				labelRect.X -= sepOffset;
				textRect.X -= sepOffset;
				OffsetAll(xRefs, -sepOffset);
				moved = true;
			}
			
			if (range.Bottom > NSpinOrbitals.Bottom)
			{
				double sepOffset = range.Bottom - NSpinOrbitals.Bottom;
				labelRect.Y -= sepOffset;
				textRect.Y -= sepOffset;
				OffsetAll(yRefs, -sepOffset);
				moved = true;
			}

		}

		/// <summary>
		/// Shifts every entry in place; the caller's array is modified.
		/// </summary>
		private void OffsetAll(double[] values, double offset)
		{
			for (int i = 0; i < values.Length; i++)
			{
				values[i] += offset;
			}
		}

		private bool IsAutoPosition(TDataLabelPosition position)
		{
			return position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Lays the text out into af and pads it by 5·ModifierRole/2 and 5·ModifierRole/4 (the pair
		/// swapped when swellBy is between 45 and 135 degrees either way). It then moves tPos so
		/// the text lies before the anchor point by its full size (DwReserved1/RPRealmUri), by half
		/// (TitleBar/FileExists), or by the fraction angle or sn. Example: Left 100, af at 100 with
		/// width 40 and DwReserved1: xOff -40 and tPos.X 60.
		/// </summary>
		private void PositionLabel(ref TUIRectangle tPos, OuterDest type, Win32Point def, double angle,
			double sn, TVFlxAlignment vAlign, bool isRotated,
			ContinueOrigin fnt, bool repl, double swellBy, double sinRot, double cosRot, TUISize com, FileScanJob xs, ref UnionEnitity group, AXUtilities hPlacement, out double[] allDests, out double[] siblingRefs,
			out TUIRectangle af, out double xOff, out double yOff)
		{
			af = LookupTable.EmitOperator(out allDests, out siblingRefs, fnt, hPlacement, ref group, 0d, swellBy, tPos, 0d, com, isRotated, repl, sinRot, cosRot, xs, EpochId.Linespacing, vAlign, false);

			if ((swellBy > 45 && swellBy < 135) || (swellBy < -45 && swellBy > -135))
				af.Inflate(5d * ModifierRole / 4, 5d * ModifierRole / 2);
			else
				af.Inflate(5d * ModifierRole / 2, 5d * ModifierRole / 4);


			xOff = 0;
			switch (type)
			{
				case OuterDest.DwReserved1:
					xOff = tPos.Left - af.Left - af.Width;
					tPos.X -= af.Width;
					break;
				case OuterDest.TitleBar:
					xOff = tPos.Left - af.Left - af.Width * 0.5d;
					tPos.X -= af.Width * 0.5d;
					break;
				default:
					xOff = tPos.Left - af.Left - af.Width * angle;
					tPos.X -= af.Width * angle;
					break;
			}

			yOff = 0;
			switch (def)
			{
				case Win32Point.RPRealmUri:
					yOff = tPos.Top - af.Top - af.Height;
					tPos.Y -= af.Height;
					break;
				case Win32Point.FileExists:
					yOff = tPos.Top - af.Top - af.Height * 0.5d;
					tPos.Y -= af.Height * 0.5d;
					break;
				default:
					yOff = tPos.Top - af.Top - af.Height * sn;
					tPos.Y -= af.Height * sn;
					break;
			}

		}

		/// <summary>
		/// True only when all four corners lie strictly between minAngle and maxAngle (radians) as
		/// seen from the center; a corner exactly at the center fails.
		/// </summary>
		public static bool SetMethod(TUIRectangle rect, double centerX, double centerY, double size, double minAngle, double maxAngle)
		{
			if (!IsInAngleRange(centerX, centerY, rect.Left, rect.Top, minAngle, maxAngle))
				return false;

			if (!IsInAngleRange(centerX, centerY, rect.Right, rect.Top, minAngle, maxAngle))
				return false;

			if (!IsInAngleRange(centerX, centerY, rect.Left, rect.Bottom, minAngle, maxAngle))
				return false;

			if (!IsInAngleRange(centerX, centerY, rect.Right, rect.Bottom, minAngle, maxAngle))
				return false;

			return true;
		}

		/// <summary>
		/// Atan2 measures from the positive X axis toward increasing Y, and the result is shifted
		/// by whole turns into the window before the strict comparison.
		/// </summary>
		static bool IsInAngleRange(double centerX, double centerY, double x, double y, double minAngle, double maxAngle)
		{
			if (centerX == x && centerY == y) 
				return false;

			double i = NormalizeAngle(Math.Atan2(y - centerY, x - centerX), minAngle, maxAngle);
			return i > minAngle && i < maxAngle;
		}
		
		/// <summary>
		/// Adds or subtracts 2π until the angle is at or above minAngle and at or below maxAngle.
		/// Example: window -0.5..1 and angle 5.9 gives about -0.383.
		/// </summary>
		static double NormalizeAngle(double angle, double minAngle, double maxAngle)
		{
			double angDD = angle;
			while (angDD < minAngle) angDD += 2 * Math.PI;
			while (angDD > maxAngle) angDD -= 2 * Math.PI;

			return angDD;
		}

		/// <summary>
		/// Fills and outlines label.Frame over tPos; the brush and pen are disposed right after the
		/// call by the using blocks.
		/// </summary>
		private void OnRender(TUIRectangle tPos, TDataLabel label, double ang)
		{
			using (TUIBrush fill = PopupWidth.TestMySql51(ConnectionName, EpochId, tPos, label.Frame, TUIColor.Empty, EditTextBox.GoodbyeMessage))
			using (TUIPen line = PopupWidth.ToLines(label.Frame, TUIColor.Empty, EditTextBox.GoodbyeMessage))
				ConnectionName.IsNullOrBlank(line, fill, tPos.X, tPos.Y, tPos.Width, tPos.Height);
		}

		static double SquaredDistance(TPointF p1, TPointF p2)
		{
			//we don't calculate the sqrt because it's not needed, and only called on quite a few points. 
			//Not exact, but much faster
			return (p1.X - p2.X) * (p1.X - p2.X) +
					(p1.Y - p2.Y) * (p1.Y - p2.Y);
		}
		
		/// <summary>
		/// SnapAnchorToRect may first move the anchor BulkIndex. Candidate a sits on the label's
		/// left or right side when the anchor is beyond it horizontally, and c on the top or bottom
		/// side when the anchor is beyond it vertically. b and d are 5-unit stubs toward the
		/// anchor, clamped so they cannot pass it. TPointF.Empty marks a missing candidate.
		/// </summary>
		private void DrawLeaderLine(StubAdapter data, StubAdapter otherData, ContainsADest chk, TUIRectangle sp, bool moved, HttpCompleted routes, TUIRectangle op)
		{
			TPointF a = TPointF.Empty;
			TPointF b = TPointF.Empty;
			TPointF c = TPointF.Empty;
			TPointF d = TPointF.Empty;

			SnapAnchorToRect(chk, sp, op);

			if (sp.Left > chk.BulkIndex.X)
			{
				a = new TPointF(sp.Left, (sp.Top + sp.Bottom) / 2);
				b = new TPointF(a.X - 5, a.Y);
				b.X = ClampTo(chk.BulkIndex.X, a.X, b.X);
			}

			if (sp.Right < chk.BulkIndex.X)
			{
				a = new TPointF(sp.Right, (sp.Top + sp.Bottom) / 2);
				b = new TPointF(a.X + 5, a.Y);
				b.X = ClampTo(chk.BulkIndex.X, a.X, b.X);
			}

			if (sp.Top > chk.BulkIndex.Y)
			{
				c = new TPointF((sp.Right + sp.Left) / 2, sp.Top);
				d = new TPointF(c.X, c.Y - 5);
				d.Y = ClampTo(chk.BulkIndex.Y, c.Y, d.Y);
			}

			if (sp.Bottom < chk.BulkIndex.Y)
			{
				c = new TPointF((sp.Right + sp.Left) / 2, sp.Bottom);
				d = new TPointF(c.X, c.Y + 5);
				d.Y = ClampTo(chk.BulkIndex.Y, c.Y, d.Y);
			}


			TPointF sbPos;
			TPointF sbShift;
			bool addPoint;
			if (a == TPointF.Empty)
			{
				if (c == TPointF.Empty) return;
				sbPos = c;
				sbShift = d;
			}
			else
			{
				// When both candidates exist, the one with the smaller ToRoute result wins, and
				// ties go to the one nearer the anchor.
				if (c != TPointF.Empty)
				{
					int routeA = routes.ToRoute(a, chk.BulkIndex);
					int routeC = routes.ToRoute(c, chk.BulkIndex);
					if (routeA < routeC)
					{
						sbPos = a;
						sbShift = b;
					}
					else if (routeA > routeC)
					{
						sbPos = c;
						sbShift = d;
					}
					else if (SquaredDistance(a, chk.BulkIndex) < SquaredDistance(c, chk.BulkIndex))
					{
						sbPos = a;
						sbShift = b;
					}
					else
					{
						sbPos = c;
						sbShift = d;
					}
				}
				else
				{
					sbPos = a;
					sbShift = b;
				}

			}

			// The stub becomes a bend point only when the anchor is farther from it than the label
			// edge is. Example: anchor 20 units out and stub 5 gives 400 > 25, so three points are
			// drawn.
			addPoint = SquaredDistance(chk.BulkIndex, sbShift) > SquaredDistance(sbShift, sbPos);
			// Compared squared, so the threshold is 14·ModifierRole in real distance.
			if (!moved && (SquaredDistance(sbPos, chk.BulkIndex) < 14 * 14 * ModifierRole * ModifierRole))
				return; //don't paint the line if its too small and the label was not moved.


			// No line is drawn when the edge point lies inside the point's Buttons rect.
			if (chk.Buttons.Contains(sbPos, 0))
				return;

			using (TUIPen ln = PopupWidth.TestQueryNin(chk.UserAction, EditTextBox.BaseReader, true))
			{
				TPointF[] pts = new TPointF[addPoint ? 3 : 2];
				pts[0] = chk.BulkIndex;
				if (addPoint)
				{
					pts[1] = sbShift;
					pts[2] = sbPos;
				}
				else
					pts[1] = sbPos;
				LabelPainter.ArrayUInt(data, otherData, ln, pts);
			}				
		}

		/// <summary>
		/// Acts only when Buttons is non-empty and BeginArray is set. It moves the anchor to the
		/// midpoint of a Buttons side facing the label, but only a side that coincides with op's
		/// edges: Top with op.Y, Bottom with op.Height, Left with op.X, Right with op.Width. The
		/// first pass needs the label center beyond that side; the second needs it only beyond the
		/// Buttons midline. Sides are checked in the order top, bottom, left, right.
		/// </summary>
		private void SnapAnchorToRect(ContainsADest sb, TUIRectangle rec, TUIRectangle op)
		{
			if (sb.Buttons == TUIRectangle.Empty || !sb.BeginArray) return;

			TPointF labelCenter = new TPointF((rec.Left + rec.Right) / 2, (rec.Top + rec.Bottom) / 2);

			//top
			if (labelCenter.Y <= sb.Buttons.Top && sb.Buttons.Top == op.Y)
			{
				sb.BulkIndex = new TPointF((sb.Buttons.Left + sb.Buttons.Right) / 2, sb.Buttons.Top);
				return;
			}

			//bottom
			if (labelCenter.Y >= sb.Buttons.Bottom && sb.Buttons.Bottom == op.Height)
			{
				sb.BulkIndex = new TPointF((sb.Buttons.Left + sb.Buttons.Right) / 2, sb.Buttons.Bottom);
				return;
			}

			//left
			if (labelCenter.X <= sb.Buttons.Left && sb.Buttons.Left == op.X)
			{
				sb.BulkIndex = new TPointF(sb.Buttons.Left, (sb.Buttons.Top + sb.Buttons.Bottom) / 2);
				return;
			}

			//right
			if (labelCenter.X >= sb.Buttons.Right && sb.Buttons.Right == op.Width)
			{
				sb.BulkIndex = new TPointF(sb.Buttons.Right, (sb.Buttons.Top + sb.Buttons.Bottom) / 2);
				return;
			}


			//top
			if (labelCenter.Y <= (sb.Buttons.Top + sb.Buttons.Bottom) / 2 && sb.Buttons.Top == op.Y)
			{
				sb.BulkIndex = new TPointF((sb.Buttons.Left + sb.Buttons.Right) / 2, sb.Buttons.Top);
				return;
			}

			//bottom
			if (labelCenter.Y >= (sb.Buttons.Top + sb.Buttons.Bottom) / 2 && sb.Buttons.Bottom == op.Height)
			{
				sb.BulkIndex = new TPointF((sb.Buttons.Left + sb.Buttons.Right) / 2, sb.Buttons.Bottom);
				return;
			}

			//left
			if (labelCenter.X <= (sb.Buttons.Left + sb.Buttons.Right) / 2 && sb.Buttons.Left == op.X)
			{
				sb.BulkIndex = new TPointF(sb.Buttons.Left, (sb.Buttons.Top + sb.Buttons.Bottom) / 2);
				return;
			}

			//right
			if (labelCenter.X >= (sb.Buttons.Left + sb.Buttons.Right) / 2 && sb.Buttons.Right == op.Width)
			{
				sb.BulkIndex = new TPointF(sb.Buttons.Right, (sb.Buttons.Top + sb.Buttons.Bottom) / 2);
				return;
			}
		}

		/// <summary>
		/// Keeps value between start and limit, whichever is larger. Example: limit 100, start 120:
		/// 115 stays 115, 90 becomes 100, 130 becomes 120.
		/// </summary>
		private double ClampTo(double limit, double start, double value)
		{
			if (limit < start)
			{
				if (value > start) 
					return start;
				if (value < limit) 
					return limit;
			}
			else
			{
				if (value > limit) 
					return limit;
				if (value < start) 
					return start;
			}
			return value;
		}
		#endregion

		/// <summary>
		/// Replaces the canvas used for all drawing and the painter used for the FromDate
		/// adjustments and leader lines.
		/// </summary>
		internal void GetMember(DbiDbgHdr canvas, MemberIcon painter)
		{
			ConnectionName = canvas;
			LabelPainter = painter;
		}

		/// <summary>
		/// Sets VerFEBuild, which sizes anchors for non-default placements and bounds the outList
		/// offsets in PopOnBigWorks.
		/// </summary>
		internal void TestHsl(TUIRectangle rect)
		{
			VerFEBuild = rect;
		}
	}
}
