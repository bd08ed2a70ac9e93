/*
 * Abstract base for one PDF font entry, which keeps the font name, the requested style, the number
 * used in its resource name and a PoolFiber that supplies further entries by level. The static
 * PutStatus decides which concrete entry to build from the mapping, embedding, subset and
 * licensing options, and calls itself again with a replacement font when the licence check asks
 * for one. When page content is written, ReadTypes emits a font-selection command only if the font
 * state held in the caller's ArrayBuilder changes. Its call to CountAggregate records bold and
 * italic changes in DumpResponse and NameTerminator, which AreNotSame then uses the next time it
 * positions text. Subclasses supply the metric accessors at the end.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class AffectedEntity
    {
        /// <summary>
        /// Number added after the font prefix token to build the resource name in both MultiModules
        /// and ReadTypes.
        /// </summary>
        protected int OriginalStream;
        /// <summary>
        /// Font name from the constructor, exposed as FormKey and used in error messages.
        /// </summary>
        protected string AutoMappers;
        protected TUIFontStyle NoSubject;
        protected bool CommentParser;
        /// <summary>
        /// PDF object number; it stays at or below zero until MultiModules first fetches one, and
        /// is then reused so every later write refers to the same object.
        /// </summary>
        protected int CloseText;
        protected TPdfType Deserializers;
        /// <summary>
        /// Cached entry that Start2 returns for levels of zero or below.
        /// </summary>
        [HoganPipeline]
        [Borrower]
        protected AffectedEntity DateTimePrompt;
        [Borrower]
        protected PoolFiber Cres1;
        /// <summary>
        /// Cleared by the constructor and set by ReadTypes once this font has been selected in
        /// content.
        /// </summary>
        internal bool Observer;
        /// <summary>
        /// Style stored in each ArrayBuilder that ReadTypes builds, so a change of style alone
        /// produces a different state.
        /// </summary>
        protected abstract TUIFontStyle NewRangeStart { get; }



        internal abstract CSharp542 TestTwoMinKeys(TokenRegistry SetIsSpecified, int SelectionLayer, int ButtonWidget, bool GitRepoRoot);
        public string FormKey { get { return AutoMappers; } }

        /// <summary>
        /// Removes every space first, so a name written with spaces can match a token written
        /// without them. The comparison ignores case, and the method returns true if the name
        /// equals any of the eight listed tokens.
        /// </summary>
        private static bool ClearAsync(string Interfaces)
        {
            Interfaces = Interfaces.Replace(" ", string.Empty);
            return string.Equals(Interfaces, CommandBinder.GetAccessToken(TPdfToken.StHelvetica), System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(Interfaces, CommandBinder.GetAccessToken(TPdfToken.StTimes), System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(Interfaces, CommandBinder.GetAccessToken(TPdfToken.StArial), System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(Interfaces, CommandBinder.GetAccessToken(TPdfToken.StCourier), System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(Interfaces, CommandBinder.GetAccessToken(TPdfToken.StCourierNew), System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(Interfaces, CommandBinder.GetAccessToken(TPdfToken.StMicrosoftSansSerif), System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(Interfaces, CommandBinder.GetAccessToken(TPdfToken.StMicrosoftSerif), System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(Interfaces, CommandBinder.GetAccessToken(TPdfToken.StTimesNewRoman), System.StringComparison.OrdinalIgnoreCase)
                ;
        }



        /// <summary>
        /// A positive level asks Cres1 for a new entry on every call and caches nothing. Level zero
        /// or below creates DateTimePrompt once, calls OnScopeChanged with it on each call, and
        /// returns it. Both branches return null when Cres1 is null.
        /// </summary>
        protected AffectedEntity Start2(int TravelMode)
        {
            if (TravelMode > 0) return Cres1 != null ? Cres1.AbsInfo(TravelMode, NoSubject, CommentParser) : null;

            if (DateTimePrompt == null && Cres1 != null) DateTimePrompt = Cres1.AbsInfo(TravelMode, NoSubject, CommentParser);
            if (Cres1 != null && DateTimePrompt != null) Cres1.OnScopeChanged(DateTimePrompt);
            return DateTimePrompt;
        }

        public abstract AffectedEntity WriteFile(int AtTime, int Positions);
        public abstract double StopEditing(TokenRegistry NumberUpdated, bool ActionName, int DetailTable, int ExcludePaths);
        public abstract void LogRoute(AbstractParser Bibliography, LayerActions LeaseId);

        private static string GenericType(TUIFontStyle LineRange)
        {
            if ((LineRange & TUIFontStyle.Bold) != 0)
            {
                if ((LineRange & TUIFontStyle.Italic) != 0) return "BoldItalic";
                return "Bold";
            }

            if ((LineRange & TUIFontStyle.Italic) != 0) return "Italic";
            return "Regular";
        }

        internal static AffectedEntity PutStatus(TFontMapping FlowDirection, TUIFont SwitchToken, bool HeadRevision, int TaskIndexes, TFontEmbed BaseText, TFontSubset ObjectsLoaded, bool Mapped, bool LoggingRules, TPdfType ExtentCount, VariableSlot TestStream, EndpointModel AbsoluteUrl, PoolFiber CommandText, OwinConstants MaxRedirects)
        {
            // With a zero ExtentCount and HeadRevision off, ReplaceAllFonts, or the zero mapping
            // with a name found by ClearAsync, builds an IsPartial entry without loading any font
            // data.
            if ((int)ExtentCount == 0 && !HeadRevision)
            {
                //Use straight font
                if (FlowDirection == TFontMapping.ReplaceAllFonts || ((int)FlowDirection == 0 && ClearAsync(SwitchToken.Name)))
                {
                    return new IsPartial(SwitchToken, TaskIndexes, LoggingRules, CommandText);
                }
            }

            TUIFontStyle SwitchStack;
            // Returns a shared CustomerDTO from the cache. SwitchStack receives the bold and
            // italic bits that were requested but that the font data does not provide.
            CustomerDTO Moved = AbsoluteUrl.CopyDatabase(SwitchToken, TestStream, ObjectsLoaded == TFontSubset.Subset, ExtentCount, out SwitchStack);

            // The missing-style warning is raised only while tracing has listeners.
            if ((int)SwitchStack != 0 && FlexCelTrace.HasVariables)
            {
                FlexCelTrace.TestNotEquals(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, SwitchToken.Name, GenericType(SwitchStack)), SwitchToken.Name,
                    SwitchStack));
            }

            bool Fault;
            // In this branch the licence check uses ExtentCount. A Fault restarts the whole
            // selection with the font from MaxRedirects.NotEmpty(), keeping the size and style but
            // passing new OwinConstants.
            if (HeadRevision || Moved.TransactionId.GetColorBgra())
            {
                SetCharBuffer(Moved.TransactionId, ExtentCount, SwitchToken.Name, MaxRedirects.StartColumn, out Fault);
                if (Fault) return PutStatus(FlowDirection, TUIFont.Create(MaxRedirects.NotEmpty(), SwitchToken.SizeInPoints, SwitchToken.Style), HeadRevision, TaskIndexes, BaseText, ObjectsLoaded, Mapped, LoggingRules, ExtentCount, TestStream, AbsoluteUrl, CommandText, OwinConstants.ForOpenType());
                else return new MethodEntry(SwitchToken, TaskIndexes, ObjectsLoaded, Mapped, LoggingRules, Moved, SwitchStack, CommandText);
            }

            // The font is embedded either when the caller asked for Embed or when the font data
            // accepts the given embed mode.
            bool EntityFound = BaseText == TFontEmbed.Embed || Moved.TransactionId.SiteName(BaseText);

            // A registered handler sees the proposed value and may override it through e.Embed.
            if (TestStream.PlusRegister1())
            {
                FontEmbedEventArgs e = new FontEmbedEventArgs(SwitchToken, EntityFound);
                TestStream.TestTwoNulls(e);
                EntityFound = e.Embed;
            }

            // A nonzero ExtentCount forces embedding, even over the handler's choice.
            if ((int)ExtentCount != 0) EntityFound = true;

            bool SSLIoHandler = false;

            // Licensing is checked only for embedded fonts, so a font that is not embedded never
            // leads to a replacement.
            if (EntityFound)
            {
                SetCharBuffer(Moved.TransactionId, Moved.Verbatim, SwitchToken.Name, MaxRedirects.StartColumn, out SSLIoHandler);
            }


            if (SSLIoHandler)
                return PutStatus(FlowDirection, TUIFont.Create(MaxRedirects.NotEmpty(), SwitchToken.SizeInPoints, SwitchToken.Style), HeadRevision, TaskIndexes, BaseText, ObjectsLoaded, Mapped, LoggingRules, ExtentCount, TestStream, AbsoluteUrl, CommandText, OwinConstants.ForOpenType());
            else
                return new ExitProcessor(SwitchToken, TaskIndexes, EntityFound, ObjectsLoaded, Mapped, LoggingRules, Moved, SwitchStack, CommandText);
        }

        /// <summary>
        /// Patterns starts false and stays false unless the font data reports a licence restriction
        /// (InsertedText) and the action is Replace. Ignore throws only when NumParams is nonzero
        /// and otherwise just traces. Error and any other value throw.
        /// </summary>
        private static void SetCharBuffer(TextAnchorNode Difference, TPdfType NumParams, string Completed, TUnlicensedFontAction MINUTE, out bool Patterns)
        {
            Patterns = false;
            if (!Difference.InsertedText) return;
            switch (MINUTE)
            {
                case TUnlicensedFontAction.Ignore:
                    if ((int)NumParams != 0)
                    {
                        FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, Completed);
                        return;
                    }
                    if (FlexCelTrace.HasVariables)
                    {
                        FlexCelTrace.TestNotEquals(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, Completed), Completed));
                    }
                    return;

                case TUnlicensedFontAction.Replace:
                    Patterns = true;
                    if (FlexCelTrace.HasVariables)
                    {
                        FlexCelTrace.TestNotEquals(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, Completed), Completed));
                    }
                    return;

                case TUnlicensedFontAction.Error:
                default:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, Completed);
                    return;
            }
        }

        

        /// <summary>
        /// Observer starts false, and CloseText stays zero until MultiModules assigns it.
        /// </summary>
        protected AffectedEntity(TUIFont SystemCore, int AllSchedulers, bool CodeString, PoolFiber IsLaunchingNew)
        {
            AutoMappers = SystemCore.Name;
            CommentParser = CodeString;

            NoSubject = SystemCore.Style;
            Cres1 = IsLaunchingNew;
            OriginalStream = AllSchedulers;
            Observer = false;
        }

        /// <summary>
        /// Writes the resource name followed by a space (with index 3, the prefix token then "3 "),
        /// and then the reference to the object number fetched the first time.
        /// </summary>
        public virtual void MultiModules(AbstractParser Between, LayerActions ConnectionType)
        {
            ChaserCaughtUp.CreateKeyInput(Between, CommandBinder.GetAccessToken(TPdfToken.FontPrefix) + OriginalStream.ToString(CultureInfo.InvariantCulture) + " ");
            if (CloseText <= 0) CloseText = ConnectionType.JValueEquals();
            Refund.ProcessBundles(Between, CloseText);
        }


        /// <summary>
        /// RemovalLength starts at -1 and keeps that value unless a bold change occurs. The command
        /// holds the prefix, the index, the formatted size and the font command. Cursor holds the
        /// state between calls: when it equals the new state, nothing is written and Observer is
        /// still set.
        /// </summary>
        public void ReadTypes(AbstractParser EmailLink, double LifetimeEvent, ref ArrayBuilder Cursor, bool AsToken, out double RemovalLength)
        {
            Observer = true;
            RemovalLength = -1;
            string Control = CommandBinder.GetAccessToken(TPdfToken.FontPrefix) + OriginalStream.ToString(CultureInfo.InvariantCulture) + " " + PInvoke.SplitValues(LifetimeEvent) + " " + CommandBinder.GetAccessToken(TPdfToken.CommandFont);

            ArrayBuilder MailerPath = new ArrayBuilder(Control, NewRangeStart, LifetimeEvent);
            if (Cursor == MailerPath) return;

            // Style changes are handled only after the selection command is written, and only when
            // AsToken is set.
            ChaserCaughtUp.EmitDispose(EmailLink, MailerPath.Documentation);

            if (AsToken) CountAggregate(EmailLink, Cursor, MailerPath, ref RemovalLength);

            // Cursor must be updated last so that the next call compares against the state just
            // written.
            Cursor = MailerPath;
        }

        /// <summary>
        /// Becoming bold, or staying bold with a different Method1, writes "2 " followed by the
        /// rendering token and sets IsBoolean to Method1/35 (14 gives 0.4). Leaving bold writes "0
        /// " and sets IsBoolean to 0. Staying bold at the same Method1 writes nothing.
        /// </summary>
        private void CountAggregate(AbstractParser PageEnumerator, ArrayBuilder ValueOne, ArrayBuilder SendEmail, ref double IsBoolean)
        {
            bool ParamC = (SendEmail.Bearer & TUIFontStyle.Bold) != 0;
            bool ParamB = (ValueOne.Bearer & TUIFontStyle.Bold) != 0;
            if (ParamC)
            {
                if ((!ParamB) || ValueOne.Method1 != SendEmail.Method1)
                {
                    ChaserCaughtUp.CreateKeyInput(PageEnumerator, "2 ");
                    ChaserCaughtUp.CreateKeyInput(PageEnumerator, CommandBinder.GetAccessToken(TPdfToken.CommandTextRendering));
                    ChaserCaughtUp.CreateKeyInput(PageEnumerator, " ");
                    IsBoolean = SendEmail.Method1 / 35.0;
                }
            }
            else if (ParamB)
            {
                ChaserCaughtUp.CreateKeyInput(PageEnumerator, "0 ");
                ChaserCaughtUp.CreateKeyInput(PageEnumerator, CommandBinder.GetAccessToken(TPdfToken.CommandTextRendering));
                ChaserCaughtUp.CreateKeyInput(PageEnumerator, " ");

                IsBoolean = 0;
            }

            NameTerminator = (SendEmail.Bearer & TUIFontStyle.Italic) != 0;
            // A change in the italic bit queues Locator when turning italic on and ContentType
            // when turning it off. With no change, FnDo18 is stored.
            if (((int)SendEmail.Bearer & (int)TUIFontStyle.Italic) != ((int)ValueOne.Bearer & (int)TUIFontStyle.Italic))
            {
                if (NameTerminator) DumpResponse = ReduceProduct.Locator;
                else DumpResponse = ReduceProduct.ContentType;
            }
            else DumpResponse = ReduceProduct.FnDo18;
        }
        /// <summary>
        /// Shear factor, used both as the third text-matrix entry and as the horizontal correction
        /// in AreNotSame.
        /// </summary>
        private const double ValueBacking = 0.3;
        /// <summary>
        /// Pending action written by CountAggregate and used up by AreNotSame.
        /// </summary>
        private ReduceProduct DumpResponse;
        private bool NameTerminator;
        /// <summary>
        /// A queued italic change writes an absolute matrix, with shear 0.3 when turning on and 0
        /// when turning off, and then resets the action. Otherwise it writes a relative move. For
        /// example, DeleteLayer 100, StartOver 90, IsVariadic 500 and BuildingEngine 512 give dy =
        /// -12, and in italic a correction of 3.6, so dx = 13.6.
        /// </summary>
        public void AreNotSame(AbstractParser DateTimeValue, double DeleteLayer, double IsVariadic, double StartOver, double BuildingEngine)
        {
            switch (DumpResponse)
            {
                case ReduceProduct.ContentType:
                case ReduceProduct.Locator:
                    ChaserCaughtUp.CreateKeyInput(DateTimeValue, PInvoke.LoadTestModule(ScalePoint(DeleteLayer, IsVariadic, DumpResponse == ReduceProduct.Locator), false));
                    ChaserCaughtUp.EmitDispose(DateTimeValue, " " + CommandBinder.GetAccessToken(TPdfToken.CommandTextMatrix));
                    DumpResponse = ReduceProduct.FnDo18;
                    return;
            }

            double Arg = NameTerminator ? -ValueBacking * (IsVariadic - BuildingEngine) : 0;
            ChaserCaughtUp.EmitDispose(DateTimeValue, PInvoke.SplitValues(DeleteLayer - StartOver + Arg) + " " + PInvoke.SplitValues(IsVariadic - BuildingEngine) + " " + CommandBinder.GetAccessToken(TPdfToken.CommandTextMove));
        }

        /// <summary>
        /// Builds the six entries {1, 0, s, 1, x, y}, where s is ValueBacking only when CustomerÆøå
        /// is true.
        /// </summary>
        private double[] ScalePoint(double Before, double DefaultObject, bool CustomerÆøå)
        {
            double MenuProx = CustomerÆøå ? ValueBacking : 0.0;

            double[] Name = new double[] { 1, 0, MenuProx, 1, Before, DefaultObject };

            return Name;
        }

        public bool RevertToSelf { get { return (NoSubject & TUIFontStyle.Italic) != 0; } }
        public bool ToAbsolute { get { return (NoSubject & TUIFontStyle.Bold) != 0; } }
        /// <summary>
        /// True while DumpResponse holds a nonzero value.
        /// </summary>
        public bool LeftShift() { return ((int)DumpResponse) != 0; }
        public abstract double CommitMany();
        public abstract double RedirectAction();
        public abstract double TestAsBsonNull();
        public abstract double NameToCode();
        public abstract double AddWidget();
        public abstract double Orientation();
        public abstract double CreateQuery();
    }
}
