/*
 * Font classes for PDF output. Update writes a composite Type0 font with a CID descendant font,
 * widths and a ToUnicode stream; ManProcSymMips maps a font to one of four standard Type1 fonts
 * with built-in metrics. Both turn text into runs of DetachCommand, each holding encoded bytes
 * with offsets and widths, and both measure text through SetParent. For Update, each code written
 * by AddGlyph is also recorded in the ToUnicode map and the width table, so text must be encoded
 * before HandleAsync writes the font. MultipleDots allocates the object numbers that HandleAsync
 * refers to, so it must be called first. StoreRequest only holds three event handlers.
 */
using System;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Pdf {

    /// <summary>
    /// Composite font that writes 2-byte glyph codes. ToUnicodeMap and CharWidths collect each code
    /// written by AddGlyph, and the Id fields hold object numbers allocated once in MultipleDots.
    /// </summary>
    internal class Update : ObservedChange {
        private SeatUpdated ToUnicodeMap;
        private int FontDescriptorId;
        private int DescendantFontId;
        private int ToUnicodeId;
        private int ToUnicodeLengthId;
        /// <summary>
        /// FontFileId and FontFileLengthId are allocated only when SubsetFont is set; otherwise
        /// they stay 0 when passed to FindType.
        /// </summary>
        private int FontFileId;
        private int FontFileLengthId;
        private RealTimer CharWidths;
        private bool SubsetFont;

        public Update(TUIFont font, int fontId, TFontSubset fontSubset, bool embed, bool useKerning, ElementType elementType, TUIFontStyle fontStyle, ColorBgra color) : base(font, fontId, embed, useKerning, elementType, fontStyle, color) {
            CharWidths = new RealTimer();
            ToUnicodeMap = new SeatUpdated();
            // Only TFontSubset.Subset turns subsetting on; any other value leaves it off.
            SubsetFont = (fontSubset == TFontSubset.Subset);
        }

        private static string GetEncodingName() {
            return AfterPipeline.DeleteObject(TPdfToken.IdentityHName);

        }

        /// <summary>
        /// Writes the low 16 bits of value big-endian into data[position] and data[position+1]. For
        /// example, 0x1234 gives 0x12 then 0x34. Higher bits are dropped, and the array must have
        /// room for both bytes.
        /// </summary>
        internal static void AssertJObject(byte[] data, int position, int value) {
            data[position + 1] = (byte)(value);
            data[position] = (byte)(value >> 8);
        }

        internal override LineCurveTool UpdateOpacity(LogDelegate text, int start, int length, bool useKerning) {
            // Shaping is used only when the text carries features in CommandTexts and
            // SymReader.TestSatAndSun allows it; otherwise CreateSpecs builds the runs.
            if (text.CommandTexts == null || text.CommandTexts.Length == 0 || !SymReader.TestSatAndSun()) {
                return CreateSpecs(text, start, length, useKerning);
            }
            HoistedField[] chars = GetGlyphChars(text.SendingSpeed, start, length);

            return CreateShapedRuns(chars, text.CommandTexts, text.MetaData);
        }

        /// <summary>
        /// Shapes the glyphs and cuts them into runs. A new run starts where EnumAddition reports
        /// changed offsets, or where the previous glyph has Whatever set. Each run holds 2 bytes
        /// per glyph, the offsets of its first glyph, and the summed values of its glyphs.
        /// </summary>
        private LineCurveTool CreateShapedRuns(HoistedField[] chars, FileWrapper[] features, FileWrapper[] extraFeatures) {
            JsonSchemaNode code = CreateGlyphBuffer(chars, features, extraFeatures);
            code.RoundtripCode();

            PositionGlyphs(code);

            code.OnSend();

            // Two bytes per shaped glyph; runs are cut from this buffer by glyph index times 2.
            byte[] glyphs = new byte[code.IsSane * 2];
            int charsInsertedSoFar = 0;
            double lastMaxTop = 0;
            double lastMaxAscent = 0;

            double maxDescent = 0;
            double maxBottom = 0;
            double widthAdjustment = 0;
            LineCurveTool subRuns = new LineCurveTool();
            for (int i = 0; i < code.IsSane; i++) {
                ushort glyph = code.RedirectToUrl(i);
                // AddGlyph also records the code in ToUnicodeMap and CharWidths.
                AddGlyph(glyphs, i * 2, code.OnFailed(i), glyph);

                // At i = 0 a boundary only captures the first offsets, since there are no earlier
                // glyphs to flush.
                if (EnumAddition(code, i) || (i > 0 && code.TestWhereBIsB(i - 1).Whatever)) {
                    // Flushes glyphs charsInsertedSoFar to i-1. For example, charsInsertedSoFar 2
                    // and i 5 copy 6 bytes starting at byte 4.
                    if (charsInsertedSoFar < i) subRuns.NewPos.Add(new DetachCommand(GetCultureInfo.ReadAttribute(glyphs, false, charsInsertedSoFar * 2, (i - charsInsertedSoFar) * 2), lastMaxTop, lastMaxAscent, maxDescent, maxBottom, 0, widthAdjustment));

                    // Shaper values are scaled to 1000 per SymReader.Relatives. For example, 1024
                    // with Relatives 2048 gives 500.
                    lastMaxTop = code.TestWhereBIsB(i).EndColor * 1000.0 / SymReader.Relatives;
                    lastMaxAscent = code.TestWhereBIsB(i).Probing * 1000.0 / SymReader.Relatives;
                    // The sums restart with each run.
                    maxDescent = 0;
                    maxBottom = 0;
                    widthAdjustment = 0;

                    charsInsertedSoFar = i;
                }

                // maxDescent sums FindDraftOrder widths, while maxBottom and widthAdjustment sum
                // the shaper values Runtime and AbStreams. They fill the width, widthAdjustment
                // and advanceAdjustment slots of DetachCommand.
                maxDescent += SymReader.FindDraftOrder(glyph);
                maxBottom += code.TestWhereBIsB(i).Runtime * 1000.0 / SymReader.Relatives;
                widthAdjustment += code.TestWhereBIsB(i).AbStreams * 1000.0 / SymReader.Relatives;
            }

            // Flushes the last run. With no glyphs, IsSane is 0, nothing is added, and an empty
            // LineCurveTool is returned.
            if (charsInsertedSoFar < code.IsSane) {
                int lgi = code.IsSane;
                subRuns.NewPos.Add(new DetachCommand(GetCultureInfo.ReadAttribute(glyphs, false, charsInsertedSoFar * 2, (lgi - charsInsertedSoFar) * 2), lastMaxTop, lastMaxAscent, maxDescent, maxBottom, 0, widthAdjustment));
            }
            return subRuns;
        }

        /// <summary>
        /// Reports a run boundary. Glyph 0 uses its own KnownTypes flag; later glyphs compare
        /// EndColor and Probing, the two values stored as run offsets, with the previous glyph.
        /// </summary>
        public static bool EnumAddition(JsonSchemaNode code, int index) {
            InfoNode current = code.TestWhereBIsB(index);

            if (index == 0) return current.KnownTypes;

            InfoNode previous = code.TestWhereBIsB(index - 1);
            return current.EndColor != previous.EndColor || current.Probing != previous.Probing;
        }

        /// <summary>
        /// SymReader.GetDeepAlias runs before the buffer is built and ReadFixedArg after it.
        /// Callers then run RoundtripCode, PositionGlyphs and OnSend before reading glyphs.
        /// </summary>
        private JsonSchemaNode CreateGlyphBuffer(HoistedField[] chars, FileWrapper[] features, FileWrapper[] extraFeatures) {
            SymReader.GetDeepAlias();
            JsonSchemaNode code = new JsonSchemaNode(chars, features, extraFeatures);
            SymReader.ReadFixedArg(code);
            return code;
        }

        /// <summary>
        /// Encodes text from start for length chars into 2-byte codes without shaping. When
        /// Magazine.LoadFromJson is true at a position, two chars become one code. For example,
        /// length 3 with one such pair gives 4 bytes, so the 6-byte buffer is trimmed.
        /// </summary>
        protected override byte[] FindDetail(string text, int start, int length) {
            byte[] retval = new byte[2 * length];

            int currentSrc = start;
            int currentDest = 0;
            while (currentSrc < start + length) {
                if (Magazine.LoadFromJson(text, currentSrc)) {
                    int utf32 = Magazine.MakePlural(text, currentSrc);
                    int enc = SymReader.AsyncCall(utf32, true, NumFails, FailureMode);
                    AddGlyph(retval, currentDest, new DestItem(utf32), enc);
                    currentDest += 2;
                    currentSrc += 2;
                }
                else {
                    int enc = SymReader.AsyncCall(text[currentSrc], true, NumFails, FailureMode);
                    AddGlyph(retval, currentDest, new DestItem((int)text[currentSrc]), enc);
                    currentDest += 2;
                    currentSrc++;
                }
            }
            // Trims only when chars were merged; otherwise the buffer is exactly full.
            if (currentDest < retval.Length) Array.Resize(ref retval, currentDest);

            return retval;
        }

        /// <summary>
        /// The code written is ResourceXml.HashPublicKey of the glyph, not the glyph itself. The
        /// width stored under that code is the width of the glyph before this mapping.
        /// </summary>
        private void AddGlyph(byte[] data, int position, DestItem character, int glyph) {
            int newGlyph = ResourceXml.HashPublicKey(glyph, character);
            AssertJObject(data, position, newGlyph);
            ToUnicodeMap.NameChange(newGlyph, character);

            // The key is cut to 16 bits, the same width that AssertJObject writes.
            CharWidths.TestSaveC((ushort)newGlyph, SymReader.FindDraftOrder(glyph));
        }

        /// <summary>
        /// Same walk as FindDetail, but it emits one HoistedField per code instead of two bytes.
        /// The 2*length array is trimmed to the code count whenever length &gt; 0; for example, 3
        /// chars with no pairs leave 3 entries.
        /// </summary>
        private HoistedField[] GetGlyphChars(string text, int start, int length) {
            HoistedField[] retval = new HoistedField[2 * length];

            int currentSrc = start;
            int currentDest = 0;
            while (currentSrc < start + length) {
                if (Magazine.LoadFromJson(text, currentSrc)) {
                    int utf32N = Magazine.MakePlural(text, currentSrc);
                    int idx1 = SymReader.AsyncCall(utf32N, true, NumFails, FailureMode);
                    retval[currentDest] = new HoistedField((ushort)idx1, utf32N);
                    currentDest++;
                    currentSrc += 2;
                }
                else {
                    int idx1 = SymReader.AsyncCall(text[currentSrc], true, NumFails, FailureMode);
                    retval[currentDest] = new HoistedField((ushort)idx1, text[currentSrc]);
                    currentDest++;
                    currentSrc++;
                }
            }
            if (currentDest < retval.Length) Array.Resize(ref retval, currentDest);

            return retval;
        }

        private void PositionGlyphs(JsonSchemaNode code) {
            SymReader.IncludeTypes(code);
        }

        /// <summary>
        /// Returns the text width. The shaped path adds the shaper advances of every glyph,
        /// and LengthShouldBe then adds the glyph widths. In the shaped path hasNulls
        /// stays all false.
        /// </summary>
        public override double SetParent(LogDelegate text, bool useKerning, int start, int length) {
            // hasNulls has one slot per source char.
            bool[] hasNulls = new bool[length];
            int[] glyphs;
            double retval = 0;
            if (text.CommandTexts != null && text.CommandTexts.Length > 0 && SymReader.TestSatAndSun()) {
                int currentDest = 0;
                HoistedField[] tmp = new HoistedField[length];
                for (int i = 0; i < length; i++) {
                    // Positions where SetCultureInfo is true are left out of the shaping buffer,
                    // so tmp can end up shorter than length and is trimmed.
                    if (!Magazine.SetCultureInfo(text.SendingSpeed, i, start)) {
                        int utf32 = Magazine.MakePlural(text.SendingSpeed, start + i);
                        int idx1 = SymReader.AsyncCall(utf32, true, NumFails, FailureMode);
                        tmp[currentDest] = new HoistedField((ushort)idx1, utf32);
                        currentDest++;
                    }
                }
                if (currentDest < tmp.Length) Array.Resize(ref tmp, currentDest);
                JsonSchemaNode code = CreateGlyphBuffer(tmp, text.CommandTexts, text.MetaData);
                code.RoundtripCode();

                PositionGlyphs(code);

                code.OnSend();

                for (int i = 0; i < code.IsSane; i++)
                    retval += code.TestWhereBIsB(i).Runtime * 1000.0 / SymReader.Relatives;

                // Glyph ids come from the shaped buffer, so their count follows IsSane rather than
                // length.
                glyphs = new int[code.IsSane];
                for (int i = 0; i < glyphs.Length; i++)
                    glyphs[i] = code.RedirectToUrl(i);
            }
            else {
                glyphs = new int[length];
                for (int iGlyphPart = 0; iGlyphPart < length; iGlyphPart++) {
                    // Such positions get glyph 0 and a hasNulls flag, which keeps glyphs aligned
                    // with source positions.
                    if (Magazine.SetCultureInfo(text.SendingSpeed, start + iGlyphPart, 0)) {
                        hasNulls[iGlyphPart] = true;
                        glyphs[iGlyphPart] = 0;
                    }
                    else {
                        int utf32 = Magazine.MakePlural(text.SendingSpeed, start + iGlyphPart);
                        glyphs[iGlyphPart] = SymReader.AsyncCall(utf32, true, NumFails, FailureMode);
                    }
                }
            }

            return retval + SymReader.LengthShouldBe(glyphs, useKerning, hasNulls);
        }

        /// <summary>
        /// Runs base.MultipleDots first, then allocates the object numbers. The FontDescriptorId
        /// guard stops a second call from allocating again. HandleAsync uses these numbers, so this
        /// must run before it.
        /// </summary>
        public override void MultipleDots(ValueMapping stream, MetroImage xref) {
            base.MultipleDots(stream, xref);
            if (FontDescriptorId <= 0) {
                FontDescriptorId = xref.GetAccessors();
                DescendantFontId = xref.GetAccessors();
                ToUnicodeId = xref.GetAccessors();
                ToUnicodeLengthId = xref.GetAccessors();
                if (SubsetFont) {
                    FontFileId = xref.GetAccessors();
                    FontFileLengthId = xref.GetAccessors();
                }
            }
        }

        /// <summary>
        /// Writes the DW default width and the W array from the widths gathered in CharWidths by
        /// AddGlyph.
        /// </summary>
        private void WriteWidths(ValueMapping stream) {
            SetValueReport.GetSpanStack(stream, TPdfToken.DWName, CharWidths.IsNullableInt());
            SetValueReport.HasDefinition(stream, TPdfToken.WName, CharWidths.EveryNSessions());
        }

        /// <summary>
        /// Writes, in order, the Type0 font dictionary, the descendant CID font dictionary, the
        /// ToUnicode stream, and then FindType with the descriptor and font file numbers. The
        /// dictionaries refer to DescendantFontId, ToUnicodeId and FontDescriptorId, which
        /// MultipleDots must have set.
        /// </summary>
        public override void HandleAsync(ValueMapping stream, MetroImage xref) {
            QueryCommand.GetString(xref, stream, OauthVersion);
            SetValueReport.Display(stream);
            SetValueReport.KeepTemp(stream, TPdfToken.TypeName, TPdfToken.FontName);
            SetValueReport.KeepTemp(stream, TPdfToken.SubtypeName, TPdfToken.Type0Name);
            SetValueReport.HasDefinition(stream, TPdfToken.BaseFontName, ListAll(true, SubsetFont));
            SetValueReport.HasDefinition(stream, TPdfToken.EncodingName, GetEncodingName());
            SetValueReport.HasDefinition(stream, TPdfToken.DescendantFontsName, AfterPipeline.DeleteObject(TPdfToken.OpenArray) + QueryCommand.Intercept(DescendantFontId) + AfterPipeline.DeleteObject(TPdfToken.CloseArray));
            SetValueReport.HasDefinition(stream, TPdfToken.ToUnicodeName, QueryCommand.Intercept(ToUnicodeId));
            SetValueReport.FromEvent(stream);
            QueryCommand.GetUsername(stream);

            //Descendant Font
            QueryCommand.GetString(xref, stream, DescendantFontId);
            SetValueReport.Display(stream);
            SetValueReport.KeepTemp(stream, TPdfToken.TypeName, TPdfToken.FontName);

            // SchemaProvider selects CIDFontType2; otherwise CIDFontType0 is written.
            TPdfToken st = SchemaProvider ? TPdfToken.CidFontTypeName2 : TPdfToken.CidFontTypeName0;
            SetValueReport.KeepTemp(stream, TPdfToken.SubtypeName, st);

            SetValueReport.HasDefinition(stream, TPdfToken.BaseFontName, ListAll(true, SubsetFont));
            DataElement.IsRunningOnMac(stream, AfterPipeline.DeleteObject(TPdfToken.CIDSystemInfo));
            DataElement.IsRunningOnMac(stream, AfterPipeline.DeleteObject(TPdfToken.CIDToGIDMap));
            WriteWidths(stream);

            SetValueReport.HasDefinition(stream, TPdfToken.FontDescriptorName, QueryCommand.Intercept(FontDescriptorId));
            SetValueReport.FromEvent(stream);
            QueryCommand.GetUsername(stream);

            stream.GetBindings(xref);
            WriteToUnicode(stream, xref);
            FindType(stream, FontDescriptorId, FontFileId, FontFileLengthId, xref, true, SubsetFont);
        }

        /// <summary>
        /// Writes the ToUnicode stream, then its length as a separate object under
        /// ToUnicodeLengthId, because the length is known only after the data is written.
        /// </summary>
        private void WriteToUnicode(ValueMapping stream, MetroImage xref) {
            QueryCommand.GetString(xref, stream, ToUnicodeId);

            // Takes ToUnicodeLengthId, the object number that later holds the measured length.
            ViewModel4.CreateListener(stream, ToUnicodeLengthId, VerboseLogging);

            long p = stream.SegmentsCount;
            bool mod = stream.Hidden;
            try {
                // Hidden is set to VerboseLogging only while the data is written and is restored
                // in finally, so an exception does not leave the stream changed.
                stream.Hidden = VerboseLogging;
                WriteToUnicodeData(stream);
            }
            finally {
                stream.Hidden = mod;
            }

            // p2 - p is the count measured over the data alone. For example, 100 before and 340
            // after gives 240.
            long p2 = stream.SegmentsCount;

            ViewModel4.GetILProcessor(stream);
            QueryCommand.GetUsername(stream);

            QueryCommand.GetString(xref, stream, ToUnicodeLengthId);
            // Invariant culture keeps the number free of culture-specific digits or separators.
            DataElement.IsRunningOnMac(stream, (p2 - p).ToString(CultureInfo.InvariantCulture));
            QueryCommand.GetUsername(stream);

        }

        private void WriteToUnicodeData(ValueMapping stream) {
            // Carriage returns are stripped from the template text, so no \r reaches the stream.
            string d1 = AfterPipeline.DeleteObject(TPdfToken.ToUnicodeData).Replace("\r", "");
            DataElement.IsRunningOnMac(stream, d1);

            // When ResourceXml.PreMaster is set, its Namespaces map is written instead of the map
            // filled by AddGlyph.
            if (ResourceXml.PreMaster == null)
                DataElement.IsRunningOnMac(stream, ToUnicodeMap.Compute());
            else
                DataElement.IsRunningOnMac(stream, ResourceXml.PreMaster.Namespaces.Compute());

            d1 = AfterPipeline.DeleteObject(TPdfToken.ToUnicodeData2).Replace("\r", "");
            DataElement.IsRunningOnMac(stream, d1);
        }

        /// <summary>
        /// Builds a bit mask with the first PreMaster.Upsert bits set, high bit first. For Upsert
        /// 10 there are 2 bytes: 0xFF, then right = 2, so 0xFF &lt;&lt; 6 cast to byte gives 0xC0.
        /// Upsert 8 gives one 0xFF byte, and Upsert 0 gives one zero byte. ResourceXml.PreMaster
        /// must not be null.
        /// </summary>
        public override byte[] GetInt32() {
            byte[] retval = new byte[(ResourceXml.PreMaster.Upsert - 1) / 8 + 1];
            for (int i = 0; i < retval.Length - 1; i++) {
                retval[i] = 0xFF;
            }
            int right = ((ResourceXml.PreMaster.Upsert - 1) % 8) + 1;
            retval[retval.Length - 1] = (byte)(0xFF << (8 - right));
            return retval;
        }
    }

    /// <summary>
    /// Font mapped to one of four standard Type1 fonts. StandardFont selects both the PostScript
    /// name and the entry used in each metric table below.
    /// </summary>
    internal class ManProcSymMips : CodeWScope {
        private BsonMemberMap StandardFont;
        private int[] CharWidths;
        private SuperClass KerningPairs;
        /// <summary>
        /// Each table has four entries indexed by (int)StandardFont, so the BsonMemberMap values
        /// used must be 0 to 3.
        /// </summary>
        private static readonly int[] LineGaps = new int[] { 150, 150, 150, 150 };
        private static readonly int[] Ascents = new int[] { 683, 718, 693, 629 };
        private static readonly int[] Descents = new int[] { 217, 207, 216, 157 };
        private static readonly int[] UnderlinePositions = new int[] { -100, -100, -100, -100 };
        private static readonly int[] UnderlineThicknesses = new int[] { 50, 50, 50, 50 };

        public ManProcSymMips(TUIFont font, int fontId, bool useKerning, ColorBgra color) : base(font, fontId, useKerning, color) {
            // Spaces are removed and the name is upper-cased and wrapped in semicolons, so a match
            // needs semicolons on both sides in the list text. For example, "Times New Roman"
            // becomes ";TIMESNEWROMAN;".
            string formatted = ";" + font.Name.Replace(" ", "").ToUpperInvariant() + ";";
            // Lists are checked in order: symbol, serif, then fixed. A name in none of them falls
            // back to PsHelvetica.
            if (AfterPipeline.DeleteObject(TPdfToken.StSymbolFonts).IndexOf(formatted, StringComparison.Ordinal) >= 0) {
                Defined = AfterPipeline.DeleteObject(TPdfToken.PsSymbol);
                StandardFont = BsonMemberMap.LengthLimit;
            } else if (AfterPipeline.DeleteObject(TPdfToken.StSerifFonts).IndexOf(formatted, StringComparison.Ordinal) >= 0) {
                Defined = AfterPipeline.DeleteObject(TPdfToken.PsTimes);
                StandardFont = BsonMemberMap.ChildModels;
            } else if (AfterPipeline.DeleteObject(TPdfToken.StFixedFonts).IndexOf(formatted, StringComparison.Ordinal) >= 0) {
                Defined = AfterPipeline.DeleteObject(TPdfToken.PsCourier);
                StandardFont = BsonMemberMap.EnvPrefix;
            } else {
                Defined = AfterPipeline.DeleteObject(TPdfToken.PsHelvetica);
                StandardFont = BsonMemberMap.ResultSegment;
            }

            // KerningPairs is loaded only when base.AutoHide is true; otherwise it stays null.
            CharWidths = Disable.GetLogger(StandardFont, base.LastRealChar);
            if (!base.AutoHide) return;
            KerningPairs = Disable.LoadInputFile(StandardFont, base.LastRealChar);
        }

        /// <summary>
        /// With kerning, a run is cut before each char whose pair with the previous char has an
        /// adjustment. For "AVX" with a pair only for AV, this gives run "A" with width w(A) and
        /// the adjustment, then run "VX" with w(V)+w(X) and no adjustment.
        /// </summary>
        internal override LineCurveTool UpdateOpacity(LogDelegate text, int start, int length, bool useKerning) {
            if (useKerning) {
                LineCurveTool subRuns = new LineCurveTool();
                int charsInsertedSoFar = 0;
                double width = 0;

                for (int i = 1; i < length; i++) {
                    width += FakeActions.IsPluginLoaded(text.SendingSpeed[start + i - 1], CharWidths);

                    uint pair = FakeActions.BuildArc(text.SendingSpeed[start + i - 1], text.SendingSpeed[start + i]);
                    if (KerningPairs.TryGetValue(pair, out int adjustment)) {
                        subRuns.NewPos.Add(new DetachCommand(GetCultureInfo.PublishToAll(Magazine.AsSource(text.SendingSpeed, start + charsInsertedSoFar, i - charsInsertedSoFar)), 0, 0, width, adjustment, 0, 0));
                        charsInsertedSoFar = i;
                        width = 0;
                    }
                }
                // The loop adds widths only for chars before the last one, so the last char's
                // width is added here.
                width += FakeActions.IsPluginLoaded(text.SendingSpeed[start + length - 1], CharWidths);

                subRuns.NewPos.Add(new DetachCommand(GetCultureInfo.PublishToAll(Magazine.AsSource(text.SendingSpeed, start + charsInsertedSoFar, length - charsInsertedSoFar)), 0, 0, width, 0, 0, 0));
                return subRuns;
            }

            return new LineCurveTool(GetCultureInfo.PublishToAll(Magazine.AsSource(text.SendingSpeed, start, length)));
        }

        private string GetBaseFontName() {
            string name = "/" + Defined;
            // Comparison starts at index 1 to skip the leading slash.
            if (String.Compare(name, 1, AfterPipeline.DeleteObject(TPdfToken.PsTimes), 0, name.Length, StringComparison.CurrentCulture) == 0) {
                // Times gets the Roman suffix when it is neither bold nor italic; other fonts get
                // no suffix in that case.
                if ((base.LastRealChar & TUIFontStyle.Italic) != 0) {
                    if ((base.LastRealChar & TUIFontStyle.Bold) != 0)
                        name += AfterPipeline.DeleteObject(TPdfToken.PsBoldItalic);
                    else
                        name += AfterPipeline.DeleteObject(TPdfToken.PsItalic);
                }
                else if ((base.LastRealChar & TUIFontStyle.Bold) != 0)
                    name += AfterPipeline.DeleteObject(TPdfToken.PsBold);
                else
                    name += AfterPipeline.DeleteObject(TPdfToken.PsRoman);
            }
            else {
                if ((base.LastRealChar & TUIFontStyle.Italic) != 0) {
                    if ((base.LastRealChar & TUIFontStyle.Bold) != 0)
                        name += AfterPipeline.DeleteObject(TPdfToken.PsBoldOblique);
                    else
                        name += AfterPipeline.DeleteObject(TPdfToken.PsOblique);

                }
                else if ((base.LastRealChar & TUIFontStyle.Bold) != 0)
                    name += AfterPipeline.DeleteObject(TPdfToken.PsBold);

            }
            return name;
        }

        private static string GetEncodingName() {
            return AfterPipeline.DeleteObject(TPdfToken.WinAnsiEncodingName);
        }

        /// <summary>
        /// Returns this font when Magazine.Initialise accepts the char. Otherwise it asks the
        /// fallback at fallbackLevel, which continues at the next level; a null fallback ends the
        /// chain.
        /// </summary>
        public override CodeWScope BuildTextMap(int charCode, int fallbackLevel) {
            if (Magazine.Initialise(charCode)) return this;
            CodeWScope font = TryGetValue(fallbackLevel);
            if (font != null)
                return font.BuildTextMap(charCode, fallbackLevel + 1);
            return null;
        }

        /// <summary>
        /// Widens each byte from Magazine.AsSource to an int and passes an all-false flag array,
        /// with 1000 as the unit value.
        /// </summary>
        public override double SetParent(LogDelegate text, bool useKerning, int start, int length) {
            byte[] subArr = Magazine.AsSource(text.SendingSpeed, start, length);
            int[] pointSize = new int[subArr.Length];
            bool[] abStreams = new bool[subArr.Length];
            for (int i = 0; i < subArr.Length; i++) {
                pointSize[i] = subArr[i];
            }
            return FakeActions.ReadBlobIndex(pointSize, useKerning, CharWidths, KerningPairs, 1000, abStreams);
        }

        /// <summary>
        /// These metric getters read the tables above by StandardFont; the last two always return
        /// 0.
        /// </summary>
        public override double AssertName() {
            return LineGaps[(int)StandardFont];
        }
        public override double DockTarget() {
            return Ascents[(int)StandardFont];
        }
        public override double GetListRoot() {
            return Descents[(int)StandardFont];
        }
        public override double TraceData() {
            return UnderlinePositions[(int)StandardFont];
        }
        public override double Logout() {
            return UnderlineThicknesses[(int)StandardFont];
        }
        public override double TestDistinctS() {
            return 0;
        }
        public override double GenTypedArgs() {
            return 0;
        }

        /// <summary>
        /// Writes only Type, Subtype Type1, BaseFont and Encoding; no widths or descriptor are
        /// written here.
        /// </summary>
        public override void HandleAsync(ValueMapping stream, MetroImage xref) {
            QueryCommand.GetString(xref, stream, base.OauthVersion);
            SetValueReport.Display(stream);
            SetValueReport.KeepTemp(stream, TPdfToken.TypeName, TPdfToken.FontName);
            SetValueReport.KeepTemp(stream, TPdfToken.SubtypeName, TPdfToken.Type1Name);
            SetValueReport.HasDefinition(stream, TPdfToken.BaseFontName, GetBaseFontName());
            SetValueReport.HasDefinition(stream, TPdfToken.EncodingName, GetEncodingName());
            SetValueReport.FromEvent(stream);
            QueryCommand.GetUsername(stream);
        }
    }

    /// <summary>
    /// One run of encoded text. General holds its bytes, Writes and BaseClassMap the x and y
    /// offsets, and the other fields the width and advance values with their adjustments.
    /// </summary>
    internal struct DetachCommand {

        public readonly byte[] General;
        public readonly double Writes;
        public readonly double BaseClassMap;
        public readonly double FrameFunc;
        public readonly double MyType;
        public readonly double LengthRequired;
        public readonly double Negative;
        /// <summary>
        /// Plain run with every offset and width zero.
        /// </summary>
        public DetachCommand(byte[] data) {
            General = data;
            Writes = 0;
            BaseClassMap = 0;
            FrameFunc = 0;
            MyType = 0;
            LengthRequired = 0;
            Negative = 0;
        }
        public DetachCommand(byte[] data, double xOffset, double yOffset, double width, double widthAdjustment, double advance, double advanceAdjustment) {
            General = data;
            Writes = xOffset;
            BaseClassMap = yOffset;
            FrameFunc = width;
            MyType = widthAdjustment;
            LengthRequired = advance;
            Negative = advanceAdjustment;
        }
        /// <summary>
        /// Width plus its adjustment; RequestUri does the same for the advance.
        /// </summary>
        public double ColumnTemplate { get { return FrameFunc + MyType; } }
        public double RequestUri { get { return LengthRequired + Negative; } }
    }

    /// <summary>
    /// Holds three font event handlers, all null until set.
    /// </summary>
    internal class StoreRequest {
        internal GetFontDataEventHandler Event4;

        internal GetFontFolderEventHandler Schemas;

        internal FontEmbedEventHandler PartitionState;

        internal StoreRequest() {
            Event4 = null;
            Schemas = null;
            PartitionState = null;
        }
    }
}
