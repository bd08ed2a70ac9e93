/*
 * Represents a font used by the PDF exporter and picks which concrete font object to create for
 * each requested font. StartStopwatch is the entry point. It may substitute a standard PDF font.
 * Otherwise it gets parsed font data from the CustomLanguage cache, checks embedding licenses
 * through InitMainMenu, and restarts with a replacement font when the license action asks for it.
 * A created font writes its resource name and its selection operator into content streams.
 * LeafNestTypeEx adds metric scaling, font descriptor output, a glyph-set stream and kerning-aware
 * text splitting. A character missing from a font is looked up along a chain of fallback fonts
 * supplied by VS2010Solution.
 */
using System;
using System.Text;
using System.Data.Common;
using FlexCel.Core;
using System.Globalization;
using System.Collections.Generic;
using System.IO;

#pragma warning disable 1591 // this class is badly encapsulated. comments must be done case by case.

namespace FlexCel.Pdf
{
    /// <summary>
    /// Base class for all fonts in the pdf Exporter
    /// </summary>
    internal abstract class ObservedChange
	{
        /// <summary>
        /// Number appended to the font resource prefix to form this font's name in content streams.
        /// </summary>
        protected int DwLowDateTime;
        protected string KeyRole;
        protected TUIFontStyle TheHarness;
        protected bool NegPattern;
        /// <summary>
        /// Object id written by IsToken. It stays 0 until the first call, which takes it from the
        /// XshdSpan, and later calls reuse it.
        /// </summary>
        protected int TypeMaps;
        protected TPdfType INTERFACE;

        /// <summary>
        /// Level-0 fallback font, filled lazily by FixRootDest and reused afterwards.
        /// </summary>
        [ChunkType]
        protected ObservedChange PhoneNumber;

        /// <summary>
        /// Source of fallback fonts. When it is null, FixRootDest returns only what PhoneNumber
        /// already holds.
        /// </summary>
        protected OAuthWorkflow VS2010Solution;
        /// <summary>
        /// Set to true by IsBackspaceEol once the font has been selected in a content stream. The
        /// constructor starts it at false.
        /// </summary>
        internal bool PendingEvents = false;
        internal abstract WValue WriteDouble(MvxGeoLocation NotIgnored, int Chrome, int ReturnToUrl, bool SubMissing);
        public abstract ObservedChange GetLogoutUrl(int Supported, int SupportsMeta);
        public abstract double CopyUpTo(MvxGeoLocation ServicePath, bool TrueStatement, int RequestDate, int FontHeight);
        public abstract double ToSingleLine();
        public abstract double IfDelete();
        public abstract double HashWith();
        public abstract double ReadTableIndex();
        public abstract double AsInt32();
        public abstract double BuildRoute();
        public abstract double ReadScopedCode();
        public abstract void DELETE(CatchClause CatchClauses, XshdSpan Connections);
        public string UsingScopes { get { return KeyRole; } }

        /// <summary>
        /// Removes spaces, then compares the name with the eight standard font token texts,
        /// ignoring case under the current culture. A name counts as standard only if its spaceless
        /// form equals one of them.
        /// </summary>
        static bool SaveMessage(string WasSuccessful) //checks for helvetica, times, arial, courier and the other standard fonts
        {
            WasSuccessful = WasSuccessful.Replace(" ", String.Empty);
            return
                String.Equals(WasSuccessful, BarResolver.GetMethodInfo(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
                String.Equals(WasSuccessful, BarResolver.GetMethodInfo(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
                String.Equals(WasSuccessful, BarResolver.GetMethodInfo(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
                String.Equals(WasSuccessful, BarResolver.GetMethodInfo(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
                String.Equals(WasSuccessful, BarResolver.GetMethodInfo(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
                String.Equals(WasSuccessful, BarResolver.GetMethodInfo(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
                String.Equals(WasSuccessful, BarResolver.GetMethodInfo(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
                String.Equals(WasSuccessful, BarResolver.GetMethodInfo(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the fallback font for a level. A positive level asks VS2010Solution for a new
        /// font on every call, with no caching. Level 0 or below builds PhoneNumber once, then
        /// calls SlopesEqual with it on each call. The result is null when there is no source and
        /// nothing is cached.
        /// </summary>
        protected ObservedChange FixRootDest(int OperatorToken)
        {
            if (OperatorToken > 0) return VS2010Solution != null ? VS2010Solution.DeepEquals(OperatorToken, TheHarness, NegPattern) : null;
            if (PhoneNumber == null && VS2010Solution != null) PhoneNumber = VS2010Solution.DeepEquals(OperatorToken, TheHarness, NegPattern);
            if (VS2010Solution != null && PhoneNumber != null)
                VS2010Solution.SlopesEqual(PhoneNumber);
            return PhoneNumber;
        }

        /// <summary>
        /// Turns style flags into the text of the faux bold/italic warning. Bold plus Italic gives
        /// "BoldItalic"; no flags give "Regular".
        /// </summary>
        private static string DecompileAsync(TUIFontStyle SecureTcpPort)
        {
            if ((SecureTcpPort & TUIFontStyle.Bold) != 0)
            {
                if ((SecureTcpPort & TUIFontStyle.Italic) != 0)
                    return "BoldItalic";
                return "Bold";
            }
            if ((SecureTcpPort & TUIFontStyle.Italic) != 0)
                return "Italic";
            return "Regular";
        }

        /// <summary>
        /// Factory for the concrete font. With OpenTypeWithTTCTables and Decimal2 false,
        /// ReplaceAllFonts, or ReplaceStandardFonts with a standard name, yields an OrderStatus
        /// without loading font data. Otherwise IsDead supplies the parsed data, and FieldC
        /// receives the styles the font lacks, which must be simulated and are traced. Decimal2 or
        /// SimpleEdit2 lead to RefreshToken; everything else ends in FooObject. When a license
        /// check answers Replace, the method restarts with the font from IsDeferred.NestedLambda at
        /// the same size and style.
        /// </summary>
        internal static ObservedChange StartStopwatch(TFontMapping CaretBlinkTime, TUIFont ShowIcon, bool Decimal2, int BasePath, TFontEmbed ConferenceDao, TFontSubset EndExpression, bool LogFile, bool IsOnce, TPdfType IsInt64, OverrideIgnore OpenRecent, CustomLanguage IsDead, OAuthWorkflow SQLite, ServiceGraph IsDeferred)
        {
            if (IsInt64 == TPdfType.OpenTypeWithTTCTables && !Decimal2)
            {
                if ((CaretBlinkTime == TFontMapping.ReplaceAllFonts || (CaretBlinkTime == TFontMapping.ReplaceStandardFonts && SaveMessage(ShowIcon.Name))))
                    return new OrderStatus(ShowIcon, BasePath, IsOnce, SQLite);
            }

            TUIFontStyle FieldC;
            TPairValueRecordComparer FieldRoute = IsDead.Ignore(ShowIcon, OpenRecent, EndExpression == TFontSubset.Subset, IsInt64, out FieldC);
            if (FieldC != TUIFontStyle.Regular && FlexCelTrace.MimeType)
                FlexCelTrace.TestSkip(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, ShowIcon.Name, DecompileAsync(FieldC)), ShowIcon.Name, FieldC));

            bool Hmmm;

            // This branch checks the license against the requested IsInt64 type. The embedding
            // branch below uses the font data's own Precedence type instead.
            if (Decimal2 || FieldRoute.PropertyAccess.SimpleEdit2())
            {
                InitMainMenu(FieldRoute.PropertyAccess, IsInt64, ShowIcon.Name, IsDeferred.ZoomOut, out Hmmm);
                if (Hmmm) return StartStopwatch(CaretBlinkTime, TUIFont.Create(IsDeferred.NestedLambda(), ShowIcon.SizeInPoints, ShowIcon.Style),
                    Decimal2, BasePath, ConferenceDao, EndExpression, LogFile, IsOnce, IsInt64, OpenRecent, IsDead, SQLite, ServiceGraph.WriteRegex());
                return new RefreshToken(ShowIcon, BasePath, EndExpression, LogFile, IsOnce, FieldRoute, FieldC, SQLite);
            }
            
            // The embed decision starts from the TFontEmbed option or from what the font data
            // reports for it. A handler on OpenRecent, when SkipAndTake reports one, may then
            // change it through FontEmbedEventArgs.
            bool Embed = ConferenceDao == TFontEmbed.Embed || FieldRoute.PropertyAccess.FindOrderSeats(ConferenceDao);
            if (OpenRecent.SkipAndTake())
            {
                FontEmbedEventArgs FieldArgs = new FontEmbedEventArgs(ShowIcon, Embed);
                OpenRecent.ForwardChar4(FieldArgs);
                Embed = FieldArgs.Embed;
            }

            // For any PDF type other than OpenTypeWithTTCTables, the font is embedded whatever the
            // option or the event returned, so the license check below always runs for those
            // types.
            if (IsInt64 != TPdfType.OpenTypeWithTTCTables) Embed = true;
            Hmmm = false;
            // The license is checked only when embedding; a font that is only referenced is not
            // tested.
            if (Embed)
            {
                InitMainMenu(FieldRoute.PropertyAccess, FieldRoute.Precedence, ShowIcon.Name, IsDeferred.ZoomOut, out Hmmm);
            }
            if (Hmmm) return StartStopwatch(CaretBlinkTime, TUIFont.Create(IsDeferred.NestedLambda(), ShowIcon.SizeInPoints, ShowIcon.Style),
                Decimal2, BasePath, ConferenceDao, EndExpression, LogFile, IsOnce, IsInt64, OpenRecent, IsDead, SQLite, ServiceGraph.WriteRegex());

            return new FooObject(ShowIcon, BasePath, Embed, EndExpression, LogFile, IsOnce, FieldRoute, FieldC, SQLite);

        }
        /// <summary>
        /// Does nothing unless the font data reports Structure; in that case DateTime3 stays false.
        /// Replace sets DateTime3 so the caller retries with a replacement font, and traces a
        /// warning. Ignore traces a warning for OpenTypeWithTTCTables but throws for other types.
        /// Error and any other value throw.
        /// </summary>
        private static void InitMainMenu(JobStoreCMT CurrentPage, TPdfType FieldOfView, string InvalidScheme, TUnlicensedFontAction BearerToken, out bool DateTime3)
        {
            DateTime3 = false;
            if (!CurrentPage.Structure) return;

            switch (BearerToken)
            {
                case TUnlicensedFontAction.Replace:
                    DateTime3 = true;
                    if (FlexCelTrace.MimeType)
                        FlexCelTrace.TestSkip(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, InvalidScheme), InvalidScheme));
                    break;

                case TUnlicensedFontAction.Ignore:
                    if (FieldOfView != TPdfType.OpenTypeWithTTCTables)
                    {
                        FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, InvalidScheme);
                        break;
                    }
                    if (FlexCelTrace.MimeType)
                        FlexCelTrace.TestSkip(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, InvalidScheme), InvalidScheme));
                    break;

                case TUnlicensedFontAction.Error:
                default:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, InvalidScheme);
                    break;
            }
        }

        /// <summary>
        /// Copies name, style, number, flag and fallback source. TypeMaps and PhoneNumber start
        /// unset.
        /// </summary>
        protected ObservedChange(TUIFont IsBsonSymbol, int LoadedTriggers, bool Int16Property, OAuthWorkflow BehaviorType)
        {
            KeyRole = IsBsonSymbol.Name;
            NegPattern = Int16Property;
            TheHarness = IsBsonSymbol.Style;
            VS2010Solution = BehaviorType;
            DwLowDateTime = LoadedTriggers;
            PendingEvents = false;
        }
        /// <summary>
        /// Writes the resource name (prefix, DwLowDateTime and a space) followed by the object id.
        /// The id is fetched on the first call and reused, so every reference to this font names
        /// the same object.
        /// </summary>
        public virtual void IsToken(CatchClause HasText, XshdSpan TypeHandle)
		{
            FancyReader.EnumeratorTest(HasText, BarResolver.GetMethodInfo(TPdfToken.FontPrefix) + DwLowDateTime.ToString(CultureInfo.InvariantCulture) + " ");
            if (TypeMaps <= 0) TypeMaps = TypeHandle.ConvertCast();
            DockedPane.InitResolver(HasText, TypeMaps);
		}

        /// <summary>
        /// Builds the font-selection operator, with the size passed through Resizer.SkipShouldSkip
        /// and so clamped to ±4e6. Shutdown holds the caller's last emitted operator. When the new
        /// one is identical, nothing is written, but the font is still marked as used.
        /// </summary>
        public void IsBackspaceEol(CatchClause Logging, double DaysExcluded, ref string Shutdown)
        {
            PendingEvents = true;
            string FieldB = BarResolver.GetMethodInfo(TPdfToken.FontPrefix) + DwLowDateTime.ToString(CultureInfo.InvariantCulture) + " " + Resizer.SkipShouldSkip(DaysExcluded) + " " + BarResolver.GetMethodInfo(TPdfToken.CommandFont);
            if (Shutdown == FieldB) return;
            Shutdown = FieldB;
            FancyReader.CreateDirsTest(Logging, FieldB);
        }

        /// <summary>
        /// These read the style flags recorded at construction, not the styles the font file has.
        /// </summary>
        public bool Partition { get { return (TheHarness & TUIFontStyle.Italic) != 0; } }
        public bool NumParams { get { return (TheHarness & TUIFontStyle.Bold) != 0; } }

    }

    /// <summary>
    /// Font backed by parsed font data in Creating. It can write a font descriptor, emit a
    /// glyph-set stream and split text at kerning pairs. Subclasses supply the glyph-set bytes
    /// (Because) and the string encoding of characters (FindWord4).
    /// </summary>
    internal abstract class LeafNestTypeEx : ObservedChange
    {
        protected JobStoreCMT Creating;
        protected HashSet<int> Sizeof;
        /// <summary>
        /// Cached entry from CustomLanguage, which can be shared by several fonts. PerformPaste
        /// uses it to get the font file reference and to call HasAssignment.
        /// </summary>
        protected TPairValueRecordComparer ActualSmtpHost;
        protected bool NonExactMatch;
        /// <summary>
        /// Style flags given at construction, used for the suffix added by TestId.
        /// </summary>
        protected TUIFontStyle MetadataName;

        public abstract byte[] Because();
        protected abstract byte[] FindWord4(string InMemorySize, int SourceTypeID, int LeafChildren);

        protected LeafNestTypeEx(TUIFont IsRunningDebug, int Personal,
            bool Counter5, bool IsAbsolute,
            TPairValueRecordComparer EraseSelection, TUIFontStyle RequestedBy, OAuthWorkflow WasProcessed)
            : base(IsRunningDebug, Personal, IsAbsolute, WasProcessed)
        {
            NonExactMatch = Counter5;
            ActualSmtpHost = EraseSelection;
            Creating = EraseSelection.PropertyAccess;
            Sizeof = EraseSelection.InputStream;
            INTERFACE = EraseSelection.Precedence;
            MetadataName = RequestedBy;
        }
        /// <summary>
        /// PerformPaste throws unless this or DebuggerCore is true. This flag also chooses
        /// FontFile2 over FontFile3.
        /// </summary>
        public bool FooValueBar { get { return Creating != null && Creating.DumbName; } }
        public bool DebuggerCore { get { return Creating != null && Creating.OnlyInB; } }

        /// <summary>
        /// Builds a PDF name from a slash, the fixed prefix when both flags are true, the encoded
        /// base name, and a BoldItalic, Italic or Bold suffix. PerformPaste passes the same flags
        /// to both of its calls, so the descriptor and HasAssignment receive the same name.
        /// </summary>
        protected string TestId(bool ColonToken, bool PushedToken)
        {
            string Pier = "/";
            if (PushedToken & ColonToken) Pier += "ABGVAA+";

            Pier += StreamHelpers.TestPushTwice(Creating.FlipVertical);
            if ((MetadataName & TUIFontStyle.Italic) != 0)
            {
                if ((MetadataName & TUIFontStyle.Bold) != 0)
                    Pier += BarResolver.GetMethodInfo(TPdfToken.BoldItalic);
                else
                    Pier += BarResolver.GetMethodInfo(TPdfToken.Italic);
            }
            else if ((MetadataName & TUIFontStyle.Bold) != 0)
                Pier += BarResolver.GetMethodInfo(TPdfToken.Bold);

            return Pier;
        }

        /// <summary>
        /// Each metric is scaled from font units to PDF's 1000-unit glyph space. For example, 1638
        /// with IsReuseSlot 2048 gives 800.
        /// </summary>
        public override double ToSingleLine() { return (double)Creating.DeliveryDate * 1000 / Creating.IsReuseSlot; }
        public override double IfDelete() { return (double)Creating.IsLaunchingNew * 1000 / Creating.IsReuseSlot; }
        public override double HashWith() { return (double)Creating.IsGroupJoin * 1000 / Creating.IsReuseSlot; }

        public override double ReadTableIndex() { return (double)Creating.DefaultKey * 1000 / Creating.IsReuseSlot; }
        public override double AsInt32() { return (double)Creating.SqlServer * 1000 / Creating.IsReuseSlot; }

        public override double BuildRoute() { return (double)Creating.ExtraParsers * 1000 / Creating.IsReuseSlot; }
        public override double ReadScopedCode() { return (double)Creating.WriterSettings * 1000 / Creating.IsReuseSlot; }

        /// <summary>
        /// Writes the font descriptor as object Trigger. The dictionary and the object are closed
        /// before ActualSmtpHost.HasAssignment runs. The CIDSet stream is written last, as its own
        /// object, because it is referenced from inside the descriptor but cannot be written within
        /// it.
        /// </summary>
        protected void PerformPaste(CatchClause AssetFilenames, int Trigger, int Binding, int ContentLength, XshdSpan PointerRank, bool ProgressColour, bool MaxBatchSize)
        {
            //Error if trying to embed a font that doesn't have this info.
            if (!FooValueBar && !DebuggerCore)
            {
                PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, UsingScopes);
            }

            DockedPane.Calculate(PointerRank, AssetFilenames, Trigger);
            SqlCeDialect.EvenPow(AssetFilenames);
            SqlCeDialect.LoadCodeFor(AssetFilenames, TPdfToken.TypeName, TPdfToken.FontDescriptorName);

            SqlCeDialect.DetectFileType(AssetFilenames, TPdfToken.FontNameName, TestId(ProgressColour, MaxBatchSize));


            //FontBBox
            string FieldB = BarResolver.GetMethodInfo(TPdfToken.OpenArray)
                + Creating.IsValidCss.GetValues(Creating.IsReuseSlot)
                + BarResolver.GetMethodInfo(TPdfToken.CloseArray);
            SqlCeDialect.DetectFileType(AssetFilenames, TPdfToken.FontBBoxName, FieldB);

            //Ascent
            SqlCeDialect.TryFindColumn(AssetFilenames, TPdfToken.FontAscentName, (int)Math.Round((double)Creating.IsLaunchingNew * 1000 / Creating.IsReuseSlot));

            //Descent
            SqlCeDialect.TryFindColumn(AssetFilenames, TPdfToken.FontDescentName, (int)Math.Round((double)Creating.IsGroupJoin * 1000 / Creating.IsReuseSlot));

            //CapHeight
            SqlCeDialect.TryFindColumn(AssetFilenames, TPdfToken.CapHeightName, (int)Math.Round((double)Creating.IsAssembly * 1000 / Creating.IsReuseSlot));

            //ItalicAngle
            SqlCeDialect.DetectFileType(AssetFilenames, TPdfToken.ItalicAngleName, Resizer.BitwiseOr(Creating.LogOnText));

            //StemV
            SqlCeDialect.TryFindColumn(AssetFilenames, TPdfToken.StemVName, 80);

            //Flags
            SqlCeDialect.TryFindColumn(AssetFilenames, TPdfToken.FlagsName, Creating.RemovalLength);
            
            // ProgressColour adds a reference to the embedded font program: FontFile2 when
            // FooValueBar holds, FontFile3 otherwise. MaxBatchSize also adds a CIDSet reference to
            // object Binding, which GetJobDetail writes at the end.
            if (ProgressColour)
            {
                TPdfToken Tok = FooValueBar ? TPdfToken.FontFile2Name : TPdfToken.FontFile3Name;
                SqlCeDialect.DetectFileType(AssetFilenames, Tok, DockedPane.SchemaChanged(ActualSmtpHost.TestToString(AssetFilenames, PointerRank)));

                if (MaxBatchSize)
                    SqlCeDialect.DetectFileType(AssetFilenames, TPdfToken.CIDSetName, DockedPane.SchemaChanged(Binding));
            }


            SqlCeDialect.AddUIElement(AssetFilenames);
            DockedPane.MergeImpl(AssetFilenames);

            ActualSmtpHost.HasAssignment(AssetFilenames, PointerRank, NonExactMatch, TestId(ProgressColour, MaxBatchSize));

            //CIDSet
            if (ProgressColour & MaxBatchSize)
                GetJobDetail(AssetFilenames, PointerRank, Binding, ContentLength);
        }

        /// <summary>
        /// Writes object MarkerBrush as a stream whose length refers to object ProfileName. The
        /// stream position is read before and after the bytes are written. The difference is then
        /// written as object ProfileName, because the size is known only after writing.
        /// </summary>
        public void GetJobDetail(CatchClause IsReadonly, XshdSpan SelectKeyword, int MarkerBrush, int ProfileName)
        {
            byte[] DataByte = Because();
            DockedPane.Calculate(SelectKeyword, IsReadonly, MarkerBrush);
            DispatchReader.NodeEnd(IsReadonly, ProfileName, NonExactMatch);
            long Origin = IsReadonly.UseInlinePath;
            bool LowerCase = IsReadonly.LowerCase;
            // The previous LowerCase value is restored in finally, so a failed write does not
            // leave NonExactMatch in place for later output.
            try
            {
                IsReadonly.LowerCase = NonExactMatch;
                IsReadonly.TriggerResumed(DataByte);
            }
            finally
            {
                IsReadonly.LowerCase = LowerCase;
            }
            long End = IsReadonly.UseInlinePath;
            DispatchReader.Extend(IsReadonly);
            DockedPane.MergeImpl(IsReadonly);
            DockedPane.Calculate(SelectKeyword, IsReadonly, ProfileName);
            FancyReader.CreateDirsTest(IsReadonly, (End - Origin).ToString(CultureInfo.InvariantCulture));
            DockedPane.MergeImpl(IsReadonly);
        }

        /// <summary>
        /// Returns this font if its data has the character IsArray. Otherwise it asks the fallback
        /// at level TypExpression, which repeats the check one level deeper. Null means no font in
        /// the chain has the character. Example: this font and its level-0 fallback miss, and the
        /// level-1 fallback has it, so that level-1 font is returned.
        /// </summary>
        public override ObservedChange GetLogoutUrl(int IsArray, int TypExpression)
        {
            if (Creating.StackAlloc(IsArray)) return this;
            ObservedChange FieldOp = FixRootDest(TypExpression);
            if (FieldOp != null)
                return FieldOp.GetLogoutUrl(IsArray, TypExpression + 1);

            return null;
        }

        /// <summary>
        /// Turns OnMono to OnMono+BehaviorTypes-1 of Detector.CommentTags into text segments.
        /// Without kerning, or with zero characters, one segment holds all the encoded text. With
        /// kerning, glyph widths are summed. Whenever an adjacent glyph pair has an XmlContent
        /// entry, a segment ends there with its width and the pair's adjustment, both scaled to
        /// 1000 units.
        /// </summary>
        protected WValue GoToNextNode(MvxGeoLocation Detector, int OnMono, int BehaviorTypes, bool HasElements)
        {
            if (HasElements && (BehaviorTypes > 0))
            {
                Creating.ShowMember();
                
                WValue DesiredVisible = new WValue();
                int MirrorInfo = 0;
                double BagContained = 0;
                int SetColors = Creating.MoveToRVA(Detector.CommentTags[OnMono], false, INTERFACE, Sizeof);
                int InputType = 0;
                // Example with "AV" and a pair entry for them. At i=1 the width of A is added, the
                // pair is found, a segment holding A and the adjustment is emitted, and MirrorInfo
                // becomes 1. After the loop, V's width is added and the last segment holds V with
                // no adjustment.
                for (int i = 1; i < BehaviorTypes; i++)
                {
                    InputType = SetColors;
                    SetColors = Creating.MoveToRVA(Detector.CommentTags[OnMono + i], false, INTERFACE, Sizeof);
                    BagContained += Creating.ReadBinary(InputType);
                    uint BuildAssembly = PersistentList.BuildAssembly(InputType, SetColors);
                    int IsRefresh;
                    if (Creating.XmlContent.TryGetValue(BuildAssembly, out IsRefresh))
                    {
                        DesiredVisible.CurrentState.Add(new SendOverHttp(
                            StreamHelpers.ReverseString(FindWord4(Detector.CommentTags, OnMono + MirrorInfo, i - MirrorInfo)),
                            0, 0,
                            BagContained * 1000 / Creating.IsReuseSlot,
                            IsRefresh * 1000d / Creating.IsReuseSlot, 0, 0));
                        MirrorInfo = i;
                        BagContained = 0;
                    }
                }
                // The last glyph's width is added here because the loop adds only the first glyph
                // of each pair.
                BagContained += Creating.ReadBinary(SetColors);
                DesiredVisible.CurrentState.Add(new SendOverHttp(
                    StreamHelpers.ReverseString(FindWord4(Detector.CommentTags, OnMono + MirrorInfo, BehaviorTypes - MirrorInfo)),
                    0, 0,
                    BagContained * 1000 / Creating.IsReuseSlot, 0, 0, 0));
                return DesiredVisible;
            }

            return new WValue(StreamHelpers.ReverseString(FindWord4(Detector.CommentTags, OnMono, BehaviorTypes)));
        }

    }
}
