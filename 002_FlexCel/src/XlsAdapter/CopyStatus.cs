/*
 * Converts between ChartSeries objects and a record whose data and child records hold a series.
 * GetThisValue builds a new record: it puts title, data and category formulas into NullString and
 * a format record into PreviousPage, evaluates the data and category formulas, and then stores
 * counts and a category kind in the record's data bytes. CustomMarshal1 and ToValue go the other
 * way, walking NullString by CorAppDomain id, and IsNullableType decodes one format record's
 * children into series options. Error bars come from the childSeries list, which is filled through
 * TestRollback. VerifyErrorUri rewrites the formulas of an existing record from a ChartSeries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Chart series record.
	/// </summary>
	internal class CopyStatus : GroupMatcher
	{
		#region Variables

		/// <summary>
		/// Child records added by TestRollback. LoadErrorBars reads error bars from them and
		/// TestBsonDouble forwards to them. A clone made by RunIteration gets a new empty list, so
		/// the original and the clone never share it.
		/// </summary>
		private List<CopyStatus> childSeries;

		#endregion

		#region Constructors

		internal CopyStatus(int id, byte[] data, AuthModule parent) : base(id, data, parent)
		{
			// Created empty here so the Count checks in CustomMarshal1 and the loops in
			// TestBsonDouble need no null test.
			childSeries = new List<CopyStatus>();
		}

		/// <summary>
		/// Builds a fresh record with id 4099, a zeroed 12-byte buffer and no parent. Children are
		/// added first because the counts and category kind written at the end come from evaluating
		/// the formulas just added.
		/// </summary>
		internal static CopyStatus GetThisValue(ExcelFile xls, ChartSeries series, int sheetIndex, GotoStatement names, bool allowExternal, OpenIdLogin drawingData)
		{
			CopyStatus result = new CopyStatus(4099, new byte[12], null);
			// Runs before any NullString.AddToUri call; VerifyErrorUri uses the same call to
			// create NullString when it is null.
			result.SetLineLength(new CecilMdbAddin(names));
			result.NullString.AddToUri(new NodeReplaced(4147, FlexCel.Core.BusyLock.ExecuteQuery<byte>(), null));
			// The kinds 0, 1 and 2 passed to DoAssert are the GetByOid values that CustomMarshal1
			// and VerifyErrorUri switch on for title, data and categories.
			result.NullString.AddToUri(ArityException.DoAssert(xls, 0, series.TitleDefinition, names, 0, true));
			// Kept in locals because both formulas are evaluated further down.
			ArityException dataFormula = ArityException.DoAssert(xls, 1, series.DataDefinition, names, 0, true);
			result.NullString.AddToUri(dataFormula);
			ArityException categoriesFormula = ArityException.DoAssert(xls, 2, series.CategoriesDefinition, names, 0, true);
			result.NullString.AddToUri(categoriesFormula);

			byte[] formatData = new byte[] { 255, 255, 0, 0, 0, 0, 0, 0 };
			// Only offsets 2 and 4 change, taking SeriesIndex and SeriesNumber. CustomMarshal1
			// reads them back through HasEquals and SnapshotAge, but only from a format record
			// whose InnerContent is -1.
			FlexCel.Core.Preferences.InsertAt(formatData, 2, series.SeriesIndex);
			FlexCel.Core.Preferences.InsertAt(formatData, 4, series.SeriesNumber);
			result.PreviousPage.AddToUri(new Clipper(4102, formatData, null));
			result.PreviousPage.AddToUri(new NodeReplaced(4147, FlexCel.Core.BusyLock.ExecuteQuery<byte>(), null));
			result.NullString.AddToUri(new MethodGetter(4148, FlexCel.Core.BusyLock.ExecuteQuery<byte>(), null));

			// The index is cast to ushort, so the record is written only for values 1 to 65534.
			// With 0 or 65535 no record is added, and reading leaves ChartOptionsIndex at its
			// default.
			if (series.ChartOptionsIndex > 0 && series.ChartOptionsIndex < 65535)
			{
				result.NullString.AddToUri(new GroupMatcher(4165, BitConverter.GetBytes((ushort)series.ChartOptionsIndex), null));
			}
			result.NullString.AddToUri(new MethodGetter(4148, FlexCel.Core.BusyLock.ExecuteQuery<byte>(), null));

			string[] formats;
			// The same formats array receives output from both calls; only the returned values are
			// used.
			object[] categoryValues = categoriesFormula.SetMemberValue(categoriesFormula.IgnoreFinal, xls, sheetIndex, result.PreviousPage, false, out formats, allowExternal);
			object[] dataValues = dataFormula.SetMemberValue(dataFormula.IgnoreFinal, xls, sheetIndex, result.PreviousPage, false, out formats, allowExternal);

			// Categories count as numeric only when the array is non-null and every element is a
			// double. An empty array counts as numeric because the loop never runs.
			bool numericCategories = categoryValues != null;
			if (categoryValues != null)
			{
				foreach (object value in categoryValues)
				{
					if (!(value is double))
					{
						numericCategories = false;
						break;
					}
				}
			}

			// For example, categories {1.0, 2.0} give 1, while {1.0, "a"} or null give 3.
			result.Minute = numericCategories ? 1 : 3;
			result.SensorDataType = 1;
			// Null value arrays are stored as a count of 0.
			result.NavigateUri = categoryValues == null ? 0 : categoryValues.Length;
			result.MojeIme = dataValues == null ? 0 : dataValues.Length;
			result.AdapterType = 1;
			return result;
		}

		#endregion

		#region Properties

		/// <summary>
		/// These five properties read and write the record's data at offsets 0, 2, 4, 6 and 8
		/// through NodeEnd and IsInPartial, so they only work on a buffer at least as large as the
		/// 12 bytes GetThisValue allocates.
		/// </summary>
		internal int Minute
		{
			get { return NodeEnd(0); }
			set { IsInPartial(0, value); }
		}

		internal int SensorDataType
		{
			get { return NodeEnd(2); }
			set { IsInPartial(2, value); }
		}

		internal int NavigateUri
		{
			get { return NodeEnd(4); }
			set { IsInPartial(4, value); }
		}

		internal int MojeIme
		{
			get { return NodeEnd(6); }
			set { IsInPartial(6, value); }
		}

		internal int AdapterType
		{
			get { return NodeEnd(8); }
			set { IsInPartial(8, value); }
		}

		#endregion

		#region Reading

		/// <summary>
		/// Takes the child that directly follows the index TestBlue reports for CachedRequest.
		/// Returns null when that index is negative or is the last child, since there is no
		/// following record. For example, with StringB 5 an index of 4 returns null. The caller's
		/// automatic flag is passed negated.
		/// </summary>
		internal static TChartPlotArea AppendCSS(ExcelFile xls, MailService chart, TChartPlotAreaPosition position, bool automatic)
		{
			int index = chart.TestBlue<CachedRequest>();
			if (index < 0 || index >= chart.PreviousPage.StringB - 1) return null;

			GeoNearOptions frame = chart.PreviousPage[index + 1] as GeoNearOptions;
			if (frame == null) return null;

			return new TChartPlotArea(frame.OnBeginClose(xls, false), position, !automatic);
		}

		/// <summary>
		/// Children are read in list order, and later records overwrite or adjust what earlier ones
		/// set. A 4198 record supplies shapeData for a later 4105 marker. A 2212 record replaces
		/// line and fill options from earlier 4103 and 4106 records. A 2206 record changes the
		/// marker type only after a 4105 record has run.
		/// </summary>
		internal static ChartSeriesOptions IsNullableType(ExcelFile xls, Clipper dataFormat)
		{
			if (dataFormat == null) return null;

			ChartSeriesOptions result = new ChartSeriesOptions(dataFormat.InnerContent, null, null, null, null, null, false);
			if (dataFormat.PreviousPage == null) return result;

			EdgeDetectData shapeData = null;
			int index = -1;
			// The index is managed by hand because case 4198 passes it by ref to WithFullName,
			// which can move it past the records it consumes.
			while (index + 1 < dataFormat.PreviousPage.StringB)
			{
				index++;
				WebApiConfig record = dataFormat.PreviousPage[index] as WebApiConfig;
				if (record == null) continue;

				switch (record.CorAppDomain)
				{
					case 4103:
						{
							NullExpression lineFormat = record as NullExpression;
							result.LineOptions = lineFormat.ExecuteSQL();
							continue;
						}

					case 4106:
						{
							ElementAuto areaFormat = record as ElementAuto;
							// Bit 1 of LocationImage becomes the first boolean flag and bit 2 the
							// second.
							result.FillOptions = new ChartSeriesFillOptions(UserInfo.ShowView(areaFormat.FastModInsert), areaFormat.IsConstructor, (areaFormat.LocationImage & 1) != 0, (areaFormat.LocationImage & 2) != 0);
							continue;
						}

					case 2212:
						{
							CaseStatement extFormat = record as CaseStatement;
							// InvertNegativeValues is carried over from an earlier fill record.
							// Automatic colors are read only when such a fill existed and stay
							// false otherwise. A null line style still gives a visible line with a
							// null style and automatic lines on. The fill is replaced unless it is
							// null or a TBlipFill.
							if (extFormat.GetBlockIdList(xls) == TXlsxTrendline.TimerPeriod)
							{
								bool automaticColors = false;
								bool invertNegative = false;
								if (result.FillOptions != null)
								{
									invertNegative = result.FillOptions.InvertNegativeValues;
									automaticColors = extFormat.VisitChildren(xls);
									result.FillOptions.AutomaticColors = automaticColors;
								}

								bool automaticLines = extFormat.SetVisualLines(xls);
								TLineStyle lineStyle = extFormat.Grouping2(xls);
								if (lineStyle != null)
								{
									result.LineOptions = new ChartSeriesLineOptions(new TShapeLine(!(lineStyle.Fill is TNoFill), lineStyle), automaticLines);
								}
								else
								{
									result.LineOptions = new ChartSeriesLineOptions(new TShapeLine(true, (TLineStyle)null), true);
								}

								TFillStyle fillStyle = extFormat.GetCoClass(xls);
								if (fillStyle != null && !(fillStyle is TBlipFill))
								{
									result.FillOptions = new ChartSeriesFillOptions(new TShapeFill(!(fillStyle is TNoFill), fillStyle), (TShapeFill)null, automaticColors, invertNegative);
								}
							}

							// Marker settings are applied only when a 4105 record came earlier.
							// XlsxMode is set for every 2212 record whichever branch ran.
							if (extFormat.GetBlockIdList(xls) == TXlsxTrendline.RemoveAccessor && result.MarkerOptions != null)
							{
								result.MarkerOptions.AutomaticLineColors = extFormat.SetVisualLines(xls);
								result.MarkerOptions.AutomaticFillColors = extFormat.VisitChildren(xls);
								extFormat.ReadBson(result.MarkerOptions, xls);
							}
							result.XlsxMode = true;
							continue;
						}

					case 4107:
						{
							ServiceGraph pieFormat = record as ServiceGraph;
							result.PieOptions = new ChartSeriesPieOptions(pieFormat.MetricsLevel);
							continue;
						}

					case 4105:
						{
							ProactiveState markerFormat = record as ProactiveState;
							TFillStyle markerFill;
							// LocalVarToken bit 16 selects no fill, bit 32 replaces the line from
							// ListTemplates with an invisible one, and bit 1 drives all three
							// boolean arguments. For example, 17 gives no fill, the ListTemplates
							// line and all three flags true.
							if ((markerFormat.LocalVarToken & 16) != 0)
							{
								markerFill = new TNoFill();
							}
							else
							{
								markerFill = new TSolidFill((TDrawingColor)UserInfo.ShowView(markerFormat.AnotherValue));
							}

							ChartLineOptions markerLine = (markerFormat.LocalVarToken & 32) == 0 ? markerFormat.ListTemplates() : new ChartLineOptions(new TShapeLine(false, (TLineStyle)null));
							result.MarkerOptions = new ChartSeriesMarkerOptions(markerLine, markerFill, (TChartMarkerType)markerFormat.Relations, (markerFormat.LocalVarToken & 1) != 0, (markerFormat.LocalVarToken & 1) != 0, markerFormat.HeaderText, new TUISize(0d, 0d), (markerFormat.LocalVarToken & 1) != 0);

							// Picture markers are only possible when a 4198 record appeared
							// earlier in the list and set shapeData.
							if (shapeData == null) continue;

							TShapeProperties shapeProps = new TShapeProperties();
							shapeProps.ShapeOptions = shapeData.UpdateTag();
							if (shapeProps.ShapeOptions == null) continue;

							TUIImageAttributes imageAttributes = null;
							// The try/finally disposes imageAttributes even if LoadResource or the
							// code after it throws, while the stream is released by its using
							// block.
							try
							{
								double imageWidth, imageHeight;
								using (MemoryStream imageStream = shapeProps.LoadResource(xls, TFillType.Picture, false, out imageAttributes, out imageWidth, out imageHeight))
								{
									if (imageStream != null)
									{
										result.MarkerOptions.Fill = new TBlipFill(0, true, new TBlip(TBlipCompression.None, imageStream.ToArray(), (string)null, "", shapeData.ClearLocation(), shapeData.IsShared.DerivedClass, shapeData.IsShared.Triggers, shapeData.IsShared.DtdNames), default(TDrawingRelativeRect?), null);
										result.MarkerOptions.MarkerImageSize = new TUISize(imageWidth, imageHeight);
										result.MarkerOptions.AutomaticFillColors = false;
										// The picture replaces the fill either way. The marker
										// type becomes Image only when the fillType option is 3,
										// and that option counts as 0 when absent.
										if (shapeProps.ShapeOptions.Tailoff(TShapeOption.fillType, 0u) == 3u)
										{
											result.MarkerOptions.MarkerType = TChartMarkerType.Image;
										}
									}
								}
							}
							finally
							{
								if (imageAttributes != null) imageAttributes.Dispose();
							}
							continue;
						}

					case 4189:
						{
							DenialReason miscFormat = record as DenialReason;
							// Bits 1, 2 and 4 of GivenName become the three flags, in that order.
							result.MiscOptions = new ChartSeriesMiscOptions((miscFormat.GivenName & 1) != 0, (miscFormat.GivenName & 2) != 0, (miscFormat.GivenName & 4) != 0);
							continue;
						}

					case 4198:
						{
							TableConstants shapeRecord = record as TableConstants;
							if (shapeRecord == null) continue;

							// WithFullName may advance index, so the loop resumes after the
							// records it consumed. The fill built here has both automatic flags
							// set to false.
							shapeData = shapeRecord.WithFullName(dataFormat.PreviousPage, ref index, null);
							TShapeFill shapeFill = shapeData.GetTop(xls, true, true);
							result.FillOptions = new ChartSeriesFillOptions(shapeFill, (TShapeFill)null, false, false);
							continue;
						}

					case 2206:
						{
							ReplayContent markerExt = (ReplayContent)record;
							if (result.MarkerOptions != null)
							{
								result.MarkerOptions.MarkerType = markerExt.FindView(result.MarkerOptions.MarkerType);
							}
							continue;
						}

					default:
						continue;
				}
			}

			return result;
		}

		/// <summary>
		/// Only formula records (id 4177) with GetByOid 3 are used. If several match, the last one
		/// wins because each overwrites the result. The flag passed by ref is a throwaway local.
		/// </summary>
		internal ChartBubbleSeries ToValue(ExcelFile xls, Placemark names, int sheetIndex, bool getDefinitions, bool getValues, ResourceLoader globals, bool allowExternal)
		{
			ChartBubbleSeries result = new ChartBubbleSeries();
			if (NullString == null) return result;

			for (int i = 0; i < NullString.StringB; i++)
			{
				UserInfo record = NullString[i] as UserInfo;
				if (record == null || record.CorAppDomain != 4177) continue;

				ArityException formula = record as ArityException;
				if (formula == null || formula.GetByOid != 3) continue;

				if (getDefinitions)
				{
					result.DataDefinition = formula.SameValue(names, globals);
				}
				if (getValues)
				{
					string[] formats;
					bool hidden;
					bool flag = false;
					result.DataValues = (object[])formula.ConvertToUInt(formula.IgnoreFinal, xls, sheetIndex, NullString, true, out formats, false, ref flag, allowExternal, out hidden, false);
				}
			}

			return result;
		}

		/// <summary>
		/// The three get flags choose which parts are filled: formula definitions, evaluated
		/// values, and format and legend options. valuesFlag is shared by ref between the data and
		/// category evaluations, so whatever the data call leaves in it is passed into the category
		/// calls.
		/// </summary>
		internal ChartSeries CustomMarshal1(ExcelFile xls, Placemark names, int sheetIndex, bool getDefinitions, bool getValues, bool getOptions, double legendScale, ResourceLoader globals, bool allowExternal)
		{
			ChartSeries result = new ChartSeries();
			if (NullString == null) return result;

			bool valuesFlag = true;
			for (int i = 0; i < NullString.StringB; i++)
			{
				UserInfo record = NullString[i] as UserInfo;
				if (record == null) continue;

				switch (record.CorAppDomain)
				{
					case 4177:
						{
							ArityException formula = record as ArityException;
							if (formula == null) continue;

							switch (formula.GetByOid)
							{
								case 0:
									{
										if (getDefinitions)
										{
											result.TitleDefinition = formula.SameValue(names, globals);
										}
										if (!getValues) continue;

										string[] titleFormats;
										object[] titleValues = formula.SetMemberValue(formula.IgnoreFinal, xls, sheetIndex, NullString, true, out titleFormats, allowExternal);
										if (titleValues == null || titleValues.Length == 0) continue;

										// Values are joined with one space between them. Each
										// value uses the format at the same position, or an empty
										// format when the formats array is null or shorter than
										// the values.
										StringBuilder title = new StringBuilder();
										for (int k = 0; k < titleValues.Length; k++)
										{
											if (k > 0) title.Append(' ');
											string format = titleFormats == null || k >= titleFormats.Length ? string.Empty : titleFormats[k];
											TUIColor color = TUIColor.Empty;
											title.Append((string)TFlxNumberFormat.AssignValue(titleValues[k], format, ref color, xls, false, "#######"));
										}
										result.TitleValue = title.ToString();
										continue;
									}

								case 1:
									{
										if (getDefinitions)
										{
											result.DataDefinition = formula.SameValue(names, globals);
										}
										if (!getValues) continue;

										string[] dataFormats;
										bool dataHidden;
										result.DataValues = (object[])formula.ConvertToUInt(formula.IgnoreFinal, xls, sheetIndex, NullString, true, out dataFormats, false, ref valuesFlag, allowExternal, out dataHidden, false);
										result.DataFormats = dataFormats;
										result.DataValuesHidden = dataHidden;
										continue;
									}

								case 2:
									{
										if (getDefinitions)
										{
											result.CategoriesDefinition = formula.SameValue(names, globals);
										}
										if (!getValues) continue;

										string[] categoryFormats;
										bool categoriesHidden;
										// Categories are evaluated twice, first with the last
										// argument false and then with it true. valuesFlag as left
										// by the second call decides what TrickyCast5 receives,
										// and its negation goes to CalcNewSizes.
										result.CategoriesValues = (object[])formula.ConvertToUInt(formula.IgnoreFinal, xls, sheetIndex, NullString, true, out categoryFormats, true, ref valuesFlag, allowExternal, out categoriesHidden, false);
										result.CategoriesFormats = categoryFormats;

										string[] categoryArrayFormats;
										result.CategoriesValuesArray = ArityException.TrickyCast5(valuesFlag, formula.ConvertToUInt(formula.IgnoreFinal, xls, sheetIndex, NullString, true, out categoryArrayFormats, true, ref valuesFlag, allowExternal, out categoriesHidden, true));
										result.CategoriesFormatsArray = ArityException.CalcNewSizes(!valuesFlag, result.CategoriesValuesArray, categoryArrayFormats);
										continue;
									}

								default:
									continue;
							}
						}

					case 4165:
						// Reads back the value GetThisValue wrote as two bytes at offset 0.
						result.ChartOptionsIndex = FlexCel.Core.Preferences.CreateField(record.LogRecord, 0);
						continue;

					case 4102:
						{
							Clipper dataFormat = record as Clipper;
							// Every format record adds an Options entry when getOptions is set, in
							// list order, including the one that carries the series index and
							// number.
							if (dataFormat.InnerContent == -1)
							{
								result.SeriesIndex = dataFormat.HasEquals;
								result.SeriesNumber = dataFormat.SnapshotAge;
							}
							if (!getOptions) continue;

							result.Options.Add(IsNullableType(xls, dataFormat));
							continue;
						}

					case 4163:
						{
							ResolveOptions legendEntry = record as ResolveOptions;
							if (getOptions)
							{
								result.LegendOptions.Add(legendEntry.MyLookup, legendEntry.Colours(xls, legendScale));
							}
							continue;
						}

					default:
						continue;
				}
			}

			if (childSeries.Count > 0)
			{
				// Runs after the loop because it merges error bars into the ChartSeries just
				// filled.
				LoadErrorBars(result, names, globals, xls, sheetIndex);
			}

			return result;
		}

		/// <summary>
		/// Each child's PreviousPage is scanned in order. A 4177 formula with IgnoreFinal 2
		/// supplies the definition and values, and a 4102 record supplies line options. The first
		/// 4187 record merges everything into the horizontal or vertical error bars and ends that
		/// child's scan, so records after it are ignored. The definition, values and line options
		/// reset for each child.
		/// </summary>
		private void LoadErrorBars(ChartSeries series, Placemark names, ResourceLoader globals, ExcelFile xls, int sheetIndex)
		{
			for (int i = 0; i < childSeries.Count; i++)
			{
				string definition = null;
				object[] values = null;
				bool done = false;
				ChartLineOptions lineOptions = null;

				for (int k = 0; k < childSeries[i].PreviousPage.StringB; k++)
				{
					UserInfo record = childSeries[i].PreviousPage[k] as UserInfo;
					if (record == null) continue;

					switch (record.CorAppDomain)
					{
						case 4177:
							{
								ArityException formula = (ArityException)record;
								if (formula.IgnoreFinal == 2)
								{
									definition = formula.SameValue(names, globals);
									if (definition != null)
									{
										string[] formats;
										// Values are computed only when a definition exists, and
										// they are evaluated against this record's NullString
										// rather than the child's.
										values = formula.SetMemberValue(formula.IgnoreFinal, xls, sheetIndex, NullString, false, out formats, false);
									}
								}
								break;
							}

						case 4102:
							{
								NullExpression lineFormat = record.Redraw<NullExpression>();
								if (lineFormat != null)
								{
									lineOptions = lineFormat.InsertAfter();
								}
								ElementAuto areaFormat = record.Redraw<ElementAuto>();
								TableConstants shapeRecord = record.Redraw<TableConstants>();
								// A 2212 line style overrides the legacy line only when TestNear
								// accepts the bytes GetFormatData rebuilds from the line, area and
								// shape records found on this record.
								foreach (CaseStatement extFormat in ((Clipper)record).PauseTrigger<CaseStatement>())
								{
									if (extFormat != null && extFormat.GetBlockIdList(xls) == TXlsxTrendline.TimerPeriod && lineFormat != null && extFormat.TestNear(GetFormatData(lineFormat, areaFormat, shapeRecord)))
									{
										TLineStyle lineStyle = extFormat.Grouping2(xls);
										if (lineStyle != null)
										{
											lineOptions = new ChartLineOptions(new TShapeLine(!(lineStyle.Fill is TNoFill), lineStyle));
										}
									}
								}
								break;
							}

						case 4187:
							{
								DbiModuleInfo errorBarRecord = (DbiModuleInfo)record;
								// Line options already stored on the existing bars for this
								// direction win over those read from this child.
								TChartErrorBars errorBars = errorBarRecord.LoginRequired == TChartErrorBarDirection.Horizontal ? series.HorizontalErrorBars : series.VerticalErrorBars;
								TChartErrorBarBarType barType = GetBarType(errorBarRecord, errorBars);
								if (errorBars != null && errorBars.LineOptions != null)
								{
									lineOptions = errorBars.LineOptions;
								}

								string defPlus = errorBars == null ? null : errorBars.CustomDefPlus;
								string defMinus = errorBars == null ? null : errorBars.CustomDefMinus;
								object[] valuesPlus = errorBars == null ? null : errorBars.CustomValuesPlus;
								object[] valuesMinus = errorBars == null ? null : errorBars.CustomValuesMinus;

								// Only the side named by SpaceId takes the new definition and
								// values; the other side keeps the existing bars' data. A Plus
								// child followed by a Minus child therefore fills both sides, and
								// GetBarType reports Both.
								switch (errorBarRecord.SpaceId)
								{
									case TChartErrorBarBarType.Plus:
										defPlus = definition;
										valuesPlus = values;
										break;
									case TChartErrorBarBarType.Minus:
										defMinus = definition;
										valuesMinus = values;
										break;
								}

								errorBars = new TChartErrorBars(errorBarRecord.LoginRequired, barType, errorBarRecord.OldReference, errorBarRecord.EffectData, errorBarRecord.AttendeeCount, lineOptions, defPlus, valuesPlus, defMinus, valuesMinus);
								if (errorBarRecord.LoginRequired == TChartErrorBarDirection.Horizontal)
								{
									series.HorizontalErrorBars = errorBars;
								}
								else
								{
									series.VerticalErrorBars = errorBars;
								}
								done = true;
								break;
							}
					}

					if (done) break;
				}
			}
		}

		private static byte[] GetFormatData(NullExpression lineFormat, ElementAuto areaFormat, TableConstants shapeRecord)
		{
			// The nine area bytes are added only when an area record exists, bit 1 of
			// LocationImage is clear and there is no shape record. For example, LocationImage 2
			// with no shape record gives 17 bytes, while LocationImage 1 gives 8.
			int areaSize = areaFormat == null || (areaFormat.LocationImage & 1) != 0 || shapeRecord != null ? 0 : 9;
			byte[] result = new byte[8 + areaSize];
			result[0] = (byte)lineFormat.AllocSize;
			result[1] = (byte)lineFormat.DefaultLocator;
			// Stored one higher than InnerStream.
			result[2] = (byte)(lineFormat.InnerStream + 1);
			result[3] = (byte)(lineFormat.IsMainAssembly & 1);
			FlexCel.Core.Preferences.EnforceMerge(result, 4, lineFormat.NotMapped2);
			if (areaSize == 9)
			{
				FlexCel.Core.Preferences.EnforceMerge(result, 8, areaFormat.FastModInsert);
				FlexCel.Core.Preferences.EnforceMerge(result, 12, areaFormat.HashBitLength);
				result[16] = (byte)areaFormat.IsConstructor;
			}
			return result;
		}

		/// <summary>
		/// Combines an existing bar type with the new record's side. None takes the new side, and
		/// Plus with Minus or Minus with Plus becomes Both. Any other pair keeps the existing type,
		/// so Plus with Plus stays Plus and Both stays Both.
		/// </summary>
		private static TChartErrorBarBarType GetBarType(DbiModuleInfo errorBarRecord, TChartErrorBars existing)
		{
			TChartErrorBarBarType result = existing == null ? TChartErrorBarBarType.None : existing.BarType;
			switch (result)
			{
				case TChartErrorBarBarType.None:
					result = errorBarRecord.SpaceId;
					break;

				case TChartErrorBarBarType.Plus:
					if (errorBarRecord.SpaceId == TChartErrorBarBarType.Minus) result = TChartErrorBarBarType.Both;
					break;

				case TChartErrorBarBarType.Minus:
					if (errorBarRecord.SpaceId == TChartErrorBarBarType.Plus) result = TChartErrorBarBarType.Both;
					break;
			}
			return result;
		}

		#endregion

		#region Writing

		/// <summary>
		/// Rewrites this record's formulas in place from the series and then appends any of the
		/// three formula kinds that were not found. ChartOptionsIndex is written only into an
		/// existing 4165 record, because none is added here.
		/// </summary>
		internal void VerifyErrorUri(ExcelFile xls, ChartSeries series, GotoStatement names, OpenIdLogin drawingData)
		{
			if (NullString == null)
			{
				SetLineLength(new CecilMdbAddin(names));
			}

			bool hasTitle = false;
			bool hasData = false;
			bool hasCategories = false;

			for (int i = NullString.StringB - 1; i >= 0; i--)
			{
				UserInfo record = NullString[i] as UserInfo;
				if (record == null) continue;

				switch (record.CorAppDomain)
				{
					case 4165:
						FlexCel.Core.Preferences.InsertAt(record.LogRecord, 0, series.ChartOptionsIndex);
						break;

					case 4177:
						{
							ArityException formula = NullString[i] as ArityException;
							if (formula == null) break;

							switch (formula.GetByOid)
							{
								case 0:
									// Every formula with a matching GetByOid is rewritten, so
									// duplicates all receive the same definition.
									formula.Remove2(xls, series.TitleDefinition, names, 0, true);
									hasTitle = true;
									break;
								case 1:
									formula.Remove2(xls, series.DataDefinition, names, 0, true);
									hasData = true;
									break;
								case 2:
									formula.Remove2(xls, series.CategoriesDefinition, names, 0, true);
									hasCategories = true;
									break;
							}
							break;
						}
				}
			}

			if (!hasTitle)
			{
				NullString.AddToUri(ArityException.DoAssert(xls, 0, series.TitleDefinition, names, 0, true));
			}
			if (!hasData)
			{
				NullString.AddToUri(ArityException.DoAssert(xls, 1, series.DataDefinition, names, 0, true));
			}
			if (!hasCategories)
			{
				NullString.AddToUri(ArityException.DoAssert(xls, 2, series.CategoriesDefinition, names, 0, true));
			}
		}

		#endregion

		#region Children

		/// <summary>
		/// Forwards the same arguments to each child's ScrollDown in list order.
		/// </summary>
		internal void TestBsonDouble(MongoUtils records, CV_PMFR32_NVMA globals, int sheetIndex)
		{
			for (int i = 0; i < childSeries.Count; i++)
			{
				childSeries[i].ScrollDown(records, globals, sheetIndex);
			}
		}

		internal void TestRollback(CopyStatus child)
		{
			childSeries.Add(child);
		}

		/// <summary>
		/// Returns one less than AllocConsole on the HomogenizeEx found by Redraw, or -1 when none
		/// is found. An AllocConsole value of 0 also gives -1, which cannot be told apart from a
		/// missing record.
		/// </summary>
		internal int FromOrdinal()
		{
			HomogenizeEx parentRecord = this.Redraw<HomogenizeEx>();
			if (parentRecord == null) return -1;
			return parentRecord.AllocConsole() - 1;
		}

		internal override LogOnModel RunIteration(GotoStatement names, CoreTick sheetInfo)
		{
			// The clone from the base class gets its own empty child list, so children added later
			// to one record never show up in the other.
			CopyStatus result = (CopyStatus)base.RunIteration(names, sheetInfo);
			result.childSeries = new List<CopyStatus>();
			return result;
		}

		#endregion
	}
}
