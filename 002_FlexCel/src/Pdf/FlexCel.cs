/*
 * Maps a UI font to one of four base font families and provides the structures used to lay out and
 * reshape glyph runs. QuartzServer picks the family from the font name and loads width and
 * optional kerning tables for that family and style. It then measures byte strings, splits them
 * into kerned runs (a DummyTypes list of Sequential entries) and writes its font dictionary.
 * JsonTokenType holds a glyph array with a movable cursor, and indexed accessors are relative to
 * that cursor. Its insert and merge methods rebuild the glyph array, and an optional parallel
 * UrlModel array, together.
 */
using System;

using System.Collections.Generic;



#pragma warning disable 1591



namespace FlexCel.Pdf

{

    #region QuartzServer

    /// <summary>
    /// Resolves the font to a family once, in the constructor; every metric and width query
    /// afterwards reads tables chosen by that family, and GetFieldSetter names it in a Type1 font
    /// dictionary.
    /// </summary>
    internal class QuartzServer :HomeInput

    {

        /// <summary>
        /// Family chosen in the constructor; its integer value indexes the four-entry static metric
        /// arrays, so it must stay below 4.
        /// </summary>
        private readonly HashSetHelper Adapters;

        

        /// <summary>
        /// Per-byte width table for this family and style, read by TestBadInsert and IsOverridden.
        /// </summary>
        private readonly int[] NotMapped1;

		/// <summary>
		/// Kerning pairs keyed by ArgumentHelper.Chained of two bytes; built only when
		/// CmdLineArgsVar is true and left null otherwise.
		/// </summary>
		[FlexCel.Core.Borrower] 

        private readonly OptionContext BtnDock;





        /// <summary>
        /// Per-family metrics, one entry per family in the order of the Adapters value; each metric
        /// getter below returns the entry for the chosen family.
        /// </summary>
        private static readonly int[] TryExpr = new int[] {683, 718, 693, 629};

        private static readonly int[] Shards = new int[] {217, 207, 216, 157};

        private static readonly int[] FILECHKSMS = new int[] {-100, -100, -100, -100};

        private static readonly int[] IdProperties = new int[] {50, 50, 50, 50};

        private static readonly int[] NullValue = new int[] {150, 150, 150, 150};



        public QuartzServer(FlexCel.Core.TUIFont aCanvas, int aId, bool aFlag, MvxStorePage iconName)

            :base(aCanvas, aId, aFlag, iconName)

        {

            // Spaces are stripped, case is folded and the name is wrapped in semicolons, so the
            // ordinal search cannot match a list entry that only contains the name; for example
            // 'Times New Roman' becomes ';TIMESNEWROMAN;'.
            string aFont = ";" + aCanvas.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";

            // Symbol is tested first, then serif, then fixed; a name found in none of the lists
            // falls back to the Helvetica family, so an unknown font still gets tables.
            if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(aFont, StringComparison.Ordinal) >= 0)

            {

                StateNormal = TPdfTokens.GetString(TPdfToken.PsSymbol);

                Adapters = HashSetHelper.PostValue;

            }

            else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(aFont, StringComparison.Ordinal) >= 0)

            {

                StateNormal = TPdfTokens.GetString(TPdfToken.PsTimes);

                Adapters = HashSetHelper.ResponseBytes;

            }

			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(aFont, StringComparison.Ordinal) >= 0)

            {

                StateNormal = TPdfTokens.GetString(TPdfToken.PsCourier);

                Adapters = HashSetHelper.NoneTask;

            }

            else

            {

                StateNormal = TPdfTokens.GetString(TPdfToken.PsHelvetica);

                Adapters = HashSetHelper.CodeRead;

            }



            // Widths are looked up from both the family and the style flags in TrueOrFalse.
            NotMapped1 = LinearDiamond.CreateModule(Adapters, TrueOrFalse);



            if (CmdLineArgsVar)

            {

                BtnDock = LinearDiamond.FindChain(Adapters, TrueOrFalse);

            }

        }



        protected override  FlexCel.Core.TUIFontStyle g49a3bcc7bf0543439275382810da5115 => FlexCel.Core.TUIFontStyle.Regular;



        /// <summary>
        /// Splits bytes start to start+length-1 into runs. With kerning, widths accumulate byte by
        /// byte, and a run is closed whenever the pair ending at the current byte has a kerning
        /// value, which becomes that run's extra advance. Example: three bytes kerned only between
        /// the first two give run [0,1) with width w0 plus the kern, then run [1,3) with width
        /// w1+w2.
        /// </summary>
        internal override DummyTypes GetErrmsg(TypeRefProps source, int start, int length, bool useKerning)

        {

            if (useKerning)

            {

                DummyTypes Dummy = new DummyTypes();

                

                // j is where the open run starts; tWidth is its width so far, not yet counting the
                // byte at i.
                int j = 0;

                double tWidth = 0;

                

                // Starts at 1 because each step adds the previous byte's width and checks the pair
                // (i-1, i); the last byte's width is added after the loop.
                for (int i = 1; i < length; i++)

                {

                    tWidth += ArgumentHelper.TestBadInsert(source.AllowContinue[start+i-1], NotMapped1);



                    // The key is built from the previous byte and the current one, so a hit means
                    // the kerning applies between them. The run closes just before index i.
                    uint k = ArgumentHelper.Chained(source.AllowContinue[start+i-1], source.AllowContinue[start+i]);

                    if (BtnDock.TryGetValue(k, out int nsb))

                    {

                        Dummy.RepeatPattern.Add(new Sequential(SparkleConfig.LoadCljScript(FlexCel.Core.Type1Point2.NextLeaf(source.AllowContinue, start + j, i - j)), 0, 0, tWidth, nsb, 0, 0));

                        // The next run begins at the second byte of the kerned pair, so the
                        // kerning sits between two runs.
                        j = i;

                        tWidth = 0;

                    }

                }



                // The final byte never gets its width inside the loop; with length 1 the result is
                // a single run holding just that width and no kerning.
                tWidth += ArgumentHelper.TestBadInsert(source.AllowContinue[start+length-1], NotMapped1);

                Dummy.RepeatPattern.Add(new Sequential(SparkleConfig.LoadCljScript(FlexCel.Core.Type1Point2.NextLeaf(source.AllowContinue, start + j, length - j)), 0, 0, tWidth, 0, 0, 0));

                

                return Dummy;

            }

            // The whole range becomes one run whose offset is the total width from ExecuteAsPost,
            // measured with kerning off as well.
            return new DummyTypes(SparkleConfig.LoadCljScript(FlexCel.Core.Type1Point2.NextLeaf(source.AllowContinue, start, length)), ExecuteAsPost(source, useKerning, start, length));

        }



        /// <summary>
        /// Builds the BaseFont name as a slash plus the family name plus a style suffix: the Times
        /// family takes Roman, Bold, Italic or BoldItalic, while other families take Bold, Oblique,
        /// BoldOblique or no suffix for regular.
        /// </summary>
        private string SetRhc()

        {

            string aBaseFontName = "/" + StateNormal;

			// The length passed is one more than the compared part, and each side is cut to its
			// own remaining characters, so a token longer or shorter than the name compares
			// unequal; this acts as an exact ordinal match.
			if (string.Compare(aBaseFontName, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, aBaseFontName.Length, StringComparison.Ordinal) == 0) //We are comparing without the slash.

            {

                if ((TrueOrFalse & FlexCel.Core.TUIFontStyle.Italic) != 0)

                {

                    if ((TrueOrFalse & FlexCel.Core.TUIFontStyle.Bold) != 0)

                        aBaseFontName += TPdfTokens.GetString(TPdfToken.PsBoldItalic);

                    else

                        aBaseFontName += TPdfTokens.GetString(TPdfToken.PsItalic);

                }

                else if ((TrueOrFalse & FlexCel.Core.TUIFontStyle.Bold) != 0)

                    aBaseFontName += TPdfTokens.GetString(TPdfToken.PsBold);

                else

                    aBaseFontName += TPdfTokens.GetString(TPdfToken.PsRoman);

            }

            else

            {

                if ((TrueOrFalse & FlexCel.Core.TUIFontStyle.Italic) != 0)

                {

                    if ((TrueOrFalse & FlexCel.Core.TUIFontStyle.Bold) != 0)

                        aBaseFontName += TPdfTokens.GetString(TPdfToken.PsBoldOblique);

                    else

                        aBaseFontName += TPdfTokens.GetString(TPdfToken.PsOblique);

                }

                else if ((TrueOrFalse & FlexCel.Core.TUIFontStyle.Bold) != 0)

                    aBaseFontName += TPdfTokens.GetString(TPdfToken.PsBold);

            }

            return aBaseFontName;

        }



        private static string SetItemsSource()

        {

            return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);

        }



        /// <summary>
        /// Returns this font when SortChildren accepts the state; otherwise asks Recall for the
        /// font at this level and repeats from level+1, yielding null once Recall returns null.
        /// </summary>
        public  override HomeInput DrawBorder(int state, int level)

        {

            if (FlexCel.Core.Type1Point2.SortChildren(state))

                return this;



            HomeInput l = Recall(level);

            return l?.DrawBorder(state, level + 1);

        }



        /// <summary>
        /// IsOverridden receives the byte codes widened to ints, the width table, the kerning map
        /// and a fresh bool array of the same length.
        /// </summary>
        public override double ExecuteAsPost(TypeRefProps source, bool useKerning, int start, int maxValuesInt)

        {

            byte[] b = FlexCel.Core.Type1Point2.NextLeaf(source.AllowContinue, start, maxValuesInt);

            int[] OrCharacter = new int[b.Length];

            bool[] DecimalReplace = new bool[b.Length];



            for (int i = 0; i < b.Length; i++)

                OrCharacter[i] = b[i];



            return ArgumentHelper.IsOverridden(OrCharacter, useKerning, NotMapped1, BtnDock, 1000, DecimalReplace);

        }



        public  override double ItemStar1()

        {

            return NullValue[(int)Adapters];

        }



        public override double TestDecode()

        {

            return TryExpr[(int)Adapters];

        }



        

        public  override double BalanceLeftDel()

        {

            return Shards[(int)Adapters];

        }



        public  override double AsJavaScript()

        {

            return FILECHKSMS[(int)Adapters];

        }



        public override double AddListener()

        {

            return IdProperties[(int)Adapters];

        }



        /// <summary>
        /// Returns zero for every family, as does FromDocument.
        /// </summary>
        public override double MakeLookupKey()

        {

            return 0.00;

        }



        public override double FromDocument()

        {

            return 0.00;

        }



        /// <summary>
        /// Every family is written with Subtype Type1 and the same encoding token; only BaseFont
        /// changes, by family and style through SetRhc. The four entries sit between GetTokenSecret
        /// and AddFieldLayout, with ErrorMessage4 before and SetUnchecked after, so new entries
        /// belong inside that span.
        /// </summary>
        public override void GetFieldSetter(SecondChrome output, PopType wess)

        {

            BodyExpr.ErrorMessage4(wess, output, Lighting);



            NLogApiMerger.GetTokenSecret(output);



            NLogApiMerger.HandleCreated(output, TPdfToken.TypeName, TPdfToken.FontName);

            NLogApiMerger.HandleCreated(output, TPdfToken.SubtypeName, TPdfToken.Type1Name);

            NLogApiMerger.Intercept(output, TPdfToken.BaseFontName, SetRhc());



            NLogApiMerger.Intercept(output, TPdfToken.EncodingName, SetItemsSource());

            NLogApiMerger.AddFieldLayout(output);

            BodyExpr.SetUnchecked(output);

        }

    }

    #endregion



    #region UrlModel

    /// <summary>
    /// Offset and character pair kept per glyph in JsonTokenType's optional parallel array.
    /// </summary>
    internal struct UrlModel

    {

        private readonly int DtoParent;

        public readonly ushort LeftPadding;



        public UrlModel(int offset, ushort character)

        {

            // Stored plus one so a default struct, as returned by ValueEquals for a missing entry
            // or left in unfilled slots, reads back as offset -1; UrlModel(0, c) reads back 0.
            DtoParent = offset + 1;

            LeftPadding = character;

        }



        public int f8789cf092db5415099b4afa9369eabbf => DtoParent - 1;



    }

    #endregion



    #region JsonTokenType

    /// <summary>
    /// Glyph buffer with a cursor, FNoDataAlign; index arguments are relative to it, so index 0 is
    /// the current glyph and negative values look back.
    /// </summary>
    internal class JsonTokenType

    {

        private int FNoDataAlign;

        private Sentiment140[] InMeasure;

        private readonly ParseException[] NLogTestUser;

        private readonly ParseException[] MaxGeneration;

        private StopOption[] FnDo3;

        private UrlModel[] Hseparator;

        /// <summary>
        /// Position the next step moves the cursor to; starts one ahead of cursor 0.
        /// </summary>
        private int IsPersistLogs = 1;



        public JsonTokenType(Sentiment140[] glyphs, ParseException[] firstParts, ParseException[] secondParts)

        {

            InMeasure = glyphs;

            NLogTestUser = firstParts;

            MaxGeneration = secondParts;

        }



        /// <summary>
        /// True while the cursor is before the end; PrepareMessage is the matching test against the
        /// start.
        /// </summary>
        public bool GetTextArea()

        {

            return FNoDataAlign < zbcde2645020b41618894783d7a3dbbb0;

        }



        public bool PrepareMessage()

        {

            return FNoDataAlign >= 0;

        }



        /// <summary>
        /// Forward step: the cursor takes the stored next position, which then grows by one. From
        /// the reset state (0, 1) the cursor goes 1, 2, 3, unless SetupFixture pushed the next
        /// position further.
        /// </summary>
        internal void Evaluate()

        {

            FNoDataAlign = IsPersistLogs;

            IsPersistLogs++;

        }



        /// <summary>
        /// Backward step paired with WpfDoEvents: with 5 glyphs that sets cursor 4 and next 3, and
        /// repeated calls then move the cursor to 3, 2, 1, 0 and -1, where PrepareMessage turns
        /// false.
        /// </summary>
        internal void OnLeave()

        {

            FNoDataAlign = IsPersistLogs;

            IsPersistLogs--;

        }



        internal void FromYaml()

        {

            FNoDataAlign = 0;

            IsPersistLogs = 1;

        }



        internal void WpfDoEvents()

        {

            FNoDataAlign = InMeasure.Length - 1;

            IsPersistLogs = FNoDataAlign - 1;

        }



        internal void TestQuartz558()

        {

            FNoDataAlign = InMeasure.Length;

        }



        /// <summary>
        /// Raises the next position to at least cursor+count, so a following forward step skips
        /// glyphs just inserted at the cursor; for example, cursor 2 with 3 new glyphs gives next
        /// 5. It never lowers it.
        /// </summary>
        internal void SetupFixture(int count)

        {

            int newEnd = FNoDataAlign + count;

            if (newEnd > IsPersistLogs)

                IsPersistLogs = newEnd;

        }



        public ParseException[] w3dd710be63a24680abc6a2c7e2ebfd9c => NLogTestUser;



        public ParseException[] c71a3c994780e4491be2ce632fa7a957a => MaxGeneration;





        /// <summary>
        /// With no array yet or an index out of range, this returns default: offset -1 and
        /// character 0.
        /// </summary>
        public UrlModel ValueEquals(int index)

        {

            if (Hseparator == null || index < 0 || FNoDataAlign + index >= Hseparator.Length)

                return default;



            return Hseparator[FNoDataAlign + index];

        }



        public int zbcde2645020b41618894783d7a3dbbb0 => InMeasure.Length;



        internal bool SetBreakpoint(int index)

        {

            int position = FNoDataAlign + index;

            return position < 0 || position >= zbcde2645020b41618894783d7a3dbbb0;

        }



        /// <summary>
        /// These accessors check no bounds; callers test SetBreakpoint first, or the array access
        /// throws.
        /// </summary>
        internal ushort AddBlockMap(int index)

        {

            return InMeasure[FNoDataAlign + index].LastPrepareId;

        }



        internal Input3 TypeDefField(int index)

        {

            return InMeasure[FNoDataAlign + index].MapCount;

        }



        internal void ParameterDesc(int index, ushort c)

        {

            InMeasure[FNoDataAlign + index].LastPrepareId = c;

        }



        /// <summary>
        /// Replaces the glyph at cursor+index with several glyphs. Example: 5 entries, position 2
        /// and 3 new glyphs give 7 entries, with 0–1 copied, 2–4 new and old 3–4 moved to 5–6.
        /// </summary>
        internal void CreateConsumer(int index, ushort[] glyphs)

        {

            SetupFixture(glyphs.Length);



            Sentiment140[] tib = new Sentiment140[InMeasure.Length + glyphs.Length - 1];

            System.Array.Copy(InMeasure, 0, tib, 0, FNoDataAlign + index);



            Sentiment140 gibVal = InMeasure[FNoDataAlign + index];

            // The old mapping is split one part per new glyph only when its count equals the
            // number of new glyphs; otherwise each new glyph gets mapping 0.
            bool sameCount = gibVal.MapCount.e69abb270202543f98e893afd56aa4453 == glyphs.Length;

            for (int i = 0; i < glyphs.Length; i++)

            {

                tib[FNoDataAlign + index + i] = sameCount ? new Sentiment140(glyphs[i], gibVal.MapCount.WrappingSearch(i)) : new Sentiment140(glyphs[i], 0);

            }

            System.Array.Copy(InMeasure, FNoDataAlign + index + 1, tib, FNoDataAlign + index + glyphs.Length, InMeasure.Length - (FNoDataAlign + index) - 1);



            InMeasure = tib;



            // Kept at the same length as the glyph array, with each new slot repeating the
            // replaced glyph's entry.
            if (Hseparator != null)

            {

                UrlModel[] lastKey = new UrlModel[Hseparator.Length + glyphs.Length - 1];

                System.Array.Copy(Hseparator, 0, lastKey, 0, FNoDataAlign + index);



                for (int i = 0; i < glyphs.Length; i++)

                {

                    lastKey[FNoDataAlign + index + i] = Hseparator[FNoDataAlign + index];

                }

                System.Array.Copy(Hseparator, FNoDataAlign + index + 1, lastKey, FNoDataAlign + index + glyphs.Length, Hseparator.Length - (FNoDataAlign + index) - 1);





                Hseparator = lastKey;

            }

        }



        /// <summary>
        /// Merges count entries starting at cursor+index into one glyph c. The first entry is
        /// always merged; of the rest, those HexToBytes rejects are merged and those it accepts are
        /// kept right after c. The new size only fits when glyphLen is one plus the number merged
        /// from the rest; in the else branch count must equal glyphLen.
        /// </summary>
        internal void GetRegisters(int index, int count, int glyphLen, ushort c, CrudReport syllableBoundaries, ushort nextchar)

        {

            Sentiment140[] tib = new Sentiment140[InMeasure.Length - glyphLen + 1];

            int pos = FNoDataAlign + index;

            System.Array.Copy(InMeasure, 0, tib, 0, pos);

            // ReadFooter combines the merged entries' mappings while the old array is still
            // intact.
            tib[pos] = new Sentiment140(c, ReadFooter(InMeasure, pos, count, syllableBoundaries, nextchar));



            int newSize = 1;

            int offset = 0;

            // Last merged character so far; AddAndWait records it with each kept entry.
            ushort lastc = InMeasure[pos].LastPrepareId;



            if (count > glyphLen)

            {

                for (int i = 1; i < count; i++)

                {

                    ushort newc = InMeasure[pos + i].LastPrepareId;



                    // offset counts entries merged since the first and is passed as the kept
                    // entry's UrlModel offset.
                    if (!syllableBoundaries.HexToBytes(newc, nextchar))

                    {

                        offset++;

                        lastc = newc;

                    }

                    else

                    {

                        tib[pos+newSize] = InMeasure[pos+i];



                        AddAndWait(count, glyphLen, syllableBoundaries, tib, pos, newSize, offset, lastc, newc);

                        newSize++;

                    }

                }



                if (Hseparator != null)

                    LoadConfig(pos, tib.Length, count, glyphLen);

            }

            else

            {

                // With nothing kept, only the glyph right after the merged run can get an entry,
                // at slot 1 after c with offset glyphLen-1; at the array's end there is none.
                if (pos + count < InMeasure.Length)

                {

                    ushort newc = InMeasure[pos + count].LastPrepareId;

                    AddAndWait(count, glyphLen, syllableBoundaries, tib, pos, 1, glyphLen - 1, lastc, newc);

                }



                if (Hseparator != null)

                    LoadConfig(pos, tib.Length, count, glyphLen);

            }



            System.Array.Copy(InMeasure, pos + count, tib, pos + newSize, InMeasure.Length - pos - count);



            InMeasure = tib;

        }



        /// <summary>
        /// Records a UrlModel at tib slot pos+i only when Uncache accepts newc, creating the
        /// parallel array at the new size on first use or resizing the existing one.
        /// </summary>
        private void AddAndWait(int count, int glyphLen, CrudReport syllableBoundaries, Sentiment140[] tib, int pos, int i, int j, ushort lastc, ushort newc)

        {

            if (syllableBoundaries.Uncache(newc))

            {

                if (Hseparator == null)

                    Hseparator = new UrlModel[tib.Length];

                else

                    LoadConfig(pos, tib.Length, count, glyphLen);



                Hseparator[pos + i] = new UrlModel(j, lastc);

            }

        }



        /// <summary>
        /// Returns at once when already at finalSize, so repeated calls during one merge resize
        /// only once. Entries before pos are kept, count and glyphLen fix where the tail is read
        /// and written, and uncopied slots stay default, reading back as offset -1.
        /// </summary>
        private void LoadConfig(int pos, int finalSize, int count, int glyphLen)

        {

            if (Hseparator.Length == finalSize)

                return;



            UrlModel[] lastKey = new UrlModel[finalSize];

            System.Array.Copy(Hseparator, 0, lastKey, 0, pos);



            int newEnd = count - glyphLen;

            if (newEnd < 0)

                newEnd = 0;



            int n = Hseparator.Length - (pos + count) - newEnd;



            if (n > 0)

                System.Array.Copy(Hseparator, pos + count + newEnd, lastKey, pos + glyphLen - count + newEnd, n);



            Hseparator = lastKey;

        }



        /// <summary>
        /// The first entry's FCompGenx becomes the head; the rest lists, for each merged entry in
        /// order, its FCompGenx (skipped for the first) then its DarkMagenta values. Example: two
        /// merged entries with count 1 and no DarkMagenta give rest = [second entry's FCompGenx].
        /// </summary>
        private static Input3 ReadFooter(Sentiment140[] output, int outputPos, int count, CrudReport lb, ushort nextchar)

        {

            int glyphsLen = 0;

            for (int i = 0; i < count; i++)

                if (!lb.HexToBytes(output[outputPos + i].LastPrepareId, nextchar))

                    glyphsLen += output[outputPos + i].MapCount.e69abb270202543f98e893afd56aa4453;



            int[] result = new int[glyphsLen - 1];



            int p = 0;

            for (int i = 0; i < count; i++)

                if (!lb.HexToBytes(output[outputPos + i].LastPrepareId, nextchar))

                {

                    if (i > 0)

                    {

                        result[p] = output[outputPos + i].MapCount.FCompGenx;

                        p++;

                    }



                    int[] xPos = output[outputPos + i].MapCount.DarkMagenta;

                    if (xPos != null)

                        for (int j = 0; j < xPos.Length; j++)

                        {

                            result[p] = xPos[j];

                            p++;

                        }

                }



            return new Input3(output[outputPos].MapCount.FCompGenx, result);

        }



        /// <summary>
        /// Allocates one StopOption per current glyph; this must run before ForAttributes or
        /// DeleteImpl, which index it relative to the cursor.
        /// </summary>
        internal void IoCConstruct()

        {

            FnDo3 = new StopOption[InMeasure.Length];

        }



        internal StopOption ForAttributes(int index)

        {

            return FnDo3[FNoDataAlign + index];

        }



        internal void DeleteImpl(int index, StopOption value)

        {

            FnDo3[FNoDataAlign + index] = value;

        }



        /// <summary>
        /// Walks back from the cursor past characters HexToBytes accepts, returning true with qwe
        /// set to the negative offset of the first rejected one, or false once the start is passed;
        /// if only the previous glyph is accepted, qwe ends at -2.
        /// </summary>
        public bool ReadModule(CrudReport boundaries, ushort char1, out int qwe)

        {

            qwe = 0;



            do

            {

                qwe--;

                if (SetBreakpoint(qwe))

                    return false;

            } while (boundaries.HexToBytes(AddBlockMap(qwe), char1));



            return true;

        }



        /// <summary>
        /// Forward counterpart of ReadModule: qwe ends positive, and false means the end was
        /// reached first.
        /// </summary>
        public bool InferType(CrudReport reportHashMap, ushort ch, out int qwe)

        {

            qwe = 0;

            do

            {

                qwe++;

                if (SetBreakpoint(qwe))

                    return false;

            } while (reportHashMap.HexToBytes(AddBlockMap(qwe), ch));



            return true;

        }

    }

    #endregion



    #region Sequential

    internal struct Sequential

    {

        public readonly byte[] CurrentTable;

        public readonly double HashCodeUpper ;

        public readonly double MinLine;

        public readonly double Event8;

        public readonly double LoggerCache;

        public readonly double TpType;

        public readonly double MaxDepthSet;



        /// <summary>
        /// Short form for a single unkerned run; the offset goes into Event8, the advance field.
        /// </summary>
        public Sequential(byte[] sparse, double offset)

        {

            CurrentTable = sparse;

            HashCodeUpper = 0;

            MinLine = 0;

            Event8 = offset;

            LoggerCache = 0;

            TpType = 0;

            MaxDepthSet = 0;

        }



        public Sequential(byte[] sparse, double x, double y, double dx, double dy, double phantomWidth, double phantomWidthPdf)

        {

            CurrentTable = sparse;

            HashCodeUpper = x;

            MinLine = y;

            Event8 = dx;

            LoggerCache = dy;

            TpType = phantomWidth;

            MaxDepthSet= phantomWidthPdf;

        }



        /// <summary>
        /// Total advance: the run's summed width plus the kerning value that GetErrmsg stores in
        /// LoggerCache.
        /// </summary>
        public double bae193bf240fa43df82c26ef42ad65c24 => Event8 + LoggerCache;



        public double x0ee5696ac7384f958085eda19c6fc75c => TpType + MaxDepthSet;

    }

    #endregion



    #region DummyTypes

    /// <summary>
    /// Runs in text order, as built by GetErrmsg.
    /// </summary>
    internal class DummyTypes

    {

        public readonly List<Sequential> RepeatPattern;



        public DummyTypes()

        {

            RepeatPattern = new List<Sequential>();

        }



        public DummyTypes(byte[] unicode, double xOffset)

        {

            RepeatPattern = new List<Sequential>(1);

            RepeatPattern.Add(new Sequential(unicode, xOffset));

        }

    }

    #endregion

}
