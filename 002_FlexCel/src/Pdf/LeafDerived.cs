/*
 * Holds the metrics and PDF writing shared by fonts backed by a TTrueTypeReader, taken as
 * Serializer from the AjaxError font data. Metric getters rescale font units to a 1000-unit em.
 * Resize writes the font descriptor, the font-file reference and, for embedded subsets, the CIDSet
 * through Variable. FindSeatType splits text into kerned runs, using the subclass's ClearPageImpl
 * for the byte encoding. BeforeAfter walks the fallback chain to find a font that has a given
 * character.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
    /// <summary>
    /// A borrower of common data between Truetype and Type1 fonts.
    /// </summary>
    internal abstract class LeafDerived : OptionsRoute
    {
        [Borrower]
        protected TTrueTypeReader Serializer;
        [Borrower]
        protected HashSet<int> StreamMetadata;
        [Borrower]
        protected AjaxError TabPage1;
        protected bool TokenizeOnly;
        protected TUIFontStyle Repeat;

        public abstract byte[] ClickHandler();

        /// <summary>
        /// Serializer, StreamMetadata and BorderColour all come from the same font data as
        /// TabPage1.
        /// </summary>
        protected LeafDerived(TUIFont UriToNameData, int BusinessPhones, bool NewScreenshot, bool ShowSelection, AjaxError Append, 
            TUIFontStyle LabelWidth, ContextStrings Endpoints)
            : base(UriToNameData, BusinessPhones, ShowSelection, Endpoints)
        {
            TokenizeOnly = NewScreenshot;
            TabPage1 = Append;
            Serializer = Append.Barrier;
            StreamMetadata = Append.StopTime;
            BorderColour = Append.CanBeReused;
            Repeat = LabelWidth;
        }

        protected override TUIFontStyle HeaderText { get { return Repeat; } }


        public bool StartLine { get { return Serializer != null && Serializer.HasCffTable; } }

        public bool InputProperty{ get { return Serializer != null && Serializer.HasGlyfTable; }}



        /// <summary>
        /// Builds the PDF name: a slash, a style prefix only when both flags are set, then
        /// Serializer.PostScriptName passed through HttpHelpers.IsUriAllowable.
        /// </summary>
        protected string TokenizeNumber(bool MetaInfo, bool NonceStrength)
        {
            string PatternEntryType = "/";

            if (NonceStrength && MetaInfo)
            {
                PatternEntryType += WriteElements();
            }

            PatternEntryType += HttpHelpers.IsUriAllowable(Serializer.PostScriptName);

            return PatternEntryType;
        }


        /// <summary>
        /// Chooses one of four fixed prefixes from the bold and italic bits of Repeat, so different
        /// styles of one subset font get distinct names.
        /// </summary>
        private string WriteElements()
        {
            if ((Repeat & TUIFontStyle.Italic) != 0)
            {
                if ((Repeat & TUIFontStyle.Bold) != 0)
                {
                    return "ABGVBI+";
                }
                return "ABGVAI+";
            }
            else
            {
                if ((Repeat & TUIFontStyle.Bold) != 0)
                {
                    return "ABGVAB+";
                }

                return "ABGVAA+";
            }
        }

        /// <summary>
        /// Each metric divides font units by UnitsPerEm and multiplies by 1000, so a LineGap of 184
        /// with UnitsPerEm 2048 gives about 89.84.
        /// </summary>
        public override double PersistChanges()
        {
            return Serializer.LineGap * 1000.0 / Serializer.UnitsPerEm;
        }

        public override double UpdateSize()
        {
            return Serializer.Ascent * 1000.0 / Serializer.UnitsPerEm;
        }

        public override double GetIndentLevel()
        {
            return Serializer.Descent * 1000.0 / Serializer.UnitsPerEm;
        }

        public override double ChangeUserId()
        {
            return Serializer.UnderlinePosition * 1000.0 / Serializer.UnitsPerEm;
        }


        public override double TestCompareTo()
        {
            return Serializer.UnderlineThickness * 1000.0 / Serializer.UnitsPerEm;
        }

        public override double GetReason()
        {
            return Serializer.StrikeoutPosition * 1000.0 / Serializer.UnitsPerEm;
        }

        public override double Exactly()
        {
            return Serializer.StrikeoutSize * 1000.0 / Serializer.UnitsPerEm;
        }

        /// <summary>
        /// Writes the font descriptor as object IsEndTag. ServiceManager and IsRunningDebug are the
        /// CIDSet and length object numbers, used only when Partitions (embed) and RequestedBy
        /// (subset) both hold.
        /// </summary>
        protected void Resize(PortFinder HeaderView, int IsEndTag, int ServiceManager, int IsRunningDebug, SimpleMessage MapFunction,
            bool Partitions, bool RequestedBy)
        {
            // Throws before anything is written unless the font has a CFF or glyf table.
            if (!StartLine && !InputProperty) PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, Languages);
            ZoomTool.CreateAsync(MapFunction, HeaderView, IsEndTag);
            CaseStatement.ResumeJob(HeaderView);
            CaseStatement.JsonInput3(HeaderView, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
            CaseStatement.EnumTest(HeaderView, TPdfToken.FontNameName, TokenizeNumber(Partitions, RequestedBy));
            string bbox = TPdfTokens.GetString(TPdfToken.OpenArray) + Serializer.BoundingBox.OnKeyDown(Serializer.UnitsPerEm) + TPdfTokens.GetString(TPdfToken.CloseArray);
            CaseStatement.EnumTest(HeaderView, TPdfToken.FontBBoxName, bbox);
            // Ascent, Descent and CapHeight are rounded to whole 1000-unit values; the checked
            // cast throws on overflow.
            CaseStatement.EnterRunning(HeaderView, TPdfToken.FontAscentName, checked((int)Math.Round(Serializer.Ascent * 1000.0 / Serializer.UnitsPerEm)));
            CaseStatement.EnterRunning(HeaderView, TPdfToken.FontDescentName, checked((int)Math.Round(Serializer.Descent * 1000.0 / Serializer.UnitsPerEm)));
            CaseStatement.EnterRunning(HeaderView, TPdfToken.CapHeightName, checked((int)Math.Round(Serializer.CapHeight * 1000.0 / Serializer.UnitsPerEm)));
            CaseStatement.EnumTest(HeaderView, TPdfToken.ItalicAngleName, ParameterData.ProblemsFor(Serializer.ItalicAngle));
            CaseStatement.EnterRunning(HeaderView, TPdfToken.StemVName, 80);
            CaseStatement.EnterRunning(HeaderView, TPdfToken.FlagsName, Serializer.Flags);

            if (Partitions)
            {
                TPdfToken FType = StartLine ? TPdfToken.FontFile2Name : TPdfToken.FontFile3Name;
                // TabPage1.AtomOctal supplies the object number written as the font-file
                // reference.
                CaseStatement.EnumTest(HeaderView, FType, ZoomTool.TriggerFired(TabPage1.AtomOctal(HeaderView, MapFunction)));
                if (RequestedBy)
                {
                    CaseStatement.EnumTest(HeaderView, TPdfToken.CIDSetName, ZoomTool.TriggerFired(ServiceManager));
                }
            }

            CaseStatement.ChooseNextTest(HeaderView);
            ZoomTool.TestFindModulo(HeaderView);

            // TabPage1.TestFind is given the same name string as the FontName entry above.
            TabPage1.TestFind(HeaderView, MapFunction, TokenizeOnly, TokenizeNumber(Partitions, RequestedBy));

            if (Partitions && RequestedBy)
            {
                Variable(HeaderView, MapFunction, ServiceManager, IsRunningDebug);
            }
        }

        /// <summary>
        /// Writes the CIDSet bytes as stream object TimeMinutes, then writes their length as object
        /// TimeDelta, because the count is known only after the data is written.
        /// </summary>
        public void Variable(PortFinder MinifyOutput, SimpleMessage LoadPalette, int TimeMinutes, int TimeDelta)
        {
            byte[] data = ClickHandler();
            ZoomTool.CreateAsync(LoadPalette, MinifyOutput, TimeMinutes);

            GoodDest.FromJsonBytes(MinifyOutput, TimeDelta, TokenizeOnly);

            // The difference in IsStarted before and after the data is the byte count, so 5000 and
            // 5038 give 38.
            long before = MinifyOutput.IsStarted;
            bool wasFdf = MinifyOutput.CurrentType;

            // CurrentType is set to TokenizeOnly only for the data and restored in finally, even
            // if Generate throws.
            try
            {
                MinifyOutput.CurrentType = TokenizeOnly;
                MinifyOutput.Generate(data);
            }
            finally
            {
                MinifyOutput.CurrentType = wasFdf;
            }

            long after = MinifyOutput.IsStarted;

            GoodDest.GenerateClass(MinifyOutput);

            ZoomTool.TestFindModulo(MinifyOutput);

            ZoomTool.CreateAsync(LoadPalette, MinifyOutput, TimeDelta);
            _FILETIME.FromExpression(MinifyOutput, checked(after - before).ToString(CultureInfo.InvariantCulture));

            ZoomTool.TestFindModulo(MinifyOutput);
        }


        /// <summary>
        /// Returns this font if Serializer has the character. Otherwise it asks the fallback at
        /// level IntentName and checks it recursively with the next level, returning null when the
        /// chain ends.
        /// </summary>
        public override OptionsRoute BeforeAfter(int DeviceInfo, int IntentName)
        {
            if (Serializer.HasChar(DeviceInfo)) return this;

            OptionsRoute Pagination = ParsePageRange(IntentName);

            if (Pagination != null)
            {
                return Pagination.BeforeAfter(DeviceInfo, checked(IntentName + 1));
            }

            return null;
        }

        /// <summary>
        /// With kerning (Easting) and at least one character, splits the text into runs ending at
        /// each kerned pair; otherwise it returns one run whose width comes from TestDecimal.
        /// </summary>
        protected TPlacedGlyphsList FindSeatType(LaunchpadBase IsNestedFamily, int TravelTime, int LBracketToken, bool Easting)
        {
            if (Easting && LBracketToken > 0)
            {
                Serializer.LoadKerning();
                TPlacedGlyphsList pcNames = new TPlacedGlyphsList();
                int wordNumber = 0;
                double wordWidth = 0;
                int move = Serializer.GetGlyph(IsNestedFamily.Minimize[TravelTime], false, BorderColour, StreamMetadata);
                int pre = 0;

                // For "AVA" with only A-V kerned: j=1 closes run "A" with width w(A) and the kern;
                // j=2 finds no pair, so V's width carries on; after the loop A's width is added
                // and run "VA" is emitted.
                for (int j = 1; j < LBracketToken; j = checked(j + 1))
                {
                    pre = move;
                    move = Serializer.GetGlyph(IsNestedFamily.Minimize[checked(TravelTime + j)], false, BorderColour, StreamMetadata);
                    wordWidth += Serializer.GetGlyphWidth(pre);
                    uint key = TGlyphWidths.GetPairKey(pre, move);
                    int kernValue;
                    if (Serializer.Kerning.TryGetValue(key, out kernValue))
                    {
                        // The kern is rescaled to thousandths of an em, and wordNumber marks where
                        // the next run starts.
                        pcNames.Vertical.Add(new TPlacedGlyphs(HttpHelpers.AutoFormatter(checked(ClearPageImpl(IsNestedFamily.Minimize, TravelTime + wordNumber, j - wordNumber))), 0, 0, wordWidth, kernValue * 1000.0 / Serializer.UnitsPerEm, 0, 0));
                        wordNumber = j;
                        wordWidth = 0;
                    }
                }

                wordWidth += Serializer.GetGlyphWidth(move);
                pcNames.Vertical.Add(new TPlacedGlyphs(HttpHelpers.AutoFormatter(checked(ClearPageImpl(IsNestedFamily.Minimize, TravelTime + wordNumber, LBracketToken - wordNumber))), 0, 0, wordWidth, 0, 0, 0));
                return pcNames;
            }

            return new TPlacedGlyphsList(HttpHelpers.AutoFormatter(ClearPageImpl(IsNestedFamily.Minimize, TravelTime, LBracketToken)), TestDecimal(IsNestedFamily, Easting, TravelTime, LBracketToken));
        }


        /// <summary>
        /// Encodes TrimTo characters of ShortcutKey, starting at OpenDocuments, into the font's
        /// byte codes.
        /// </summary>
        protected abstract byte[] ClearPageImpl(string ShortcutKey, int OpenDocuments, int TrimTo);
    }
}
