/*
 * Converts between a chart series held as item lists (WorkItems and Shield) and the ChartSeries,
 * ChartBubbleSeries and ChartSeriesOptions objects. AddLeaseAction builds a new series from a
 * ChartSeries, and ConvertResult writes an edited ChartSeries back into an existing one.
 * VerifyFormat and BeginScope walk WorkItems and dispatch on each item's NNumberOfLinks and
 * TheTuple. GetParameters decodes the option items found under a 4102 item. Child loaders
 * registered through ShiftRightTest are read afterwards by ReadErrorBars into horizontal or
 * vertical error bars. Five integer properties store counts and flags at offsets 0 to 8 through
 * GetThisValue and BuildTextMap.
 */
using System;
using System.IO;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region V2Loader
	/// <summary>
	/// A ButtonMixin that also keeps child loaders, which are read as error bars and receive
	/// forwarded GetProfile calls.
	/// </summary>
	internal class V2Loader: ButtonMixin
	{
		#region Private
		/// <summary>
		/// Filled only by ShiftRightTest. When it is non-empty, VerifyFormat also reads error bars.
		/// TestBinary gives each copy a fresh empty list, so a copy carries no children.
		/// </summary>
		private List<V2Loader> ChildSeries;

		#endregion

		#region Constructors
		/// <summary>
		/// Passes all arguments to the base and starts with no children.
		/// </summary>
		internal V2Loader(int paramCount, byte[] pars, DebuggerObject nChildren)
			: base(paramCount, pars, nChildren)
		{
			this.ChildSeries = new List<V2Loader>();
		}
		#endregion

		#region Internal
		/// <summary>
		/// Builds a new series from a ChartSeries. The title, data and category definitions are
		/// each turned into an item, then evaluated at row to fill in the category and value
		/// counts.
		/// </summary>
		internal static V2Loader AddLeaseAction(ExcelFile xls, ChartSeries series, int row, OptionalOrder flags, bool colorPerPoint, Model4 result)
		{
			// The 12-byte data buffer starts zeroed and is filled at the end through the five
			// offset properties.
			V2Loader chart = new V2Loader(4099, new byte[12], null);
			// Sanity1 must run before WorkItems is touched; ConvertResult makes the same call when
			// WorkItems is null.
			chart.Sanity1(new LeafULong(flags));
			chart.WorkItems.UpdateRules(new CompileSym(4147, FlexCel.Core.RealTimer.TestUpload<byte>(), null));

			// The three definition items are added in tuple order 0, 1, 2. The data and category
			// items are kept in locals because their values are read below.
			chart.WorkItems.UpdateRules(PatternHelper.ProduceEvents(xls, 0, series.TitleDefinition, flags, 0, true));
			PatternHelper vals = PatternHelper.ProduceEvents(xls, 1, series.DataDefinition, flags, 0, true);
			chart.WorkItems.UpdateRules(vals);
			PatternHelper cats = PatternHelper.ProduceEvents(xls, 2, series.CategoriesDefinition, flags, 0, true);
			chart.WorkItems.UpdateRules(cats);

			// This 8-byte block holds two 0xFF bytes, SeriesIndex at offset 2, SeriesNumber at
			// offset 4, and four zero bytes.
			byte[] byteList = new byte[] {
				0xFF, 0xFF,
				0x00, 0x00,
				0x00, 0x00, 0x00, 0x00};

			FlexCel.Core.ByteArrayOps.SetUInt16(byteList, 2, series.SeriesIndex);
			FlexCel.Core.ByteArrayOps.SetUInt16(byteList, 4, series.SeriesNumber);
			// This block and the item after it go into Shield, not WorkItems.
			chart.Shield.UpdateRules(new ExportSym(4102, byteList, null));
			chart.Shield.UpdateRules(new CompileSym(4147, FlexCel.Core.RealTimer.TestUpload<byte>(), null));

			// Two 4148 items bracket the optional 4165 item.
			chart.WorkItems.UpdateRules(new GoToStatement(4148, FlexCel.Core.RealTimer.TestUpload<byte>(), null));
			// An index of 0 or 65535 or higher adds no 4165 item, so VerifyFormat later leaves
			// ChartOptionsIndex at the ChartSeries default. BitConverter writes the two bytes in
			// machine byte order, which VerifyFormat reads back at offset 0.
			if (series.ChartOptionsIndex > 0 && series.ChartOptionsIndex < 65535)
			{
				chart.WorkItems.UpdateRules(new ButtonMixin(4165, BitConverter.GetBytes((ushort)series.ChartOptionsIndex), null));
			}
			chart.WorkItems.UpdateRules(new GoToStatement(4148, FlexCel.Core.RealTimer.TestUpload<byte>(), null));

			string[] cFormats;
			// Both calls evaluate at row against chart.Shield. Only the returned value arrays are
			// used here.
			object[] cValues = cats.Reorder(cats.KnownTypeTable, xls, row, chart.Shield, false, out cFormats, colorPerPoint);
			object[] vValues = vals.Reorder(vals.KnownTypeTable, xls, row, chart.Shield, false, out cFormats, colorPerPoint);

			// True only when the category array exists and every element is a double. For example,
			// {1.0, 2.5} gives true, {1.0, "a"} gives false, and null gives false. An empty array
			// stays true.
			bool isSingle = cValues != null;
			if (cValues != null)
			{
				foreach (object o in cValues)
				{
					if (!(o is double))
					{
						isSingle = false;
						break;
					}
				}
			}

			// The two results above give 1 or 3. The counts become 0 when an array is null; for
			// example, three categories and five values store 3 and 5.
			chart.WebRootUrl = isSingle ? 1 : 3;
			chart.IsByRef = 1;
			chart.HasResources = (cValues == null) ? 0 : cValues.Length;
			chart.IsExplicit = (vValues == null) ? 0 : vValues.Length;
			chart.SummaryEvents = 1;


			return chart;
		}

		/// <summary>
		/// Each of these five properties reads and writes one integer at a fixed offset through the
		/// base's GetThisValue and BuildTextMap. This one uses offset 0, and AddLeaseAction sets it
		/// to 1 or 3.
		/// </summary>
		internal int WebRootUrl
		{
			get
			{
				return GetThisValue(0);
			}
			set
			{
				BuildTextMap(0, value);
			}
		}

		/// <summary>
		/// Offset 2; AddLeaseAction always sets it to 1.
		/// </summary>
		internal int IsByRef
		{
			get
			{
				return GetThisValue(2);
			}
			set
			{
				BuildTextMap(2, value);
			}
		}

		/// <summary>
		/// Offset 4; AddLeaseAction stores the category count here.
		/// </summary>
		internal int HasResources
		{
			get
			{
				return GetThisValue(4);
			}
			set
			{
				BuildTextMap(4, value);
			}
		}

		/// <summary>
		/// Offset 6; AddLeaseAction stores the value count here.
		/// </summary>
		internal int IsExplicit
		{
			get
			{
				return GetThisValue(6);
			}
			set
			{
				BuildTextMap(6, value);
			}
		}

		/// <summary>
		/// Offset 8; AddLeaseAction always sets it to 1.
		/// </summary>
		internal int SummaryEvents
		{
			get
			{
				return GetThisValue(8);
			}
			set
			{
				BuildTextMap(8, value);
			}
		}

		/// <summary>
		/// Reads an index from chart and uses the Shield item one past it. It returns null when the
		/// index is negative, when index + 1 is past the end, or when that item is not a
		/// NancyFxSection. For example, with RestCMD 5, index 3 uses item 4, and index 4 returns
		/// null. autoTruncateLines is passed on negated.
		/// </summary>
		internal static TChartPlotArea UnbindRoot(ExcelFile workbook, MyBehavior chart, TChartPlotAreaPosition plotArea, bool autoTruncateLines)
		{
			int nObjectId = chart.AsBytes<UIntLiteral>();
			if (nObjectId < 0 || nObjectId >= chart.Shield.RestCMD - 1) return null;

			NancyFxSection plObj = chart.Shield[nObjectId + 1] as NancyFxSection;
			if (plObj == null) return null;


			return new TChartPlotArea(plObj.BuildCard(workbook, false), plotArea, !autoTruncateLines);
		}

		/// <summary>
		/// Returns null for a null symbol, and options carrying only ConnectFailure when Shield is
		/// absent. Otherwise later items overwrite or refine what earlier items set, so the order
		/// of items in Shield decides the result.
		/// </summary>
		internal static ChartSeriesOptions GetParameters(ExcelFile workbook, ExportSym symbol)
		{
			if (symbol == null) return null;

			ChartSeriesOptions opt = new ChartSeriesOptions(symbol.ConnectFailure, null, null, null, null, null, false);

			if (symbol.Shield == null) return opt;

			// Holds the result of the last 4198 item. A later 4105 item uses it to load a marker
			// picture, so only a 4198 item placed before the 4105 item has any effect.
			MatchUtil strip = null;

			int i = -1;
			// The index is kept by hand because the 4198 case advances i through a ref argument.
			while (i + 1 < symbol.Shield.RestCMD)
			{
				i++;
				OAuthToken tok = symbol.Shield[i] as OAuthToken;
				if (tok == null) continue;

				switch (tok.NNumberOfLinks)
				{
					case 4103:
                        MvxMessage line = (MvxMessage)tok;
						opt.LineOptions = line.GetFavorites();
						break;

					case 4106:
						PropertyExpr fill = (PropertyExpr)tok;
						// Bit 0 and bit 1 of ShouldShow become the two flags of the fill options.
						opt.FillOptions = new ChartSeriesFillOptions(Input1CheckerA.BlockCopyChars(fill.RichStatus), fill.LastRecord,
							(fill.ShouldShow & 1) != 0, (fill.ShouldShow & 2) != 0);
						break;

					case 2212:
						DtoSubObject spPr = (DtoSubObject)tok;
						// Acts only when EnqueueEvents gives HeightSpinner. The automatic and
						// invert-negative flags are carried over from any earlier fill options and
						// are false otherwise. A null line style gives a visible line with no
						// style and automatic colors. A null or picture fill keeps the earlier
						// fill options.
						if (spPr.EnqueueEvents(workbook) == EventProperty.HeightSpinner)
						{
							bool automatic = false;
							bool invertNeg = false;

							if (opt.FillOptions != null)
							{
								automatic = spPr.AutoMap(workbook);
								invertNeg = opt.FillOptions.InvertNegativeValues;
								opt.FillOptions.AutomaticColors = automatic;
							}

							bool autoLineColors = spPr.OnPointPicked(workbook);
							TLineStyle lineStyle = spPr.GetModeMessage(workbook);
							if (lineStyle != null)
							{
								opt.LineOptions = new ChartSeriesLineOptions(new TShapeLine((!(lineStyle.Fill is TNoFill)), lineStyle), autoLineColors);
							}
							else
							{
								opt.LineOptions = new ChartSeriesLineOptions(new TShapeLine(true, (TLineStyle)null), true);
							}

							TFillStyle fFill = spPr.SetTypeface(workbook);

							if (fFill != null && !(fFill is TBlipFill))
							{
								opt.FillOptions = new ChartSeriesFillOptions(new TShapeFill(!(fFill is TNoFill), fFill), null, automatic, invertNeg);
							}
						}

						// Only updates marker options that already exist, so a marker item that
						// comes after this item is not affected. XlsxMode is set whichever branch
						// ran.
						if (spPr.EnqueueEvents(workbook) == EventProperty.ItemsControl && opt.MarkerOptions != null)
						{
							opt.MarkerOptions.AutomaticLineColors = spPr.OnPointPicked(workbook);
							opt.MarkerOptions.AutomaticFillColors = spPr.AutoMap(workbook);
							spPr.SetFileSize(opt.MarkerOptions, workbook);
						}

						opt.XlsxMode = true;
						break;


					case 4105:
						EdgeDetectData markerOpt = (EdgeDetectData)tok;
						TFillStyle marFill;
						// Bit 0x10 gives no marker fill, and otherwise a solid color. Bit 0x20
						// replaces the item's own line with an invisible one. Bit 0 feeds the
						// three boolean arguments.
						if ((markerOpt.OpenDocuments & 0x10) != 0)
						{
							marFill = new TNoFill();
						}
						else
						{
							marFill = new TSolidFill((TDrawingColor)Input1CheckerA.BlockCopyChars(markerOpt.DummyParameter));
						}

						ChartLineOptions markLine = ((markerOpt.OpenDocuments & 0x20) == 0) ? markerOpt.NoOtherStreams() : new ChartLineOptions(new TShapeLine(false, (TLineStyle)null));

						opt.MarkerOptions = new ChartSeriesMarkerOptions(markLine, marFill, (TChartMarkerType)markerOpt.Jobdatamap, 
							(markerOpt.OpenDocuments & 1) != 0, 
							(markerOpt.OpenDocuments & 1) != 0, markerOpt.IsUnix, new TUISize(0, 0), 
							(markerOpt.OpenDocuments & 1) != 0);

						// When a picture item came earlier, its shape options are turned into a
						// picture fill for the marker, along with the picture's size.
						if (strip != null)
						{
							TShapeProperties spData = new TShapeProperties();
							spData.ShapeOptions = strip.HasNewEndpoint();
							if (spData.ShapeOptions == null) continue;
							TUIImageAttributes imAttr = null;
							// The finally disposes the image attributes even when loading the
							// picture throws.
							try
							{
								double width;
								double height;
								using (MemoryStream ms = spData.GetStructField(workbook, TFillType.Picture, false, out imAttr, out width, out height))
								{
									if (ms != null)
									{
										opt.MarkerOptions.Fill = new TBlipFill(0, true, new TBlip(TBlipCompression.None, ms.ToArray(), null, "", strip.GetCoClass(), strip.Schema.GrayOut, strip.Schema.Alignment, strip.Schema.BreakTargets), null, null);
										opt.MarkerOptions.MarkerImageSize = new TUISize(width, height);
										opt.MarkerOptions.AutomaticFillColors = false;
										// The marker type becomes Image only when the fillType
										// option is 3; otherwise the picture fill is set but the
										// type is kept.
										if (spData.ShapeOptions.AcceptEvent(TShapeOption.fillType, 0) == 3)
										{
											opt.MarkerOptions.MarkerType = TChartMarkerType.Image;
										}
									}
								}
							}
							finally
							{
								if (imAttr != null) imAttr.Dispose();
							}
							break;
						}

						break;

					case 4198:
						ResolveResult or = tok as ResolveResult;
						if (or == null) continue;
						// JValueConvert can move i past the items it consumes, so the loop resumes
						// after them. The fill it returns replaces FillOptions, with both flags
						// false.
						strip = or.JValueConvert(symbol.Shield, ref i, null);
						TShapeFill fillSource = strip.DivRem(workbook, true, true);

						opt.FillOptions = new ChartSeriesFillOptions(fillSource, null, false, false);						
						break;

					case 2206:
						SampleSignaler col = (SampleSignaler)tok;
						if (opt.MarkerOptions != null)
						{
							// Derives the marker type from the current one. It has no effect
							// before a marker item has set MarkerOptions.
							opt.MarkerOptions.MarkerType = col.LogEventTypes(opt.MarkerOptions.MarkerType);
						}
						break;

					case 4189:
						TableOperators miscOpt = (TableOperators)tok;
						// Bits 0, 1 and 2 of SpaRoom10 become the three flags, in that order.
						opt.MiscOptions = new ChartSeriesMiscOptions((miscOpt.SpaRoom10 & 0x01) != 0, (miscOpt.SpaRoom10 & 0x02) != 0, (miscOpt.SpaRoom10 & 0x04) != 0);
						break;

					case 4107:
						CloudsData pieOpt = (CloudsData)tok;
						opt.PieOptions = new ChartSeriesPieOptions(pieOpt.Hotels);
						break;



				}
			}

			

			return opt;
		}

		/// <summary>
		/// Reads only 4177 items whose TheTuple is 3. If several match, the last one wins. It
		/// returns an empty series when WorkItems is null.
		/// </summary>
		internal ChartBubbleSeries BeginScope(ExcelFile workbook, XrdsPublisher context, int offsetRow, bool dataDefinition, bool dataValues, BotServices formatting, bool invertValWhenNegative)
		{
			ChartBubbleSeries series = new ChartBubbleSeries();
			if (this.WorkItems == null) return series;

			for (int pos = 0; pos < this.WorkItems.RestCMD; pos++)
			{
				Input1CheckerA acv = this.WorkItems[pos] as Input1CheckerA;
				if (acv == null || acv.NNumberOfLinks != 4177) continue;

				PatternHelper acc = acv as PatternHelper;

				if (acc != null && acc.TheTuple == 3 /*Size*/)
				{
					if (dataDefinition)
					{
						series.DataDefinition = acc.GetFullText(context, formatting);
					}

					if (dataValues)
					{
						string[] dataFormats;
						bool isArray = false;
						bool hidden;
						series.DataValues = (object[])acc.GetIDList(acc.KnownTypeTable, workbook, offsetRow, this.WorkItems, true, out dataFormats, false, ref isArray, invertValWhenNegative, out hidden, false);
					}
				}
			}
			return series;
		}

		/// <summary>
		/// Fills a ChartSeries from WorkItems. The flags decide whether definitions, evaluated
		/// values and per-series options are read. Error bars from child loaders are added at the
		/// end.
		/// </summary>
		internal ChartSeries VerifyFormat(ExcelFile workbook, XrdsPublisher context, int offsetRow, bool titles, bool values, bool serieOptions, double density, BotServices formatting, bool invertValWhenNegative)
		{
			ChartSeries series = new ChartSeries();
			if (this.WorkItems == null) return series;

			// Shared through ref by the data and category reads, so the value left by the data
			// item carries into the category item that follows it.
			bool catLiteralString = true;
			for (int pos = 0; pos < this.WorkItems.RestCMD; pos++)
			{
				Input1CheckerA acv = this.WorkItems[pos] as Input1CheckerA;
				if (acv == null) continue;



				switch (acv.NNumberOfLinks)
				{
					case 4177:
						PatternHelper acc = acv as PatternHelper;
						if (acc == null)
						{
							break;
						}

						switch (acc.TheTuple)
						{
							case 0: //Titles
								if (titles)
								{
									series.TitleDefinition = acc.GetFullText(context, formatting);
								} //if titles.
								if (!values) break;

								string[] fts;
								// Values are joined with one space, each formatted with its
								// matching format, or an empty format when the format array is
								// shorter. Two values give "a b".
								object[] titleValues = acc.Reorder(acc.KnownTypeTable, workbook, offsetRow, this.WorkItems, true, out fts, invertValWhenNegative);
								if (titleValues == null || titleValues.Length == 0) break;

								System.Text.StringBuilder title = new System.Text.StringBuilder();
								for (int t = 0; t < titleValues.Length; t++)
								{
									if (t > 0) title.Append(' ');
									string fmt = fts == null || t >= fts.Length ? string.Empty : fts[t];
									TUIColor color = TUIColor.Empty;
									title.Append((string)TFlxNumberFormat.MatchMethod(titleValues[t], fmt, ref color, workbook, false, "#######"));
								}

								series.TitleValue = title.ToString();
								break;

							case 1://Values
								if (titles) //Note that titles also decides if the definition is read. we only need to update formulas, so values is not important here.
								{
									series.DataDefinition = acc.GetFullText(context, formatting);
								} //if titles.
								if (!values) break;
								string[] dsf;
								bool hidden;
								series.DataValues = (object[])acc.GetIDList(acc.KnownTypeTable, workbook, offsetRow, this.WorkItems, true, out dsf, false, ref catLiteralString, invertValWhenNegative, out hidden, false);
								series.DataFormats = dsf;
								series.DataValuesHidden = hidden;
								break;

							case 2://Category values
								if (titles) //Note that titles also decides if the definition is read. we only need to update formulas, so values is not important here.
								{
									series.CategoriesDefinition = acc.GetFullText(context, formatting);
								} //if titles.

								if (!values) break;
									
								string[] csf;
								bool cathidden;
								// Categories are read twice. The call with last argument false
								// fills CategoriesValues, and the call with true fills the array
								// form, filtered by catLiteralString. The formats from the second
								// call go to GetValid with the flag negated.
								series.CategoriesValues = (object[])acc.GetIDList(acc.KnownTypeTable, workbook, offsetRow, this.WorkItems, true, out csf, true, ref catLiteralString, invertValWhenNegative, out cathidden, false);
								series.CategoriesFormats = csf;
								string[] csf2;
								series.CategoriesValuesArray = PatternHelper.LoadFunctions(catLiteralString, acc.GetIDList(acc.KnownTypeTable, workbook, offsetRow, this.WorkItems, true, out csf2, true, ref catLiteralString, invertValWhenNegative, out cathidden, true));
								series.CategoriesFormatsArray = PatternHelper.GetValid(!catLiteralString, series.CategoriesValuesArray, csf2);
							
								break;
						}
						break;
					case 4165: //Chart Options
						series.ChartOptionsIndex = FlexCel.Core.ByteArrayOps.GetUInt16(acv.DirtyBaseText, 0);
						break;

					case 4102:
						ExportSym ser = (ExportSym)acv;
						// SeriesIndex and SeriesNumber come only from a 4102 item whose
						// ConnectFailure is -1. Options are added for every 4102 item, in order,
						// when serieOptions is set.
						if (ser.ConnectFailure == -1)
						{
							series.SeriesIndex = ser.Param1;
							series.SeriesNumber = ser.SkipFinally;							
						}
						if (!serieOptions) break;
						series.Options.Add(GetParameters(workbook, ser));
						break;

					case 4163:
						SecondEnum lbl = (SecondEnum)acv;
						if (serieOptions)
						{
							// Legend options are keyed by SkillEvents and sized with density.
							series.LegendOptions.Add(lbl.SkillEvents, lbl.MapWithRemap4(workbook, density));
						}
						break;
				}
			}
			// Runs after all items are read, so the error bars attach to a series that is already
			// filled.
			if (this.ChildSeries.Count > 0)
			{
				ReadErrorBars(series, context, formatting, workbook, offsetRow);
			}

			return series;
		}

		/// <summary>
		/// For each child, scans its Shield and collects a reference with its values from a 4177
		/// item whose KnownTypeTable is 2, and a line from a 4102 item. On the first 4187 item it
		/// builds error bars and stops scanning that child. Items after that 4187 item in the same
		/// child are not read.
		/// </summary>
		private void ReadErrorBars(ChartSeries series, XrdsPublisher context, BotServices formatting, ExcelFile workbook, int row)
		{
			for (int i = 0; i < this.ChildSeries.Count; i++)
			{
				string refer = null;
				object[] rValues = null;
				bool found = false;
				ChartLineOptions tmpLine = null;
				for (int gg = 0; gg < this.ChildSeries[i].Shield.RestCMD; gg++)
				{
					Input1CheckerA acv = this.ChildSeries[i].Shield[gg] as Input1CheckerA;
					if (acv != null)
					{
						switch (acv.NNumberOfLinks)
						{
							case 4177:
								PatternHelper cat = (PatternHelper)acv;
								if (cat.KnownTypeTable == 2)
								{
									refer = cat.GetFullText(context, formatting);
									if (refer != null)
									{
										string[] ft;
										// Values are evaluated against this loader's WorkItems,
										// not the child's.
										rValues = cat.Reorder(cat.KnownTypeTable, workbook, row, this.WorkItems, false, out ft, false);
									}
								}
								break;
							case 4102:
								MvxMessage line = acv.RawChildValues<MvxMessage>();
								if (line != null)
								{
									tmpLine = line.DependsOnIis();
								}

								PropertyExpr fill = acv.RawChildValues<PropertyExpr>();
								ResolveResult pic = acv.RawChildValues<ResolveResult>();
								foreach (DtoSubObject spPr in ((ExportSym)acv).EmptyIf<DtoSubObject>())
								{
									if (spPr == null || spPr.EnqueueEvents(workbook) != EventProperty.HeightSpinner) continue;
									// A shape item's line replaces the line only when GivenForm
									// matches the bytes built from the line, fill and picture
									// items.
									if (line != null && spPr.GivenForm(GetLineBytes(line, fill, pic)))
									{
										TLineStyle lin = spPr.GetModeMessage(workbook);
										if (lin != null)
										{
											tmpLine = new ChartLineOptions(new TShapeLine((!(lin.Fill is TNoFill)), lin));
										}
									}
								}
								break;
							case 4187:
								PricedOrder cb = (PricedOrder)acv;
								TChartErrorBars cbDest = cb.LogWriter == TChartErrorBarDirection.Horizontal ? series.HorizontalErrorBars : series.VerticalErrorBars;
								TChartErrorBarBarType barType = MergeBarType(cb, cbDest);
								// Line options already on the bars for this direction override the
								// line found in this child.
								if (cbDest != null && cbDest.LineOptions != null) tmpLine = cbDest.LineOptions;
								string customDefPlus = cbDest == null ? null : cbDest.CustomDefPlus;
								string customDefMinus = cbDest == null ? null : cbDest.CustomDefMinus;
								object[] customValuesPlus = cbDest == null ? null : cbDest.CustomValuesPlus;
								object[] customValuesMinus = cbDest == null ? null : cbDest.CustomValuesMinus;

								// Plus or Minus puts this child's reference into that side and
								// keeps the other side from the existing bars. Other types keep
								// both sides.
								switch (cb.SpaRoom4)
								{
									case TChartErrorBarBarType.Plus:
										customDefPlus = refer;
										customValuesPlus = rValues;
										break;
									case TChartErrorBarBarType.Minus:
										customDefMinus = refer;
										customValuesMinus = rValues;
										break;
								}
								cbDest = new TChartErrorBars(cb.LogWriter, barType, cb.RawOptions, cb.IsConfigurable, cb.ConsumerId, tmpLine, customDefPlus, customValuesPlus, customDefMinus, customValuesMinus);
								if (cb.LogWriter == TChartErrorBarDirection.Horizontal)
								{
									series.HorizontalErrorBars = cbDest;
								}
								else
								{
									series.VerticalErrorBars = cbDest;
								}
								found = true;
								break;
						}
						if (found) break;
					}
				}
			}

		}

		/// <summary>
		/// Builds 8 bytes, or 17 when a fill item exists with bit 0 of ShouldShow clear and there
		/// is no picture item. The extra 9 bytes hold two 32-bit values at offsets 8 and 12 and one
		/// byte at offset 16. Byte casts keep only the low 8 bits, and byte 2 stores Beaker plus
		/// one.
		/// </summary>
		private static byte[] GetLineBytes(MvxMessage absText, PropertyExpr numFmt, ResolveResult codesData)
		{
			int pictLen = (numFmt == null || (numFmt.ShouldShow & 0x01) != 0 || codesData != null) ? 0 : 9;
			byte[] lineCol = new byte[8 + pictLen];
			lineCol[0] = (byte)absText.NodeData;
			lineCol[1] = (byte)absText.Called;
			lineCol[2] = (byte)(absText.Beaker + 1);
			lineCol[3] = (byte)((absText.DaysFormat & 0x01));
			FlexCel.Core.ByteArrayOps.SetUInt32(lineCol, 4, absText.IsPrivate);

			if (pictLen == 9)
			{
				FlexCel.Core.ByteArrayOps.SetUInt32(lineCol, 8, numFmt.RichStatus);
				FlexCel.Core.ByteArrayOps.SetUInt32(lineCol, 12, numFmt.ScfEnergy);
				lineCol[16] = (byte)numFmt.LastRecord;
			}

			return lineCol;
		}

		/// <summary>
		/// Merges the existing bar type with the child's. None takes the child's type, Plus with
		/// Minus or Minus with Plus gives Both, and any other pair keeps the existing type. For
		/// example, Plus with Plus stays Plus.
		/// </summary>
		private static TChartErrorBarBarType MergeBarType(PricedOrder cb, TChartErrorBars cbEB)
		{
			TChartErrorBarBarType ret = cbEB == null ? TChartErrorBarBarType.None : cbEB.BarType;

			switch (ret)
			{
				case TChartErrorBarBarType.None:
					ret = cb.SpaRoom4;
					break;
				case TChartErrorBarBarType.Plus:
					if (cb.SpaRoom4 == TChartErrorBarBarType.Minus) ret = TChartErrorBarBarType.Both;
					break;
				case TChartErrorBarBarType.Minus:
					if (cb.SpaRoom4 == TChartErrorBarBarType.Plus) ret = TChartErrorBarBarType.Both;
					break;
			}

			return ret;
		}

		/// <summary>
		/// Writes the series definitions back into the existing items. Every item of a matching
		/// tuple is updated, scanning backwards. A tuple with no item gets a new one appended, in
		/// the order title, data, categories. ChartOptionsIndex is written only into an existing
		/// 4165 item; none is created here.
		/// </summary>
		internal void ConvertResult(ExcelFile workbook, ChartSeries series, OptionalOrder flags, Model4 result)
		{
			if (this.WorkItems == null) this.Sanity1(new LeafULong(flags));
			bool titles = false;
			bool values = false;
			bool categories = false;

			for (int pos = this.WorkItems.RestCMD - 1; pos >= 0; pos--)
			{
				Input1CheckerA acv = this.WorkItems[pos] as Input1CheckerA;
				if (acv == null) continue;

				switch (acv.NNumberOfLinks)
				{
					case 4177: //Parameter.
						PatternHelper acc = this.WorkItems[pos] as PatternHelper;
						if (acc == null) break;
						switch (acc.TheTuple)
						{
							case 0: //Titles
								acc.CompareLambda(workbook, series.TitleDefinition, flags, 0, true);
								titles = true;
								break;

							case 1://Values
								acc.CompareLambda(workbook, series.DataDefinition, flags, 0, true);
								values = true;
								break;

							case 2://Category values
								acc.CompareLambda(workbook, series.CategoriesDefinition, flags, 0, true);
								categories = true;
								break;

						}
						break;

					case 4165: //Chart Options
						FlexCel.Core.ByteArrayOps.SetUInt16(acv.DirtyBaseText, 0, series.ChartOptionsIndex);
						break;
				}

			}

			if (!titles)
			{
				this.WorkItems.UpdateRules(PatternHelper.ProduceEvents(workbook, 0, series.TitleDefinition, flags, 0, true));
			}

			if (!values)
			{
				this.WorkItems.UpdateRules(PatternHelper.ProduceEvents(workbook, 1, series.DataDefinition, flags, 0, true));
			}

			if (!categories)
			{
				this.WorkItems.UpdateRules(PatternHelper.ProduceEvents(workbook, 2, series.CategoriesDefinition, flags, 0, true));
			}

		}

		internal void GetTableInfo(MessageOpcode enumeratorState, AMapEntry reusableStorage, int theme)
		{
			// Forwards to each child in order. This loader itself does not get the GetProfile
			// call.
			for (int i = 0; i < this.ChildSeries.Count; i++)
			{
				this.ChildSeries[i].GetProfile(enumeratorState, reusableStorage, theme);
			}
		}

		internal void ShiftRightTest(V2Loader serieRecord)
		{
			// Appends without checking, so the same loader can be added twice.
			this.ChildSeries.Add(serieRecord);
		}

		/// <summary>
		/// Returns -1 when there is no BaseEffect child, and otherwise the child's value minus one;
		/// for example, 1 gives 0. A child value of 0 also gives -1.
		/// </summary>
		internal int VisitIndented()
		{
			BaseEffect iftab = this.RawChildValues<BaseEffect>();
			if (iftab == null) return -1;
			return iftab.ToHttpUrl() - 1;
		}

		#endregion

		#region ByteCopy

		internal override ItemsSample TestBinary(OptionalOrder flags, CreateBug georgeReport)
		{
			// Copies through the base, then gives the copy its own empty child list so it shares
			// no list with this loader.
			V2Loader ret = (V2Loader)base.TestBinary(flags, georgeReport);
			ret.ChildSeries = new List<V2Loader>();
			return ret;

		}
		#endregion
	}
	#endregion
}
