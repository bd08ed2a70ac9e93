/*
 * Base for PDF font providers. It holds the requested font's name, style and output identifier,
 * and the static DateToString factory picks the concrete provider. It also writes the text-state
 * operators that all providers share. ContainsN selects a font and size, writing nothing when the
 * new definition equals the current one, and can emit bold-simulation changes through
 * TranslateFlag. TranslateFlag, IsFloat and CreationImpl share LazyStorage and LogsJson: a style
 * change leaves a pending text matrix, which the next IsFloat writes instead of a relative move.
 * CreateEvents supplies fallback providers.
 */
using System;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Base class for fonts used in PDF output.
    /// </summary>
    internal abstract class SymbolProvider
    {
        #region Private Variables

        /// <summary>
        /// Fallback provider cached by CreateEvents for levels 0 and below.
        /// </summary>
        [EventMapTable]
        [Borrower]
        protected SymbolProvider Drvdcls;

        /// <summary>
        /// Source of fallback providers; while it is null no fallback is created.
        /// </summary>
        [Borrower]
        protected ScriptCsArgs Lighten;

        /// <summary>
        /// Number written after the font prefix to name this font in content streams.
        /// </summary>
        protected int HorzPadding;
        protected string Pipeline;

        protected TUIFontStyle ClusterSizeCmd;

        protected bool Retval;

        /// <summary>
        /// Object number of the font dictionary. It stays 0 until the first GetEndToken reserves
        /// it.
        /// </summary>
        protected int NewPos;

        protected TPdfType ReadOnly;

        /// <summary>
        /// Becomes true once ContainsN has run, whether or not it wrote anything.
        /// </summary>
        internal bool WriteThrough;
        #endregion

        #region Properties

        protected abstract TUIFontStyle ShowAsPopup { get; }

        #endregion

        #region Public Properties
        public string CorModule
        {
            get
            {
                return Pipeline;
            }
        }

        #endregion

        #region Privates
        /// <summary>
        /// Spaces are stripped from the given name only, then the name is compared, ignoring case,
        /// with eight standard names. So "Times New Roman" matches only a token written without
        /// spaces.
        /// </summary>
        private static bool BinaryWrite(string VerticalOffset)
        {
            VerticalOffset = VerticalOffset.Replace(" ", String.Empty);
            return String.Equals(VerticalOffset, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.OrdinalIgnoreCase)
                || String.Equals(VerticalOffset, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.OrdinalIgnoreCase)
                || String.Equals(VerticalOffset, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.OrdinalIgnoreCase)
                || String.Equals(VerticalOffset, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.OrdinalIgnoreCase)
                || String.Equals(VerticalOffset, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.OrdinalIgnoreCase)
                || String.Equals(VerticalOffset, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.OrdinalIgnoreCase)
                || String.Equals(VerticalOffset, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.OrdinalIgnoreCase)
                || String.Equals(VerticalOffset, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Levels above zero build a new fallback on each call and do not cache it. At level zero
        /// or below, Drvdcls is created once, and each call passes it to Lighten.DoSquare before
        /// returning it. The result is null when Lighten is null and nothing is cached.
        /// </summary>
        protected SymbolProvider CreateEvents(int CaseSensitive)
        {
            if (CaseSensitive > 0)
                return Lighten != null ? Lighten.TestOfTypeD(CaseSensitive, ClusterSizeCmd, Retval) : null;

            if (Drvdcls == null && Lighten != null)
                Drvdcls = Lighten.TestOfTypeD(CaseSensitive, ClusterSizeCmd, Retval);

            if (Lighten != null && Drvdcls != null)
                Lighten.DoSquare(Drvdcls);
            return Drvdcls;
        }
        #endregion

        /// <summary>
        /// Names the simulated style for the faux bold/italic trace message; both flags together
        /// give BoldItalic.
        /// </summary>
        private static string ToBson(TUIFontStyle ScfEnergy)
        {
            if ((ScfEnergy & TUIFontStyle.Bold) != 0)
            {
                if ((ScfEnergy & TUIFontStyle.Italic) != 0)
                    return "BoldItalic";
                else
                    return "Bold";
            }

            if ((ScfEnergy & TUIFontStyle.Italic) != 0)
                return "Italic";

            return "Regular";
        }


        /// <summary>
        /// Tries in order: replacement by Inserter, then Launchpad3, then PatternHelper. A license
        /// failure retries recursively with the font from RevertToSelf.GetHRESULT(), keeping size
        /// and style, and with Method.SkipCString() as the unlicensed-font action.
        /// </summary>
        internal static SymbolProvider DateToString(TFontMapping SelectAll, TUIFont Mobile, bool CommentUri, int FormatMessage, TFontEmbed RawDocument, TFontSubset DBUserName, bool OptionalInput, bool DateRangeType, TPdfType MailSourceType, ViewRenderer NextCommandId, Seqable RenderThreads, ScriptCsArgs EllipseOffset, Method RevertToSelf)
        {
            // Replacement applies only for pdfX1A with CommentUri false, when all fonts are
            // replaced, or when standard fonts are replaced and the name passes BinaryWrite.
            if (MailSourceType == TPdfType.pdfX1A && !CommentUri && (SelectAll == TFontMapping.ReplaceAllFonts || (SelectAll == TFontMapping.ReplaceStandardFonts && BinaryWrite(Mobile.Name))))
                return new Inserter(Mobile, FormatMessage, DateRangeType, EllipseOffset);

            TUIFontStyle FauxStyle;
            FormattingMode NoNewTab = RenderThreads.VisitComment(Mobile, NextCommandId, DBUserName == TFontSubset.Subset, MailSourceType, out FauxStyle);

            // A nonzero FauxStyle means VisitComment did not find the requested bold or italic
            // face.
            if (FauxStyle != 0 && FlexCelTrace.SubProperty1)
                FlexCelTrace.TestLengthTwo(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, Mobile.Name, ToBson(FauxStyle)), Mobile.Name, FauxStyle));

            // This branch checks the license against MailSourceType, while the later branch uses
            // NoNewTab.Button.
            if (CommentUri || NoNewTab.TickPending.CookieCulture())
            {
                bool Failed;
                UnlicensedFontLevel(NoNewTab.TickPending, MailSourceType, Mobile.Name, RevertToSelf.PftPositive, out Failed);
                if (Failed)
                    return DateToString(SelectAll, TUIFont.Create(RevertToSelf.GetHRESULT(), Mobile.SizeInPoints, Mobile.Style), CommentUri, FormatMessage, RawDocument, DBUserName, OptionalInput, DateRangeType, MailSourceType, NextCommandId, RenderThreads, EllipseOffset, Method.SkipCString());

                return new Launchpad3(Mobile, FormatMessage, DBUserName, OptionalInput, DateRangeType, NoNewTab, FauxStyle, EllipseOffset);
            }

            // The embed decision starts from the setting or the font's own answer. A handler may
            // change it when AddParameter() is true. Every type except pdfX1A then forces it on,
            // so the handler's choice only counts for pdfX1A.
            bool ToEmbed = RawDocument == TFontEmbed.Embed || NoNewTab.TickPending.GetProcessName(RawDocument);

            if (NextCommandId.AddParameter())
            {
                FontEmbedEventArgs e = new FontEmbedEventArgs(Mobile, ToEmbed);
                NextCommandId.ReadCol(e);
                ToEmbed = e.Embed;
            }

            if (MailSourceType != TPdfType.pdfX1A) ToEmbed = true;

            {
                bool Failed = false;
                // The license is checked only when embedding, so a font that is not embedded
                // cannot fail here.
                if (ToEmbed)
                    UnlicensedFontLevel(NoNewTab.TickPending, NoNewTab.Button, Mobile.Name, RevertToSelf.PftPositive, out Failed);

                if (Failed)
                    return DateToString(SelectAll, TUIFont.Create(RevertToSelf.GetHRESULT(), Mobile.SizeInPoints, Mobile.Style), CommentUri, FormatMessage, RawDocument, DBUserName, OptionalInput, DateRangeType, MailSourceType, NextCommandId, RenderThreads, EllipseOffset, Method.SkipCString());

                return new PatternHelper(Mobile, FormatMessage, ToEmbed, DBUserName, OptionalInput, DateRangeType, NoNewTab, FauxStyle, EllipseOffset);
            }
        }

        /// <summary>
        /// Reports no failure when SWithMeta is false. Replace asks the caller to retry with
        /// another font. Ignore continues with a trace warning only for pdfX1A and throws for any
        /// other type. Error and any other value throw.
        /// </summary>
        private static void UnlicensedFontLevel(WebParameter PairwiseUnique, TPdfType SignUpLinkText, string BoolNull, TUnlicensedFontAction PeopleList, out bool UserMapper)
        {
            UserMapper = false;
            if (!PairwiseUnique.SWithMeta)
                return;

            switch (PeopleList)
            {
                case TUnlicensedFontAction.Replace:
                    UserMapper = true;
                    if (FlexCelTrace.SubProperty1)
                        FlexCelTrace.TestLengthTwo(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, BoolNull), BoolNull));
                    return;

                case TUnlicensedFontAction.Ignore:
                    if (SignUpLinkText != TPdfType.pdfX1A)
                    {
                        FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, BoolNull);
                        return;
                    }

                    if (FlexCelTrace.SubProperty1)
                        FlexCelTrace.TestLengthTwo(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, BoolNull), BoolNull));
                    return;

                case TUnlicensedFontAction.Error:
                default:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, BoolNull);
                    return;
            }
        }

        #region Constructors

        protected SymbolProvider(TUIFont DeliveryDate, int IdProperty, bool IsRemoveOn, ScriptCsArgs String3)
        {
            Pipeline = DeliveryDate.Name;
            Retval = IsRemoveOn;
            ClusterSizeCmd = DeliveryDate.Style;
            Lighten = String3;
            HorzPadding = IdProperty;
            WriteThrough = false;
        }
        #endregion

        #region Methods

        internal abstract Thoroughfare GetCallback(NamedModule CurrentTool, int Hometown, int AttributeCount, bool OtherMethods);

        public abstract SymbolProvider GetTwoArgs(int IsValueType, int DataType);

        public abstract double FlipVertical(NamedModule MenuBar, bool LogOnToolTip, int IsFaulted, int LineEnd);

        public abstract double TestOneTwo();
        public abstract double Donate();
        public abstract double ClearBundles();
        public abstract double BindWhere();
        public abstract double GetUsername();
        public abstract double FixHoleLinkage();
        public abstract double GetParamProps();

        public abstract void ConvertToShort(AsyncAction Passwd, Return Criteria);

        /// <summary>
        /// Writes the font's resource name, reserves NewPos on the first call, and passes it to
        /// InvalidateAll on every call. Subclasses call this before their own reservations.
        /// </summary>
        public virtual void GetEndToken(AsyncAction NewImageHeight, Return History)
        {
            Detail.ParseAliasList(NewImageHeight, TPdfTokens.GetString(TPdfToken.FontPrefix) + HorzPadding.ToString(CultureInfo.InvariantCulture) + " ");
            if (NewPos <= 0)
                NewPos = History.TryGet();

            FadeInFunction.InvalidateAll(NewImageHeight, NewPos);
        }

        /// <summary>
        /// The command combines prefix, identifier, the rounded ADouble and the font command token.
        /// If the new ModelBind equals TokenDuration, nothing is written and DECREASING stays -1.
        /// Otherwise the command is written, TranslateFlag runs when Routes is true, and
        /// TokenDuration becomes the new definition.
        /// </summary>
        public void ContainsN(AsyncAction SkipLockedRows, double ADouble, ref ModelBind TokenDuration, bool Routes, out double DECREASING)
        {
            WriteThrough = true;
            DECREASING = -1;
            string NewFont = String.Concat(TPdfTokens.GetString(TPdfToken.FontPrefix), HorzPadding.ToString(CultureInfo.InvariantCulture), " ", HmacAlgorithms.GetRank(ADouble), " ", TPdfTokens.GetString(TPdfToken.CommandFont));
            ModelBind NewFontDef = new ModelBind(NewFont, ShowAsPopup, ADouble);

            if (TokenDuration == NewFontDef)
                return;

            Detail.Test3x1(SkipLockedRows, NewFontDef.MouseInput);

            if (Routes)
                TranslateFlag(SkipLockedRows, TokenDuration, NewFontDef, ref DECREASING);

            TokenDuration = NewFontDef;
        }

        /// <summary>
        /// IconSize is the previous definition and HasLoadError the new one, so OldBold reads the
        /// new style and NewBold the old one. A bold new definition after a non-bold one, or with a
        /// different ReaderService, writes operand 2 and sets Bodytype to ReaderService / 35: 14
        /// gives 0.4. A non-bold one after a bold one writes 0 and sets 0. Otherwise Bodytype is
        /// left unchanged.
        /// </summary>
        private void TranslateFlag(AsyncAction OverloadedData, ModelBind IconSize, ModelBind HasLoadError, ref double Bodytype)
        {
            bool OldBold = (HasLoadError.NewlineChars & TUIFontStyle.Bold) != 0;
            bool NewBold = (IconSize.NewlineChars & TUIFontStyle.Bold) != 0;

            if (OldBold)
            {
                if (!NewBold || IconSize.ReaderService != HasLoadError.ReaderService)
                {
                    Detail.ParseAliasList(OverloadedData, "2 ");
                    Detail.ParseAliasList(OverloadedData, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                    Detail.ParseAliasList(OverloadedData, " ");

                    Bodytype = HasLoadError.ReaderService / 35.0;
                }
            }
            else if (NewBold)
            {
                Detail.ParseAliasList(OverloadedData, "0 ");
                Detail.ParseAliasList(OverloadedData, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                Detail.ParseAliasList(OverloadedData, " ");
                Bodytype = 0;
            }

            LogsJson = (HasLoadError.NewlineChars & TUIFontStyle.Italic) != 0;

            // When bit value 2 differs between the styles, a matrix write is queued: sheared
            // (AudioGreeting) if the new style is italic, plain (ServiceHandle) if not. Otherwise
            // CustomMods means nothing is pending.
            if ((((int)HasLoadError.NewlineChars & 2) != ((int)IconSize.NewlineChars & 2)))
            {
                if (LogsJson)
                    LazyStorage = FnMethod.AudioGreeting;
                else
                    LazyStorage = FnMethod.ServiceHandle;
            }
            else
                LazyStorage = FnMethod.CustomMods;
        }
        #endregion

        /// <summary>
        /// A pending matrix is written at (CurrentPolicy, Asserted) and then cleared. Otherwise a
        /// relative move is written. For italics, x is reduced by 0.3 times the y move, because the
        /// sheared matrix turns a y move into that much extra x. Example: x 40→50 and y 90→100 give
        /// an offset of -3 and operands 7 and 10.
        /// </summary>
        public void IsFloat(AsyncAction Statements, double CurrentPolicy, double Asserted, double Touched, double ContentToShow)
        {
            switch (LazyStorage)
            {
                case FnMethod.AudioGreeting:
                case FnMethod.ServiceHandle:
                    {
                        Detail.ParseAliasList(Statements, HmacAlgorithms.GetTypesString(Inject(CurrentPolicy, Asserted, LazyStorage == FnMethod.AudioGreeting), false));
                        Detail.Test3x1(Statements, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
                        LazyStorage = FnMethod.CustomMods;
                        break;
                    }
                default:
                    {
                        double ItalicOffset = LogsJson ? -Leased * (Asserted - ContentToShow) : 0;
                        Detail.Test3x1(Statements, HmacAlgorithms.GetRank(CurrentPolicy - Touched + ItalicOffset) + " " + HmacAlgorithms.GetRank(Asserted - ContentToShow) + " " + TPdfTokens.GetString(TPdfToken.CommandTextMove));
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the matrix [1 0 c 1 x y], where c = 0.3 slants the text for simulated italics.
        /// </summary>
        private double[] Inject(double CacheDecorator, double OriginalXri, bool SnapshotAge)
        {
            double Cos = SnapshotAge ? Leased : 0;
            return new double[]
                {
                    1, 0,
                    Cos, 1,
                    CacheDecorator, OriginalXri
                };
        }

        /// <summary>
        /// Shear factor shared by the matrix and by the move compensation in IsFloat.
        /// </summary>
        private const double Leased = 0.30;

        private FnMethod LazyStorage;

        private bool LogsJson;

        /// <summary>
        /// Both properties read the requested style stored at construction, not the style returned
        /// by ShowAsPopup.
        /// </summary>
        public bool BaseDeleteTask
        {
            get { return (ClusterSizeCmd & TUIFontStyle.Italic) != 0; }
        }
        public bool CustomErrors
        {
            get { return (ClusterSizeCmd & TUIFontStyle.Bold) != 0; }
        }

        /// <summary>
        /// True while TranslateFlag has queued a matrix that IsFloat has not yet written.
        /// </summary>
        public bool CreationImpl()
        {
            return LazyStorage != FnMethod.CustomMods;
        }
    }
}
