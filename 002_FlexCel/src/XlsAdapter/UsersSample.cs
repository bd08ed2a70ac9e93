/*
 * Builds, reads and updates a chart series record with code 4099, whose parts are kept as child
 * records in RefreshButton and NIndexesWas. UseAlias creates a new record from a ChartSeries and
 * fills five header fields once the category and data values have been evaluated. DefaultFor turns
 * the children back into a ChartSeries, using AreaUrl for each 4102 child and EnsureEditable for
 * the records attached to FolderErrors, which become error bars. GetFilesIn writes a ChartSeries
 * into an existing record and adds any missing title, data or category child. FolderErrors is
 * filled by ThrowIfFrozen, passed along by RemoveInstance and emptied on copies made by
 * GetUsingList.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class UsersSample: EntryThisSym
	{
		/// <summary>
		/// Header field at byte offset 0 of the record data. UseAlias sets it to 1 when every
		/// category value is a double, and to 3 otherwise.
		/// </summary>
		internal int NotNullOne{get {return EscapeFunction(0); } set {ShowQuery(0, value); }}

		/// <summary>
		/// Header field at offset 2. UseAlias always sets it to 1.
		/// </summary>
		internal int BaseAddTask{get {return EscapeFunction(2); } set {ShowQuery(2, value); }}

		/// <summary>
		/// Header field at offset 4, holding the number of category values (0 when there are none).
		/// </summary>
		internal int ConnectionMode{get {return EscapeFunction(4);} set{ShowQuery(4, value);}}

		/// <summary>
		/// Header field at offset 6, holding the number of data values (0 when there are none).
		/// </summary>
		internal int Phones{get {return EscapeFunction(6);} set{ShowQuery(6, value);}}

		/// <summary>
		/// Header field at offset 8. UseAlias always sets it to 1; the 12-byte buffer it allocates
		/// covers all five offsets.
		/// </summary>
		internal int TheString1{get {return EscapeFunction(8);} set{ShowQuery(8, value);}}
		/// <summary>
		/// Other records attached to this series through ThrowIfFrozen. EnsureEditable reads their
		/// children to build error bars, and RemoveInstance forwards calls to them.
		/// </summary>
		private System.Collections.Generic.List<UsersSample> FolderErrors;

		/// <summary>
		/// The attached list starts empty, so DefaultFor skips error bars until ThrowIfFrozen is
		/// called.
		/// </summary>
		internal UsersSample(int HasLayoutInfo, byte[] FieldType, PendingEvent MouseSelection) : base(HasLayoutInfo, FieldType, MouseSelection)
		{
			FolderErrors = new System.Collections.Generic.List<UsersSample>();
		}
		/// <summary>
		/// Builds a complete record from ElseToken. It adds the title, data and category children,
		/// a 4102 child holding SeriesIndex and SeriesNumber, and an optional 4165 child for
		/// ChartOptionsIndex. It then evaluates categories and data to fill the header fields.
		/// </summary>
		internal static UsersSample UseAlias(ExcelFile EventParsing, ChartSeries ElseToken, int Uppercase, UpdateDocument TotalIndexSize, bool Logging, VBLexerMemento Coffeescript)
		{
			// The data starts as 12 zero bytes; the header fields are written at the end, once the
			// value counts are known.
			UsersSample MyRecord = new UsersSample(4099, new byte[12], null);
			// GetFilesIn makes the same call when RefreshButton is null, so this prepares the
			// child list before the appends below.
			MyRecord.FromRgb(new BsonReader(TotalIndexSize));
			MyRecord.RefreshButton.GdkColorAlpha(new BaseEffect(4147, Tracer.PhaseOne<byte>(), null));
			
			// The 0, 1 and 2 passed to CreateMessage are the OnTheFly values that DefaultFor and
			// GetFilesIn switch on to tell title, data and categories apart.
			MyRecord.RefreshButton.GdkColorAlpha(FermionTerm.CreateMessage(EventParsing, 0, ElseToken.TitleDefinition, TotalIndexSize, 0, true));
			// The data and category children are kept in locals because their values are evaluated
			// again further down.
			FermionTerm DataNumberField = FermionTerm.CreateMessage(EventParsing, 1, ElseToken.DataDefinition, TotalIndexSize, 0, true);
			MyRecord.RefreshButton.GdkColorAlpha(DataNumberField);
			FermionTerm CategoriesNumberField = FermionTerm.CreateMessage(EventParsing, 2, ElseToken.CategoriesDefinition, TotalIndexSize, 0, true);
			MyRecord.RefreshButton.GdkColorAlpha(CategoriesNumberField);
		
			// The two leading 0xff bytes stay as written. UnpackPointer writes SeriesIndex at
			// offset 2 and SeriesNumber at offset 4. DefaultFor copies these two back only from a
			// 4102 child whose ToolItem is -1.
			byte[] Buff = new byte[] {0xff, 0xff, 0, 0, 0, 0, 0, 0};
			
			FlexCel.Core.MetroImage.UnpackPointer(Buff, 2, ElseToken.SeriesIndex);
			FlexCel.Core.MetroImage.UnpackPointer(Buff, 4, ElseToken.SeriesNumber);
			// The 4102 child and its following 4147 go into NIndexesWas, not RefreshButton.
			MyRecord.NIndexesWas.GdkColorAlpha(new CloudTable(4102, Buff, null));
			MyRecord.NIndexesWas.GdkColorAlpha(new BaseEffect(4147, Tracer.PhaseOne<byte>(), null));

			
			MyRecord.RefreshButton.GdkColorAlpha(new BsonUndefined(4148, Tracer.PhaseOne<byte>(), null));
			// The 4165 child is written between two 4148 records. Its 2-byte payload comes from
			// BitConverter in machine byte order, for example index 3 gives {3, 0} on
			// little-endian. An index of 0, or one of 65535 or more, adds no child.
			if (ElseToken.ChartOptionsIndex > 0 && ElseToken.ChartOptionsIndex < 65535)
				MyRecord.RefreshButton.GdkColorAlpha(new EntryThisSym(4165, BitConverter.GetBytes((ushort)ElseToken.ChartOptionsIndex), null));
			MyRecord.RefreshButton.GdkColorAlpha(new BsonUndefined(4148, Tracer.PhaseOne<byte>(), null));

			string[] CategoriesFormats;
			// The values are evaluated against NIndexesWas so that the counts stored in the header
			// come from the freshly built children.
			object[] CategoriesData = CategoriesNumberField.HasAssignment(CategoriesNumberField.Placed, EventParsing, Uppercase, MyRecord.NIndexesWas, false, out CategoriesFormats, Logging);
			object[] DataData = DataNumberField.HasAssignment(DataNumberField.Placed, EventParsing, Uppercase, MyRecord.NIndexesWas, false, out CategoriesFormats, Logging);

			// The flag is true only if categories exist and every element is a double. For {1.0,
			// 2.0} NotNullOne becomes 1; for {1.0, "a"} or null it becomes 3; an empty array keeps
			// the flag true and gives 1.
			bool IsXValuesSeriesInt = CategoriesData != null;
			if (CategoriesData != null)
				foreach (object o in CategoriesData)
				{
					if (!(o is double))
					{
						IsXValuesSeriesInt = false;
						break;
					}
				}
					
			MyRecord.NotNullOne = IsXValuesSeriesInt ? 1 : 3;
			MyRecord.BaseAddTask = 1;
			MyRecord.ConnectionMode = CategoriesData == null ? 0 : CategoriesData.Length;
			MyRecord.Phones = (DataData == null ? 0 : DataData.Length);
			MyRecord.TheString1 = 1;

			return MyRecord;
		}


		/// <summary>
		/// Finds the first NuGetPack child through Reactivate and expects the child right after it
		/// to be a BsonToken. It returns null when the index is negative, when nothing follows it,
		/// or when the next child is another type. For example, with 5 children an index of 4 fails
		/// the bound check.
		/// </summary>
		internal static TChartPlotArea BytesToHex(ExcelFile FullText, DeniedToHandle RouteIndex, TChartPlotAreaPosition BufferedOutput, bool MapPath)
		{
			int AddressKey = RouteIndex.Reactivate<NuGetPack>();
			if (AddressKey < 0 ||AddressKey >= RouteIndex.NIndexesWas.AbsolutePath - 1)
				return null;
			BsonToken oValues = RouteIndex.NIndexesWas[AddressKey + 1] as BsonToken;
			if (oValues == null)
				return null;

			// MapPath is passed on inverted.
			return new TChartPlotArea( oValues.TestCount(FullText, false), BufferedOutput, !MapPath);
		}

		/// <summary>
		/// Reads series format options from the children of a 4102 record. A null record gives
		/// null; a record with no children gives options holding only ToolItem. Later children
		/// overwrite options set by earlier ones, so child order decides the result.
		/// </summary>
		internal static ChartSeriesOptions AreaUrl(ExcelFile ClientSample, CloudTable LBracketToken )
		{
			if (LBracketToken == null)
				return null;

			ChartSeriesOptions sOptions = new ChartSeriesOptions(LBracketToken.ToolItem, null, null, null, null, null, false);
			if (LBracketToken.NIndexesWas == null)
				return sOptions;
			VenuePage MarkerDir = null;
			
			// i starts at -1 and is incremented at the top of the loop. This lets case 4198
			// advance i by ref past the records FindWord3 consumes, and the loop then resumes
			// right after them.
			int i = -1;
			while (i + 1 < LBracketToken.NIndexesWas.AbsolutePath)
			{
				i++;
				UnaryPixelOp rec = LBracketToken.NIndexesWas[i] as UnaryPixelOp;
				if (rec == null)
					continue;

				switch(rec.CShort)
				{
						case 4103: 
						sOptions.LineOptions = (rec as TPaneSelection).TestClassName(); break;
			
						case 4106: 
						TypeMapFactory Area = rec as TypeMapFactory;
						
						// RouteUrl bit 0 sets automatic colors and bit 1 sets invert negative
						// values, matching the argument order used in the 2212 case.
						sOptions.FillOptions = new ChartSeriesFillOptions(SimpleVaryBy.EnumProperties(Area.LastDocument), Area.SmtpPassword, (Area.RouteUrl & 1) != 0, (Area.RouteUrl & 2) != 0); 
						break;

						case 2212:

						Sdfsdf sdpLAreaUrl = rec as Sdfsdf;
						// A 2212 child means two different things depending on CommitSingle. For
						// KeyFinder it replaces line and fill, and for EndNodeDict it refines the
						// marker options.
						if (sdpLAreaUrl.CommitSingle(ClientSample) == TextEventArgs.KeyFinder)
						{
							bool AutomaticFillColors = false, InvertNegativeValues= false;
                            // Automatic fill colors and the invert flag are kept only when an
                            // earlier 4106 child already set FillOptions; otherwise both stay
                            // false.
                            if (sOptions.FillOptions != null)
                            {
                                InvertNegativeValues = sOptions.FillOptions.InvertNegativeValues;
                                AutomaticFillColors = sdpLAreaUrl.ParseTwoGate(ClientSample);
                                sOptions.FillOptions.AutomaticColors = AutomaticFillColors;
                            }

							bool AutomaticLineColors = sdpLAreaUrl.GoAfter(ClientSample);
							
							TLineStyle LineStyle = sdpLAreaUrl.ParseThenBy(ClientSample);
							if (LineStyle != null)
                            {
								sOptions.LineOptions = new ChartSeriesLineOptions(new TShapeLine(!(LineStyle.Fill is TNoFill), LineStyle), AutomaticLineColors);
                            }
							else
							{
								// With no line style, the line is kept visible with a null style
								// and automatic colors.
								sOptions.LineOptions = new ChartSeriesLineOptions(new TShapeLine(true, null), true);
							}

							TFillStyle Fill = sdpLAreaUrl.Unpublish(ClientSample);
							
							// Blip fills are skipped here, so the fill keeps its earlier value.
							if (Fill != null && !(Fill is TBlipFill))
								sOptions.FillOptions = new ChartSeriesFillOptions(new TShapeFill(!(Fill is TNoFill), Fill), null, AutomaticFillColors, InvertNegativeValues);
						}
						
						// This applies only if a 4105 child came earlier, because MarkerOptions is
						// created there.
						if (sdpLAreaUrl.CommitSingle(ClientSample) == TextEventArgs.EndNodeDict && sOptions.MarkerOptions != null)
						{			
							sOptions.MarkerOptions.AutomaticLineColors = sdpLAreaUrl.GoAfter(ClientSample);
							sOptions.MarkerOptions.AutomaticFillColors = sdpLAreaUrl.ParseTwoGate(ClientSample);
							sdpLAreaUrl.SafeStart(sOptions.MarkerOptions, ClientSample);
							
						}
						// XlsxMode is set for every 2212 child, whichever branch ran.
						sOptions.XlsxMode = true;
						break;

						case 4107:
						LocalMinima rTLAreaUrl = rec as LocalMinima;
						sOptions.PieOptions = new ChartSeriesPieOptions(rTLAreaUrl.DataTypeId);
						break;

						case 4105:
						CryptoService mKDataUrl = rec as CryptoService;

						// AllModes bit 4 (value 16) selects no fill instead of a solid fill from
						// NewEndDate. Bit 5 (value 32) selects an invisible line instead of the
						// one from UIHasLoaded. Bit 0 is passed for three different flags.
						TFillStyle Fill1 = ((mKDataUrl.AllModes & 16) != 0) ? new TNoFill() : (TFillStyle)new TSolidFill((TDrawingColor)SimpleVaryBy.EnumProperties(mKDataUrl.NewEndDate));
						ChartLineOptions MarkerLine = ((mKDataUrl.AllModes & 32) == 0) ? mKDataUrl.UIHasLoaded(): new ChartLineOptions(new TShapeLine(false, null));
						sOptions.MarkerOptions = new ChartSeriesMarkerOptions(MarkerLine, Fill1, (TChartMarkerType)mKDataUrl.MinSize, (mKDataUrl.AllModes & 1) != 0, (mKDataUrl.AllModes & 1) != 0,
                            mKDataUrl.AuthType, new TUISize(0,0), (mKDataUrl.AllModes & 1) != 0);

						// MarkerDir is set only by a 4198 child that came before this one. Its
						// image then replaces the marker fill.
						if (MarkerDir != null)
						{
							TShapeProperties ShapePr = new TShapeProperties();
							ShapePr.ShapeOptions = MarkerDir.MovePointRight();
							
							if (ShapePr.ShapeOptions != null)
							{
								TUIImageAttributes imAttr = null;
								// The finally block disposes the image attributes even when
								// rendering throws.
								try
								{
									double w, h;
									using (System.IO.MemoryStream ImageStream = ShapePr.OnEveryDay(ClientSample, TFillType.Picture, false, out imAttr, out w, out h))
                                    {
                                        if (ImageStream != null)
                                        {
                                            sOptions.MarkerOptions.Fill = new TBlipFill(0, true, new TBlip(TBlipCompression.None, ImageStream.ToArray(), null, "", MarkerDir.ListTables(), MarkerDir.SubLoaders.AppNLogOutput, MarkerDir.SubLoaders.AwaitingStx, MarkerDir.SubLoaders.TestUser), null, null);
                                            sOptions.MarkerOptions.MarkerImageSize = new TUISize(w, h);
                                            sOptions.MarkerOptions.AutomaticFillColors = false;
                                            // The marker type becomes Image only when the fillType
                                            // option reads 3; otherwise the type from MinSize is
                                            // kept.
                                            if (ShapePr.ShapeOptions.ReadAssembly(TShapeOption.fillType, 0) == 3)
                                            {
                                                sOptions.MarkerOptions.MarkerType = TChartMarkerType.Image;
                                            }
                                        }
                                    }
								}
								finally
								{
									if (imAttr != null)
										imAttr.Dispose();
								}

							}
						}
						break;

						case 4189:
						XmlProcessor sdTLAreaUrl = rec as XmlProcessor;
						// Bits 0, 1 and 2 of Updated map, in order, to the three misc flags.
						sOptions.MiscOptions = new ChartSeriesMiscOptions((sdTLAreaUrl.Updated & 1) != 0, (sdTLAreaUrl.Updated & 2) != 0, (sdTLAreaUrl.Updated & 4) != 0);
						break;

						case 4198:
						SelectorButton sdD2KDataUrl = rec as SelectorButton;
						if (sdD2KDataUrl == null)
							break;

						// FindWord3 moves i past the records it consumes. The result is also kept
						// in MarkerDir for a later 4105 child.
						MarkerDir = sdD2KDataUrl.FindWord3(LBracketToken.NIndexesWas, ref i, null);
						
						TShapeFill NewFill = MarkerDir.OnRestore(ClientSample, true, true);
						// This replaces any earlier fill and clears both automatic and invert
						// flags.
						sOptions.FillOptions = new ChartSeriesFillOptions(NewFill, null, false, false);
						break;

						
						case 2206:
						LeafReal128 TLAreaUrl = (LeafReal128)rec;
						if (sOptions.MarkerOptions != null)
							sOptions.MarkerOptions.MarkerType = TLAreaUrl.ParseStub(sOptions.MarkerOptions.MarkerType);
						break;
				}
			}

			return sOptions;
		}

		/// <summary>
		/// Returns a bubble series filled only from 4177 children whose OnTheFly is 3, a value
		/// UseAlias never writes. IsUnique controls the definition and Recoverable controls the
		/// values. When several children match, the last one wins.
		/// </summary>
		internal ChartBubbleSeries AddSourceFile(ExcelFile GroupKeyword, VimUtil BuildLogger, int UniqueKey, bool IsUnique, bool Recoverable, MyService NodeValue, bool IconForeground)
		{
			ChartBubbleSeries ntSerie = new ChartBubbleSeries();

            if (RefreshButton == null)
                return ntSerie;

			for (int i = 0; i < RefreshButton.AbsolutePath; i++)
			{
				SimpleVaryBy rec = RefreshButton[i] as SimpleVaryBy;
				if (rec != null && rec.CShort == 4177)
				{
					FermionTerm sec = rec as FermionTerm;
					
					if (sec != null && sec.OnTheFly == 3)
					{
						if (IsUnique)
							ntSerie.DataDefinition = sec.AddEntry(BuildLogger, NodeValue);
						if (Recoverable)
						{
							string[] Format;
							bool IsIntegerValues;
							// Het is a local whose updated value is not used after the call.
							bool Het = false;
							ntSerie.DataValues = (object[])sec.BuildCard(sec.Placed, GroupKeyword, UniqueKey, RefreshButton, true, out Format, false, ref Het, IconForeground, out IsIntegerValues, false);
						}
					}
				}
			}

			return ntSerie;
		}

		/// <summary>
		/// Converts the children into a ChartSeries. WholeSalePrice selects definitions, InnerText
		/// selects evaluated values, and MapBsonArrayTo selects format and legend options. Error
		/// bars are added at the end when records are attached.
		/// </summary>
		internal ChartSeries DefaultFor(ExcelFile Param1, VimUtil SemicolonToken, int ShowEndOfLine, bool WholeSalePrice, bool InnerText, bool MapBsonArrayTo, double NotBetween, MyService Lastname, bool ArrayItemCount)
		{
            ChartSeries Result = new ChartSeries();
            if (RefreshButton == null)
                return Result;

            // Het is shared across all BuildCard calls, so a data child seen earlier changes how
            // categories are evaluated later.
            bool Het = true;
            for (int i = 0; i < RefreshButton.AbsolutePath; i++)
			{
				SimpleVaryBy rec = RefreshButton[i] as SimpleVaryBy;
				if (rec == null)
					continue;

				switch(rec.CShort)
				{
					case 4177:

					FermionTerm sdp = rec as FermionTerm;
					if (sdp == null)
						continue;

					switch (sdp.OnTheFly)
					{
						case 0:
							if (WholeSalePrice)
								Result.TitleDefinition = sdp.AddEntry(SemicolonToken, Lastname);
					
							if (InnerText)
							{
								string[] Formats;
								object[] oValues = sdp.HasAssignment(sdp.Placed, Param1, ShowEndOfLine, RefreshButton, true, out Formats, ArrayItemCount);
								// An empty or null result leaves TitleValue unset; continue moves
								// straight to the next child.
								if (oValues == null || oValues.Length==0)
									continue;

								// Each title value is formatted on its own and joined with single
								// spaces, so two values give "a b". A value without a format of
								// its own uses an empty format string.
								System.Text.StringBuilder SS = new System.Text.StringBuilder();
                                for (int j2 = 0; j2 < oValues.Length; j2++)
								{
									if (j2 > 0)
										SS.Append(' ');
									string Fmt = (Formats == null || j2 >= Formats.Length)? String.Empty: Formats[j2];

                                    TUIColor Col = TUIColor.Empty;
									SS.Append(TFlxNumberFormat.TotalCycle(oValues[j2], Fmt, ref Col, Param1, false, "#######"));
								}
								Result.TitleValue = SS.ToString();
							}
							break;

						case 1:
							if (WholeSalePrice)
								Result.DataDefinition = sdp.AddEntry(SemicolonToken, Lastname);
						
							if (InnerText)
							{
								string[] DataFormat;
								bool IsInteger;
								Result.DataValues = (object[])sdp.BuildCard(sdp.Placed, Param1, ShowEndOfLine, RefreshButton, true, out DataFormat, false, ref Het, ArrayItemCount, out IsInteger, false);
								Result.DataFormats = DataFormat;
								Result.DataValuesHidden = IsInteger;
							}
							break;

						case 2:
							if (WholeSalePrice)
								Result.CategoriesDefinition = sdp.AddEntry(SemicolonToken, Lastname);

							if (InnerText)
							{
								string[] CatFormat;
								bool TextCategories;
								// Categories are evaluated twice. The first call, with the last
								// argument false, gives the flat values. The second, with true,
								// gives the array form, whose formats are picked by TestGreenInfo
								// from the Het flag as the first call left it.
								Result.CategoriesValues = (object[])sdp.BuildCard(sdp.Placed, Param1, ShowEndOfLine, RefreshButton, true, out CatFormat, true, ref Het, ArrayItemCount, out TextCategories, false);
								Result.CategoriesFormats = CatFormat;

								string[] CatFormatArray;
                                Result.CategoriesValuesArray = FermionTerm.OpenTruncate(Het, sdp.BuildCard(sdp.Placed, Param1, ShowEndOfLine, RefreshButton, true, out CatFormatArray, true, ref Het, ArrayItemCount, out TextCategories, true));
                                Result.CategoriesFormatsArray = FermionTerm.TestGreenInfo(!Het, Result.CategoriesValuesArray, CatFormatArray);
							}
							break;
					}
					break;

					case 4165:

					// Reads the 2-byte index at offset 0, where UseAlias and GetFilesIn store it.
					Result.ChartOptionsIndex = FlexCel.Core.MetroImage.GenerateHmac(rec.GroupName, 0);					
					break;

					case 4102:
					CloudTable Es100 = rec as CloudTable;
					// Only a 4102 child whose ToolItem is -1 supplies SeriesIndex and
					// SeriesNumber, but every 4102 child adds an options entry.
					if (Es100.ToolItem == -1)
					{
						Result.SeriesIndex = Es100.Relevant;
						Result.SeriesNumber = Es100.SpecialVersion;
					}
					
					if (MapBsonArrayTo)
						Result.Options.Add(AreaUrl(Param1, Es100));
					
					break;

					case 4163:

					DifferentItem sdpsaT3 = rec as DifferentItem;
					if (MapBsonArrayTo)
						Result.LegendOptions.Add(sdpsaT3.AddressFamily, sdpsaT3.LogUnformatted(Param1, NotBetween));

					break;
				}
			}

			if (FolderErrors.Count > 0)
				EnsureEditable(Result, SemicolonToken, Lastname, Param1, ShowEndOfLine);

			return Result;
		}

		/// <summary>
		/// Builds error bars from each attached record by scanning its children in order. A 4177
		/// child with Placed 2 supplies a custom range, and a 4102 child supplies the line. The
		/// first 4187 child then creates the bars and ends that record's scan, so children after it
		/// are ignored.
		/// </summary>
		private void EnsureEditable(ChartSeries Lexeme, VimUtil ValueToCompare, MyService ConsumerSecret, ExcelFile RemotePath, int FixedInstances)
		{
			for (int i2=0; i2 < FolderErrors.Count; i2++)
			{
				string AbsAddress = null;
				object[] AbsValues = null;
				bool BeenUpdated = false;
				ChartLineOptions Line = null;

				for (int j=0; j < FolderErrors[i2].NIndexesWas.AbsolutePath; j++)
				{
					SimpleVaryBy recSeries = FolderErrors[i2].NIndexesWas[j] as SimpleVaryBy;
				
					if (recSeries == null)
						continue;

					switch (recSeries.CShort)
					{
						case 4177:
							FermionTerm NumFieldSeries = (FermionTerm)recSeries;
							if (NumFieldSeries.Placed == 2)
							{
								AbsAddress = NumFieldSeries.AddEntry(ValueToCompare, ConsumerSecret);
								if (AbsAddress != null)
								{
									string[] Format;
									// The range is evaluated against this series' RefreshButton,
									// not the attached record's children.
									AbsValues = NumFieldSeries.HasAssignment(NumFieldSeries.Placed, RemotePath, FixedInstances, RefreshButton, false, out Format, false);
								}
							}
							break;
					
						case 4102:
					
							TPaneSelection HolidaysSeries = recSeries.GetSourceRange<TPaneSelection>();
							if (HolidaysSeries != null)
							{
								Line = HolidaysSeries.LoadResource();
							}
							
							TypeMapFactory DirSeries = recSeries.GetSourceRange<TypeMapFactory>();
							SelectorButton DataFieldKSeries = recSeries.GetSourceRange<SelectorButton>();

							System.Collections.Generic.List<Sdfsdf> SDPLSeries = ((CloudTable)recSeries).CreateTypeList<Sdfsdf>();
							foreach (Sdfsdf SDPSeries in SDPLSeries)
							{
								// The line is replaced only when the 2212 entry matches the bytes
								// GetTags builds from this child's own line, area and 4198 parts.
								if (SDPSeries != null && SDPSeries.CommitSingle(RemotePath) == TextEventArgs.KeyFinder && HolidaysSeries != null && SDPSeries.AsyncNewArray(GetTags(HolidaysSeries, DirSeries, DataFieldKSeries)))
								{
									TLineStyle LineStyle = SDPSeries.ParseThenBy(RemotePath);
									if (LineStyle != null)
									{
										Line = new ChartLineOptions(new TShapeLine(!(LineStyle.Fill is TNoFill), LineStyle));
									}
								}
							}
							break;

						case 4187: 

							MD5Util TLSeries = (MD5Util)recSeries;

							// Direction picks the existing horizontal or vertical bars, so two
							// attached records for the same direction merge into one set.
							TChartErrorBars ErrBars = (TLSeries.PurgeStorage == TChartErrorBarDirection.Horizontal) ? Lexeme.HorizontalErrorBars : Lexeme.VerticalErrorBars;
							
							TChartErrorBarBarType BarType = PopulatePerson(TLSeries, ErrBars);

							// A line already stored on the existing bars takes precedence over the
							// one found in the 4102 child.
							if (ErrBars != null && ErrBars.LineOptions != null)
								Line = ErrBars.LineOptions;

							string CustomPlus = ErrBars == null ? null: ErrBars.CustomDefPlus;
							string CustomMinus = ErrBars == null ? null: ErrBars.CustomDefMinus;
							object[] CustomPlusValues = ErrBars == null ? null: ErrBars.CustomValuesPlus;
							object[] CustomMinusValues = ErrBars == null ? null: ErrBars.CustomValuesMinus;
	
							// Only the side named by this record receives the custom range; the
							// other side keeps what the existing bars had.
							switch(TLSeries.Reputation)
							{
								case TChartErrorBarBarType.Plus:
									CustomPlus = AbsAddress;
									CustomPlusValues = AbsValues;
									break;

								case TChartErrorBarBarType.Minus:
									CustomMinus = AbsAddress;
									CustomMinusValues = AbsValues;
									break;
							}                       

							ErrBars = new TChartErrorBars(TLSeries.PurgeStorage, BarType, TLSeries.MasterStatus, TLSeries.UnderlyingList, TLSeries.DisplayText, Line, CustomPlus, CustomPlusValues, CustomMinus, CustomMinusValues);

							if (TLSeries.PurgeStorage == TChartErrorBarDirection.Horizontal)
								Lexeme.HorizontalErrorBars = ErrBars;
							else
								Lexeme.VerticalErrorBars = ErrBars;

							BeenUpdated = true;
							break;
					}

					if (BeenUpdated)
						break;
				}
			}

		}

		/// <summary>
		/// Builds the key bytes compared by AsyncNewArray. The result is 8 bytes from the line
		/// child, plus 9 more from the area child when that child exists, has RouteUrl bit 0 clear
		/// and no 4198 child is present. For example, RouteUrl 2 with no 4198 child gives 17 bytes.
		/// </summary>
		private static byte[] GetTags(TPaneSelection SpeechRegion,TypeMapFactory AppGuid, SelectorButton PendingRequest)
		{
			int Len = AppGuid == null || (AppGuid.RouteUrl & 1) != 0 || PendingRequest != null?0:9;

			byte[] Buff = new byte[8+Len];
			Buff[0] = (byte)SpeechRegion.SomeBool;
			Buff[1] = (byte)SpeechRegion.TenantName;
			// IntProperty is stored plus one, and only bit 0 of PreField is kept.
			Buff[2] = (byte)(SpeechRegion.IntProperty+1);
			Buff[3] = (byte)(SpeechRegion.PreField &1);
			FlexCel.Core.MetroImage.BeforeTest(Buff, 4, SpeechRegion.IsEmptyChanged);
			if (Len == 9)
			{
				// The area values go at offsets 8 and 12, and a single byte goes at offset 16.
				FlexCel.Core.MetroImage.BeforeTest(Buff, 8, AppGuid.LastDocument);
				FlexCel.Core.MetroImage.BeforeTest(Buff, 12, AppGuid.QueueId);
				Buff[16] = (byte)AppGuid.SmtpPassword;
			}

			return Buff;
		}

		/// <summary>
		/// Merges an existing bar type with the one from the new record. None takes the new type,
		/// and Plus with Minus in either order becomes Both. Any other pair, such as Plus with Plus
		/// or an existing Both, keeps the existing type.
		/// </summary>
		private static TChartErrorBarBarType PopulatePerson(MD5Util MatchIndex, TChartErrorBars DefaultTitle)
		{
			TChartErrorBarBarType barType = DefaultTitle == null ? TChartErrorBarBarType.None : DefaultTitle.BarType;

			switch (barType)
			{
				case TChartErrorBarBarType.None:
					barType = MatchIndex.Reputation;
					break;

				case TChartErrorBarBarType.Plus:
					if (MatchIndex.Reputation == TChartErrorBarBarType.Minus)
						barType = TChartErrorBarBarType.Both;
					break;

				case TChartErrorBarBarType.Minus:
					if (MatchIndex.Reputation == TChartErrorBarBarType.Plus)
						barType = TChartErrorBarBarType.Both;
					break;
			}
			return barType;
		}

		/// <summary>
		/// Writes the definitions of ParsedName into the existing children, scanning from the end.
		/// It then appends a title, data or category child for each kind not found. A 4165 child is
		/// only updated in place, never added.
		/// </summary>
		internal void GetFilesIn(ExcelFile IsNotPublic, ChartSeries ParsedName, UpdateDocument RemainingSeats, VBLexerMemento NamespaceUri)
		{
			if (RefreshButton == null)
				FromRgb(new BsonReader(RemainingSeats));

			bool Tit = false;
			bool Data = false;
			bool Cat = false;
			for (int i = RefreshButton.AbsolutePath-1; i >= 0; i--)
			{
				SimpleVaryBy recs = RefreshButton[i] as SimpleVaryBy;
				if (recs == null)
					continue;

				switch(recs.CShort)
				{
					case 4177:

						FermionTerm SeriesPrs = RefreshButton[i] as FermionTerm;
						if (SeriesPrs == null)
							continue;

						switch (SeriesPrs.OnTheFly)
						{
							case 0:
								SeriesPrs.BoxArg(IsNotPublic, ParsedName.TitleDefinition, RemainingSeats, 0, true);
								Tit = true;
 
								break;

							case 1:
								SeriesPrs.BoxArg(IsNotPublic, ParsedName.DataDefinition, RemainingSeats, 0, true);
								Data = true;
								break;

							case 2:
								SeriesPrs.BoxArg(IsNotPublic, ParsedName.CategoriesDefinition, RemainingSeats, 0, true);
								Cat = true;
								break;
						}
						break;

					case 4165:
					
						FlexCel.Core.MetroImage.UnpackPointer(recs.GroupName, 0, ParsedName.ChartOptionsIndex);
						break;
				}
			}

			if (!Tit)
				RefreshButton.GdkColorAlpha(FermionTerm.CreateMessage(IsNotPublic, 0, ParsedName.TitleDefinition, RemainingSeats, 0, true));

			if (!Data)
				RefreshButton.GdkColorAlpha(FermionTerm.CreateMessage(IsNotPublic, 1, ParsedName.DataDefinition, RemainingSeats, 0, true));
			
			if (!Cat)
				RefreshButton.GdkColorAlpha(FermionTerm.CreateMessage(IsNotPublic, 2, ParsedName.CategoriesDefinition, RemainingSeats, 0, true));
		}

		/// <summary>
		/// Forwards the call to every attached record, in the order they were attached.
		/// </summary>
		internal void RemoveInstance(PragmaCmd Values5, OutlineData HasPInvokeInfo, int UseDBLocks)
		{
			for (int i = 0; i < FolderErrors.Count; i++)
				FolderErrors[i].ReadDigit(Values5, HasPInvokeInfo, UseDBLocks);
		}

		/// <summary>
		/// Attaches a record for EnsureEditable to read. Duplicates are not checked, so attaching
		/// twice adds the record twice.
		/// </summary>
		internal void ThrowIfFrozen(UsersSample StartDateTime)
		{
			FolderErrors.Add(StartDateTime);
		}

		/// <summary>
		/// Returns one less than the value from the DatePrompt child, for example 3 gives 2, or -1
		/// when there is no such child.
		/// </summary>
		internal int ApplyMisfire()
		{
            DatePrompt Splt = this.GetSourceRange<DatePrompt>();
			if  (Splt == null)
				return -1;
		
			return Splt.GenNonProto() - 1;
		}

		/// <summary>
		/// The copy gets a new empty attached list, so it starts with no error-bar records and
		/// shares no list with this record.
		/// </summary>
		internal override AnyEnumerable GetUsingList(UpdateDocument Afternoon, OperatorCast HighestSeqNo)
		{
			UsersSample NewRecord = (UsersSample)base.GetUsingList(Afternoon, HighestSeqNo);
			NewRecord.FolderErrors = new System.Collections.Generic.List<UsersSample>();

			return NewRecord;
		}
	}
}
