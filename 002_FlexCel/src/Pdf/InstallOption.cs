/*
 * Base type for a PDF font resource: TransformName picks the concrete subclass for a requested
 * font, and instances then write font selection and resource references into the output.
 * TransformName first checks whether a Standard PDF may substitute a built-in font. Otherwise it
 * resolves the font data, reports faux bold or italic styles, and applies the license rule through
 * NameToCode. When a license forbids embedding and the rule says replace, it retries with the
 * replacement font named in the CV_DISCARDED settings. EndProperty and CreateViews both emit the
 * font prefix followed by the number held in NewText.
 */
using System;
using FlexCel.Core;
using ArgumentException = System.ArgumentException;

namespace FlexCel.Pdf
{
    #region InstallOption
    internal abstract class InstallOption
    {
        /// <summary>
        /// Resource number appended after FontPrefix in EndProperty and CreateViews.
        /// </summary>
        protected int NewText;

        protected string BloggerTab;

        /// <summary>
        /// Requested style with the Sticky flag cleared by the constructor; read by TimeExecution
        /// and MissingElement and passed to AssertSet.
        /// </summary>
        protected FlexCel.Core.TUIFontStyle RestorePending;

        protected bool Defined;

        /// <summary>
        /// Zero until EndProperty first reserves a number; later calls reuse it.
        /// </summary>
        protected int MinFlushDelay;

        /// <summary>
        /// Cached AssertSet result for non-positive arguments in BundleUrl; built only once.
        /// </summary>
        protected InstallOption CaretRectangle;

        protected ManProcSym PageDown;

        /// <summary>
        /// False at construction and set by CreateViews, even when it skips writing because that
        /// selection was already written.
        /// </summary>
        internal bool TitleProperty;

        internal abstract byte[] WriteSection(string CurrentUser);

        public abstract InstallOption ParsePageRange(int HasUsers, int IsAutoInc);
        
        public abstract double AddResumePoint(string StatusUrl);

        public abstract TrustLevel[] HIWORD(string Relations);

        public abstract double IntRangeTest();

        public abstract double AddDefinition();

        public abstract double ToLines();

        public abstract double TestBeginArray();

        public abstract void IsBaseMethod(ServiceHandle Flushes, CodeValueDto AllAfter);

        public abstract void BitAnd(string ConferenceDao);

        public abstract bool IsOSSuspended(int Quoting, int LoginName);

        protected InstallOption(FlexCel.Core.TUIFont CommandRunner, int AgeSpecified, bool ToExpression, ManProcSym AcceptUrl)
        {
            BloggerTab = CommandRunner.Name;
            Defined = ToExpression;
            RestorePending = CommandRunner.Style & (~FlexCel.Core.TUIFontStyle.Sticky);
            PageDown = AcceptUrl;
            NewText = AgeSpecified;
            TitleProperty = false;
        }

        /// <summary>
        /// The name of the font.
        /// </summary>
        public string VirtualPaths
        {
            get { return BloggerTab; }
        }

        /// <summary>
        /// True when the name, with spaces removed, matches one of eight standard font names from
        /// the token table, ignoring case under the current culture. Used only when the mapping is
        /// ReplaceStandardFonts.
        /// </summary>
        private static bool UpdateCalendar( string OperationType)
        {
            OperationType = OperationType.Replace(" ", string.Empty);

            return
                string.Equals(
                    

                        OperationType,
                    TPdfTokens.GetString(TPdfToken.StHelvetica),
                    StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(

                        OperationType,
                    TPdfTokens.GetString(TPdfToken.StTimes),
                    StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(

                        OperationType,
                    TPdfTokens.GetString(TPdfToken.StArial),
                    StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(OperationType,
                              TPdfTokens.GetString(TPdfToken.StCourier),
                              StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(OperationType,
                              TPdfTokens.GetString(TPdfToken.StCourierNew),
                              StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(OperationType,
                              TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif),
                              StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(OperationType,
                              TPdfTokens.GetString(TPdfToken.StMicrosoftSerif),
                              StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(OperationType,
                              TPdfTokens.GetString(TPdfToken.StTimesNewRoman),
                              StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Positive values get a fresh AssertSet result on every call and are never cached. Zero or
        /// negative values share the single cached CaretRectangle, which is also passed to
        /// OnAnnouncement on each call. With no PageDown the result is null unless a value was
        /// cached earlier.
        /// </summary>
        protected InstallOption BundleUrl(int Milliseconds)
        {
            if (Milliseconds > 0)
                return PageDown != null ? PageDown.AssertSet(Milliseconds, this.RestorePending, Defined) : null;

            if (CaretRectangle == null && PageDown != null)
                CaretRectangle = PageDown.AssertSet(Milliseconds, this.RestorePending, Defined);

            if (PageDown != null)
                PageDown.OnAnnouncement(CaretRectangle);

            return CaretRectangle;
        }

        /// <summary>
        /// Turns the style flags into the word used in the faux style message; for example
        /// Bold|Italic gives "BoldItalic" and no flags gives "Regular".
        /// </summary>
        private static string VisitElement(FlexCel.Core.TUIFontStyle FilePattern)
        {
            if ((FilePattern & FlexCel.Core.TUIFontStyle.Bold) != 0)
            {
                if ((FilePattern & FlexCel.Core.TUIFontStyle.Italic) != 0)
                    return "BoldItalic";

                return "Bold";
            }

            if ((FilePattern & FlexCel.Core.TUIFontStyle.Italic) != 0)
                return "Italic";

            return "Regular";
        }

        /// <summary>
        /// Returns a NancyCookie, GoToStatement or StringPadder depending on the PDF type, the
        /// mapping mode and what the resolved font data reports. Bundle skips the first branch and
        /// forces the GoToStatement path.
        /// </summary>
        internal static InstallOption TransformName(TFontMapping StringProperty, FlexCel.Core.TUIFont ByteProperty, bool Bundle, 
            int AssemblyNames, TFontEmbed ThreadPoolSize, TFontSubset ILRanges, bool LastChild, bool EndTimeOfDay, TPdfType HasError, 
            LRUCache Representation, AliasedMember StrictMode, ManProcSym CounterHelp, CV_DISCARDED StartTag)
        {            
            // Only a Standard PDF without Bundle may swap in a built-in font: ReplaceAllFonts
            // always does, and ReplaceStandardFonts does so only for the eight names
            // UpdateCalendar knows.
            if (HasError == TPdfType.Standard && !Bundle)
            {
                if (StringProperty == TFontMapping.ReplaceAllFonts ||
                    ((StringProperty == TFontMapping.ReplaceStandardFonts) && UpdateCalendar(ByteProperty.Name)))
                {
                    return new NancyCookie(ByteProperty, AssemblyNames, EndTimeOfDay, CounterHelp);
                }
            }

            FlexCel.Core.TUIFontStyle FontStyleUsed;
            LocationRegion RsrcDirectory = StrictMode.AsDeleteRight(ByteProperty, Representation, ILRanges == TFontSubset.Subset, EndTimeOfDay, HasError, out FontStyleUsed);

            // A non-Regular FontStyleUsed is only traced, never thrown, and only when
            // FlexCelTrace.UseV1MD5 is set; creation continues either way.
            if (FontStyleUsed != FlexCel.Core.TUIFontStyle.Regular && FlexCel.Core.FlexCelTrace.UseV1MD5)
            {
                FlexCel.Core.FlexCelTrace.IsExtension(new FlexCel.Core.TPdfFauxBoldOrItalicsError(FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxErr.ErrFauxBoldOrItalic,
                    ByteProperty.Name, VisitElement(FontStyleUsed)), ByteProperty.Name, FontStyleUsed));
            }

            // On this path the license check always runs; in the else branch it runs only when the
            // font will be embedded.
            if (Bundle || RsrcDirectory.EventReaderId.OnClosed())
            {
                bool isSynth;
                NameToCode(RsrcDirectory.EventReaderId, ByteProperty.Name, StartTag.BaseMethod, out isSynth);
                // The retry swaps in the replacement name ("Arial" when none is set) with the same
                // size and style. It passes SkipNSessions, so an unlicensed replacement raises an
                // error instead of recursing again.
                if (isSynth)
                {
                    return TransformName(StringProperty, FlexCel.Core.TUIFont.Create(StartTag.PreserveTag(), ByteProperty.SizeInPoints,
                        ByteProperty.Style), Bundle, AssemblyNames, ThreadPoolSize, ILRanges, LastChild, EndTimeOfDay, HasError, Representation, StrictMode, CounterHelp,
                        CV_DISCARDED.SkipNSessions());
                }

                return new GoToStatement(ByteProperty, AssemblyNames, ILRanges, LastChild, EndTimeOfDay, RsrcDirectory, FontStyleUsed, CounterHelp);
            }
            else
            {
                // Embedding starts from the requested mode, or from what the font data allows for
                // that mode.
                bool Embed = ThreadPoolSize == TFontEmbed.Embed || RsrcDirectory.EventReaderId.IsAccessible(ThreadPoolSize);

                // When EmitOperator is true, the caller's handler may change the decision through
                // FontEmbedEventArgs.
                if (Representation.EmitOperator())
                {
                    FontEmbedEventArgs e = new FontEmbedEventArgs(ByteProperty, Embed);
                    Representation.GetNewInstance(e);
                    Embed = e.Embed;
                }

                // This is applied after the event, so every non-Standard PDF type embeds
                // regardless of what the handler chose.
                if (HasError != TPdfType.Standard)
                    Embed = true;

                var IsSynth = false;
                if (Embed)
                    NameToCode(RsrcDirectory.EventReaderId, ByteProperty.Name, StartTag.BaseMethod, out IsSynth);

                if (IsSynth)
                {
                    return TransformName(StringProperty, FlexCel.Core.TUIFont.Create(StartTag.PreserveTag(), 
                        ByteProperty.SizeInPoints, ByteProperty.Style), Bundle, AssemblyNames, ThreadPoolSize, ILRanges,
                        LastChild, EndTimeOfDay, HasError, Representation, StrictMode, CounterHelp, CV_DISCARDED.SkipNSessions());
                }
                return new StringPadder(ByteProperty, AssemblyNames, Embed, ILRanges, LastChild, EndTimeOfDay, RsrcDirectory, FontStyleUsed, CounterHelp);
            }
        }

        /// <summary>
        /// Does nothing unless ClusterDnsJson is set on the font data. Otherwise Error and unlisted
        /// actions raise ErrFontNotLicensed. Replace only traces and sets IsSynthetic. Ignore
        /// traces for Standard output but raises for any other PDF type.
        /// </summary>
        private static void NameToCode(APMWithTimeout MergeLayerDown, string LanguageParser, TUnlicensedFontAction FlushTimeout, out bool IsSynthetic)
        {
            IsSynthetic = false;
            if (!MergeLayerDown.ClusterDnsJson)
                return;

            switch (FlushTimeout)
            {
                case TUnlicensedFontAction.Error:
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrFontNotLicensed, LanguageParser);
                    break;

                case TUnlicensedFontAction.Replace:
                    IsSynthetic = true;
                    if (FlexCel.Core.FlexCelTrace.UseV1MD5) FlexCel.Core.FlexCelTrace.IsExtension(new FlexCel.Core.TPdfFontLicenseDoesntAllowEmbeddingError(FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxErr.ErrFontNotLicensed,
                        LanguageParser), LanguageParser));
                    break;

                case TUnlicensedFontAction.Ignore:
                    if (MergeLayerDown.ReaderService == TPdfType.Standard)
                    {
                        if (FlexCel.Core.FlexCelTrace.UseV1MD5) FlexCel.Core.FlexCelTrace.IsExtension(new FlexCel.Core.TPdfFontLicenseDoesntAllowEmbeddingError(FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxErr.ErrFontNotLicensed,
                            LanguageParser), LanguageParser));
                    }
                    else
                    {
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrFontNotLicensed, LanguageParser);
                    }
                    break;

                default:
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrFontNotLicensed, LanguageParser);
                    break;
            }
        }

        /// <summary>
        /// Writes the prefix and resource number, for example NewText 3 gives FontPrefix + "3 ".
        /// Then it writes the reference number, which is reserved on first use and reused
        /// afterwards.
        /// </summary>
        public virtual void EndProperty(ServiceHandle Unacknowledged, CodeValueDto ReadWindow)
        {
            BrowserContext.ReplaceWith(Unacknowledged, 
                TPdfTokens.GetString(TPdfToken.FontPrefix) + NewText.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
            if (MinFlushDelay <= 0)
                MinFlushDelay = ReadWindow.DefineConstant();
            SubSource.CastFromString(Unacknowledged, MinFlushDelay);
        }

        /// <summary>
        /// Builds the full selection text from the prefix, the invariant-culture number, the size
        /// from PushTail and CommandFont. It writes this only when it differs from DotLocation,
        /// which the caller keeps across calls so the same selection is not repeated.
        /// </summary>
        public void CreateViews(ServiceHandle Modifiers, double MainBundlePath, ref string DotLocation)
        {
            TitleProperty = true;
            string FontInit = TPdfTokens.GetString(TPdfToken.FontPrefix) + NewText.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Migrator.PushTail(MainBundlePath) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);
            if (DotLocation == FontInit) return;

            DotLocation = FontInit;
            BrowserContext.GetFolderValue(Modifiers, FontInit);
        }

        public bool TimeExecution
        {
            get { return (RestorePending & FlexCel.Core.TUIFontStyle.Italic) != 0; }
        }

        public bool MissingElement
        {
            get { return (RestorePending & FlexCel.Core.TUIFontStyle.Bold) != 0; }
        }



    }
    #endregion
}
