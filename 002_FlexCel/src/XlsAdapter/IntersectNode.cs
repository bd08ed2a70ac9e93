/*
 * Converts a chart series between its stored record form and the ChartSeries and ChartBubbleSeries
 * objects, in both directions. MakeSafeValue builds a new node from a ChartSeries. ApplyWithAlpha
 * writes a ChartSeries's references back into an existing node. GetClientRule and GetReadLock read
 * formula and option records out of ThreadRand. GetClientRule hands each 0x1006 record to
 * UpgradeModes and, when child nodes were attached through EndUndoGroup, passes them to
 * WriteLeb128 to build error bars. The CachedInterest child list is the one piece of per-node
 * state besides the base record, and RemapToken gives every copy its own empty list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A ChildWindow record that can also own further IntersectNode children in CachedInterest.
	/// Those children are read as error-bar definitions by WriteLeb128 and receive Download calls
	/// from TestGuidRefId.
	/// </summary>
	internal class IntersectNode : ChildWindow
	{
		/// <summary>
		/// All three arguments go straight to the base record. The child list starts empty rather
		/// than null, so the Count check in GetClientRule and the loop in TestGuidRefId work on any
		/// node built here.
		/// </summary>
		internal IntersectNode(int Variadic, byte[] SelectKeyword, ReaderChoice TimeExecution):base(Variadic, SelectKeyword, TimeExecution)
		{
            CachedInterest = new List<IntersectNode>();
		}

        /// <summary>
        /// Builds a new node with id 0x1003 and twelve zero header bytes, which the five header
        /// setters at the end fill in. TryMoveTo is called first because every later step adds
        /// records to ThreadRand; ApplyWithAlpha uses the same call when ThreadRand is null. The
        /// title, data and categories formula records get indices 0, 1 and 2, the same values
        /// GetClientRule and ApplyWithAlpha switch on.
        /// </summary>
        internal static IntersectNode MakeSafeValue(ExcelFile CurrentContext, ChartSeries ValueIndex, int Extent, XmlFoldStart MinimumLength, bool ResponseUri, OwinHttpWriter IsGranted)
        {
            IntersectNode recordRoleAssignments = new IntersectNode(0x1003, new byte[12], null);
            recordRoleAssignments.TryMoveTo(new BotController(MinimumLength));
            recordRoleAssignments.ThreadRand.DeleteEmail(new ShellExecutor(0x1033, ArraySeq.AddDeclarator<byte>(), null));
            recordRoleAssignments.ThreadRand.DeleteEmail(BsonConstants.Test1x1x2(CurrentContext, 0, ValueIndex.TitleDefinition, MinimumLength, 0, true));
            // The data and categories records are kept in locals because both are evaluated
            // further down to decide the header values.
            BsonConstants dataRef = BsonConstants.Test1x1x2(CurrentContext, 1, ValueIndex.DataDefinition, MinimumLength, 0, true);
            recordRoleAssignments.ThreadRand.DeleteEmail(dataRef);
            BsonConstants categoriesRef = BsonConstants.Test1x1x2(CurrentContext, 2, ValueIndex.CategoriesDefinition, MinimumLength, 0, true);
            recordRoleAssignments.ThreadRand.DeleteEmail(categoriesRef);

            // The two leading 0xff bytes are never overwritten. SeriesIndex is written at offset 2
            // and SeriesNumber at offset 4, and the last two bytes stay zero.
            byte[] seriesRec = {0xff, 0xff, 0,0,0,0,0,0};
            StringPair.AddLineItem(seriesRec, 2, ValueIndex.SeriesIndex);
            StringPair.AddLineItem(seriesRec, 4, ValueIndex.SeriesNumber);
            // The 0x1006 record and the 0x1033 record after it go into InvokeMethod, a different
            // list from ThreadRand, which holds the formula records.
            recordRoleAssignments.InvokeMethod.DeleteEmail(new GatherVisitor(0x1006, seriesRec, null));
            recordRoleAssignments.InvokeMethod.DeleteEmail(new ShellExecutor(0x1033, ArraySeq.AddDeclarator<byte>(), null));

            // A 0x1045 record sits between the two 0x1034 records only when ChartOptionsIndex is
            // between 1 and 0xfffe. For example, 0 or 0xffff writes no 0x1045 record at all. The
            // index is stored as a two-byte ushort.
            recordRoleAssignments.ThreadRand.DeleteEmail(new FormPrompt(0x1034, ArraySeq.AddDeclarator<byte>(), null));
            if (ValueIndex.ChartOptionsIndex > 0 && ValueIndex.ChartOptionsIndex < 0xffff)
                recordRoleAssignments.ThreadRand.DeleteEmail(new ChildWindow(0x1045, BitConverter.GetBytes((ushort)ValueIndex.ChartOptionsIndex), null));
            recordRoleAssignments.ThreadRand.DeleteEmail(new FormPrompt(0x1034, ArraySeq.AddDeclarator<byte>(), null));

            string[] categoriesFms;
            // Both formulas are evaluated against CurrentContext and Extent. The format array is
            // an out argument that is overwritten by the second call and never read.
            object[] categories = categoriesRef.PEDump(categoriesRef.RightParen, CurrentContext, Extent, recordRoleAssignments.InvokeMethod, false, out categoriesFms, ResponseUri);
            object[] datas = dataRef.PEDump(dataRef.RightParen, CurrentContext, Extent, recordRoleAssignments.InvokeMethod, false, out categoriesFms, ResponseUri);
            
            // The series counts as scatter only when the categories evaluate to an array whose
            // elements are all doubles. {1.0, 2.5} gives SelectionPath 1, {"Jan", 2.0} gives 3, a
            // null result gives 3, and an empty array gives 1 because the loop never clears the
            // flag.
            bool isScatter = categories != null;
            if (categories != null) foreach (object o in categories) if (!(o is double)) isScatter = false;

            recordRoleAssignments.SelectionPath = isScatter ? 0x1 : 0x3;
            recordRoleAssignments.NullableInt = 1;
            // A null evaluation result counts as zero values in both counts.
            recordRoleAssignments.DownVotes = categories == null ? 0 : categories.Length;
            recordRoleAssignments.WriteLineImpl = datas == null ? 0 : datas.Length;
            recordRoleAssignments.InsertBanner = 1;

            return recordRoleAssignments;
        }

		/// <summary>
		/// Each header property reads and writes through Replace1 and ArrayLong at a fixed offset.
		/// This one is set to 1 for all-numeric categories and to 3 otherwise by MakeSafeValue.
		/// </summary>
		internal int SelectionPath
		{
			get
			{
				return Replace1(0);
			}
			set
			{
				ArrayLong(0, value);
			}
		}

		/// <summary>
		/// MakeSafeValue always sets this to 1.
		/// </summary>
		internal int NullableInt
		{
			get
			{
				return Replace1(2);
			}
			set
			{
				ArrayLong(2, value);
			}
		}

		/// <summary>
		/// Holds the number of evaluated category values, or 0 when they evaluate to null.
		/// </summary>
		internal int DownVotes
		{
			get
			{
				return Replace1(4);
			}
			set
			{
				ArrayLong(4, value);
			}
		}

		/// <summary>
		/// Holds the number of evaluated data values, or 0 when they evaluate to null.
		/// </summary>
		internal int WriteLineImpl
		{
			get
			{
				return Replace1(6);
			}
			set
			{
				ArrayLong(6, value);
			}
		}

		/// <summary>
		/// MakeSafeValue always sets this to 1.
		/// </summary>
		internal int InsertBanner
		{
			get
			{
				return Replace1(8);
			}
			set
			{
				ArrayLong(8, value);
			}
		}

        /// <summary>
        /// Takes the record directly after the position that MultipleTags&lt;Model3&gt; reports and
        /// wraps it as a plot area. The result is null when no position is found, when that record
        /// is the last one, or when the next record is not an ExprClass. ConnectionMode is passed
        /// on inverted.
        /// </summary>
        internal static TChartPlotArea GetPerson(ExcelFile CreditText, DatabaseSchema LookupIndex, TChartPlotAreaPosition GlobalSettings, bool ConnectionMode)
        {
            int plotAreaPos = LookupIndex.MultipleTags<Model3>();
            // The "- 1" keeps plotAreaPos + 1 inside the list. With Numerator 5, positions 0 to 3
            // pass and position 4 returns null.
            if (plotAreaPos < 0 || plotAreaPos >= LookupIndex.InvokeMethod.Numerator - 1) return null;
            ExprClass plotArea = LookupIndex.InvokeMethod[plotAreaPos + 1] as ExprClass;
            if (plotArea == null) return null;

            return new TChartPlotArea(plotArea.GetNodeAt(CreditText, false), GlobalSettings, !ConnectionMode);
        }

        /// <summary>
        /// Turns the child records of a 0x1006 record into ChartSeriesOptions. A null record gives
        /// null, and a record with no child list gives options that carry only StartYear. Children
        /// are read in order, and later ones can overwrite or depend on earlier ones. 0x08A4 reads
        /// FillOptions and MarkerOptions set before it. 0x1009 uses the anchor from an earlier
        /// 0x1066. 0x089E changes an existing marker type.
        /// </summary>
        internal static ChartSeriesOptions UpgradeModes(ExcelFile CanUndo, GatherVisitor LayoutProperty)
        {
            if (LayoutProperty == null) return null;

            ChartSeriesOptions options = new ChartSeriesOptions(LayoutProperty.StartYear, null, null, null, null, null, false);
            if (LayoutProperty.InvokeMethod == null) return options;
            DomRegion clientAnchor = null;
            // The index starts at -1 and is incremented at the top of the loop because the 0x1066
            // case passes i by ref to SetRole, which can move it. The next pass then continues
            // from that moved position instead of rereading records.
            int i = -1;
            while (i + 1 < LayoutProperty.InvokeMethod.Numerator)
            {
                i++;
                Scanline record = LayoutProperty.InvokeMethod[i] as Scanline;
                if (record == null) continue;

                switch (record.BeginNodeDict) 
				{
                    case 0x1007:
                        {
                            TableJoin dataRecord = record as TableJoin;
                            options.LineOptions = dataRecord.GetCallSite();
                            break;
                        }
                    case 0x100A:
                        {
                            BooksService dataRecord = record as BooksService;
                            // Bits 0x1 and 0x2 of PolicyUrl fill the same two flag positions that
                            // the 0x08A4 case fills with automaticColor and invertIfNegative.
                            options.FillOptions = new ChartSeriesFillOptions(ReplyMessage.TextInput(dataRecord.ProxyType), dataRecord.Hotels, (dataRecord.PolicyUrl & 0x1) != 0, (dataRecord.PolicyUrl & 0x2) != 0);
                            break;
                        }
                    case 0x08A4:
                        {
                            RouteConfig dataRecord = record as RouteConfig;
                            // The flags are inherited only from FillOptions set by an earlier
                            // 0x100A record. Without one, both stay false and WriteSymbol is not
                            // consulted.
                            if (dataRecord.Base64Member(CanUndo) == WithMode.OnceOnly)
                            {
                                bool automaticColor = false;
                                bool invertIfNegative = false;
                                if (options.FillOptions != null)
                                {
									invertIfNegative = options.FillOptions.InvertNegativeValues;
                                    automaticColor = dataRecord.WriteSymbol(CanUndo);
                                    options.FillOptions.AutomaticColors = automaticColor;
                                }

                                bool smooth = dataRecord.ConvertEnum(CanUndo);
                                TLineStyle line = dataRecord.Reload(CanUndo);
                                // When no line style is returned, the series gets a visible line
                                // with no style, and smoothing is forced to true whatever
                                // ConvertEnum returned.
                                if (line != null)
                                    options.LineOptions = new ChartSeriesLineOptions(new TShapeLine(!(line.Fill is TNoFill), line), smooth);
                                else
                                    options.LineOptions = new ChartSeriesLineOptions(new TShapeLine(true, (TLineStyle)null), true);

                                TFillStyle fill = dataRecord.CastFromInt(CanUndo);
                                // A null fill or a picture fill leaves the existing FillOptions in
                                // place. Any other fill replaces them, keeping the two flags read
                                // above.
                                if (fill != null && !(fill is TBlipFill))
                                    options.FillOptions = new ChartSeriesFillOptions(new TShapeFill(!(fill is TNoFill), fill), (TShapeFill)null, automaticColor, invertIfNegative);
                            }
                            // This branch needs marker options from an earlier 0x1009 record and
                            // is skipped without them. XlsxMode is set for every 0x08A4 record
                            // whichever branch ran.
                            if (dataRecord.Base64Member(CanUndo) == WithMode.SpecialName && options.MarkerOptions != null)
                            {
                                options.MarkerOptions.AutomaticLineColors = dataRecord.ConvertEnum(CanUndo);
                                options.MarkerOptions.AutomaticFillColors = dataRecord.WriteSymbol(CanUndo);
                                dataRecord.RedirectToCall(options.MarkerOptions, CanUndo);
                            }
                            options.XlsxMode = true;
                            break;
                        }
                    case 0x100B:
                        {
                            WhenStep dataRecord = record as WhenStep;
                            options.PieOptions = new ChartSeriesPieOptions(dataRecord.ErrorReporting);
                            break;
                        }
                    case 0x1009:
                        {
                            OAuthChannel dataRecord = record as OAuthChannel;
                            TFillStyle fill;
                            if ((dataRecord.TotalBytesSent & 0x10) != 0) //no color
                                fill = new TNoFill();
                            else
                                fill = new TSolidFill((TDrawingColor)ReplyMessage.TextInput(dataRecord.Version2));
                            // When bit 0x20 is set, the marker gets a hidden line (TShapeLine with
                            // false) instead of the one GenProtoLight returns.
                            ChartLineOptions line = (dataRecord.TotalBytesSent & 0x20) == 0 ? dataRecord.GenProtoLight() : new ChartLineOptions(new TShapeLine(false, (TLineStyle)null));
                            // Bit 0x1 of TotalBytesSent supplies all three boolean arguments. The
                            // marker type is cast from Writes, the size comes from LastLineNumber,
                            // and the image size starts at 0 by 0.
                            options.MarkerOptions = new ChartSeriesMarkerOptions(line, fill, (TChartMarkerType)dataRecord.Writes, (dataRecord.TotalBytesSent & 0x1) != 0, (dataRecord.TotalBytesSent & 0x1) != 0, dataRecord.LastLineNumber, new TUISize(0, 0), (dataRecord.TotalBytesSent & 0x1) != 0);

                            //{Since this marker options comes from Xls, we might need to read from the Dff to change the image}
                            if (clientAnchor == null) break;
                            // The image is loaded only when an earlier 0x1066 in the same list set
                            // clientAnchor and that anchor yields shape options.
                            TShapeProperties shapeProps = new TShapeProperties();
                            shapeProps.ShapeOptions = clientAnchor.HandleKey();
                            if (shapeProps.ShapeOptions == null) break;

                            // iAttr is an out value of ReadCLIHeader, so the finally block
                            // disposes it whenever it was produced, even if building the blip fill
                            // throws.
                            TUIImageAttributes iAttr = null;
                            try
                            {
                                double nWidth;
                                double nHeight;
                                using (MemoryStream ms = shapeProps.ReadCLIHeader(CanUndo, TFillType.Picture, false, out iAttr, out nWidth, out nHeight))
                                {
                                    if (ms != null)
                                    {
                                        options.MarkerOptions.Fill = new TBlipFill(0, true, new TBlip(TBlipCompression.None, ms.ToArray(), (string)null, "", clientAnchor.TestFloat(), clientAnchor.ImportedTypes.StateListen, clientAnchor.ImportedTypes.SendAs, clientAnchor.ImportedTypes.TrackedCommits), (TDrawingRelativeRect?)null, null);
                                        options.MarkerOptions.MarkerImageSize = new TUISize(nWidth, nHeight);
                                        options.MarkerOptions.AutomaticFillColors = false;
                                        // The image replaces the fill and turns automatic fill
                                        // colours off. The marker type changes to Image only when
                                        // the fillType option equals Picture.
                                        if (shapeProps.ShapeOptions.BackpatchSize(TShapeOption.fillType, 0) == (int) TFillType.Picture)
                                            options.MarkerOptions.MarkerType = TChartMarkerType.Image;
                                    }

                                    // This break leaves the switch from inside the using and the
                                    // try. On the way out the stream is disposed and the finally
                                    // block disposes iAttr.
                                    break;
                                }
                            }
                            finally { if (iAttr != null) iAttr.Dispose(); }
                        }
                    case 0x105D:
                        {
                            ProxyBase dataRecord = record as ProxyBase;
                            // Bits 1, 2 and 4 of ExternalHttpIp become the three misc flags in
                            // that order.
                            options.MiscOptions = new ChartSeriesMiscOptions((dataRecord.ExternalHttpIp & 1) != 0, (dataRecord.ExternalHttpIp & 2) != 0, (dataRecord.ExternalHttpIp & 4) != 0);
                            break;
                        }
                    case 0x1066:
                        {
                            SpecialPath dataRecord = record as SpecialPath;
                            if (dataRecord == null) break;

                            // SetRole receives i by ref and can move it past the records it
                            // consumes. The anchor is kept for any later 0x1009 record in this
                            // list, and the fill it gives replaces FillOptions with both flags
                            // reset to false.
                            clientAnchor = dataRecord.SetRole(LayoutProperty.InvokeMethod, ref i, null);
                            TShapeFill fill = clientAnchor.DataTypesTest(CanUndo, true, true);
                            options.FillOptions = new ChartSeriesFillOptions(fill, (TShapeFill)null, false, false);
                            break;
                        }
                    case 0x089E:
                        Model9 dataRecord1 = record as Model9;
                        // Adjusts the marker type already set by a 0x1009 record and does nothing
                        // when there is none yet.
                        if (options.MarkerOptions != null) options.MarkerOptions.MarkerType = dataRecord1.BoundLerp(options.MarkerOptions.MarkerType);
                        break;
                }
            }

            return options;
        }

        /// <summary>
        /// Reads only formula records with id 0x1051 and NicknameRow 3. HasCreatorMaps controls
        /// whether the reference text is filled and Producttitle controls whether the values are
        /// evaluated. If several such records exist, the last one wins. A node without ThreadRand
        /// returns an empty series.
        /// </summary>
        internal ChartBubbleSeries GetReadLock(ExcelFile Predecessor, ObjectName RouteIndex, int HandlerStart, bool HasCreatorMaps, bool Producttitle, LateBoundCtor ForeachToken, bool ShowLines)
        {
            ChartBubbleSeries series = new ChartBubbleSeries();
            if (ThreadRand == null) return series;
            for (int i = 0; i < ThreadRand.Numerator; i++)
            {
                ReplyMessage record = ThreadRand[i] as ReplyMessage;
                if (record == null) continue;
                if (record.BeginNodeDict != 0x1051) continue;
                BsonConstants fmlaRecord = record as BsonConstants;
                if (fmlaRecord == null) continue;
                if (fmlaRecord.NicknameRow != 3) continue;

                if (HasCreatorMaps) series.DataDefinition = fmlaRecord.AddAction(RouteIndex, ForeachToken);

                if (Producttitle)
                {
                    string[] valueFms;
                    bool dataValuesHidden;
                    bool convertDatesToNumbers = false;
                    series.DataValues = (object[])fmlaRecord.TestOneE(fmlaRecord.RightParen, Predecessor, HandlerStart, ThreadRand, true, out valueFms, false, ref convertDatesToNumbers, ShowLines, out dataValuesHidden, false);
                }
            }
            return series;
        }

        /// <summary>
        /// Builds a ChartSeries from ThreadRand. ErrorContext controls the reference texts,
        /// WMajority the evaluated values and formats, and PoolSize the per-record options and
        /// legend entries. isDate starts true and is passed by ref to the data and categories
        /// evaluations, so the value the categories see depends on which formula record comes first
        /// in the list.
        /// </summary>
        internal ChartSeries GetClientRule(ExcelFile SomeBool, ObjectName UrlPrefix, int HasGetHashCode, bool ErrorContext, bool WMajority, bool PoolSize, double OrderedNodes, LateBoundCtor HasBeenFlushed, bool AdjustContent)
        {
            ChartSeries series = new ChartSeries();
            if (ThreadRand == null) return series;
            bool isDate = true;
            for (int i = 0; i < ThreadRand.Numerator; i++)
            {
                ReplyMessage record = ThreadRand[i] as ReplyMessage;
                if (record == null) continue;
                switch (record.BeginNodeDict)
                {
                    case 0x1051:
                        {
                            BsonConstants thisRecordFmla = record as BsonConstants;
                            // Inside the switch, continue moves on to the next record rather than
                            // leaving the switch.
                            if (thisRecordFmla == null) continue;
                            switch (thisRecordFmla.NicknameRow)
                            {
                                case 0:
                                    if (ErrorContext) series.TitleDefinition = thisRecordFmla.AddAction(UrlPrefix, HasBeenFlushed);
                                    if (WMajority)
                                    {
                                        string[] titleFms;
                                        object[] titles = thisRecordFmla.PEDump(thisRecordFmla.RightParen, SomeBool, HasGetHashCode, ThreadRand, true, out titleFms, AdjustContent);
                                        // An empty or null title result breaks out of the inner
                                        // switch and leaves TitleValue unset.
                                        if (titles == null || titles.Length == 0) break;
                                        StringBuilder sb = new StringBuilder();
                                        for (int t = 0; t < titles.Length; t++)
                                        {
                                            // Title parts are joined with single spaces, each
                                            // formatted with its own format or with an empty one
                                            // when titleFms is null or shorter than titles. For
                                            // example, the parts "A" and "B" become "A B".
                                            if (t > 0) sb.Append(' ');
                                            string fmt = titleFms == null || t >= titleFms.Length ? string.Empty : titleFms[t];
                                            TUIColor color = TUIColor.Empty;
                                            sb.Append((string)TFlxNumberFormat.TryComplete(titles[t], fmt, ref color, SomeBool, false, "#######"));
                                        }
                                        series.TitleValue = sb.ToString();
                                    }

                                    break;

                                case 1:
                                    if (ErrorContext) series.DataDefinition = thisRecordFmla.AddAction(UrlPrefix, HasBeenFlushed);
                                    if (WMajority)
                                    {
                                        string[] dataFms;
                                        bool dataValuesHidden;
                                        series.DataValues = (object[])thisRecordFmla.TestOneE(thisRecordFmla.RightParen, SomeBool, HasGetHashCode, ThreadRand, true, out dataFms, false, ref isDate, AdjustContent, out dataValuesHidden, false);
                                        series.DataFormats = dataFms;
                                        series.DataValuesHidden = dataValuesHidden;
                                    }
                                    break;

                                case 2:
                                    if (ErrorContext) series.CategoriesDefinition = thisRecordFmla.AddAction(UrlPrefix, HasBeenFlushed);
                                    if (WMajority)
                                    {
                                        string[] categoriesFms;
                                        bool dummyHidden;

                                        // The categories are evaluated twice. The first call fills
                                        // the plain values and formats. The second call, with true
                                        // as its last argument, feeds ConstructedBy. The isDate
                                        // value left after it decides how the array formats are
                                        // built.
                                        series.CategoriesValues = (object[])thisRecordFmla.TestOneE(thisRecordFmla.RightParen, SomeBool, HasGetHashCode, ThreadRand, true, out categoriesFms, true, ref isDate, AdjustContent, out dummyHidden, false);
                                        series.CategoriesFormats = categoriesFms;

                                        string[] valuesfms;
                                        series.CategoriesValuesArray = BsonConstants.ConstructedBy(isDate, thisRecordFmla.TestOneE(thisRecordFmla.RightParen, SomeBool, HasGetHashCode, ThreadRand, true, out valuesfms, true, ref isDate, AdjustContent, out dummyHidden, true));
                                        series.CategoriesFormatsArray = BsonConstants.PushToken(!isDate, series.CategoriesValuesArray, valuesfms);
                                    }
                                    break;
                                // Formula records with any other NicknameRow, such as the 3 that
                                // GetReadLock reads, are skipped.
                                default: continue;
                            }
                            break;
                        }
                    case 0x1045:
                        {
                            // Reads the value at offset 0 of the record data, the same place
                            // ApplyWithAlpha writes it.
                            series.ChartOptionsIndex = StringPair.FromGammaValue(record.Vbpoff, 0);

                            break;
                        }
                    case 0x1006:
                        {
                            GatherVisitor dataRecord = record as GatherVisitor;
                            // Only a 0x1006 record whose StartYear is -1 sets the series index and
                            // number. Every 0x1006 record adds its options when PoolSize is set.
                            if (dataRecord.StartYear == -1)
                            {
                                series.SeriesIndex = dataRecord.InnerSelector;
                                series.SeriesNumber = dataRecord.ColorReference;
                            }
                            if (PoolSize) series.Options.Add(UpgradeModes(SomeBool, dataRecord));
                            break;
                        }
                    case 0x1043:
                        {
                            TDelegate dataRecord = record as TDelegate;
                            // Legend entries are keyed by SubTenantName, and OrderedNodes is
                            // passed through to DrawFoldLines.
                            if (PoolSize) series.LegendOptions.Add(dataRecord.SubTenantName, dataRecord.DrawFoldLines(SomeBool, OrderedNodes));
                            break;
                        }
                }
            }

            // Error bars are built only after the main scan, from the attached child nodes.
            if (CachedInterest.Count > 0) WriteLeb128(series, UrlPrefix, HasBeenFlushed, SomeBool, HasGetHashCode);
            return series;
        }

        /// <summary>
        /// Each child node is scanned in order with its own fresh state. A 0x1051 record with
        /// RightParen 2 supplies the error reference and values. A 0x1006 record supplies the
        /// end-cap line. The first 0x105B record then builds the error bars and ends that child.
        /// Children for the same direction merge: a vertical Plus child followed by a vertical
        /// Minus child gives Both, with the Plus reference kept from the first child and the Minus
        /// reference from the second.
        /// </summary>
        private void WriteLeb128(ChartSeries FavoriteFlavor, ObjectName LastIndexSize, LateBoundCtor CellEditor, ExcelFile ShortcutKey, int Producers)
        {
            for (int j = 0; j < CachedInterest.Count; j++)
            {
                string errorRef = null;
                object[] errors = null;
                bool processed = false;
                ChartLineOptions endCapsOptions = null;

                for (int i = 0; i < CachedInterest[j].InvokeMethod.Numerator; i++)
                {
                    ReplyMessage record = CachedInterest[j].InvokeMethod[i] as ReplyMessage;
                    if (record == null) continue;
                    switch (record.BeginNodeDict)
                    {
                        case 0x1051:
                            {
                                BsonConstants fmlaRecord = record as BsonConstants;
                                if (fmlaRecord.RightParen == 2)
                                {
                                    // The values are evaluated only when the reference text is not
                                    // null, so errors stays null otherwise.
                                    errorRef = fmlaRecord.AddAction(LastIndexSize, CellEditor);
                                    if (errorRef != null)
                                    {
                                        string[] _;
                                        errors = fmlaRecord.PEDump(fmlaRecord.RightParen, ShortcutKey, Producers, ThreadRand, false, out _, false);
                                    }
                                }
                                break;
                            }
                        case 0x1006:
                            {
                                // The end cap starts from the TableJoin line. A line format
                                // replaces it only when GetCoordinates accepts the bytes that
                                // WriteCache builds from that TableJoin and the area and frame
                                // records of the same record.
                                TableJoin dataRecord = record.HasClaims<TableJoin>();
                                if (dataRecord != null) endCapsOptions = dataRecord.AddText();
                                BooksService areadataRecord = record.HasClaims<BooksService>();
                                SpecialPath framedataRecord = record.HasClaims<SpecialPath>();
                                foreach (RouteConfig lineFmt in (record as GatherVisitor).GetLuisResult<RouteConfig>())
                                {
                                    if (lineFmt != null && lineFmt.Base64Member(ShortcutKey) == WithMode.OnceOnly && dataRecord != null && lineFmt.GetCoordinates(WriteCache(dataRecord, areadataRecord, framedataRecord)))
                                    {
                                        TLineStyle line = lineFmt.Reload(ShortcutKey);
                                        if (line != null)
                                            endCapsOptions = new ChartLineOptions(new TShapeLine(!(line.Fill is TNoFill), line));
                                    }
                                }
                                break;
                            }
                        case 0x105B:
                            {
                                ClassD errBarRecord = (ClassD)record;
                                // Picks the bars already built for this direction by an earlier
                                // child, or null when there are none.
                                TChartErrorBars other = errBarRecord.Uppercase == TChartErrorBarDirection.Horizontal ? FavoriteFlavor.HorizontalErrorBars : FavoriteFlavor.VerticalErrorBars;

                                TChartErrorBarBarType barType = IsReady(errBarRecord, other);


                                // Line options from earlier bars of the same direction win over
                                // the end cap found in this child.
                                if (other != null && other.LineOptions != null)
                                    endCapsOptions = other.LineOptions;

                                string customMinusRef = other == null ? null : other.CustomDefMinus;
                                string customPlusRef = other == null ? null : other.CustomDefPlus;

                                object[] customMinusValues = other == null ? null : other.CustomValuesMinus;
                                object[] customPlusValues = other == null ? null : other.CustomValuesPlus;

                                // This child's reference and values fill only the side named by
                                // Political. For Both or None, both sides are kept from the
                                // earlier bars.
                                switch(errBarRecord.Political)
                                {
                                    case TChartErrorBarBarType.Plus:
                                        customPlusRef = errorRef;
                                        customPlusValues = errors;
                                        break;
                                    case TChartErrorBarBarType.Minus:
                                        customMinusRef = errorRef;
                                        customMinusValues = errors;
                                        break;
                                }

                                other = new TChartErrorBars(errBarRecord.Uppercase, barType, errBarRecord.IndexFilePath, errBarRecord.IsUnknownBang, errBarRecord.ExtentHeight, endCapsOptions, customPlusRef, customPlusValues, customMinusRef, customMinusValues);

                                if (errBarRecord.Uppercase == TChartErrorBarDirection.Horizontal)
                                    FavoriteFlavor.HorizontalErrorBars = other;
                                else
                                    FavoriteFlavor.VerticalErrorBars = other;

                                // Stops the scan of this child at its first 0x105B record, so any
                                // records after it are ignored.
                                processed = true;
                                break;
                            }
                    }

                    if (processed) break;
                }
            }
        }

        /// <summary>
        /// Packs TableJoin fields into 8 bytes. Nine more bytes follow from BooksService when it is
        /// present, its bit 0x1 is clear and there is no SpecialPath, giving 17 bytes in total.
        /// IncludeMdc is stored plus one and only the low bit of MessageBuilder is kept.
        /// DefaultObject is written at offset 4, ProxyType at 8, LogsDir at 12, and Hotels goes in
        /// the last byte, index 16.
        /// </summary>
        private static byte[] WriteCache(TableJoin Int32Value, BooksService OriginalBar, SpecialPath OtherSub)
        {
            int nChartFormat = OriginalBar == null || (OriginalBar.PolicyUrl & 0x1) != 0 || OtherSub != null ? 0 : 9;
            byte[] data = new byte[8 + nChartFormat];
            data[0] = (byte)Int32Value.OpenCount;
            data[1] = (byte)Int32Value.ScanAndOrder;
            data[2] = (byte)(Int32Value.IncludeMdc + 1);
            data[3] = (byte)(Int32Value.MessageBuilder & 0x1);

            StringPair.CreateCommand(data, 5 - 1, Int32Value.DefaultObject);

            if (nChartFormat == 9)
            {
                StringPair.CreateCommand(data, 9 - 1, OriginalBar.ProxyType);
                StringPair.CreateCommand(data, 13 - 1, OriginalBar.LogsDir);
                data[16] = (byte)OriginalBar.Hotels;
            }

            return data;
        }

        /// <summary>
        /// Combines the bar type of the earlier bars with this record's Political. With no earlier
        /// bars, the new type is used as is. Plus with Minus, or Minus with Plus, gives Both. Every
        /// other pair keeps the earlier type, so Plus with Plus stays Plus and Both stays Both.
        /// </summary>
        private static TChartErrorBarBarType IsReady(ClassD PipelineItems, TChartErrorBars LeafChildren)
		{
            var barType = LeafChildren == null ? TChartErrorBarBarType.None : LeafChildren.BarType;

			switch (barType)
			{
				case TChartErrorBarBarType.None:
					barType = PipelineItems.Political;
					break;
				case TChartErrorBarBarType.Plus:
					if (PipelineItems.Political == TChartErrorBarBarType.Minus) barType = TChartErrorBarBarType.Both;
					break;
				case TChartErrorBarBarType.Minus:
					if (PipelineItems.Political == TChartErrorBarBarType.Plus) barType = TChartErrorBarBarType.Both;
					break;
			}
			return barType;
		}

		/// <summary>
		/// Writes a ChartSeries back into this node. Only the title, data and categories references
		/// and the ChartOptionsIndex are written. Existing 0x1051 records with NicknameRow 0, 1 or
		/// 2 get the matching definition through PopComments. An existing 0x1045 record gets the
		/// index at offset 0. A 0x1045 record is never created here, so a node without one does not
		/// store the index.
		/// </summary>
		internal void ApplyWithAlpha(ExcelFile PurgingStorage, ChartSeries IsByReference, XmlFoldStart TextLength, OwinHttpWriter Decimal1)
        {
            if (ThreadRand == null) TryMoveTo(new BotController(TextLength));

            bool hasTitleRef = false;
            bool hasdataRef = false;
            bool hasCategoriesRef = false;
            // Every matching record is updated, so duplicate formula records for one role all
            // receive the same definition.
            for (int i = ThreadRand.Numerator - 1; i >= 0; i--)
            {
                ReplyMessage record = ThreadRand[i] as ReplyMessage;
                if (record == null) continue;
                switch (record.BeginNodeDict)
                {
                    case 0x1051:
                        BsonConstants fmlaRecord = ThreadRand[i] as BsonConstants;
                        if (fmlaRecord == null) continue;
                        switch (fmlaRecord.NicknameRow)
                        {
                            case 0:
                                fmlaRecord.PopComments(PurgingStorage, IsByReference.TitleDefinition, TextLength, 0, true);
                                hasTitleRef = true;
                                break;
                            case 1:
                                fmlaRecord.PopComments(PurgingStorage, IsByReference.DataDefinition, TextLength, 0, true);
                                hasdataRef = true;
                                break;
                            case 2:
                                fmlaRecord.PopComments(PurgingStorage, IsByReference.CategoriesDefinition, TextLength, 0, true);
                                hasCategoriesRef = true;
                                break;
                        }

                        break;
                    case 0x1045:
                        {
                            StringPair.AddLineItem(record.Vbpoff, 0, IsByReference.ChartOptionsIndex);

                            break;
                        }
                }
            }

            // Roles with no record in the list get a new formula record after the scan, built the
            // same way MakeSafeValue builds it.
            if (!hasTitleRef) ThreadRand.DeleteEmail(BsonConstants.Test1x1x2(PurgingStorage, 0, IsByReference.TitleDefinition, TextLength, 0, true));
            if (!hasdataRef) ThreadRand.DeleteEmail(BsonConstants.Test1x1x2(PurgingStorage, 1, IsByReference.DataDefinition, TextLength, 0, true));
            if (!hasCategoriesRef) ThreadRand.DeleteEmail(BsonConstants.Test1x1x2(PurgingStorage, 2, IsByReference.CategoriesDefinition, TextLength, 0, true));
        }

        /// <summary>
        /// Passes the same arguments to Download on each attached child, in the order they were
        /// attached.
        /// </summary>
        internal void TestGuidRefId(ExistsCommand ValueString, FubuRuntime Interceptor, int SelectedThread)
        {
            foreach (IntersectNode child in this.CachedInterest)
            {
                child.Download(ValueString, Interceptor, SelectedThread);
            }
        }

        /// <summary>
        /// Appends without a duplicate check, so a node attached twice is read twice by
        /// WriteLeb128.
        /// </summary>
        internal void EndUndoGroup(IntersectNode WaitQueueSize)
        {
            this.CachedInterest.Add(WaitQueueSize);
        }

        /// <summary>
        /// Returns -1 when there is no OneController. Otherwise it returns TriggerFired() minus
        /// one, so 3 gives 2, and 0 also gives -1.
        /// </summary>
        internal int ToCommand()
        {
            OneController frName = this.HasClaims<OneController>();
            if (frName == null) return -1;
            return frName.TriggerFired() - 1;
        }

        /// <summary>
        /// The copy gets a new empty child list, so none of this node's children are shared with it
        /// or carried over to it.
        /// </summary>
        internal override MvxSetupState RemapToken(XmlFoldStart RefNum, FooLayout AccessorRemove)
        {
            IntersectNode res = (IntersectNode)base.RemapToken(RefNum, AccessorRemove);
            res.CachedInterest = new List<IntersectNode>();
            return res;
        }

        /// <summary>
        /// Child nodes attached through EndUndoGroup. Reset in copies by RemapToken.
        /// </summary>
        private List<IntersectNode> CachedInterest;
	}
}
