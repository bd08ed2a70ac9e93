/*
 * Chooses and creates the PDF font object for a requested font, and writes the font's select
 * commands into page content. LoadPostData is the factory. It returns a built-in font for standard
 * names when output is plain PDF. Otherwise it asks LogFactory for font data and returns a
 * non-embedded or embedded font. When the font's license blocks embedding and replacement is
 * allowed, it retries with a fallback font. Each instance keeps its resource number and style.
 * TestRename writes its resource entry, and EndOfLine2 emits a select command only when it differs
 * from the previous one.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class BazViewModel
    {
        protected int AssemblyRefOS;
        protected string MaxDaysInMonth;
        protected TUIFontStyle RealNameOffset;
        protected bool ChunksLocker;
        protected int PopAll;
        protected BazViewModel JoinType;
        protected MetaExpr ScrollOwner;

        internal bool StartPoint;

        /// <summary>
        /// Style flags of the font, with Underline removed by the constructor; SomeProp and
        /// Severity read Italic and Bold from here.
        /// </summary>
        internal abstract byte[] BeginDelete(string ServicePoint);
        public abstract BazViewModel MultipleMixins(int ProxyFormat, int CodeValue1);
        public abstract double Relocate(string Updates);
        public abstract PatternHelper[] MemberIsHidden(string DoubleN);
        public abstract double IocConstruct();
        public abstract double FromSource();
        public abstract double IsStaticClass();
        public abstract double UpdateUser();
        public abstract void OnBeginOpen(DockContainer CorAppDomain2, DatabaseSchema AddAccessor);
        public abstract void EvaluateAsInt(string FoldingManager);
        public abstract bool Commands3(int EndTag, int IsUnreachable);
        public string IsReadyForSend
        {
            get
            {
                return MaxDaysInMonth;
            }
        }

        /// <summary>
        /// Removes spaces from the requested name, then compares it against the standard font
        /// names, ignoring case under the current culture; true means the font can be mapped to a
        /// built-in font.
        /// </summary>
        private static bool Test1747(string TildeToken)
        {
            TildeToken = TildeToken.Replace(" ", string.Empty);
            return
            string.Equals(TildeToken, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(TildeToken, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(TildeToken, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(TildeToken, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(TildeToken, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(TildeToken, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(TildeToken, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
            string.Equals(TildeToken, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// A positive FloatValue gets a fresh result from ScrollOwner that is not cached, or null
        /// without a ScrollOwner. Zero or negative values create JoinType once, reuse it on later
        /// calls, and pass it to Route4 each time. JoinType can be null when no ScrollOwner exists.
        /// </summary>
        protected BazViewModel TryWithKey(int FloatValue)
        {
            if (FloatValue > 0)
                return ScrollOwner != null ? ScrollOwner.KeepRetrying(FloatValue, RealNameOffset, ChunksLocker) : null;

            if (JoinType == null && ScrollOwner != null)
            {
                JoinType = ScrollOwner.KeepRetrying(FloatValue, RealNameOffset, ChunksLocker);
            }
            if (ScrollOwner != null) ScrollOwner.Route4(JoinType);
            return JoinType;
        }

        /// <summary>
        /// Names the style for the faux bold/italic warning. Only Bold and Italic are looked at, so
        /// Bold|Underline gives "Bold" and no flags give "Regular".
        /// </summary>
        private static string TryResolve(TUIFontStyle CurrentField)
        {
            if (TUIFontStyle.Bold == (CurrentField & TUIFontStyle.Bold))
            {
                if (TUIFontStyle.Italic == (CurrentField & TUIFontStyle.Italic))
                    return "BoldItalic";
                else
                    return "Bold";
            }

            if (TUIFontStyle.Italic == (CurrentField & TUIFontStyle.Italic))
                return "Italic";
            else
                return "Regular";
        }

        /// <summary>
        /// Built-in fonts are only chosen for plain PDF output when ParsedValue is false. With
        /// ReplaceAllFonts every font is mapped. With Auto only the standard names from Test1747
        /// are mapped.
        /// </summary>
        internal static BazViewModel LoadPostData(TFontMapping InpcProperty, TUIFont ViewModelPath, bool ParsedValue, int ThreadPoolSize, TFontEmbed LabelToken, TFontSubset AsByteArray, bool RBracketToken, bool UserName, TPdfType VarianceToken, SourceObject HttpPort, ObjChain3 LogFactory, MetaExpr AllowDropOrder, Kernel32 ReturnToken)
        {
            //This decided if we will use a builtin font or embed a truetype/cff font.
            if (TPdfType.Pdf == VarianceToken && !ParsedValue)
            {
                if (TFontMapping.ReplaceAllFonts == InpcProperty || (TFontMapping.Auto == InpcProperty && Test1747(ViewModelPath.Name)))
                {
                    return new FubuFile(ViewModelPath, ThreadPoolSize, UserName, AllowDropOrder);
                }
            }

            TUIFontStyle emulatedStyle;
            // emulatedStyle receives the style parts the font data lacks; if it is not Regular, a
            // trace warning names the emulated bold or italic.
            LeafReal32 fontInfo = LogFactory.SetMemberName(ViewModelPath, HttpPort, AsByteArray == TFontSubset.Subset, UserName, VarianceToken, out emulatedStyle);
            if (TUIFontStyle.Regular != emulatedStyle && FlexCelTrace.Language)
                FlexCelTrace.IsRedirectable(new TPdfFauxBoldOrItalicsError(
                    FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, ViewModelPath.Name, TryResolve(emulatedStyle)), ViewModelPath.Name, emulatedStyle));


            bool isMetastream;
            // The non-embedded path. When ParsedValue is set or the font data does not exist, the
            // license check still runs. A requested replacement restarts the whole choice with the
            // fallback name at the same size and style.
            if (ParsedValue || fontInfo.MacroRecorder.NotExists())
            {
                IsMetastream(fontInfo.MacroRecorder, ViewModelPath.Name, ReturnToken.ResolveResults, out isMetastream);
                if (isMetastream)
                {
                    // The retry passes Kernel32.CreateNew(), whose action is Error, so
                    // IsMetastream can no longer ask for a replacement and the recursion stops
                    // after one level.
                    return LoadPostData(InpcProperty, TUIFont.Create(ReturnToken.GetText(), ViewModelPath.SizeInPoints, ViewModelPath.Style), ParsedValue, ThreadPoolSize, LabelToken, AsByteArray, RBracketToken, UserName, VarianceToken, HttpPort, LogFactory, AllowDropOrder, Kernel32.CreateNew());
                }
                else
                {
                    return new MvxBundle(ViewModelPath, ThreadPoolSize, AsByteArray, RBracketToken, UserName, fontInfo, emulatedStyle, AllowDropOrder);
                }
            }

            // Embedding starts from the caller's choice or from what the font data decides for
            // LabelToken.
            bool embed = LabelToken == TFontEmbed.Embed || fontInfo.MacroRecorder.NoArgMethod(LabelToken);


            // An event handler may override the embed decision. Output that is not plain PDF then
            // forces embedding anyway, whatever the handler chose.
            if (HttpPort.GetBits())
            {
                FontEmbedEventArgs fontEmbed = new FontEmbedEventArgs(ViewModelPath, embed);
                HttpPort.InjectYield(fontEmbed);
                embed = fontEmbed.Embed;
            }
            if (VarianceToken != TPdfType.Pdf)
            {
                embed = true;
            }
            bool fontLicenseError = false;
            if (embed)
            {
                // The license is checked only when the font will be embedded, so a font that is
                // not embedded never triggers a replacement here.
                IsMetastream(fontInfo.MacroRecorder, ViewModelPath.Name, ReturnToken.ResolveResults, out fontLicenseError);
            }
            if (fontLicenseError)
            {
                return LoadPostData(InpcProperty, TUIFont.Create(ReturnToken.GetText(), ViewModelPath.SizeInPoints, ViewModelPath.Style), ParsedValue, ThreadPoolSize, LabelToken, AsByteArray, RBracketToken, UserName, VarianceToken, HttpPort, LogFactory, AllowDropOrder, Kernel32.CreateNew());
            }
            else
            {
                return new Categories(ViewModelPath, ThreadPoolSize, embed, AsByteArray, RBracketToken, UserName, fontInfo, emulatedStyle, AllowDropOrder);
            }
        }


        /// <summary>
        /// Pipeline comes back true only in the Replace branch. If ActionIds is false, nothing is
        /// checked and no warning is raised.
        /// </summary>
        private static void IsMetastream(HintAttribute CallCount, string IconFile, TUnlicensedFontAction AllNames, out bool Pipeline)
        {
            Pipeline = false;
            if (false == CallCount.ActionIds) return;


            switch (AllNames)
            {
                case TUnlicensedFontAction.Replace:
                    Pipeline = true;
                    if (FlexCelTrace.Language)
                        FlexCelTrace.IsRedirectable(new TPdfFontLicenseDoesntAllowEmbeddingError(
                            FlxMessages.GetString(FlxErr.ErrFontNotLicensed, IconFile), IconFile));
                    return;
                case TUnlicensedFontAction.Ignore:
                    // With Ignore, a zero YieldBreak only logs a warning and keeps the font. Any
                    // other value raises ErrFontNotLicensed, like the default branch, which
                    // includes Error.
                    if (CallCount.YieldBreak == 0)
                    {
                        if (FlexCelTrace.Language)
                            FlexCelTrace.IsRedirectable(new TPdfFontLicenseDoesntAllowEmbeddingError(
                                FlxMessages.GetString(FlxErr.ErrFontNotLicensed, IconFile), IconFile));
                        return;
                    }
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, IconFile);
                    return;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, IconFile);
                    return;
            }
        }

        protected BazViewModel(TUIFont DbMetadata, int DroppedDups, bool DateTimeLocal, MetaExpr CacheFilename)
        {
            MaxDaysInMonth = DbMetadata.Name;
            ChunksLocker = DateTimeLocal;
            RealNameOffset = DbMetadata.Style & ~TUIFontStyle.Underline;
            ScrollOwner = CacheFilename;
            AssemblyRefOS = DroppedDups;
            StartPoint = false;
        }

        public virtual void TestRename(DockContainer Buffers, DatabaseSchema KeyNonceStore)
        {
            // Writes FontPrefix, the resource number and a space. With AssemblyRefOS 3 that is the
            // prefix followed by "3 ".
            Choice.GetValueAsLong(Buffers, TPdfTokens.GetString(TPdfToken.FontPrefix) + AssemblyRefOS.ToString(CultureInfo.InvariantCulture) + " ");
            // The object number is fetched only once; later calls reuse the same PopAll.
            if (PopAll <= 0) PopAll = KeyNonceStore.ToRoute();
            Notify.TestFalse(Buffers, PopAll);
        }

        public void EndOfLine2(DockContainer Int16Property, double InfoLink, ref string RChevron)
        {
            // StartPoint is set even when the command is skipped below, so it records that the
            // font was selected at least once.
            StartPoint = true;
            string t = TPdfTokens.GetString(TPdfToken.FontPrefix) + AssemblyRefOS.ToString(CultureInfo.InvariantCulture) + " " + StubBehavior.TestRegex(InfoLink) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);
            // RChevron holds the last command written by the caller. The same number and size
            // twice in a row writes nothing the second time.
            if (RChevron == t) return;

            RChevron = t;
            Choice.BuildRoute(Int16Property, t);
        }

        public bool SomeProp
        {
            get
            {
                return !(0 == (RealNameOffset & TUIFontStyle.Italic));
            }
        }

        public bool Severity
        {
            get
            {
                return !(0 == (RealNameOffset & TUIFontStyle.Bold));
            }
        }

    }
}
