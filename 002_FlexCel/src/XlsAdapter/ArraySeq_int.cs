/*
 * Reads and writes one chart series held as a tree of binary records. TestAggregate builds a new
 * series record, GetAclImpl writes a ChartSeries back into an existing one, and CredDelete,
 * SetEndLocation and CanExecuteRedo read the records back into ChartSeries, bubble and options
 * objects. Child records sit in the base-class lists Hseparator3 and ResourceId and are told apart
 * by their HttpErrorMask id. Formula records are further split by ServerInfo: 0 title, 1 values, 2
 * categories, and 3 for the bubble data. A separate list of attached ArraySeq_int records, filled
 * by SetJSMode, is walked for error bars by AnchorPoint2 and passed through by TestTarget.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class ArraySeq_int:SourceFoo
	{
		/// <summary>
		/// Attached records added by SetJSMode. CredDelete merges error bars from them through
		/// AnchorPoint2, and TestTarget forwards to each one in insertion order.
		/// </summary>
		private List<ArraySeq_int> BuildinEvents;
		
		internal ArraySeq_int(int AsRegex, byte[] RelevantFormat, BindingInit OtherIds): base(AsRegex, RelevantFormat,OtherIds)
		{
			// Starts empty so the Count checks in CredDelete and the loops below never meet null.
			BuildinEvents = new List<ArraySeq_int>();
		}

		/// <summary>
		/// Builds a new 0x1003 record with a fixed child order: a 0x1033 record, then the title,
		/// values and categories formulas, then the 0x1006 index record with its own children, then
		/// the optional options record. It then evaluates categories and values only to fill the
		/// point type and counts in the 12-byte data. CredDelete finds records by id, not by
		/// position.
		/// </summary>
		internal static ArraySeq_int TestAggregate(ExcelFile MemberProvider, ChartSeries HasLoadError, int BuildingEngine, JsonConvert IsNotPublic, bool Backend, TCustomTableStyleData MobileUrl)
		{
			ArraySeq_int Result = new ArraySeq_int( 0x1003, new byte[12], null);
			// Must run before any Hseparator3.PushMode call below; GetAclImpl makes the same call
			// when Hseparator3 is null.
			Result.BindInt64(new HeapBuffer(IsNotPublic));
			Result.Hseparator3.PushMode(new FlexCel.Core.VectorParent(0x1033, FlexCel.Core.Combinator.SetItemsSource<byte>(), null));

			Result.Hseparator3.PushMode(MatchResult.CreateDbConfig(MemberProvider, 0, HasLoadError.TitleDefinition, IsNotPublic, 0, true));
			// Values and categories are kept in locals because they are evaluated again at the end
			// to count points.
			MatchResult DataXRef = MatchResult.CreateDbConfig(MemberProvider, 1, HasLoadError.DataDefinition, IsNotPublic, 0, true);
			Result.Hseparator3.PushMode(DataXRef);
			MatchResult CategoriesXRef = MatchResult.CreateDbConfig(MemberProvider, 2, HasLoadError.CategoriesDefinition, IsNotPublic, 0, true);
			Result.Hseparator3.PushMode(CategoriesXRef);

			// Eight-byte payload for the 0x1006 record; offsets 2 and 4 receive the series index
			// and number, and the first two bytes stay as written here.
			byte[] SeriesXFRecordData = new byte[] {255, 255, 0, 0, 0, 0, 0, 0};
			FlexCel.Core.ChildDto.PopLast(SeriesXFRecordData, 2, HasLoadError.SeriesIndex);
			FlexCel.Core.ChildDto.PopLast(SeriesXFRecordData, 4, HasLoadError.SeriesNumber);										
			Result.ResourceId.PushMode(new FocusHelper(0x1006, SeriesXFRecordData, null));
			Result.ResourceId.PushMode(new FlexCel.Core.VectorParent(0x1033, FlexCel.Core.Combinator.SetItemsSource<byte>(), null));
			Result.Hseparator3.PushMode(new EnumerableEx( 0x1034, FlexCel.Core.Combinator.SetItemsSource<byte>(), null));

			// Only indexes strictly between 0 and 0xFFFF get an options record, so the checked
			// ushort cast cannot overflow. For example, 5 becomes the two BitConverter bytes of
			// ushort 5, while 0 or 0xFFFF write no record, and CredDelete then never reads an
			// index.
			if (HasLoadError.ChartOptionsIndex > 0 && HasLoadError.ChartOptionsIndex < 0xFFFF)
				Result.Hseparator3.PushMode( new SourceFoo(0x1045, BitConverter.GetBytes(checked((ushort) HasLoadError.ChartOptionsIndex)), null));
			Result.Hseparator3.PushMode(new EnumerableEx( 0x1034, FlexCel.Core.Combinator.SetItemsSource<byte>(), null));

			string[] CatFormats;
			// Evaluated against Result.ResourceId; below, only whether each result is null, its
			// length and its element types are used.
			object[] Categories = CategoriesXRef.Successor(CategoriesXRef.CbSyms, MemberProvider,BuildingEngine,Result.ResourceId,false,out CatFormats, Backend);
			string[] DataFormats;
			object[] Values = DataXRef.Successor(DataXRef.CbSyms, MemberProvider,BuildingEngine,Result.ResourceId,false,out DataFormats, Backend);

			//If we can make a number array, then we send a number point series.
			bool NumberPoints = Categories != null;
			// Null categories mean no number points. An empty array keeps NumberPoints true
			// because the loop finds no non-double element, while {1.0, "a"} turns it off.
			if (Categories != null)
				foreach (object obj in Categories)
					if (!(obj is double))
					{
						NumberPoints = false;
						break;
					}

			// Point type at offset 0 is 0x01 when every category is a double, otherwise 0x03.
			Result.GoBackToStart = NumberPoints?0x01:0x03;
			Result.Extends = 1;
			Result.IsEmbeded = Categories == null? 0:Categories.Length; //0 is to ask for number category format
			// For example, 3 categories and 5 values store 3 at offset 4 and 5 at offset 6; a null
			// array stores 0.
			Result.HeaderTemplate = Values == null? 0:Values.Length;
			Result.TypeProperty = 1; //Plot No matter what. 
			return Result;
		}

		/// <summary>
		/// Each property reads or writes its value at a fixed offset of the record data, two bytes
		/// apart: 0, 2, 4, 6 and 8.
		/// </summary>
		internal int GoBackToStart
		{
			get {return CreateMatch(0); }
			set { TestDistinctId(0, value); }
		}

		internal int Extends
		{
			get {return CreateMatch(2); }
			set { TestDistinctId(2, value); }
		}

		internal int IsEmbeded
		{
			get {return CreateMatch(4); }
			set { TestDistinctId(4, value); }
		}

		internal int HeaderTemplate
		{
			get {return CreateMatch(6); }
			set { TestDistinctId(6, value); }
		}

		internal int TypeProperty
		{
			get {return CreateMatch(8); }
			set { TestDistinctId(8, value); }
		}
		#region Binary Format
		#endregion

		#region ShortKeyMode
		/// <summary>
		/// Finds the EndArgSym child through HasPrimDecls and builds the plot area from the
		/// UIConstants record directly after it, passing MatchCase inverted. Returns null when
		/// there is no such child, when it is the last child, or when the next child has another
		/// type.
		/// </summary>
		internal static TChartPlotArea WithFlags(ExcelFile CCFormat, CaseLabel FieldOfView, TChartPlotAreaPosition FloatGlobalId, bool MatchCase)
		{
			int PicfPos = FieldOfView.HasPrimDecls<EndArgSym>();
			// Example: with 4 children, position 3 is the last one (3 >= 4 - 1), so nothing
			// follows it and null is returned.
			if (PicfPos < 0 || PicfPos >= checked(FieldOfView.ResourceId.LoadedSchemas - 1)) return null;

			UIConstants Shapes = FieldOfView.ResourceId[PicfPos+1] as UIConstants;
			if (Shapes == null) return null;

			return new TChartPlotArea(Shapes.WithModel(CCFormat, false), FloatGlobalId, !MatchCase);
		}

		/// <summary>
		/// Turns one 0x1006 record and its children into ChartSeriesOptions, walking the children
		/// in order. Later records overwrite or refine what earlier ones set, so record order
		/// decides the result. Returns null for a null record and plain options when the record has
		/// no children.
		/// </summary>
		internal static ChartSeriesOptions CanExecuteRedo(ExcelFile BookName, FocusHelper IgnoreFailures)
		{
			if (IgnoreFailures == null) return null;

			ChartSeriesOptions result = new ChartSeriesOptions(IgnoreFailures.FavoriteSiteId, null, null, null, null, null, false);
			if (IgnoreFailures.ResourceId == null) return result;

			// Set by a 0x1066 record and read by a later 0x1009 marker record; a marker before any
			// 0x1066 record gets no picture fill.
			TXlsRecordId Picture = null;
			// Advanced by hand because the 0x1066 case passes it by ref to CanStart, which can
			// move it past the records it consumes. Starting at -1 makes the first pass read index
			// 0.
			int CurrSp = -1;
			while (checked(CurrSp + 1) < IgnoreFailures.ResourceId.LoadedSchemas)
			{
				CurrSp = checked(CurrSp + 1);

				HexFixture sp = IgnoreFailures.ResourceId[CurrSp] as HexFixture;
				if (sp == null) continue;

				switch (sp.HttpErrorMask)
				{
					case 0x1007:
						CommandRunner LineFormat = sp as CommandRunner;
						result.LineOptions = LineFormat.LongStringTest();
						break;

					case 0x100A:
						MvxApplication AreaFormat = sp as MvxApplication;
						// Subdomain bits give the two flags: 3 sets both, 2 sets only the second.
						result.FillOptions = new ChartSeriesFillOptions(SourceValue.FutureDate(AreaFormat.OperationState), AreaFormat.EnumBraceStyle, (AreaFormat.Subdomain & 1) != 0, (AreaFormat.Subdomain & 2) != 0);
						break;

					case 0x08A4: //shtprops
						LeafSkip ShtProps = sp as LeafSkip;
						// In the ProgramStart state this record's line and fill styles replace
						// those taken from earlier 0x1007 and 0x100A records.
						if (ShtProps.BuildAttribute(BookName) == TimerScheduler.ProgramStart) 
						{
							bool AutomaticFillColors = false;
							bool InvertNegativeValues = false;
							// The invert flag and automatic fill colours carry over only when an
							// earlier 0x100A record created fill options; otherwise both stay
							// false.
							if (result.FillOptions != null) 
							{
								InvertNegativeValues = result.FillOptions.InvertNegativeValues;
								AutomaticFillColors = ShtProps.AppendResults(BookName);
								result.FillOptions.AutomaticColors = AutomaticFillColors;
							}

							bool automaticLineColors = ShtProps.MoveThumb(BookName);

							TLineStyle ln = ShtProps.SetPassword(BookName);
							if (ln != null)
							{
								result.LineOptions = new ChartSeriesLineOptions(new TShapeLine(!(ln.Fill is TNoFill), ln), automaticLineColors);
							}
							else
								result.LineOptions = new ChartSeriesLineOptions(new TShapeLine(true, null), true);

							TFillStyle fill = ShtProps.UniqueElements(BookName);
							// Picture fills are not taken from here, so any earlier fill options
							// stay in place.
							if (fill != null && !(fill is TBlipFill))
							{
								result.FillOptions = new ChartSeriesFillOptions(new TShapeFill(!(fill is TNoFill), fill), null, AutomaticFillColors, InvertNegativeValues);
							}
						}

						// Marker colours can only be updated when a 0x1009 marker record came
						// earlier in the list.
						if (ShtProps.BuildAttribute(BookName) == TimerScheduler.ShowToDo && result.MarkerOptions != null)
						{
							result.MarkerOptions.AutomaticLineColors = ShtProps.MoveThumb(BookName);
							result.MarkerOptions.AutomaticFillColors = ShtProps.AppendResults(BookName);
							ShtProps.EmitCheck(result.MarkerOptions, BookName);
						}
						
						// Set for every properties record, whatever its state.
						result.XlsxMode = true;
						break;

					case 0x100B:
						OperatorCast Pie = sp as OperatorCast;
						result.PieOptions = new ChartSeriesPieOptions(Pie.IsInt32);					
						break;

					case 0x1009:
						ReaderNode Marker = sp as ReaderNode;

						TFillStyle MarkerStyle;
						// Bit 0x10 removes the fill, bit 0x20 replaces the record's line with a
						// hidden one, and bit 1 feeds three constructor flags. For example, 0x11
						// gives no fill, the record's own line and those three flags true.
						if ((Marker.UnexpectedType & 0x10) != 0)
							MarkerStyle = new TNoFill();
						else
							MarkerStyle = new TSolidFill((TDrawingColor) SourceValue.FutureDate(Marker.CloseAll));

						ChartLineOptions lnOpts = (Marker.UnexpectedType & 0x20) == 0 ? Marker.Logical3() : new ChartLineOptions(new TShapeLine(false, null));
						result.MarkerOptions = new ChartSeriesMarkerOptions(
							lnOpts,
							MarkerStyle,
							(TChartMarkerType) Marker.InsideBehavior,
							(Marker.UnexpectedType & 1) != 0,
							(Marker.UnexpectedType & 1) != 0,
							Marker.LineId,
							new TUISize(0,0),
							(Marker.UnexpectedType & 1) != 0);

						// The rest swaps the marker fill for the picture from a preceding 0x1066
						// record, if there is one and it has shape options.
						if (Picture == null) continue;
						TShapeProperties shp = new TShapeProperties();
						shp.ShapeOptions = Picture.BaseInvocation();

						if (shp.ShapeOptions == null) continue;

						TUIImageAttributes homm = null;
						try
						{
							double dx;
							double dy;
							// ValidateState renders the picture into a stream and reports dx and
							// dy, which become the marker image size. homm is disposed in finally
							// even when rendering throws.
							using (MemoryStream ms = shp.ValidateState(BookName, TFillType.Picture, false, out homm, out dx, out dy))
							{
								if (ms != null)
								{
									result.MarkerOptions.Fill = new TBlipFill(0, true, new TBlip(TBlipCompression.None, ms.ToArray(), null, "", Picture.TestPushTwice(), Picture.NsSymbol.ChunkHeader, Picture.NsSymbol.MarkerBrush, Picture.NsSymbol.MisfireHandler), default(TDrawingRelativeRect?), null);
									result.MarkerOptions.MarkerImageSize = new TUISize(dx, dy);
									result.MarkerOptions.AutomaticFillColors = false;
									if (shp.ShapeOptions.SetScrollData(TShapeOption.fillType, 0) == 0x03) //Memory as Tile image.
										result.MarkerOptions.MarkerType = TChartMarkerType.Image;
								}
							}
						}
						finally
						{
							if (homm != null) homm.Dispose();
						}
						break;

					case 0x105D:  //Misc options
						TypeNameKey chartmiscbraitem = sp as TypeNameKey;
						// Each SubCategory bit maps to one flag: 5 sets the first and third flags
						// and clears the second.
						result.MiscOptions = new ChartSeriesMiscOptions((chartmiscbraitem.SubCategory & 1) != 0, (chartmiscbraitem.SubCategory & 2) != 0, (chartmiscbraitem.SubCategory & 4) != 0);
						break;

					case 0x1066:  //XLSX options
						SubModule2 chartAreaXlsx = sp as SubModule2;
						if (chartAreaXlsx == null) continue;
						// CanStart reads from CurrSp onward and may move CurrSp forward through
						// ref, so the loop resumes after the records it consumed.
						Picture = chartAreaXlsx.CanStart(IgnoreFailures.ResourceId, ref CurrSp, null);

						TShapeFill xlsxShapeFill = Picture.M1Async(BookName, true, true);
						// Replaces any fill set earlier, with both automatic flags false.
						result.FillOptions = new ChartSeriesFillOptions(xlsxShapeFill, null, false, false);
						break;

					case 0x089E:  //markerFormat
						TYPE_ENUM markerFormat = (TYPE_ENUM) sp;
						// Only refines an existing marker, so a 0x1009 record must come before it.
						if (result.MarkerOptions != null)
						{
							result.MarkerOptions.MarkerType = markerFormat.ClearRules(result.MarkerOptions.MarkerType);
						}
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the bubble part of a series from every formula record with ServerInfo 3, taking
		/// the formula text when Mapped3 is set and the values when DataWorkQ is set. Each match
		/// overwrites the last, so the last one wins; with no child list an empty ChartBubbleSeries
		/// is returned.
		/// </summary>
		internal ChartBubbleSeries SetEndLocation(ExcelFile SimpleValue, ChildPrivate IsBsonMaxKey, int UpVotes, bool Mapped3, bool DataWorkQ, Histogram IntProperty3, bool ShowError)
		{
			ChartBubbleSeries result = new ChartBubbleSeries();
			if (Hseparator3 == null) return result;

			for (int i = 0; i < Hseparator3.LoadedSchemas; i = checked(i + 1)) //Bubble charts might have several series records. in addition to the last one.
			{
				SourceValue it = Hseparator3[i] as SourceValue; 
				if (it == null) continue;
				
				if (it.HttpErrorMask == 0x1051) //Data. 
				{

					MatchResult da = it as MatchResult;
					if (da == null) continue;
					if (da.ServerInfo != 3) continue;

					if (Mapped3) result.DataDefinition = da.TestFetchDBRef(IsBsonMaxKey, IntProperty3);

					if (DataWorkQ)
					{
						string[] DataFormats;
						bool DataHidden;
						bool emptyDataPoint = false;

						result.DataValues = (object[]) da.Sanity(da.CbSyms, SimpleValue, UpVotes, Hseparator3, true, out DataFormats, false, ref emptyDataPoint, ShowError, out DataHidden, false);
					}
					continue;
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds a ChartSeries from the child records. RegexValidator asks for formula text,
		/// ImageLinks for evaluated values, and CreatesType for options and legend entries. Records
		/// are handled in list order, so single values come from the last record of an id while
		/// options entries accumulate. Error bars from attached records are merged at the end.
		/// </summary>
		internal ChartSeries CredDelete(ExcelFile SecureTcpPort, ChildPrivate MarkerType, int DoubleNull, bool RegexValidator, bool ImageLinks, bool CreatesType, double CastType, Histogram PublishedDate, bool ServerCount)
		{
			ChartSeries result = new ChartSeries();
			if (Hseparator3 == null) return result;

			// Shared by ref between the values and categories evaluations, so whatever Sanity sets
			// while reading values is seen by the categories calls.
			bool NumericPoints = true;
			for (int i = 0; i < Hseparator3.LoadedSchemas; i = checked(i + 1))
			{
				SourceValue it = Hseparator3[i] as SourceValue; 
				if (it == null) continue;
				switch(it.HttpErrorMask) 
				{
					case 0x1051: //Data. 
						MatchResult da = it as MatchResult;
						if (da == null) continue;
						switch (da.ServerInfo)
						{
							case 0: //Title
								if (RegexValidator)
									result.TitleDefinition = da.TestFetchDBRef(MarkerType, PublishedDate);
								if (ImageLinks)
								{
									string[] CategoryFormat; 
									object[] Title = da.Successor(da.CbSyms, SecureTcpPort, DoubleNull, Hseparator3, true, out CategoryFormat, ServerCount);
									if (Title == null || Title.Length == 0) break;

									StringBuilder sb = new StringBuilder();
									// Each title element is formatted with its matching format, or
									// an empty one when the format array is null or shorter, and
									// the pieces are joined with single spaces; two elements give
									// "first second".
									for (int k = 0; k < Title.Length; k = checked(k + 1))
									{
										if (k > 0) sb.Append(' ');
										string fmt = CategoryFormat == null || k >= CategoryFormat.Length? string.Empty: CategoryFormat[k];

										TUIColor c = TUIColor.Empty;
										sb.Append((string) TFlxNumberFormat.PopulateForm(Title[k], fmt, ref c, SecureTcpPort, false, "#######"));
									}

									result.TitleValue = sb.ToString();
								}
								break;

							case 1: //Values
								if (RegexValidator)
									result.DataDefinition = da.TestFetchDBRef(MarkerType, PublishedDate);
								if (ImageLinks)
								{
									string[] CategoryFormat;
									bool DataHidden;
									result.DataValues = (object[]) da.Sanity(da.CbSyms, SecureTcpPort, DoubleNull, Hseparator3, true, out CategoryFormat, false, ref NumericPoints, ServerCount, out DataHidden, false);
									result.DataFormats = CategoryFormat;
									result.DataValuesHidden = DataHidden;
								}
								break;

							case 2: //Categories
								if (RegexValidator)
									result.CategoriesDefinition = da.TestFetchDBRef(MarkerType, PublishedDate);
								if (ImageLinks)
								{
									string[] CategoryFormat;
									bool CategoriesHidden;
									result.CategoriesValues = (object[]) da.Sanity(da.CbSyms, SecureTcpPort, DoubleNull, Hseparator3, true, out CategoryFormat, true, ref NumericPoints, ServerCount, out CategoriesHidden, false);
									result.CategoriesFormats = CategoryFormat;

									string[] CategoryFormatArray;
									// Arguments are evaluated left to right, so GetPrecedence
									// receives NumericPoints as it stood before this second Sanity
									// call. ReleaseHandle on the next line sees any change that
									// call made through ref.
									result.CategoriesValuesArray = MatchResult.GetPrecedence(NumericPoints, da.Sanity(da.CbSyms, SecureTcpPort, DoubleNull, Hseparator3, true, out CategoryFormatArray, true, ref NumericPoints, ServerCount, out CategoriesHidden, true));
									result.CategoriesFormatsArray = MatchResult.ReleaseHandle(!NumericPoints, result.CategoriesValuesArray, CategoryFormatArray);
								}
								break;
						}
						continue;

					case 0x1045: //Options
						// Reads the options index at offset 0, where TestAggregate and GetAclImpl
						// write it.
						result.ChartOptionsIndex = FlexCel.Core.ChildDto.GetAndSet(it.GrfStateBits, 0);
						break;

					case 0x1006: //Series Index Number
						FocusHelper Series = it as FocusHelper;
						// Index and number come only from a record whose FavoriteSiteId is -1;
						// other 0x1006 records only add options.
						if (Series.FavoriteSiteId == -1)
						{
							result.SeriesIndex = Series.HoistedReturn;
							result.SeriesNumber = Series.Counter3;
						}

						if (!CreatesType) continue;
						// Adds one options entry per 0x1006 record, in list order.
						result.Options.Add(CanExecuteRedo(SecureTcpPort, Series));
						break;

					case 0x1043: //Legend
						VdirInput Legend  = it as VdirInput;
						if (CreatesType) result.LegendOptions.Add(Legend.BrokerID, Legend.ToFunc(SecureTcpPort, CastType));
						break;
				}
			}

			// Skipped when no records were attached through SetJSMode.
			if (BuildinEvents.Count > 0) AnchorPoint2(result, MarkerType, PublishedDate, SecureTcpPort, DoubleNull);

			return result;
		}

		/// <summary>
		/// Merges error bars from each attached record into TravelMode. Within one attached record,
		/// a number formula (CbSyms 2) supplies the custom definition and values, and a 0x1006
		/// record supplies the line. The first 0x105B record combines them with any bars already
		/// stored for its direction, and the records after it are skipped.
		/// </summary>
		private void AnchorPoint2(ChartSeries TravelMode, ChildPrivate MenuOrder, Histogram JobHasFired, ExcelFile SalePrice, int ModifierToken)
		{
			for (int j = 0; j < BuildinEvents.Count; j = checked(j + 1))
			{
				string ErrorBarsCustomValues = null;
				object[] ErrorBarsCustomFormats = null;
				bool Stop = false;
				ChartLineOptions LineOptions = null;
				for (int i = 0; i < BuildinEvents[j].ResourceId.LoadedSchemas; i = checked(i + 1))
				{
					SourceValue it = BuildinEvents[j].ResourceId[i] as SourceValue; 
					if (it == null) continue;

					switch (it.HttpErrorMask)	
					{
						case 0x1051: //Data. 
							MatchResult da = it as MatchResult;

							if (da.CbSyms == 2 /*Number*/)
							{
								ErrorBarsCustomValues = da.TestFetchDBRef(MenuOrder, JobHasFired);
								// Values are evaluated against this series' own child list, not
								// the attached record's.
								if (ErrorBarsCustomValues != null) ErrorBarsCustomFormats = da.Successor(da.CbSyms, SalePrice, ModifierToken, Hseparator3, false, out _, false);
							}

							break;

						case 0x1006: //shtprops
							CommandRunner mph = it.ImportField<CommandRunner>();
							if (mph != null) LineOptions = mph.ValueEquals();

							MvxApplication map = it.ImportField<MvxApplication>();
							SubModule2 chartXlsx = it.ImportField<SubModule2>();
							foreach (LeafSkip ShtProps in ((FocusHelper) it).DefineEvent<LeafSkip>()) 
							{
								// A properties record overrides the line only in the ProgramStart
								// state, when a line format exists and EnterBlock accepts the
								// bytes rebuilt from the same record's line, area and 0x1066
								// children.
								if (ShtProps == null || ShtProps.BuildAttribute(SalePrice) != TimerScheduler.ProgramStart || mph == null || !ShtProps.EnterBlock(WriteUserEvent(mph, map, chartXlsx)))
									continue;

								TLineStyle ln = ShtProps.SetPassword(SalePrice);
								if (ln != null)
								{
									LineOptions = new ChartLineOptions(new TShapeLine(!(ln.Fill is TNoFill), ln));
								}
							}
							break;

						case 0x105B: //  ErrorBar
							JsonLists coord = it as JsonLists;
							TChartErrorBars errorBar = coord.OutputFiles == TChartErrorBarDirection.Horizontal ? TravelMode.HorizontalErrorBars : TravelMode.VerticalErrorBars;
							TChartErrorBarBarType bartype = FetchDBRef(coord, errorBar);
							// Line options already stored on the bars win over those read from
							// this attached record.
							if (errorBar != null && errorBar.LineOptions != null) LineOptions = errorBar.LineOptions;

							string ErrorBarsCustomPlus = errorBar == null? null: errorBar.CustomDefPlus;
							string ErrorBarsCustomMinus = errorBar == null? null: errorBar.CustomDefMinus;
							object[] ErrorBarsCustomValuesPlus = errorBar == null? null: errorBar.CustomValuesPlus;
							object[] ErrorBarsCustomValuesMinus = errorBar == null? null: errorBar.CustomValuesMinus;

							// Only one side is replaced from this record; the other keeps what
							// earlier records set. A vertical Plus record followed by a vertical
							// Minus record keeps the first plus definition, adds the minus one,
							// and FetchDBRef turns the type into Both.
							switch (coord.HasOutput)
							{
								case TChartErrorBarBarType.Plus:
									ErrorBarsCustomPlus = ErrorBarsCustomValues;
									ErrorBarsCustomValuesPlus = ErrorBarsCustomFormats;
									break;
								case TChartErrorBarBarType.Minus:
									ErrorBarsCustomMinus = ErrorBarsCustomValues;
									ErrorBarsCustomValuesMinus = ErrorBarsCustomFormats;
									break;
							}
							errorBar = new TChartErrorBars(coord.OutputFiles,
								bartype, 
								coord.OmitRootObject, 
								coord.HasScopes, 
								coord.IsUsed,
								LineOptions, 
								ErrorBarsCustomPlus,
								ErrorBarsCustomValuesPlus,
								ErrorBarsCustomMinus,
								ErrorBarsCustomValuesMinus);

							if (coord.OutputFiles == TChartErrorBarDirection.Horizontal)
								TravelMode.HorizontalErrorBars = errorBar;
							else
								TravelMode.VerticalErrorBars = errorBar;

							// Ends the walk of this attached record after its first error-bar
							// record.
							Stop = true;
							break;
					}

					if (Stop) break;
				}
			}
		}


		/// <summary>
		/// Serializes line format fields into 8 bytes, or into 17 when an area format is given, its
		/// lowest Subdomain bit is clear and no 0x1066 record exists. The extra 9 bytes hold two
		/// area values at offsets 8 and 12 and one byte at 16. AnchorPoint2 passes the result to
		/// LeafSkip.EnterBlock.
		/// </summary>
		private static byte[] WriteUserEvent(CommandRunner CounterHelp, MvxApplication NamespaceCount, SubModule2 DataType)
		{
			int BitPixDepth = NamespaceCount == null || (NamespaceCount.Subdomain & 1) != 0 || DataType != null ? 0 : 9;

			byte[] data = new byte[8 + BitPixDepth];
			data[0] = (byte) CounterHelp.OptionType;
			data[1] = (byte) CounterHelp.IntoIdentifier;
			// Stored one higher than CurrentVal, so 2 is written as 3.
			data[2] = (byte) (CounterHelp.CurrentVal + 1);
			data[3] = (byte) (CounterHelp.TypeRequested & 1);
			FlexCel.Core.ChildDto.AddAfterSelf(data, 4, CounterHelp.HttpForbidden);
			if (BitPixDepth == 9)
			{
				FlexCel.Core.ChildDto.AddAfterSelf(data, 8, NamespaceCount.OperationState);
				FlexCel.Core.ChildDto.AddAfterSelf(data, 8 + 4, NamespaceCount.IsCSSHack);
				data[8 + 8] = (byte) NamespaceCount.EnumBraceStyle;
			}
			return data;
		}

		/// <summary>
		/// Combines the stored bar type with the new record's. None takes the new type, and Plus
		/// with a new Minus (or Minus with a new Plus) becomes Both. Any other pair keeps the
		/// stored type, so Plus followed by Plus stays Plus.
		/// </summary>
		private static TChartErrorBarBarType FetchDBRef(JsonLists DroppedDups, TChartErrorBars MediaPath)
		{
			TChartErrorBarBarType ErrorBarsCustomValuesBarType = MediaPath == null? TChartErrorBarBarType.None: MediaPath.BarType;
			switch (ErrorBarsCustomValuesBarType)
			{
				case TChartErrorBarBarType.None:
					ErrorBarsCustomValuesBarType = DroppedDups.HasOutput;
					break;
				case TChartErrorBarBarType.Plus:
					if (DroppedDups.HasOutput == TChartErrorBarBarType.Minus) ErrorBarsCustomValuesBarType = TChartErrorBarBarType.Both;
					break;
				case TChartErrorBarBarType.Minus:
					if (DroppedDups.HasOutput == TChartErrorBarBarType.Plus) ErrorBarsCustomValuesBarType = TChartErrorBarBarType.Both;
					break;
			}
			return ErrorBarsCustomValuesBarType;
		}

		/// <summary>
		/// Writes a ChartSeries back into this record. It updates the options index and each
		/// existing title, values and categories formula in place, then appends a formula for any
		/// of the three that is missing. Appended formulas go at the end of the child list.
		/// </summary>
		internal void GetAclImpl(ExcelFile HasTypes, ChartSeries CacheManager, JsonConvert WebMethod, TCustomTableStyleData BuildNumber)
		{
			if (Hseparator3 == null) BindInt64(new HeapBuffer(WebMethod));

			bool HasTitle = false; 
			bool HasDataRef = false;
			bool HasCategoriesRef = false;
			for (int i = checked(Hseparator3.LoadedSchemas - 1); i>= 0; i = checked(i - 1))
			{
				SourceValue it = Hseparator3[i] as SourceValue; 
				if (it == null) continue;

				switch (it.HttpErrorMask)
				{
					case 0x1045:
						// Writes the index at offset 0, where CredDelete reads it.
						FlexCel.Core.ChildDto.PopLast(it.GrfStateBits, 0, CacheManager.ChartOptionsIndex);
						break;
					
					case 0x1051: //Formula
						MatchResult r = Hseparator3[i] as MatchResult;
						if (r == null) continue;

						switch (r.ServerInfo)
						{
							case 0:
								r.StrongName(HasTypes, CacheManager.TitleDefinition, WebMethod, 0, true);
								HasTitle = true;
								break;
							case 1:
								r.StrongName(HasTypes, CacheManager.DataDefinition, WebMethod, 0, true);
								HasDataRef = true;
								break;
							case 2:
								r.StrongName(HasTypes, CacheManager.CategoriesDefinition, WebMethod, 0, true);
								HasCategoriesRef = true;
								break;
						}
						break;
				}
			}

			if (!HasTitle) Hseparator3.PushMode(MatchResult.CreateDbConfig(HasTypes, 0, CacheManager.TitleDefinition, WebMethod, 0, true));
			if (!HasDataRef) Hseparator3.PushMode(MatchResult.CreateDbConfig(HasTypes, 1, CacheManager.DataDefinition, WebMethod, 0, true));
			if (!HasCategoriesRef) Hseparator3.PushMode(MatchResult.CreateDbConfig(HasTypes, 2, CacheManager.CategoriesDefinition, WebMethod, 0, true));

		}

		internal void TestTarget(JReMatcher SpecialVersion, CompletionData Existing, int ModifierTokens)
		{
			// Forwards to each attached record in the order SetJSMode added them.
			for (int i = 0; i < BuildinEvents.Count; i = checked(i + 1))
				BuildinEvents[i].FindTool(SpecialVersion, Existing, ModifierTokens);
		}

		internal void SetJSMode(ArraySeq_int SomeBool)
		{
			// Attachment order is the order AnchorPoint2 merges error bars in.
			BuildinEvents.Add(SomeBool);
		}

		internal int AddBeforeStop()
		{
			// Returns StoreCalendar of the AcmeRequest child minus one (1 gives 0), or -1 when
			// there is no such child.
			AcmeRequest Chart = this.ImportField<AcmeRequest>();
			if (Chart == null) return -1;

			return checked(Chart.StoreCalendar() - 1);
		}

		internal override TheBuildMethod ParsePaths(JsonConvert PreferTable, FakePolicy3 Counter6)
		{
			ArraySeq_int result = (ArraySeq_int)base.ParsePaths(PreferTable, Counter6);
			// The copy gets a new empty attached list, so attached records are not carried over
			// and the two objects never share one list.
			result.BuildinEvents = new List<ArraySeq_int>();
			return result;
		}
		#endregion
	}
}
