/*
 * Builds, reads and rewrites a chart-series record made of a 12-byte body, a main child list
 * TfPos1 and a second list IsDebugging. ClassCleanup creates a record with title, data and
 * category link records and sets the body fields from the evaluated values. ThrowFormat turns the
 * record back into a ChartSeries, using CreateField for option records and Substitute6 for error
 * bars found in child records held in BottomPt. AddNode writes a ChartSeries back into existing
 * link records and appends any that are missing. GetMemberType writes the BottomPt children, and
 * DecodeRot13 gives each copy its own empty BottomPt.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Charts;
using System.Drawing.Imaging;
using System.IO;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents an XlsRecord for chart series.
	/// </summary>
    internal class Procedure: MoneyFormatter
    {
		/// <summary>
		/// Child records added through AddDeleteRoute. ThrowFormat reads them for error bars and
		/// GetMemberType writes them in the order they were added.
		/// </summary>
		private List<Procedure> BottomPt;

        #region Builders
		internal Procedure(int Pooled, byte[] TimeMillis, TriggerWrapper IsWindows): base(Pooled, TimeMillis, IsWindows)
		{
			BottomPt = new List<Procedure>();
		}


		/// <summary>
		/// Creates a record with a 12-byte body; the five int properties below read and write that
		/// body at offsets 0 to 8. Title, data and category link records all start with the same
		/// trailing arguments (0, true).
		/// </summary>
		internal static Procedure ClassCleanup(ExcelFile LBraceToken, ChartSeries AutoDisconnectSettings, int SafePaths, KeywordEntry OnceOnly, bool IDontWork, Channel ExpectedResult)
		{
            Procedure formatRec = new Procedure(4099, new byte[12], null);

            // TestMaxBson runs first so that TfPos1 exists before records are appended to it.
            // AddNode does the same when TfPos1 is null.
            formatRec.TestMaxBson(new UpdateWrapper(OnceOnly));
            formatRec.TfPos1.SetSingle(new Destructor(4147, new Byte[0], null));
            // The second argument 0, 1 or 2 is the index that ThrowFormat and AddNode later read
            // back through ErrorShown to tell title, data and categories apart.
            formatRec.TfPos1.SetSingle(RefreshCommand.SetFinalize(LBraceToken, 0, AutoDisconnectSettings.TitleDefinition, OnceOnly, 0, true));
            RefreshCommand dataSeriesRec = RefreshCommand.SetFinalize(LBraceToken, 1, AutoDisconnectSettings.DataDefinition, OnceOnly, 0, true);
            formatRec.TfPos1.SetSingle(dataSeriesRec);
            RefreshCommand categoriesSeriesRec = RefreshCommand.SetFinalize(LBraceToken, 2, AutoDisconnectSettings.CategoriesDefinition, OnceOnly, 0, true);
            formatRec.TfPos1.SetSingle(categoriesSeriesRec);

            // The first two bytes of this 8-byte payload stay fixed. SeriesIndex goes at offset 2,
            // SeriesNumber at offset 4, and the rest stays zero. ThrowFormat reads these back as
            // Selector and ProductName from the 4102 record.
            Byte[] rgb = new Byte[] { 0xff, 0xff, 0, 0, 0, 0, 0, 0 };
            TChartFontIndexRecord.VisitColor(rgb, 2, AutoDisconnectSettings.SeriesIndex);
            TChartFontIndexRecord.VisitColor(rgb, 4, AutoDisconnectSettings.SeriesNumber);
            // This record and the next go into IsDebugging, not TfPos1.
            formatRec.IsDebugging.SetSingle(new IdType(4102, rgb, null));

            formatRec.IsDebugging.SetSingle(new Destructor(4147, new Byte[0], null));
            formatRec.TfPos1.SetSingle(new LeafLong(4148, new Byte[0], null));
            // The index must fit in a ushort and be non-zero. For example, 0 or 65535 writes no
            // 4165 record, while 7 writes it with a two-byte payload.
            if (AutoDisconnectSettings.ChartOptionsIndex > 0 && AutoDisconnectSettings.ChartOptionsIndex < ushort.MaxValue)
                formatRec.TfPos1.SetSingle(new MoneyFormatter(4165, BitConverter.GetBytes((ushort)AutoDisconnectSettings.ChartOptionsIndex), null)); //chart format link, which is optional
            // The two 4148 records surround the optional 4165 record, so they stay paired whether
            // or not it is written.
            formatRec.TfPos1.SetSingle(new LeafLong(4148, new Byte[0], null));

            String[] formats;
            // The category and data formulas are evaluated here only to count their values and
            // test their types. The formats are discarded, and the same out variable is reused for
            // both.
            Object[] vals1 = categoriesSeriesRec.TruncateAfter(categoriesSeriesRec.StdErr, LBraceToken, SafePaths, formatRec.IsDebugging, false, out formats, IDontWork);
            Object[] vals2 = dataSeriesRec.TruncateAfter(dataSeriesRec.StdErr, LBraceToken, SafePaths, formatRec.IsDebugging, false, out formats, IDontWork);

            // The flag is true only when category values exist and every one is a double. For
            // example, {1.0, 2.0} gives 1 below, {"Jan", 2.0} gives 3, and null gives 3.
            bool consolidate1 = vals1 != null;
            if (vals1 != null) foreach (object o in vals1) if (!(o is double)) { consolidate1 = false; break; }
            
            
            formatRec.CatchClauses = consolidate1 ? 1 : 3;
            formatRec.EndpointFilter = 1;
            // A null result counts as zero values, here and for the data count below.
            formatRec.VisualLines = vals1 == null ? 0 : vals1.Length;
            formatRec.RChevron = vals2 == null ? 0 : vals2.Length;
            formatRec.ZoomCollection = 1;

            return formatRec;
		}

		/// <summary>
		/// These five properties map to 16-bit slots at byte offsets 0, 2, 4, 6 and 8 of the record
		/// body. The 12-byte body created in ClassCleanup has room for all of them.
		/// </summary>
		internal int CatchClauses
		{
			get {return this.GenerateNewId(0);}
			set {this.MakeVariable(0, value);}
		}

		internal int EndpointFilter
		{
			get { return this.GenerateNewId(2); }
			set { this.MakeVariable(2, value); }
		}

		internal int VisualLines
		{
			get { return this.GenerateNewId(4); }
			set { this.MakeVariable(4, value); }
		}

		internal int RChevron
		{
			get { return this.GenerateNewId(6); }
			set { this.MakeVariable(6, value); }
		}

		internal int ZoomCollection
		{
			get { return this.GenerateNewId(8); }
			set { this.MakeVariable(8, value); }
		}

		#endregion

        #region ExcelTypes

        /// <summary>
        /// Returns the plot area built from the record that directly follows the first RouterNode
        /// in IsDebugging. For example, with Asserted = 5 and idx = 4 there is no following record,
        /// so the method returns null. It also returns null when no RouterNode is found or the next
        /// record is not an AtomicInteger.
        /// </summary>
        internal static TChartPlotArea AddHwndHook(ExcelFile Configuration, HostStartMode ExtLst)
        {
            int idx = ExtLst.GetClientRules<RouterNode>();
            if (idx < 0 || idx >= ExtLst.IsDebugging.Asserted - 1) return null;
            AtomicInteger data = ExtLst.IsDebugging[idx + 1] as AtomicInteger;
            if (data == null) return null;

			return new TChartPlotArea(data.GetMonitorInfo(Configuration));
        }
        #endregion

        #region Converters
		/// <summary>
		/// Builds series options from the children of an IdType record. It returns null for a null
		/// record and options with only TcpPort set when there are no children. Records are applied
		/// in list order, and several cases change options that earlier records created, so the
		/// order of the children changes the result.
		/// </summary>
		internal static ChartSeriesOptions CreateField(ExcelFile ExternalReferences, IdType SafePaths)
        {
			if (SafePaths == null) return null;


			ChartSeriesOptions opt = new ChartSeriesOptions(SafePaths.TcpPort, null, null, null, null, null); //trendline and others.


            if (SafePaths.IsDebugging == null) return opt;

            for (int i = 0; i < SafePaths.IsDebugging.Asserted; i++)
            {
                SlotSym32 rec = SafePaths.IsDebugging[i] as SlotSym32;
                if (rec == null) continue;

                switch (rec.Hash1)
                {
                    case 4103:
                        MatchResult fmtRec = (MatchResult)rec;
                        // Bit 0 of DefaultObject is the last flag of the line options.
                        opt.LineOptions = new ChartSeriesLineOptions(DiscardReader.ApplyNavigator(fmtRec.AcceptWildcard), fmtRec.RetentionDays, fmtRec.Jobgroup, (fmtRec.DefaultObject & 1) != 0);
                        break;
                    case 4106:
                        MapperRegistry areaRec = (MapperRegistry)rec;
                        // Bits 0 and 1 of Postfixes give the two boolean fill flags.
                        opt.FillOptions = new ChartSeriesFillOptions(DiscardReader.ApplyNavigator(areaRec.VerticalOffset), DiscardReader.ApplyNavigator(areaRec.SomeMethod), (TChartPatternStyle)areaRec.LogsDir, (areaRec.Postfixes & 1) != 0, (areaRec.Postfixes & 2) != 0);
                        break;
                    case 2212:
                        LoggedEndpoint serFmtRec = (LoggedEndpoint)rec;
                        // Display() chooses the branch. The GenericWrite branch changes line and
                        // fill options, and the NumberToSkip branch changes markers. Each branch
                        // only touches options that earlier 4103, 4106 or 4105 records have
                        // already created.
                        if (serFmtRec.Display() == StreamHelpers.GenericWrite)
                        {
                            if (opt.FillOptions != null) opt.FillOptions.AutomaticColors = serFmtRec.WrapQuery();
                            if (opt.LineOptions != null) opt.LineOptions.AutomaticColors = serFmtRec.Test3655Case3();
                            serFmtRec.AddCondition(opt.LineOptions, ExternalReferences);
                        }
                        if (serFmtRec.Display() == StreamHelpers.NumberToSkip && opt.MarkerOptions != null)
                        {
                            opt.MarkerOptions.AutomaticLineColors = serFmtRec.Test3655Case3();
                            opt.MarkerOptions.AutomaticFillColors = serFmtRec.WrapQuery();
                            opt.MarkerOptions.AutomaticShape = serFmtRec.ParseMain();
                            serFmtRec.BalanceLeftDel(opt.MarkerOptions, ExternalReferences);
                        }
                        // Set for every 2212 record, whichever branch ran.
                        opt.XlsxMode = true;
                        break;
                    case 4107:
                        Performer pieRec = (Performer)rec;
                        opt.PieOptions = new ChartSeriesPieOptions(pieRec.ServerVariable);
                        break;
                    case 4105:
                        MvxSettings markerRec = (MvxSettings)rec;
                        // Colors come from the record through ApplyNavigator. The flag arguments
                        // are bits of IDontWork, and the image size starts at zero until a picture
                        // fill sets it below.
                        opt.MarkerOptions = new ChartSeriesMarkerOptions(
                            new ChartLineOptions(DiscardReader.ApplyNavigator(markerRec.AllVariables), TChartLineStyle.Solid, 1),
                            new TSolidFill((TDrawingColor)DiscardReader.ApplyNavigator(markerRec.ActionMethod)),
                            (TChartMarkerType)markerRec.UploadDate,
                            (markerRec.IDontWork & 1) != 0,
                            (markerRec.IDontWork & 1) != 0,
                            (markerRec.IDontWork & 0x10) != 0,
                            (markerRec.IDontWork & 0x20) != 0,
                            markerRec.ByStreams,
                            new TUISize(0, 0)
                        );
                        // A picture marker is only possible when a 4198 record earlier in the list
                        // has already filled ExtraOptions.
                        if (opt.ExtraOptions != null)
                        {

                            TShapeProperties shapeProps = new TShapeProperties();
                            shapeProps.ShapeOptions = opt.ExtraOptions;
                            TUIImageAttributes imageAttr = null;
                            try
                            {
                                double imageWidth; double imageHeight;
                                // If no stream comes back, the marker keeps the solid fill set
                                // above. imageAttr is released in the finally block even when the
                                // conversion throws.
                                using (MemoryStream ms = shapeProps.ToXmlDocument(ExternalReferences, TFillType.Picture, out imageAttr, out imageWidth, out imageHeight))
                                {
                                    if (ms != null)
                                    {
                                        opt.MarkerOptions.Fill = new TBlipFill(0, true, new TBlip(TBlipCompression.None, ms.ToArray(), null, ""), null, null);
                                        opt.MarkerOptions.MarkerImageSize = new TUISize(imageWidth, imageHeight);
                                        opt.MarkerOptions.AutomaticFillColors = false;

                                        // The fill-type option defaults to 0 when it is absent.
                                        // The marker becomes an image only when that option equals
                                        // Picture.
                                        if (opt.ExtraOptions.SetEventProps(TShapeOption.fillType, 0) == (uint)TFillType.Picture) opt.MarkerOptions.MarkerType = TChartMarkerType.Image;
                                    }
                                }

                            }
                            finally
                            {
                                if (imageAttr != null) imageAttr.Dispose();
                            }
                        }
                        break;
                    case 4189:
                        HueFixture serAuxTrendRec = (HueFixture)rec;
                        // Bits 1, 2 and 4 of Firstname map to the three flags in that order.
                        opt.MiscOptions = new ChartSeriesMiscOptions((serAuxTrendRec.Firstname & 1) != 0, (serAuxTrendRec.Firstname & 2) != 0, (serAuxTrendRec.Firstname & 4) != 0);
                        break;
                    case 4198:
                        TextUtilities futureSpaceRec = (TextUtilities)rec;
                        if (opt.ExtraOptions == null)
                            opt.ExtraOptions = futureSpaceRec.StructBasic(SafePaths.IsDebugging, i + 1, null);
                        break;
                    case 2206:
                        ImportAction dataLblRec = (ImportAction)rec;
                        if (opt.MarkerOptions != null)
                            opt.MarkerOptions.MarkerType = dataLblRec.TestUnixEpoch(opt.MarkerOptions.MarkerType);
                        break;
                    default:
                        break;

                }
            }

            return opt;
		}
		#endregion

        #region ReadOnly Props
		/// <summary>
		/// Three flags pick what is filled in. HeadRevision fills formula definitions,
		/// FavoriteCheese fills evaluated values, and PathExample fills options and legend entries.
		/// When TfPos1 is null the series comes back empty, and error bars from BottomPt are not
		/// applied.
		/// </summary>
		internal ChartSeries ThrowFormat(ExcelFile OnceOnly, EdgeSide SpanColor, int AddressLine1, bool HeadRevision, bool FavoriteCheese, bool PathExample, double DefaultToken, Model10 SourceIds, bool CursorID)
		{
			ChartSeries series = new ChartSeries();


			if (this.TfPos1 == null)
			{
				return series;
			}
			// Passed by ref to both BuildCache calls, so a change made while reading data values
			// carries over to the category values.
			bool WarnOnConversion = true;
			for (int i = 0; i < this.TfPos1.Asserted; i++)
			{
			  DiscardReader rec = this.TfPos1[i] as DiscardReader;
			  if (rec == null) continue;



			  switch (rec.Hash1)
			  {
				  case 4177:
					  RefreshCommand linkRec = rec as RefreshCommand;
					  if (linkRec == null) continue;
					  switch (linkRec.ErrorShown)
					  {
						  case 0:
							  if (HeadRevision) { series.TitleDefinition = linkRec.ShowBubble(SpanColor, SourceIds); }
							  if (FavoriteCheese)
							  {
								  String[] formats;
								  Object[] vals = linkRec.TruncateAfter(linkRec.StdErr, OnceOnly, AddressLine1, TfPos1, true, out formats, CursorID);
								  // No values leaves TitleValue unset; the break only leaves this
								  // inner case.
								  if (vals == null || vals.Length == 0) break;
								  StringBuilder sb = new StringBuilder();
								  // Values are joined with single spaces, each formatted with its
								  // own entry in formats. When formats is null or shorter than
								  // vals, an empty format is used. For example, three values give
								  // "a b c".
								  for (int k = 0; k < vals.Length; k++)
								  {
									  if (k > 0) sb.Append(" ");
									  string fmt = formats == null || k >= formats.Length ? String.Empty : formats[k];
									  sb.Append(TFlxNumberFormat.FormatValue(vals[k], fmt, OnceOnly));
								  }
								  series.TitleValue = sb.ToString();
							  }
							  break;
						  case 1:
							  if (HeadRevision) { series.DataDefinition = linkRec.ShowBubble(SpanColor, SourceIds); }
							  if (FavoriteCheese) 
							  {
								  String[] formats;
								  bool dataHidden;
								  // Data values keep their formats and hidden flag. Category
								  // values below keep only their formats.
								  series.DataValues = linkRec.BuildCache(linkRec.StdErr, OnceOnly, AddressLine1, TfPos1, true, out formats, false, ref WarnOnConversion, CursorID, out dataHidden);
								  series.DataFormats = formats;
								  series.DataValuesHidden = dataHidden;
							  }
							  break;
						  case 2:
							  if (HeadRevision) { series.CategoriesDefinition = linkRec.ShowBubble(SpanColor, SourceIds); }
							  if (FavoriteCheese)
							  {
								  String[] formats;
								  bool catHidden;
								  series.CategoriesValues = linkRec.BuildCache(linkRec.StdErr, OnceOnly, AddressLine1, TfPos1, true, out formats, true, ref WarnOnConversion, CursorID, out catHidden);
								  series.CategoriesFormats = formats;
							  }
							  break;
						  default:
							  break;
					  }
					  break;
				  case 4165:
					  // Reads the first two bytes of the record data, the same place AddNode
					  // writes ChartOptionsIndex.
					  series.ChartOptionsIndex = TChartFontIndexRecord.TestOneString(rec.RPRealmUriSsl, 0);
					  break;
				  case 4102:
					  IdType txoRec = rec as IdType;
					  // Index and number come only from a 4102 record whose TcpPort is -1. When
					  // PathExample is set, an options entry is added for every 4102 record.
					  if (txoRec.TcpPort == -1)
					  {
						  series.SeriesIndex = txoRec.Selector;
						  series.SeriesNumber = txoRec.ProductName;
					  }
					  if (PathExample) series.Options.Add(CreateField(OnceOnly, txoRec));

					  break;
				  case 4163:
					  MemberKind rec1 = rec as MemberKind;
					  // Legend options are stored under the record's IsVerbatim key.
					  if (PathExample) series.LegendOptions.Add(rec1.IsVerbatim, rec1.GetStackTrace(OnceOnly, DefaultToken));
					  break;
				  default:
					  break;
			  }
		  }
          if (BottomPt.Count > 0)
              this.Substitute6(series, SpanColor, SourceIds, OnceOnly, AddressLine1);				  

            return series;
        }

        /// <summary>
        /// Applies error bars from each child in BottomPt. For each child, a link record with
        /// StdErr 2 gives the formula text and values, and a 4102 record gives line options. A
        /// later 4187 record merges these into the series' horizontal or vertical error bars. A
        /// link or 4102 record that comes after the 4187 record in the same child is not used,
        /// because scanning stops there.
        /// </summary>
        private void Substitute6(ChartSeries HandlerType, EdgeSide CustomErrors, Model10 DevInfo, ExcelFile DriverObject, int Seventeen)
        {
            for (int i = 0; i < this.BottomPt.Count; i++)
            {
                // Reset for each child, so a child without its own link record passes null
                // definitions and values.
                String entryHandling = null;
                Object[] valsHandler = null;

                bool usedRow = false;
                ChartLineOptions lOpt = null;
                for (int j = 0; j < this.BottomPt[i].IsDebugging.Asserted; j++)
                {
                    DiscardReader rec = this.BottomPt[i].IsDebugging[j] as DiscardReader;
                    if (rec == null) continue;

                    switch (rec.Hash1)
                    {
                        case 4177:
                            {
                                RefreshCommand linkRec = (RefreshCommand)rec;

                                if (linkRec.StdErr == 2)
                                {
                                    entryHandling = linkRec.ShowBubble(CustomErrors, DevInfo);
                                    // Values are evaluated only when the definition text is not
                                    // null.
                                    if (entryHandling != null)
                                    {
                                        string[] fmts;
                                        valsHandler = linkRec.TruncateAfter(linkRec.StdErr, DriverObject, Seventeen, TfPos1, false, out fmts, false);
                                    }
                                    //ignore formats
                                }
                                break;
                            }
                        case 4102:
                            {
                                MatchResult txo = ((IdType)rec).StartNew<MatchResult>();
                                if (txo != null) lOpt = txo.PerformChange();
                                foreach (LoggedEndpoint _datalabel in ((IdType)rec).OnShutdown<LoggedEndpoint>())
                                {
                                    if (_datalabel == null) continue;
                                    _datalabel.AddCondition(lOpt, DriverObject);
                                }
                                break;
                            }
                        case 4187:
                            {
                                CustomProfile1 errBarRec = (CustomProfile1)rec;

						        // The direction picks which existing error bars this record merges
						        // with.
						        TChartErrorBars ErrHelmet = errBarRec.IndexCounters == TChartErrorBarDirection.Horizontal ? HandlerType.HorizontalErrorBars : HandlerType.VerticalErrorBars;

						        TChartErrorBarBarType newBarType = WithTypeName(errBarRec, ErrHelmet);

						        // Line options already on the existing error bars take priority
						        // over those from a 4102 record.
						        if (ErrHelmet != null && ErrHelmet.LineOptions != null) lOpt = ErrHelmet.LineOptions;

						        string defPlus = ErrHelmet == null ? null : ErrHelmet.CustomDefPlus;
						        string defMinus = ErrHelmet == null ? null : ErrHelmet.CustomDefMinus;
						        Object[] valuesPlus = ErrHelmet == null ? null : ErrHelmet.CustomValuesPlus;
						        Object[] valuesMinus = ErrHelmet == null ? null : ErrHelmet.CustomValuesMinus;

						        // A Plus record replaces only the plus definition and values, and
						        // a Minus record only the minus ones. Any other type keeps both
						        // sets from the existing error bars.
						        switch (errBarRec.TimeDelta)
						        {
							        case TChartErrorBarBarType.Plus:
								        defPlus = entryHandling;
								        valuesPlus = valsHandler;
								        break;
							        case TChartErrorBarBarType.Minus:
								        defMinus = entryHandling;
								        valuesMinus = valsHandler;
								        break;
						        }
						        // Creates a new error-bars object and stores it on the series,
						        // replacing the old one for that direction.
						        ErrHelmet = new TChartErrorBars(errBarRec.IndexCounters, newBarType, errBarRec.InLock, errBarRec.ParentControl, errBarRec.ResponseType, lOpt, defPlus, valuesPlus, defMinus, valuesMinus);
						        if (errBarRec.IndexCounters == TChartErrorBarDirection.Horizontal) HandlerType.HorizontalErrorBars = ErrHelmet; else HandlerType.VerticalErrorBars = ErrHelmet;

						        usedRow = true;

						        break;
					        }
					    default:
						        break;
				    }
				    // Once a child has supplied an error bar, the rest of its records are skipped.
				    if (usedRow) break;
				}
            }
        }

		/// <summary>
		/// Merges the bar type already on the series with the record's type. Null or None takes the
		/// record's type. Plus with Minus, or Minus with Plus, gives Both. Plus with Plus stays
		/// Plus, and Both stays Both.
		/// </summary>
		private static TChartErrorBarBarType WithTypeName(CustomProfile1 UnsavedValue, TChartErrorBars InitialCatalog)
		{
			TChartErrorBarBarType barType = InitialCatalog == null ? TChartErrorBarBarType.None : InitialCatalog.BarType;

			switch (barType)
			{
				case TChartErrorBarBarType.None:
					barType = UnsavedValue.TimeDelta;
					break;
				case TChartErrorBarBarType.Plus:
					if (UnsavedValue.TimeDelta == TChartErrorBarBarType.Minus) barType = TChartErrorBarBarType.Both;
					break;
				case TChartErrorBarBarType.Minus:
					if (UnsavedValue.TimeDelta == TChartErrorBarBarType.Plus) barType = TChartErrorBarBarType.Both;
					break;
				default:
					break;
			}
			return barType;
		}

		#endregion

        #region Storage Props
        /// <summary>
        /// Writes a ChartSeries into this record. Each link record found is updated in place by its
        /// ErrorShown index, and a 4165 record gets ChartOptionsIndex at offset 0. Title, data or
        /// category links that are missing are added at the end of TfPos1. A missing 4165 record is
        /// not created here.
        /// </summary>
        internal void AddNode(ExcelFile HasStrongName,  ChartSeries HasClrType, KeywordEntry BodyHandler, Channel DefaultTag)
        {
            if (TfPos1 == null)
            {
                TestMaxBson(new UpdateWrapper(BodyHandler));
            }

            bool titleFound = false;
            bool dataFound = false;
            bool catFound = false;

            // The scan runs from last to first. If two link records share an index, both are
            // updated.
            for (int j = TfPos1.Asserted - 1; j >= 0; j--)
            {
                DiscardReader rec = TfPos1[j] as DiscardReader;
                if (rec == null) continue;


                switch (rec.Hash1)
                {
                    case 4177:
                        RefreshCommand linkRec = TfPos1[j] as RefreshCommand;
                        if (linkRec == null) continue;

                        switch (linkRec.ErrorShown)
                        {
                            case 0:
                                linkRec.ReleaseChunk(HasStrongName, HasClrType.TitleDefinition, BodyHandler, 0, true);
                                titleFound = true;
                                break;
                            case 1:
                                linkRec.ReleaseChunk(HasStrongName, HasClrType.DataDefinition, BodyHandler, 0, true);
                                dataFound = true;
                                break;
                            case 2:
                                linkRec.ReleaseChunk(HasStrongName, HasClrType.CategoriesDefinition, BodyHandler, 0, true);
                                catFound = true;
                                break;
                            default:
                                break;
                        }
                        break;
                    case 4165:
                        TChartFontIndexRecord.VisitColor(rec.RPRealmUriSsl, 0, HasClrType.ChartOptionsIndex);
                        break;

                    default:
                        break;
                }
            }


            // Missing links are added in the order title, data, categories after all existing
            // records.
            if (!titleFound)
            {
                TfPos1.SetSingle(RefreshCommand.SetFinalize(HasStrongName, 0, HasClrType.TitleDefinition, BodyHandler, 0, true));
            }
            if (!dataFound)
            {
                TfPos1.SetSingle(RefreshCommand.SetFinalize(HasStrongName, 1, HasClrType.DataDefinition, BodyHandler, 0, true));
            }
            if (!catFound)
            {
                TfPos1.SetSingle(RefreshCommand.SetFinalize(HasStrongName, 2, HasClrType.CategoriesDefinition, BodyHandler, 0, true));
            }




        }


		/// <summary>
		/// Writes every child record in the order it was added, passing the same arguments to each.
		/// </summary>
		internal void GetMemberType(GetResult EllipseOffset, ReadProcessor CreatedOnUtc, int DumbName)
		{
			for (int i = 0; i < this.BottomPt.Count; i++)
			{
				this.BottomPt[i].ReadFields(EllipseOffset, CreatedOnUtc, DumbName);
			}
		}

		/// <summary>
		/// Children are appended without any check for duplicates.
		/// </summary>
		internal void AddDeleteRoute(Procedure ConsumerId)
		{
			this.BottomPt.Add(ConsumerId);
		}

		/// <summary>
		/// Returns -1 when there is no ColorPair child. Otherwise it returns NewSet() minus one, so
		/// NewSet() = 1 gives 0.
		/// </summary>
		internal int MapField() 
		{
			ColorPair txo = this.StartNew<ColorPair>();
            if (txo == null) return -1;
            return txo.NewSet() - 1;
		}
		#endregion

		internal override FileFormat DecodeRot13(KeywordEntry IsNegative, JsonPosition BirthYear)
		{

			Procedure ret = (Procedure)base.DecodeRot13(IsNegative, BirthYear);
			// The copy gets a new empty child list, so its children are separate from this
			// record's children.
			ret.BottomPt = new List<Procedure>();
			return ret;
		}
    }
}
