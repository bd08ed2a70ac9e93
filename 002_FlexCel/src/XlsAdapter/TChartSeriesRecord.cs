/*
 * Converts between a chart series record and the ChartSeries object model. RequestNull builds a
 * new record from a ChartSeries by adding link, series data and option child records and setting
 * the header fields. ReadIA64Image does the reverse: it walks the child records to fill
 * definitions, values, options and legend options, and hands per-series formatting to ResolveCast
 * and error bars to GetParser. Series records registered through GetTrigger while the file is read
 * are held in linkedSeries. GetParser reads error bar data from them, and DoSave writes them out.
 * PrepareCache rewrites an existing record's links from a ChartSeries before saving.
 */
using FlexCel.Core;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// The record data holds five fields at byte offsets 0, 2, 4, 6 and 8. They are read through
    /// GenericEnum and written through IsTable by the properties below.
    /// </summary>
    internal class TChartSeriesRecord: TChartDataRecord
    {
        /// <summary>
        /// Other series records attached with GetTrigger. GetParser scans them for error bars and
        /// DoSave writes them. Each instance starts with an empty list, and RenameProject gives a
        /// copy a new empty list as well.
        /// </summary>
        private List<TChartSeriesRecord> linkedSeries;

        /// <summary>
        /// Builds a complete record for a ChartSeries. It adds title, data and categories links
        /// plus the option records, then evaluates the category and value links to fill the type
        /// and count fields.
        /// </summary>
        static internal TChartSeriesRecord RequestNull(ExcelFile xls, ChartSeries series, int sheetIndex, TypeManager manager, bool recalculate, TWorkbookGlobals order)
        {
            // Twelve zeroed bytes give room for the five header fields, which are only set at the
            // end, after the links have been evaluated.
            TChartSeriesRecord res = new(4099, new byte[12], null);
            // StateUnfocused receives children right after this, so ValidateCache is called first,
            // the same way PrepareCache does when the list is null.
            res.ValidateCache(new NewFolding(manager));
            res.StateUnfocused.Teardown(new FormHelper(4147, ValidateResult.GetStringIndex<byte>(), null));
            // The second argument of IntSize picks the link kind that ReadIA64Image later matches
            // on SpanStack: 0 for title, 1 for data, 2 for categories.
            res.StateUnfocused.Teardown(TChartLinkRecord.IntSize(xls, 0, series.TitleDefinition, manager, 0, true));
            // The values and categories links are kept in locals because they are evaluated again
            // at the end to work out the counts and the category type.
            TChartLinkRecord valuesBridge = TChartLinkRecord.IntSize(xls, 1, series.DataDefinition, manager, 0, true);
            res.StateUnfocused.Teardown(valuesBridge);
            TChartLinkRecord categoriesBridge = TChartLinkRecord.IntSize(xls, 2, series.CategoriesDefinition, manager, 0, true);
            res.StateUnfocused.Teardown(categoriesBridge);
            // Eight bytes: a leading pair of 255 bytes, SeriesIndex written at offset 2 and
            // SeriesNumber at offset 4. ReadIA64Image takes these two values back from a 4102
            // record only when its ud9d5744b021f4bd9ae2f5425981eb99f value is -1.
            byte[] seriesData = new byte[] { 255, 255, 0, 0, 0, 0, 0, 0 };
            FlexCel.Core.ByteArrayConverter.SetUInt16(seriesData, 2, series.SeriesIndex);
            FlexCel.Core.ByteArrayConverter.SetUInt16(seriesData, 4, series.SeriesNumber);
            // This record and the FormHelper after it go into i0d08c72f9b794e85bc3ca20a2436f66a,
            // not into StateUnfocused.
            res.i0d08c72f9b794e85bc3ca20a2436f66a.Teardown(new UrlContext(4102, seriesData, null));
            res.i0d08c72f9b794e85bc3ca20a2436f66a.Teardown(new FormHelper(4147, ValidateResult.GetStringIndex<byte>(), null));
            // The two AllowRole 4148 records surround the optional 4165 record, so it is written
            // between them when present.
            res.StateUnfocused.Teardown(new AllowRole(4148, ValidateResult.GetStringIndex<byte>(), null));
            // The index is stored in two bytes, so only values from 1 to 65534 are written. A
            // value of 0 or 65535 leaves out the 4165 record altogether. ReadIA64Image reads the
            // value back with GetUInt16 at offset 0.
            if (series.ChartOptionsIndex > 0 && series.ChartOptionsIndex < ushort.MaxValue)
            {
                res.StateUnfocused.Teardown(new TChartDataRecord(4165, BitConverter.GetBytes((ushort)series.ChartOptionsIndex), null));
            }
            res.StateUnfocused.Teardown(new AllowRole(4148, ValidateResult.GetStringIndex<byte>(), null));
            // Both links are evaluated against i0d08c72f9b794e85bc3ca20a2436f66a with the flag set
            // to false. Only the length and element types of the results are used here.
            object[] esTables = categoriesBridge.TestAllNulls(categoriesBridge.KeyboardMap, xls, sheetIndex, res.i0d08c72f9b794e85bc3ca20a2436f66a, false, out _, recalculate);
            object[] valTable = valuesBridge.TestAllNulls(valuesBridge.KeyboardMap, xls, sheetIndex, res.i0d08c72f9b794e85bc3ca20a2436f66a, false, out _, recalculate);
            // The flag is true only when the categories array exists and every element is a
            // double. An empty array leaves it true because the loop never runs.
            bool o = esTables != null;
            if (esTables != null)
            {
                foreach (object e in esTables)
                {
                    if (e is not double)
                    {
                        o = false;
                        break;
                    }
                }
            }
            // For example, {1.0, 2.0} gives 1, {1.0, "a"} gives 3, and a null result gives 3.
            res.CategoriesType = o? 1 : 3;
            res.ValuesType = 1;

            // A null evaluation counts as zero items, so a link that fails to evaluate still
            // produces a record with valid fields.
            res.CategoriesCount = esTables == null ? 0 : esTables.Length;
            res.ValuesCount = valTable == null ? 0 : valTable.Length;
            // ValuesType and BubbleSizeType are always 1, whatever the data turns out to be.
            res.BubbleSizeType = 1;
            return res;
        }

        /// <summary>
        /// Creates an empty linkedSeries for every instance, so GetParser and DoSave can loop over
        /// it without null checks.
        /// </summary>
        internal TChartSeriesRecord(int tag, byte[] data, TContinueRecord next) : base(tag, data, next)
        {
            linkedSeries = new List<TChartSeriesRecord>();
        }

        internal int CategoriesType
        {
            get { return GenericEnum (0); }
            set { IsTable (0, value); }
        }

        internal int ValuesType
        {
            get { return GenericEnum (2); }
            set { IsTable (2, value); }
        }

        internal int CategoriesCount
        {
            get { return GenericEnum (4); }
            set { IsTable (4, value); }
        }

        internal int ValuesCount
        {
            get { return GenericEnum (6); }
            set { IsTable (6, value); }
        }

        internal int BubbleSizeType
        {
            get { return GenericEnum (8); }
            set { IsTable (8, value); }
        }

        /// <summary>
        /// Builds a plot area from the record that follows the SubBar child in source's list. It
        /// returns null when no SubBar is found, when SubBar is the last element, or when the next
        /// element is not an AllQualifier. For example, with 5 children and SubBar at index 4, the
        /// check 4 &gt;= 4 returns null.
        /// </summary>
        static internal TChartPlotArea Collect(ExcelFile f, Model9 source, TChartPlotAreaPosition position, bool automatic)
        {
            int borderIdx = source.TryInsertData<SubBar>();
            if (borderIdx < 0 || borderIdx >= source.i0d08c72f9b794e85bc3ca20a2436f66a.h3afd4e0c73584368a0ef42f3ce351f21 - 1) return null;
            if (source.i0d08c72f9b794e85bc3ca20a2436f66a[borderIdx + 1] is not AllQualifier border) return null;
            return new TChartPlotArea(border.SetMemberValue(f, false), position, !automatic);
        }

        /// <summary>
        /// Builds ChartSeriesOptions from the children of a 4102 record. A null record gives null.
        /// A record with no children gives options holding only its
        /// ud9d5744b021f4bd9ae2f5425981eb99f value. Later children can overwrite what earlier ones
        /// set.
        /// </summary>
        static internal ChartSeriesOptions ResolveCast(ExcelFile f, UrlContext source)
        {
            if (source == null) return null;
            ChartSeriesOptions options = new(source.ud9d5744b021f4bd9ae2f5425981eb99f, null, null, null, null, null, false);
            if (source.i0d08c72f9b794e85bc3ca20a2436f66a == null) return options;
            // Set by a 4198 image-data record and used by a later 4105 marker record. The image
            // record must come first for the marker to get a picture fill.
            TShapeOptionsRecord overrideLine = null;

            // The index starts at -1 and is increased at the top of the loop because the 4198 case
            // passes it by ref to ExecuteLine. That call can move it past records it consumes, and
            // the next pass resumes just after them.
            int iPen = -1;
            while (iPen + 1 < source.i0d08c72f9b794e85bc3ca20a2436f66a.h3afd4e0c73584368a0ef42f3ce351f21)
            {
                iPen++;

                if (source.i0d08c72f9b794e85bc3ca20a2436f66a[iPen] is not TXlsRecord rec) continue;
                switch (rec.OriginalAsset)
                {
                    case 4103: //line
                        {
                            TLineFormatRecord line = rec as TLineFormatRecord;
                            options.LineOptions = line.NotReachable();
                        }
                        break;

                    case 4106: //fill
                        {
                            AbstractParser fillParser = rec as AbstractParser;
                            // Bit 0x1 of the flags becomes the automatic-colors argument and bit
                            // 0x2 becomes the invert-negatives argument, matching the positional
                            // arguments used in the 2212 case. For example, flags 3 turn on both.
                            options.FillOptions = new ChartSeriesFillOptions(TChartRecord.PushEach(fillParser.xea34bb990b2346c4ae2a5a7908205498), fillParser.naea42aa0012a42728fb38aa7ae2091e2, (fillParser.q8e83037bafd743e3bb8498e5ca9a6efc & 0x1) != 0, (fillParser.q8e83037bafd743e3bb8498e5ca9a6efc & 0x2) != 0);
                        }
                        break;

                    case 2212: //linetable
                        {
                            TShapePropsStreamRecord setFormat = rec as TShapePropsStreamRecord;
                            // Only the SlotAttribute context applies to the series line and fill.
                            // The automatic fill flag is read only when fill options already
                            // exist, so the invert-negatives value can be carried into the rebuilt
                            // fill.
                            if (setFormat.VoidTest(f) == TSeriesPropsContext.SlotAttribute)
                            {
                                bool automaticFillColors = false;
                                bool invertNeg = false;
                                if (options.FillOptions != null)
                                {
                                    invertNeg = options.FillOptions.InvertNegativeValues;
                                    automaticFillColors = setFormat.InitializeTest(f);
                                    options.FillOptions.AutomaticColors = automaticFillColors;
                                }
                                bool automaticLineColors = setFormat.EnumConstant(f);
                                TLineStyle line = setFormat.EndExecute(f);
                                // When no line style is returned, a visible line with a null style
                                // and automatic colors is used instead.
                                if (line != null)
                                    options.LineOptions = new ChartSeriesLineOptions(new TShapeLine(!(line.Fill is TNoFill), line), automaticLineColors);
                                else
                                    options.LineOptions = new ChartSeriesLineOptions(new TShapeLine(true, null), true);

                                TFillStyle fill = setFormat.FindDetail(f);
                                // A picture fill is skipped here, so any fill set earlier stays in
                                // place. The second constructor argument is passed as null.
                                if (fill != null && fill is not TBlipFill)
                                {
                                    options.FillOptions = new ChartSeriesFillOptions(new TShapeFill(!(fill is TNoFill), fill), null, automaticFillColors, invertNeg);
                                }
                            }

                            // The ElementEnd context updates the marker, but only when a 4105
                            // marker record has already created MarkerOptions.
                            if (setFormat.VoidTest(f) == TSeriesPropsContext.ElementEnd && options.MarkerOptions != null)
                            {
                                options.MarkerOptions.AutomaticLineColors = setFormat.EnumConstant(f);
                                options.MarkerOptions.AutomaticFillColors = setFormat.InitializeTest(f);
                                setFormat.GetExecutor(options.MarkerOptions, f);
                            }

                            // XlsxMode is set for every 2212 record, whichever context it holds.
                            options.XlsxMode = true;
                        }
                        break;

                    case 4107: //pieFormat
                        {
                            SearchSym pw = rec as SearchSym;
                            options.PieOptions = new ChartSeriesPieOptions(pw.oa0a0fbd09c5d40d18796099e63591f7a);
                        }
                        break;

                    case 4105: //markerformat
                        {
                            TraceHelper remarker = rec as TraceHelper;

                            // Bit 0x20 of the flags replaces the line from Blacken with an
                            // invisible line. Bit 0x10 gives no fill, otherwise a solid fill of
                            // the stored color is used. Bit 0x01 drives the fourth, fifth and
                            // eighth arguments. For example, flags 0x31 give no line, no fill and
                            // all three of those arguments true.
                            options.MarkerOptions = new ChartSeriesMarkerOptions(
                                (remarker.ofa5b602a67c949daa55ab1a15a19b89d & 0x20) == 0 ? remarker.Blacken() : new ChartLineOptions(new TShapeLine(false, null)),
                                (remarker.ofa5b602a67c949daa55ab1a15a19b89d & 0x10) != 0 ? new TNoFill() : new TSolidFill((TDrawingColor)TChartRecord.PushEach(remarker.xf97fd86e5e6842e2ba7546483e692a6c)),
                                (TChartMarkerType)remarker.c79e904fda22c4cd4af5b80dac73e8e78,
                                (remarker.ofa5b602a67c949daa55ab1a15a19b89d & 0x01) != 0,
                                (remarker.ofa5b602a67c949daa55ab1a15a19b89d & 0x01) != 0,
                                remarker.r1f37d2fe69074353ade52b9540353ddb,
                                new TUISize(0, 0),
                                (remarker.ofa5b602a67c949daa55ab1a15a19b89d & 0x01) != 0);

                            // Without an earlier 4198 record, or without shape options, the marker
                            // keeps the options just built and the case ends.
                            if (overrideLine == null) break;
                            TShapeProperties props = new TShapeProperties();
                            props.ShapeOptions = overrideLine.TestQuartz640();
                            if (props.ShapeOptions == null) break;
                            TUIImageAttributes attr = null;
                            try
                            {
                                // Renders the picture fill into a stream. The image attributes it
                                // returns are disposed in the finally block even if building the
                                // blip throws.
                                using (MemoryStream image = props.PauseJob(f, TFillType.Picture, false, out attr, out double dx, out double dy))
                                {
                                    if (image != null)
                                    {
                                        options.MarkerOptions.Fill = new TBlipFill(0, true, new TBlip(TBlipCompression.None, image.ToArray(), null, "", overrideLine.GetLineNumber(), overrideLine.HttpImageShown.BuiltInLibs, overrideLine.HttpImageShown.StatsSelector, overrideLine.HttpImageShown.ChunkUpper), null, null);
                                        options.MarkerOptions.MarkerImageSize = new TUISize(dx, dy);
                                        options.MarkerOptions.AutomaticFillColors = false;

                                        // The picture always becomes the marker fill, but the
                                        // marker type switches to Image only when the fillType
                                        // option equals 3.
                                        if (props.ShapeOptions.RemoveFlag(TShapeOption.fillType, 0) == 3)
                                            options.MarkerOptions.MarkerType = TChartMarkerType.Image;
                                    }
                                }
                            }
                            finally
                            {
                                if (attr != null) attr.Dispose();
                            }
                        }
                        break;

                    case 4189: //show in legend
                        {
                            TSeriesFormatRecord miss = rec as TSeriesFormatRecord;
                            // Bits 0x1, 0x2 and 0x4 become the three boolean arguments, in that
                            // order.
                            options.MiscOptions = new ChartSeriesMiscOptions((miss.a07c7d3c7370b474c8e4cc8e44c5c8e42 & 0x1) != 0, (miss.a07c7d3c7370b474c8e4cc8e44c5c8e42 & 0x2) != 0, (miss.a07c7d3c7370b474c8e4cc8e44c5c8e42 & 0x4) != 0);
                        }
                        break;

                    case 4198: //image data for markers
                        {
                            if (rec is not PersonForJson blob) break;
                            // ExecuteLine receives the child list and iPen by reference, so the
                            // loop continues after whatever records it used. Its result is kept in
                            // overrideLine for a later marker record, and its fill replaces any
                            // fill options set so far.
                            overrideLine = blob.ExecuteLine(source.i0d08c72f9b794e85bc3ca20a2436f66a, ref iPen, null);

                            TShapeFill fill = overrideLine.RemoveFolder(f, true, true);
                            options.FillOptions = new ChartSeriesFillOptions(fill, null, false, false);
                        }
                        break;

                    case 2206:
                        GeoJsonPoint dlb = rec as GeoJsonPoint;
                        // Only changes the type of a marker that an earlier 4105 record created.
                        // Otherwise the record is ignored.
                        if (options.MarkerOptions != null)
                            options.MarkerOptions.MarkerType = dlb.TestBsonDouble(options.MarkerOptions.MarkerType);
                        break;
                }
            }
            return options;
        }


        /// <summary>
        /// Reads only the link whose SpanStack is 3, which no other method here handles. If several
        /// such links exist, the last one wins. A missing child list gives an empty result.
        /// </summary>
        internal ChartBubbleSeries CreateDeco(ExcelFile f, TCellList o, int si, bool readDefinitions, bool readValues, FermionTerm context, bool recalculate)
        {
            ChartBubbleSeries res = new();

            if (StateUnfocused == null) return res;
            for (int iNode = 0; iNode < StateUnfocused.h3afd4e0c73584368a0ef42f3ce351f21; iNode++)
            {
                if (StateUnfocused[iNode] is not TChartRecord node
                    || node.OriginalAsset != 4177) continue;
                if (node is not TChartLinkRecord bridge || bridge.SpanStack != 3) continue;
                if (readDefinitions)
                {
                    res.DataDefinition = bridge.GroupContains(o, context);
                }
                if (readValues)
                {
                    bool isB3d = false;
                    // The isB3d value is a throwaway local, so nothing from this call affects
                    // other reads.
                    res.DataValues = (object[])bridge.GetAddress(bridge.KeyboardMap, f, si, StateUnfocused, true, out _, false, ref isB3d, recalculate, out _, false);
                }
            }

            return res;
        }

        internal ChartSeries ReadIA64Image(ExcelFile xls, TCellList t, int si, bool readDefinitions, bool readValues, bool readOptions, double scale, FermionTerm ctx, bool recalculate)
        {
            ChartSeries res = new();
            if (StateUnfocused == null) return res;
            // isB3d is shared by reference across the data call and both category calls. The value
            // left by the data call is the starting value for the category calls.
            bool isB3d = true;
            for (int i = 0; i < StateUnfocused.h3afd4e0c73584368a0ef42f3ce351f21; i++)
            {
                if (StateUnfocused[i] is not TChartRecord node)
                    continue;
                switch (node.OriginalAsset)
                {
                    case 4177: //Bridges
                        {
                            if (node is not TChartLinkRecord bri) continue;
                            switch (bri.SpanStack)
                            {
                                case 0: //title
                                    {
                                        if (readDefinitions)
                                            res.TitleDefinition = bri.GroupContains(t, ctx);

                                        // Inside the switch, continue moves on to the next child
                                        // record, so the title text is left unset.
                                        if (!readValues) continue;

                                        // Each title value is formatted with its own format string
                                        // and the results are joined with single spaces. For
                                        // example, the values "North" and "East" produce "North
                                        // East".
                                        object[] titleValues = bri.TestAllNulls(bri.KeyboardMap, xls, si, StateUnfocused, true, out string[] titleFormats, recalculate);
                                        if (titleValues == null || titleValues.Length == 0) continue;

                                        StringBuilder sb = new();
                                        for (int j = 0; j < titleValues.Length; j++)
                                        {
                                            if (j > 0) sb.Append(' ');
                                            // The formats array may be null or shorter than the
                                            // values, so missing entries fall back to an empty
                                            // format.
                                            string titleFormat = titleFormats == null || j >= titleFormats.Length ? string.Empty : titleFormats[j];
                                            TUIColor color = TUIColor.Empty;
                                            sb.Append((string)TFlxNumberFormat.AliasedType(titleValues[j], titleFormat, ref color, xls, false, "#######"));
                                        }

                                        res.TitleValue = sb.ToString();
                                    }
                                    break;

                                case 1: //Data
                                    {
                                        if (readDefinitions)
                                        {
                                            res.DataDefinition = bri.GroupContains(t, ctx);
                                        }

                                        if (!readValues) continue;
                                        res.DataValues = (object[])bri.GetAddress(bri.KeyboardMap, xls, si, StateUnfocused, true, out string[] fmt, false, ref isB3d, recalculate, out bool hid, false);
                                        res.DataFormats = fmt;
                                        res.DataValuesHidden = hid;
                                    }
                                    break;

                                case 2: //cats
                                    {
                                        if (readDefinitions)
                                        {
                                            res.CategoriesDefinition = bri.GroupContains(t, ctx);
                                        }

                                        if (!readValues) continue;

                                        // Categories are read twice: once as a plain list and once
                                        // with the final flag set for the array form. The second
                                        // call updates isB3d, and that value is then used by
                                        // Rotl32 and by EqualKey (negated).
                                        res.CategoriesValues = (object[])bri.GetAddress(bri.KeyboardMap, xls, si, StateUnfocused, true, out string[] catFormats, true, ref isB3d, recalculate, out _, false);
                                        res.CategoriesFormats = catFormats;
                                        res.CategoriesValuesArray = TChartLinkRecord.Rotl32(isB3d, bri.GetAddress(bri.KeyboardMap, xls, si, StateUnfocused, true, out string[] caarrFormats, true, ref isB3d, recalculate, out _, true));
                                        res.CategoriesFormatsArray = TChartLinkRecord.EqualKey(!isB3d, res.CategoriesValuesArray, caarrFormats);
                                    }
                                    break;
                            }
                        }
                        break;

                    case 4165:
                        // Reads the two bytes that RequestNull and PrepareCache write at offset 0.
                        res.ChartOptionsIndex = FlexCel.Core.ByteArrayConverter.GetUInt16(node.RecordData, 0);
                        break;

                    case 4102:
                        {
                            UrlContext aa = node as UrlContext;
                            // Only a 4102 record whose value is -1 supplies the series index and
                            // number. With readOptions, each 4102 record adds one entry through
                            // ResolveCast either way.
                            if (aa.ud9d5744b021f4bd9ae2f5425981eb99f == -1)
                            {
                                res.SeriesIndex = aa.k31b98f1323ed433ca61e8a89bbc82cd8;
                                res.SeriesNumber = aa.v53a16123f26345d39eb5d6b9d5eb9cd9;
                            }

                            if (!readOptions) continue;
                            res.Options.Add(ResolveCast(xls, aa));
                        }
                        break;

                    case 4163: //DataLabel
                        TagReader ok = node as TagReader;
                        if (readOptions)
                            res.LegendOptions.Add(ok.vb6598513ccb6477ba2aa7ea94771beb5, ok.VersionHeader(xls, scale));
                        break;
                }
            }

            if (linkedSeries.Count > 0) //To accelerate reading, we keep track during reading of the series that might hold error bar values, but we must wait for the whole file to be parsed until we know if that is true.
                GetParser(res, t, ctx, xls, si);

            return res;
        }

        /// <summary>
        /// Builds error bars for the series from each linked series record. Children are scanned in
        /// order: a 4177 link supplies the custom expression and values, and a 4102 record supplies
        /// the line. Once a 4187 record is handled, the scan of that linked series stops, so only
        /// children before it are used. Expression, values and line start empty for each linked
        /// series.
        /// </summary>
        private void GetParser(ChartSeries series, TCellList t, FermionTerm ctx, ExcelFile f, int si)
        {
            for (int overIdx = 0; overIdx < linkedSeries.Count; overIdx++)
            {
                string exp = null;
                object[] exps = null;

                bool updated = false;
                ChartLineOptions line = null;
                for (int i = 0; i < linkedSeries[overIdx].i0d08c72f9b794e85bc3ca20a2436f66a.h3afd4e0c73584368a0ef42f3ce351f21; i++)
                {
                    if (linkedSeries[overIdx].i0d08c72f9b794e85bc3ca20a2436f66a[i] is not TChartRecord node) continue;
                    switch (node.OriginalAsset)
                    {
                        case 4177:
                            {
                                TChartLinkRecord found = (TChartLinkRecord)node;
                                // Only a link with KeyboardMap 2 carries custom error values.
                                if (found.KeyboardMap != 2) break;

                                exp = found.GroupContains(t, ctx);
                                if (exp == null) break;
                                // The values are evaluated against this record's StateUnfocused
                                // rather than the linked series' own list. When the expression is
                                // null, the values stay null.
                                exps = found.TestAllNulls(found.KeyboardMap, f, si, StateUnfocused, false, out _, false);
                            }
                            break;

                        case 4102:
                            {
                                TLineFormatRecord positiveLine = node.NamedRegister1<TLineFormatRecord>();
                                if (positiveLine != null)
                                {
                                    line = positiveLine.EmitOperator();
                                }

                                AbstractParser fillParser = node.NamedRegister1<AbstractParser>();
                                PersonForJson person = node.NamedRegister1<PersonForJson>();

                                // A shape-properties record in the SlotAttribute context overrides
                                // the line only when TableTraffic accepts the bytes Attach builds
                                // from the line format record.
                                foreach (TShapePropsStreamRecord set in ((UrlContext)node).SortDescending<TShapePropsStreamRecord>())
                                {
                                    if (set == null || set.VoidTest(f) != TSeriesPropsContext.SlotAttribute) continue;

                                    if (positiveLine != null && set.TableTraffic(Attach(positiveLine, fillParser, person)))
                                    {
                                        TLineStyle pb = set.EndExecute(f);
                                        if (pb != null) //NoLine is allowed.
                                            line = new ChartLineOptions(new TShapeLine(!(pb.Fill is TNoFill), pb));
                                    }
                                }
                            }
                            break;

                        case 4187: //ErrorBars
                            {
                                TErrorBarRecord er = (TErrorBarRecord)node;

                                // Starts from the bars already on the series for that direction.
                                // This lets a Plus record and a Minus record from two linked
                                // series combine into one set of bars.
                                TChartErrorBars bars = er.kff12acca60334904b525f533b8846ce3 == TChartErrorBarDirection.Horizontal ? series.HorizontalErrorBars : series.VerticalErrorBars;

                                TChartErrorBarBarType eType = EmptyIf(er, bars);
                                // Line options already on the existing bars take priority over the
                                // line taken from the 4102 record.
                                if (bars != null && bars.LineOptions != null) line = bars.LineOptions;

                                string qPlus = bars == null ? null : bars.CustomDefPlus;
                                string qMinus = bars == null ? null : bars.CustomDefMinus;
                                object[] qValPlus = bars == null ? null : bars.CustomValuesPlus;
                                object[] qValMinus = bars == null ? null : bars.CustomValuesMinus;

                                // A Plus record replaces only the plus definition and values, and
                                // a Minus record only the minus ones. Any other type keeps both.
                                // For example, a Plus link "A" followed by a Minus link "B" yields
                                // Both bars with plus A and minus B.
                                switch (er.yec35a2aca81c4a10a57badd615d8f519)
                                {
                                    case TChartErrorBarBarType.Plus:
                                        qPlus = exp;
                                        qValPlus = exps;
                                        break;

                                    case TChartErrorBarBarType.Minus:
                                        qMinus = exp;
                                        qValMinus = exps;
                                        break;
                                }

                                bars = new TChartErrorBars(er.kff12acca60334904b525f533b8846ce3, eType, er.rd5ae6687698a437e983617b16378881b, er.qf329d63dda774730bb05750bad613a03, er.vc39c8f32023646cbaf9dc758f5f9512e, line, qPlus, qValPlus, qMinus, qValMinus);
                                if (er.kff12acca60334904b525f533b8846ce3 == TChartErrorBarDirection.Horizontal)
                                    series.HorizontalErrorBars = bars;
                                else
                                    series.VerticalErrorBars = bars;

                                updated = true;    
                            }
                            break;
                    }

                    // Ends the scan of this linked series after its first error bar record.
                    if (updated) break;
                }
            }
        }

        /// <summary>
        /// Builds the byte form used to match a shape-properties record. Eight bytes come from the
        /// line format: a field at 0, a field at 1, a field plus one at 2, bit 0 of another field
        /// at 3, and a 32-bit value at 4. Nine more bytes from the fill record (two 32-bit values
        /// and a byte) are added only when a fill exists, its bit 0x1 is clear and there is no
        /// PersonForJson. That gives 17 bytes in total, otherwise 8.
        /// </summary>
        private static byte[] Attach(TLineFormatRecord l, AbstractParser f, PersonForJson p)
        {
            int otherSize = (f == null || (f.q8e83037bafd743e3bb8498e5ca9a6efc & 0x1) != 0 || p != null) ? 0 : 9;
            byte[] data = new byte[otherSize + 8];
            data[0] = (byte)l.jd659c3b4fc8e4d6ca3c50f18f4d90d4f;
            data[1] = (byte)(int)l.j04797b0f81a14df9a4d4017b0e8fb763;
            data[2] = (byte)(l.ze8ee59ecba124ccf86f931d825ad9a8a + 1);
            data[3] = (byte)(l.v6eff741db584493c984a0761c1105ab1 & 0x1);
            FlexCel.Core.ByteArrayConverter.SetUInt32(data, 4, l.sd0b611d6243a4278bfdd9b1f9bd50a05);
            if (otherSize == 9)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt32(data, 8, f.xea34bb990b2346c4ae2a5a7908205498);
                FlexCel.Core.ByteArrayConverter.SetUInt32(data, 12, f.n8b52d721a1c940cc94b31f7ec2cbca93);
                data[16] = (byte)f.naea42aa0012a42728fb38aa7ae2091e2;
            }

            return data;
        }

        /// <summary>
        /// Merges the bar type already on the series with the record's type. None takes the
        /// record's type, and Plus with Minus in either order becomes Both. Any other existing
        /// type, such as Both or a repeated Plus, is kept.
        /// </summary>
        private static TChartErrorBarBarType EmptyIf(TErrorBarRecord h, TChartErrorBars bars)
        {
            TChartErrorBarBarType bType = bars == null ? TChartErrorBarBarType.None : bars.BarType;
            switch (bType)
            {
                case TChartErrorBarBarType.None:
                    bType = h.yec35a2aca81c4a10a57badd615d8f519;
                    break;

                case TChartErrorBarBarType.Plus:
                    if (h.yec35a2aca81c4a10a57badd615d8f519 == TChartErrorBarBarType.Minus)
                        bType = TChartErrorBarBarType.Both;
                    break;

                case TChartErrorBarBarType.Minus:
                    if (h.yec35a2aca81c4a10a57badd615d8f519 == TChartErrorBarBarType.Plus)
                        bType = TChartErrorBarBarType.Both;
                    break;
            }
            return bType;
        }

        /// <summary>
        /// Updates the title, data and category links in place from the series definitions. It
        /// writes ChartOptionsIndex into an existing 4165 record without ever creating one. Links
        /// of any missing kind are then appended at the end of StateUnfocused. A link with
        /// SpanStack 3 is left untouched.
        /// </summary>
        internal void PrepareCache(ExcelFile c, ChartSeries s, TypeManager sc, TWorkbookGlobals sm)
        {
            if (StateUnfocused == null)
                ValidateCache(new NewFolding(sc));
            bool hasTitle = false;
            bool hasData = false;
            bool hasCats = false;

            for (int i = StateUnfocused.h3afd4e0c73584368a0ef42f3ce351f21 - 1; i >= 0; i--)
            {
                if (StateUnfocused[i] is not TChartRecord node) continue;
                switch (node.OriginalAsset)
                {
                    case 4177:
                        {
                            if (StateUnfocused[i] is not TChartLinkRecord bridge) continue;
                            switch (bridge.SpanStack)
                            {
                                case 0:
                                    bridge.IsEvaluator(c, s.TitleDefinition, sc, 0, true);
                                    hasTitle = true;
                                    break;

                                case 1:
                                    bridge.IsEvaluator(c, s.DataDefinition, sc, 0, true);
                                    hasData = true;
                                    break;

                                case 2:
                                    bridge.IsEvaluator(c, s.CategoriesDefinition, sc, 0, true);
                                    hasCats = true;
                                    break;
                            }
                        }
                        break;

                    case 4165:
                        FlexCel.Core.ByteArrayConverter.SetUInt16(node.RecordData, 0, s.ChartOptionsIndex);
                        break;
                }
            }

            if (!hasTitle)
                StateUnfocused.Teardown(TChartLinkRecord.IntSize(c, 0, s.TitleDefinition, sc, 0, true));
            if (!hasData)
                StateUnfocused.Teardown(TChartLinkRecord.IntSize(c, 1, s.DataDefinition, sc, 0, true));
            if (!hasCats)
                StateUnfocused.Teardown(TChartLinkRecord.IntSize(c, 2, s.CategoriesDefinition, sc, 0, true));
        }

        /// <summary>
        /// Writes only the linked series, in the order they were registered, each with the same
        /// index. The record itself is not written here.
        /// </summary>
        internal void DoSave(IXlsStreamWriter stream, TSaveData saveData, int index)
        {
            for (int i = 0; i < linkedSeries.Count; i++)
            {
                linkedSeries[i].SaveToStream(stream, saveData, index);
            }
        }

        /// <summary>
        /// Appends without checking for duplicates, so adding a record twice makes it processed by
        /// GetParser and saved by DoSave twice.
        /// </summary>
        internal void GetTrigger(TChartSeriesRecord series)
        {
            linkedSeries.Add(series);
        }

        /// <summary>
        /// Returns -1 when there is no TypeConvertKey child, otherwise MapField() minus one. For
        /// example, 1 gives 0, while 0 also gives -1 and cannot be told apart from a missing key.
        /// </summary>
        internal int TestInt32RefId()
        {
            TypeConvertKey key = NamedRegister1<TypeConvertKey>();
            if (key == null) return -1;
            return key.MapField() - 1;
        }

        /// <summary>
        /// The copy gets its own empty list, so it neither shares nor carries the original's linked
        /// series.
        /// </summary>
        internal override TBaseRecord RenameProject(TypeManager manager, TCopyContext generatedMembers)
        {
            TChartSeriesRecord res = (TChartSeriesRecord)base.RenameProject(manager, generatedMembers);
            res.linkedSeries = new List<TChartSeriesRecord>();
            return res;
        }
    }
}
