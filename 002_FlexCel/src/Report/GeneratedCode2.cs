/*
 * Builds and evaluates the report-tag nodes for joining a field across a data source, IF, IFS,
 * SWITCH, EVALUATE, cell references, include, regex and formula tags. Every class except
 * FilterConfig has a static factory that checks the tag's argument count, parses each argument
 * into a StringLower or TOneCellValue child, and passes a TValueType to its base constructor. At
 * evaluation time each VisitBinary override receives the same four int coordinates and a
 * CaseLabel, and most write their result into the CaseLabel's Doers, either directly or by
 * evaluating a child chosen by CreateModel. Nesting of cell references and EVALUATE tags is
 * bounded by comparing a PdbFile's PersonName depth with FlexCelReport.ExpressionRecursionLimit.
 * Every Dispose override here disposes the child values its node holds and calls base.Dispose in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Joins the values of one field over every record of a data source into a single string,
    /// putting Completed between values; MarkAsChanged is the only way to build one, because the
    /// constructor is private.
    /// </summary>
    internal class SystemInit : TaskEntry
    {
        /// <summary>
        /// Separator placed between two appended values; when null, values are concatenated with
        /// nothing between them.
        /// </summary>
        private readonly string Completed;

        private SystemInit(
            string PrimaryKey,
            TOneCellValue AutoPostBack,
            DefaultImpl DecimalValue,
            int SourcePath,
            StringLower LoginValidator,
            StringLower AddMethod,
            string MainWindowBusy,
            string Deselect,
            TValueType LoginCommand
        ):base(PrimaryKey,AutoPostBack, DecimalValue,
            SourcePath,LoginValidator,AddMethod,MainWindowBusy,LoginCommand)
        {
            Completed=Deselect;
        }
        /// <summary>
        /// Splits the tag text into at most four parts: PreFunc[0] names the source and field,
        /// PreFunc[1] is the separator, and PreFunc[2] and PreFunc[3] are optional expressions.
        /// AceReverse comes from HasLoadError.OtherOperators, and the column index is looked up
        /// through it.
        /// </summary>
        internal static Migration MarkAsChanged(ExcelFile IsVirtualCall, PdbFile Expiration, int Decimal2,
            TOneCellValue JsonConvert, TRichString OnKeyword, TRichString SubCategory, DefaultImpl IsRootClass,
            FlexCelReport HasLoadError)
        {
            TRichString[] PreFunc = new TRichString[4];
            // Later code treats a null slot in the four-slot array as a part the tag did not
            // supply, so every optional slot is checked before use.
            DenialReason.LinkedResource(OnKeyword, SubCategory, PreFunc, true);

            string BeforeFunc;
            string ErrorInbreak;
            TRichString AfterPropertyItem;
            // PreFunc[0] is split into BeforeFunc, used to look up AceReverse, and ErrorInbreak,
            // used to find the column. The flag tells the parse whether a third part was given.
            FooLayout.ImportTypeBase(PreFunc[0], out BeforeFunc, out ErrorInbreak, out AfterPropertyItem, PreFunc[2] != null);

            // Without a second part the separator is a single space, so "a" and "b" join to "a b".
            // A supplied separator is converted with the invariant culture.
            string Tools = PreFunc[1] == null ? " " : Convert.ToString(DenialReason.SetEnd(PreFunc[1]), CultureInfo.InvariantCulture);

            DefaultImpl AceReverse = HasLoadError.OtherOperators(IsRootClass, BeforeFunc, (string)OnKeyword);


            StringLower Condition = null;
            // A third part that is empty or only whitespace counts as absent, leaving Condition
            // null.
            if (PreFunc[2] != null && PreFunc[2].ToString().Trim().Length > 0)
            {
                Condition = new StringLower(PreFunc[2].ToString(), IsVirtualCall, AceReverse, HasLoadError, Expiration);
            }

            StringLower StatusFlag = null;
            // The fourth part follows the same rule, so a blank value leaves StatusFlag null.
            if (PreFunc[3] != null && PreFunc[3].ToString().Trim().Length > 0)
            {
                StatusFlag = new StringLower(PreFunc[3].ToString(), IsVirtualCall, AceReverse, HasLoadError, Expiration);
            }

            // The column index is resolved only when there is no Condition expression; otherwise
            // it stays -1. Both values go to the base constructor.
            int SourcePath = -1;
            if (Condition == null)
            {
                SourcePath = AceReverse.ChildObject.SimpleTest2(ErrorInbreak);
            }

            // The node key is the tag text. TValueType.Aggregate marks the node kind for the base
            // class.
            return new SystemInit(
                Convert.ToString((string)OnKeyword, CultureInfo.CurrentCulture),
                JsonConvert,
                AceReverse,
                SourcePath,
                Condition,
                StatusFlag,
                DtoChildObject.DetachDragDrop(PreFunc[2]),
                Tools,
                TValueType.Aggregate);
        }

        /// <summary>
        /// Walks the records of RestRootUrl.ChildObject from start to end and joins every usable
        /// value into a string that becomes SomeBool.Doers.
        /// </summary>
        protected override void VisitBinary(int FormName, int DeletedSize, int AllowsAmount, int LanguageVendor, CaseLabel SomeBool)
        {
            SomeBool.Adapter = ClaimedIdLabel;
            Address AddressOffset = RestRootUrl.ChildObject;
            // AsMapKeys and WriteModifiers are called on the cursor before the loop, which then
            // runs until Unless reports the end.
            AddressOffset.AsMapKeys();
            AddressOffset.WriteModifiers();

            StringBuilder Result = new StringBuilder();
            bool IncludeSeparator = true;
            while (!AddressOffset.Unless())
            {
                try
                {
                    // Records for which Delete4 returns true are skipped. The continue still runs
                    // the finally block, so the cursor advances and the loop cannot stall on a
                    // skipped record.
                    if (Delete4(AddressOffset, FormName, DeletedSize, AllowsAmount, LanguageVendor, SomeBool)) continue;

                    object LocalResult = CloseDocument(AddressOffset, FormName, DeletedSize, AllowsAmount, LanguageVendor, SomeBool);

                    // Null values and values for which MainForm.RedirectToUrl returns true add
                    // neither text nor a separator. With separator ", ", the values "a", null, "b"
                    // give "a, b".
                    if (MainForm.RedirectToUrl(LocalResult) || LocalResult == null) continue;
                    // IncludeSeparator stays true only until the first value is appended, which
                    // keeps the separator from appearing at the front of the result.
                    if (!IncludeSeparator && Completed != null)
                        Result.Append(Completed);
                    Result.Append(LocalResult.ToString());
                    IncludeSeparator = false;
                }
                finally
                {
                    // SetRequest runs after every iteration, including skipped records and
                    // iterations that throw, so each record is visited once.
                    AddressOffset.SetRequest();
                }
            }

            // When no record contributes a value, the result is an empty string.
            SomeBool.Doers = Result.ToString();
        }
    }


    /// <summary>
    /// IF tag node: evaluates a condition and then evaluates only one of two stored values.
    /// </summary>
    internal class AzureADClient : Migration
    {
        /// <summary>
        /// LocalMarkC is the condition text passed to CheckComImport, GENERICINST is the parsed
        /// condition, HEADER is the value for a true condition, and SudoRequired is the value
        /// otherwise.
        /// </summary>
        private readonly string LocalMarkC;
        private readonly StringLower GENERICINST;
        private readonly TOneCellValue HEADER;
        private readonly TOneCellValue SudoRequired;

        internal AzureADClient(string FieldType, TOneCellValue ExternalTcpIp, string BehaviorType,
            StringLower NodeValue, TOneCellValue IndexName, TOneCellValue CallLocation)
            : base(FieldType, TValueType.IF, -1)
        {
            GENERICINST = NodeValue;
            HEADER = IndexName;
            SudoRequired = CallLocation;
            LocalMarkC = BehaviorType;
        }


        /// <summary>
        /// Fragment holds up to three parts: [0] is the required condition, [1] is the value for
        /// true and [2] is the value for false.
        /// </summary>
        internal static AzureADClient SwitchOut(ExcelFile HasCoordinates, PdbFile HttpBadRequest,
            int SymMethod, DefaultImpl RunCommandFunc, FlexCelReport ZOrder,
            TOneCellValue PrevTokenKind, TRichString ContentToShow, TRichString LengthInMeters)
        {
            TRichString[] Fragment = new TRichString[3];
            DenialReason.LinkedResource(ContentToShow, LengthInMeters, Fragment, true);
            // A missing condition, or one that is only whitespace, throws ErrMissingArgs with the
            // whole tag text.
            if (Fragment[0] == null || string.IsNullOrEmpty(Fragment[0].ToString().Trim()))
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ContentToShow.ToString());

            // GroupEquals takes this int by ref and may change it. Separate copies of SymMethod
            // stop a change made while parsing one branch from reaching the parse of the other.
            int Cheap = SymMethod;
            int Disable = SymMethod;

            return new AzureADClient(ContentToShow.ToString(), PrevTokenKind,
                Fragment[0].ToString(), new StringLower(Fragment[0].ToString(), HasCoordinates, RunCommandFunc, ZOrder, HttpBadRequest),
                DenialReason.EnsureSize(DenialReason.GroupEquals(HasCoordinates, Fragment[1], ref Cheap), HasCoordinates, HttpBadRequest, Cheap,
                    RunCommandFunc, ZOrder),
                DenialReason.EnsureSize(DenialReason.GroupEquals(HasCoordinates, Fragment[2], ref Disable), HasCoordinates, HttpBadRequest, Disable,
                    RunCommandFunc, ZOrder));
        }


        /// <summary>
        /// Only the two branch values are disposed here. Because base.Dispose sits in finally, it
        /// still runs if a branch's Dispose throws.
        /// </summary>
        protected override void Dispose(bool MaximumValue)
        {
            try
            {
                if (MaximumValue)
                {
                    if (HEADER != null) HEADER.Dispose();
                    if (SudoRequired != null) SudoRequired.Dispose();
                }
            }
            finally
            {
                base.Dispose(MaximumValue);
            }
        }

        /// <summary>
        /// The base visit runs first. Then the branch is chosen, reported to MetaInfo when one
        /// exists, and evaluated straight into Ordered.
        /// </summary>
        protected override void VisitBinary(int BindingParser, int Flags32, int MyLookup, int MinVersion, CaseLabel Ordered)
        {
            base.VisitBinary(BindingParser, Flags32, MyLookup, MinVersion, Ordered);
            TOneCellValue LineDown = CreateModel(BindingParser, Flags32, MyLookup, MinVersion, Ordered.MetaInfo, Ordered.ReturnToArgs);
            if (Ordered.MetaInfo != null)
                Ordered.MetaInfo.CheckComImport(LocalMarkC, ReferenceEquals(LineDown, HEADER));

            LineDown.CanBeVolatile(BindingParser, Flags32, MyLookup, MinVersion, Ordered);
        }

        internal override TOneCellValue CreateModel(int IsEmptyElement, int MoreData, int ShowSpinner,
            int ExpirationTime, WriteHtml ReflectionEx, int Tooltip)
        {
	    // The condition is evaluated through PlusEq at the same coordinates; true selects HEADER
	    // and any other outcome selects SudoRequired.
	    if (GENERICINST.PlusEq(IsEmptyElement, MoreData, ShowSpinner,ExpirationTime, ReflectionEx, Tooltip)) return HEADER;

            return SudoRequired;
        }
    }

    /// <summary>
    /// IFS tag node: holds condition and value pairs and returns the value of the first condition
    /// that holds.
    /// </summary>
    internal class TableOperation : Migration
    {
        private readonly MvxThreadSleep[] TheFlashObject;

        internal TableOperation(string RuntimeVersion, TOneCellValue BuildNumber, MvxThreadSleep[] DefaultValue)
            : base(RuntimeVersion, TValueType.IFS, -1)
        {
            TheFlashObject = DefaultValue;
        }


        /// <summary>
        /// Arguments must come in condition and value pairs, with at least one pair.
        /// </summary>
        internal static TableOperation LoadFromBinary(ExcelFile SupportedTypes, PdbFile JoinKeyword,
            int Values3, DefaultImpl OwnerName, FlexCelReport ServerUrl,
            TOneCellValue MatchCaseText, TRichString LastIndexSize, TRichString CanBeSet)
        {
            List<TRichString> FooDeferred = new List<TRichString>();
            DenialReason.OnReceiving(LastIndexSize, CanBeSet, FooDeferred);
            // Four arguments give two pairs. Three arguments fail with ErrArgsMustBeEven, and one
            // or zero fail with ErrMissingArgs.
            if (FooDeferred.Count < 2)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, LastIndexSize.ToString());
            if (FooDeferred.Count % 2 != 0)
                FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, LastIndexSize.ToString());

            MvxThreadSleep[] DefaultValue = new MvxThreadSleep[FooDeferred.Count / 2];
            for (int i = 0; i < DefaultValue.Length; i++)
            {
                // Pair i takes its condition from index i*2 and its value from index i*2+1, so
                // with four arguments pair 1 uses arguments 2 and 3. The condition text is also
                // kept in TargetRole for reporting.
                DefaultValue[i].TargetRole = FooDeferred[i * 2].ToString();
                DefaultValue[i].ConstantValue = new StringLower(FooDeferred[i * 2].ToString(), SupportedTypes, OwnerName, ServerUrl, JoinKeyword);

                // Height is reset to Values3 for each pair because GroupEquals may change it by
                // ref.
                int Height = Values3;

                DefaultValue[i].OptionalMap = DenialReason.EnsureSize(DenialReason.GroupEquals(SupportedTypes, FooDeferred[i * 2 + 1], ref Height), SupportedTypes, JoinKeyword,
                    Height, OwnerName, ServerUrl);
            }

            return new TableOperation(LastIndexSize.ToString(), MatchCaseText, DefaultValue);
        }


        /// <summary>
        /// Only each pair's value is disposed; the condition expressions are left alone.
        /// </summary>
        protected override void Dispose(bool CaseSensitive)
        {
            try
            {
                if (CaseSensitive && TheFlashObject != null)
                {
                    for (int i = 0; i < TheFlashObject.Length; i++)
                    {
                        if (TheFlashObject[i].OptionalMap != null) TheFlashObject[i].OptionalMap.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(CaseSensitive);
            }
        }

        protected override void VisitBinary(int Screen, int TheInt1, int FormatMessage, int PauseSession, CaseLabel SomeInt)
        {
            base.VisitBinary(Screen, TheInt1, FormatMessage, PauseSession, SomeInt);

            TOneCellValue LineDown = CreateModel(Screen, TheInt1, FormatMessage, PauseSession, SomeInt.MetaInfo, SomeInt.ReturnToArgs);

            // When no condition holds, the result is ErrNA and nothing else is evaluated.
            if (LineDown == null)
            {
                SomeInt.Doers = TFlxFormulaErrorValue.ErrNA;
                return;
            }
            LineDown.CanBeVolatile(Screen, TheInt1, FormatMessage, PauseSession, SomeInt);
        }

        /// <summary>
        /// Conditions are tested in argument order, and those after the first true one are never
        /// evaluated. When Preferred exists, the winning condition text is passed to it.
        /// </summary>
        internal override TOneCellValue CreateModel(int PropertyB, int NextPage, int RequestCountry,
            int MemberMapping, WriteHtml Preferred, int KeepFileOpen)
        {
            for (int i = 0; i < TheFlashObject.Length; i++)
            {
                if (TheFlashObject[i].ConstantValue.PlusEq(PropertyB, NextPage, RequestCountry, MemberMapping, Preferred, KeepFileOpen))
                {
                    if (Preferred != null)
                        Preferred.CheckComImport(TheFlashObject[i].TargetRole, true);
                    return TheFlashObject[i].OptionalMap;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// SWITCH tag node: compares one expression with a list of case values and returns the result
    /// paired with the first case that matches.
    /// </summary>
    internal class DataDirectory : Migration
    {
        /// <summary>
        /// LeftThumb is the expression being compared, PagesUsed holds the cases, and SignedVersion
        /// is the workbook's 1904-date setting used when the compared values are converted.
        /// </summary>
        private readonly TOneCellValue LeftThumb;
        private readonly MvxThreadSleep[] PagesUsed;
        private readonly bool SignedVersion;

        internal DataDirectory(string StrokeText, TOneCellValue ReadOutEvents, TOneCellValue CastTypeToken,
            MvxThreadSleep[] InDocument, bool RetryToolTip)
            : base(StrokeText, TValueType.SWITCH, -1)
        {
            LeftThumb = CastTypeToken;
            PagesUsed = InDocument;
            SignedVersion = RetryToolTip;
        }

        /// <summary>
        /// Argument 0 is the expression and the rest are match and result pairs, with an optional
        /// lone trailing argument as the default.
        /// </summary>
        internal static DataDirectory VisitTypeIs(ExcelFile ModelResult, PdbFile IsExtracted,
            int FillColor, DefaultImpl DefaultWidth, FlexCelReport MobileUrl,
            TOneCellValue Afternoon, TRichString Progress, TRichString IsCool)
        {
            List<TRichString> FooDeferred = new List<TRichString>();
            DenialReason.OnReceiving(Progress, IsCool, FooDeferred);
            // Fewer than three arguments, meaning no complete case, throws ErrMissingArgs.
            if (FooDeferred.Count < 3)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Progress.ToString());

            // Counts worked through: 3 arguments give one case using arguments 1 and 2. 4
            // arguments give cases (1,2) and a default from argument 3. 5 arguments give cases
            // (1,2) and (3,4) with no default.
            MvxThreadSleep[] DefaultValue = new MvxThreadSleep[FooDeferred.Count / 2];
            int i;
            int Height;
            for (i = 0; i < DefaultValue.Length; i++)
            {
                int k = 1 + i * 2;
                // A match value is read only when a result still follows it. Otherwise index k is
                // the trailing default and becomes that entry's result.
                if (k < FooDeferred.Count - 1)
                {
                    DefaultValue[i].TargetRole = FooDeferred[k].ToString();
                    DefaultValue[i].ConstantValue = new StringLower(FooDeferred[k].ToString(), ModelResult, DefaultWidth, MobileUrl, IsExtracted);
                    k++;
                }
                else
                {
                    // The default entry leaves ConstantValue unassigned, and CreateModel treats a
                    // null ConstantValue as matching any value.
                    DefaultValue[i].TargetRole = "(default)";
                }

                Height = FillColor;

                DefaultValue[i].OptionalMap = DenialReason.EnsureSize(DenialReason.GroupEquals(ModelResult, FooDeferred[k], ref Height), ModelResult, IsExtracted, Height,
                    DefaultWidth, MobileUrl);
            }

            // Height is reset again before the expression at index 0 is parsed, because each loop
            // iteration may have changed it.
            Height = FillColor;

            return new DataDirectory(Progress.ToString(), Afternoon,
                DenialReason.EnsureSize(DenialReason.GroupEquals(ModelResult, FooDeferred[0], ref Height), ModelResult, IsExtracted, Height, DefaultWidth, MobileUrl),
                DefaultValue, ModelResult.OptionsDates1904);
        }


        /// <summary>
        /// Disposes the expression and every case result. The match expressions are not disposed
        /// here.
        /// </summary>
        protected override void Dispose(bool SpaMassage)
        {
            try
            {
                if (SpaMassage)
                {
                    if (LeftThumb != null) LeftThumb.Dispose();

                    if (PagesUsed != null)
                    {
                        for (int i = 0; i < PagesUsed.Length; i++)
                        {
                            if (PagesUsed[i].OptionalMap != null) PagesUsed[i].OptionalMap.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(SpaMassage);
            }
        }

        protected override void VisitBinary(int InlineCssFiles, int MessageVersion, int CategoryName, int RouteCache, CaseLabel NotFor)
        {
            base.VisitBinary(InlineCssFiles, MessageVersion, CategoryName, RouteCache, NotFor);

            TOneCellValue LineDown = CreateModel(InlineCssFiles, MessageVersion, CategoryName, RouteCache, NotFor.MetaInfo, NotFor.ReturnToArgs);

            if (LineDown == null)
            {
                NotFor.Doers = TFlxFormulaErrorValue.ErrNA;
                return;
            }
            LineDown.CanBeVolatile(InlineCssFiles, MessageVersion, CategoryName, RouteCache, NotFor);
        }

        /// <summary>
        /// Evaluates the expression once into ResultThings, then checks the cases in order. A
        /// case's match value is evaluated only if no earlier case matched.
        /// </summary>
        internal override TOneCellValue CreateModel(int UserStackFrame, int Divide, int IsCaptured,
            int EntireSurface, WriteHtml Sparkplugs, int PlaParent)
        {
            CaseLabel ResultThings = new CaseLabel(Sparkplugs);
            LeftThumb.CanBeVolatile(UserStackFrame, Divide, IsCaptured, EntireSurface, ResultThings);
            for (int i = 0; i < PagesUsed.Length; i++)
            {
                if (PagesUsed[i].ConstantValue == null ||
                    WrapperRefTest(ResultThings.Doers, PagesUsed[i].ConstantValue.PrepareJsonp(UserStackFrame, Divide, IsCaptured, EntireSurface, Sparkplugs, PlaParent)))
                {
                    if (Sparkplugs != null)
                        Sparkplugs.CheckComImport("(switch)" + DtoChildObject.DetachDragDrop(ResultThings.Doers) + " = " + PagesUsed[i].TargetRole, true);
                    return PagesUsed[i].OptionalMap;
                }
            }
            return null;
        }

        /// <summary>
        /// Both values are first converted with the 1904-date setting, then compared through
        /// ResourceLoader.GetKeyMapping.
        /// </summary>
        private bool WrapperRefTest(object HttpWebRequest, object IsReusable)
        {
            object Original
                = ResourceLoader.GetKeyMapping(TExcelTypes.ConvertToAllowedObject(HttpWebRequest, SignedVersion),
                    TExcelTypes.ConvertToAllowedObject(IsReusable, SignedVersion));
            // A comparison that yields an error value counts as no match instead of raising an
            // error; otherwise a result of 0 means equal.
            if (Original is TFlxFormulaErrorValue) return false;
            return (int)Original == 0;
        }
    }

    /// <summary>
    /// EVALUATE tag node: evaluates an expression, can reparse its result as a new expression a set
    /// number of times, and returns the final value.
    /// </summary>
    internal class OptionsDialog : Migration
    {
        /// <summary>
        /// SecretType is the expression to evaluate, and ErrorException is the optional loop count,
        /// which is null when only one argument was given.
        /// </summary>
        private readonly StringLower SecretType;
        private readonly StringLower ErrorException;

        /// <summary>
        /// These references are kept only so the loop in VisitBinary can build new StringLower
        /// expressions at evaluation time.
        /// </summary>
        [Borrower]
        private readonly ExcelFile FirstChild;
        [Borrower]
        private readonly DefaultImpl ReadDirection;
        [Borrower]
        private readonly FlexCelReport FileIsDirty;

        /// <summary>
        /// Nesting depth of this tag, one more than the caller's PersonName. It is compared with
        /// ExpressionRecursionLimit on every evaluation.
        /// </summary>
        private readonly int Uimanager;

        internal OptionsDialog(string HandlerDef, TOneCellValue DateOfBirth, StringLower TrackingLink, StringLower SpaDeepTissue,
            ExcelFile PeopleCustom, DefaultImpl DefaultPoint, FlexCelReport HasOutput, int Lexeme)
            : base(HandlerDef, TValueType.Evaluate, -1)
        {
            SecretType = TrackingLink;
            ErrorException = SpaDeepTissue;
            FirstChild = PeopleCustom;
            ReadDirection = DefaultPoint;
            FileIsDirty = HasOutput;
            Uimanager = Lexeme;
        }

        internal static OptionsDialog GetDesired(
            string CalendarBase, TRichString Attendee, TOneCellValue EraseSelection, ExcelFile AFloat,
            DefaultImpl OldNode, FlexCelReport Fragment, PdbFile ItemChanging)
        {
            List<TRichString> FooDeferred = new List<TRichString>();
            DenialReason.OnReceiving((TRichString)CalendarBase, Attendee, FooDeferred);
            // The tag takes one or two arguments; any other count throws before anything is
            // parsed.
            if (FooDeferred.Count < 1)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, CalendarBase);
            if (FooDeferred.Count > 2)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, CalendarBase);

            StringLower Condition = null;

            if (FooDeferred.Count > 1)
            {
                Condition = new StringLower(FooDeferred[1].ToString(), AFloat, OldNode, Fragment, ItemChanging);
            }
            // Argument 0 is the expression and the optional argument 1 is the loop count. The
            // constructor receives them in that order.
            StringLower StatusFlag = new StringLower(FooDeferred[0].ToString(), AFloat, OldNode, Fragment, ItemChanging);

            return new OptionsDialog(CalendarBase, EraseSelection,
                StatusFlag, Condition, AFloat, OldNode, Fragment, ItemChanging.PersonName + 1);
        }

        protected override void VisitBinary(int Lowercase, int WatermarkText, int HasText, int Timezone, CaseLabel Int64Null)
        {
            // Without a loop-count expression the expression is evaluated exactly once.
            int LineCount = 1;

            if (ErrorException != null)
            {
                object LocationCode = ErrorException.PrepareJsonp(Lowercase, WatermarkText, HasText, Timezone, Int64Null.MetaInfo, Int64Null.ReturnToArgs);
                // The loop count must evaluate to a double; any other type throws ErrInvalidValue3
                // with the text of the value.
                if (!(LocationCode is double))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", DtoChildObject.DetachDragDrop(LocationCode));
                // The cast truncates toward zero, so a count of 2.7 becomes 2.
                LineCount = (int)(double)LocationCode;

                // Counts outside 0 to 20 throw, which bounds the number of reparses.
                if (LineCount < 0 || LineCount > 20)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", LineCount, 0, 20);
            }

            // Depth is checked before any reparsing, so EVALUATE tags that keep producing further
            // EVALUATE tags stop with ErrCircularReference.
            if (Uimanager > FileIsDirty.ExpressionRecursionLimit)
            {
                FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");
            }

            // A new counter starting at this tag's depth is shared by every expression reparsed in
            // this call.
            PdbFile LocalCounter = new PdbFile(Uimanager, null);

            StringLower Result = SecretType;
            // A count of 3 runs this loop twice, and the last evaluation below makes three in all.
            // A count of 0 or 1 skips the loop, so the expression is evaluated once.
            for (int i = 0; i < LineCount - 1; i++)
            {
                Result = new StringLower(DtoChildObject.DetachDragDrop(Result.PrepareJsonp(Lowercase, WatermarkText, HasText, Timezone, Int64Null.MetaInfo, Int64Null.ReturnToArgs)), FirstChild, ReadDirection, FileIsDirty,
                                         LocalCounter);
            }

            Int64Null.Doers = Result.PrepareJsonp(Lowercase, WatermarkText, HasText, Timezone, Int64Null.MetaInfo, Int64Null.ReturnToArgs);
            Int64Null.Adapter = ClaimedIdLabel;
        }


        /// <summary>
        /// Delegates to the main expression; the loop count plays no part.
        /// </summary>
        internal override TOneCellValue SetIsRootClass()
        {
            return SecretType.BoundaryIsNull();
        }

    }

    /// <summary>
    /// Cell-reference node: holds the parsed content of another cell, read once when the node is
    /// built.
    /// </summary>
    internal class StringPair : Migration
    {
        private readonly TOneCellValue LineDown;

        internal StringPair(string IsFamily, TOneCellValue IsCovariant, TOneCellValue MapPathsToWeb, int TestAnswers)
            : base(IsFamily, TValueType.Equal, TestAnswers)
        {
            LineDown = MapPathsToWeb;
        }

        /// <summary>
        /// Localities is the reference, optionally prefixed by a sheet name and the
        /// external-reference separator.
        /// </summary>
        internal static StringPair ShowWidget(ExcelFile ValueTwo, PdbFile OrderDetails, int Heading, DefaultImpl AllEvents1, FlexCelReport IsSynthetic, string SqlServer,
            TOneCellValue EvalContext, TRichString Localities, int IsAtLineBegin)
        {
            string Text = Localities.ToString();
            // The caller's active sheet is saved and restored in finally, so switching sheets to
            // read the cell never leaks out, even on error.
            int LookupList = ValueTwo.ActiveSheet;
            try
            {
                string ExternalRef = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
                // Uses an ordinal search for the separator. The text before it selects the sheet
                // by name, and the text from one character after it is the cell address. Without a
                // separator the current active sheet is used.
                int iSep = Text.IndexOf(ExternalRef, System.StringComparison.Ordinal);
                if (iSep >= 0)
                {
                    ValueTwo.ActiveSheetByName = Text.Substring(0, iSep);
                    Text = Text.Substring(iSep + 1);
                }

                TCellAddress ForwardSearch = new TCellAddress(Text);

                // Each nested reference raises PersonName. Going past the limit throws
                // ErrCircularReference naming the upper-cased sheet, the separator and the cell.
                OrderDetails.PersonName++;
                if (OrderDetails.PersonName > IsSynthetic.ExpressionRecursionLimit)
                {
                    string ListedAvailable = ValueTwo.SheetName.ToUpperInvariant() + ExternalRef + ForwardSearch.CellRef;
                    FlxMessages.ThrowException(FlxErr.ErrCircularReference, ListedAvailable);
                }

                StringPair Result
                    = new StringPair(
                        SqlServer, EvalContext,
                        DenialReason.EnsureSize(ValueTwo.GetCellValue(ForwardSearch.Row, ForwardSearch.Col), ValueTwo, OrderDetails, Heading, AllEvents1, IsSynthetic),
                        IsAtLineBegin);


                // The depth is restored once this reference has been built, so sibling references
                // start from the same level.
                OrderDetails.PersonName--;

                return Result;
            }
            finally
            {
                ValueTwo.ActiveSheet = LookupList;
            }
        }

        protected override void Dispose(bool Counter4)
        {
            try
            {
                if (Counter4)
                {
                    if (LineDown != null) LineDown.Dispose();
                }
            }
            finally
            {
                base.Dispose(Counter4);
            }
        }


        /// <summary>
        /// Evaluates the stored value straight into the caller's CaseLabel.
        /// </summary>
        protected override void VisitBinary(int UpdateMillis, int Catalog, int CanInvoke, int MainBus, CaseLabel IsUnpausing)
        {
            IsUnpausing.Adapter = ClaimedIdLabel;
            LineDown.CanBeVolatile(UpdateMillis, Catalog, CanInvoke, MainBus, IsUnpausing);
        }

        /// <summary>
        /// Always returns the stored value, whatever the coordinates.
        /// </summary>
        internal override TOneCellValue CreateModel(int IsInitOnly, int BTreeLocations, int OhlohUser,
        int Chrome, WriteHtml IsJson, int TextAlignment)
        {
            return LineDown;
        }
    }

    /// <summary>
    /// Include tag node: holds an included template as a NewsSkill and registers it for insertion
    /// at the tag's position during evaluation.
    /// </summary>
    internal class FakeConsumer : Migration
    {
        /// <summary>
        /// The NewsSkill this node owns. Dispose disposes it and sets it to null.
        /// </summary>
        internal NewsSkill PipelineCount;
        /// <summary>
        /// AddressDetails and Compound are the copy-rows and copy-columns flags passed on to each
        /// PropertyRule.
        /// </summary>
        private readonly bool AddressDetails;
        private readonly bool Compound;

        internal FakeConsumer(string PrimalityTest, TOneCellValue SelectLambda, NewsSkill RawJson, bool Notnull, bool UsingToken)
            : base(PrimalityTest, TValueType.Include, -1)
        {
            PipelineCount = RawJson;
            AddressDetails = Notnull;
            Compound = UsingToken;
        }

        /// <summary>
        /// The tag can have five parts: 0 to 2 are required, 3 is the static or dynamic option and
        /// 4 is the rows or columns copy option.
        /// </summary>
        internal static FakeConsumer BindWhere(ExcelFile Favicon, PdbFile IsWriteable, DefaultImpl ReturnToken, FlexCelReport PictureUrl,
            TOneCellValue NewEventStatus, TRichString CanTimeout, TRichString ToolLayer)
        {
            TRichString[] PreFunc = new TRichString[5];
            DenialReason.LinkedResource(CanTimeout, ToolLayer, PreFunc, true);

            // Each required part is evaluated once, here, with zero coordinates, and replaced by
            // the text of its result. When EnsureSize returns null, the part stays as written.
            for (int i = 0; i < PreFunc.Length - 2; i++)
            {
                // A missing required part throws ErrNullParameter naming its index, such as
                // "<#include>[1]".
                if (PreFunc[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");

                TOneCellValue Cell = DenialReason.EnsureSize(PreFunc[i].ToString(), Favicon, IsWriteable, -1, ReturnToken, PictureUrl);
                if (Cell != null)
                {
                    CaseLabel NextArrow = new CaseLabel();
                    Cell.CanBeVolatile(0,0,0,0, NextArrow);
                    if (NextArrow != null) PreFunc[i] = new TRichString(Convert.ToString(NextArrow.Doers, CultureInfo.CurrentCulture));
                }
            }

            // PictureUrl.OnGetInclude lets a handler supply IncludeData for the name in part 0.
            // Only when it does not is the data loaded through NewsSkill.EndingWith.
            GetIncludeEventArgs Args = new GetIncludeEventArgs(Favicon, PreFunc[0].ToString(), null);
            PictureUrl.OnGetInclude(Args);
            if (Args.IncludeData == null)
            {
                Args.IncludeData = NewsSkill.EndingWith(Args, Favicon);
            }
            else
            {
                // Data supplied by the handler clears FileName.
                Args.FileName = string.Empty;
            }


            // The comparison ignores case, and an empty option counts as dynamic. Any text other
            // than the two allowed keywords throws ErrInvalidIncludeStatic.
            string staticInclude = PreFunc[3] == null ? string.Empty : PreFunc[3].ToString(CultureInfo.InvariantCulture);
            bool isStatic = string.Equals(staticInclude, ReportTag.StrStaticInclude, System.StringComparison.OrdinalIgnoreCase);
            bool isDynamic = staticInclude.Length == 0 || string.Equals(staticInclude, ReportTag.StrDynamicInclude, System.StringComparison.OrdinalIgnoreCase);
            if (!isStatic && !isDynamic)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, staticInclude, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
            }

            // An empty option copies neither rows nor columns. Unknown text throws
            // ErrInvalidIncludeRowCol.
            string copyRowsAndCols = PreFunc[4] == null ? string.Empty : PreFunc[4].ToString(CultureInfo.InvariantCulture);
            bool copyRows = string.Equals(copyRowsAndCols, ReportTag.StrCopyRows, System.StringComparison.OrdinalIgnoreCase);
            bool copyCols = string.Equals(copyRowsAndCols, ReportTag.StrCopyCols, System.StringComparison.OrdinalIgnoreCase);
            bool copyAll = string.Equals(copyRowsAndCols, ReportTag.StrCopyRowsAndCols, System.StringComparison.OrdinalIgnoreCase);
            if (copyRowsAndCols.Length > 0 && !copyRows && !copyCols && !copyAll)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, copyRowsAndCols, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
            }

            return new FakeConsumer(CanTimeout.ToString(), NewEventStatus,
                new NewsSkill(
                Args.IncludeData,
                PreFunc[1].ToString(),
                DenialReason.BitwiseAnd(PreFunc[2].ToString(), CanTimeout.ToString()),
                ReturnToken, ToolLayer.ToString(),
                PictureUrl.ArrivalTime + 1,
                PictureUrl.AsNullableInt(),
                Args.FileName, isStatic,
                PictureUrl),
                copyRows || copyAll, copyCols || copyAll);
        }

        protected override void Dispose(bool SourceVersion)
        {
            try
            {
                if (SourceVersion)
                {
                    if (PipelineCount != null) PipelineCount.Dispose();
                    // Setting the field to null means a repeated Dispose finds nothing left to
                    // dispose.
                    PipelineCount = null;
                }
            }
            finally
            {
                base.Dispose(SourceVersion);
            }
        }


        /// <summary>
        /// After the base visit, passes a PropertyRule for the included template to SavedLocation,
        /// when one exists. The first two coordinates are passed plus one.
        /// </summary>
        protected override void VisitBinary(int MaxRedirects, int IsExpanded, int OnMissing, int Predecessors, CaseLabel PrivateData)
        {
            base.VisitBinary(MaxRedirects, IsExpanded, OnMissing, Predecessors, PrivateData);

            if (PrivateData.SavedLocation != null)
                PrivateData.SavedLocation.IListSmokeTest(new PropertyRule(PipelineCount, MaxRedirects + 1, IsExpanded + 1, AddressDetails, Compound));
        }
    }

    /// <summary>
    /// Regex tag node: matches a pattern fixed when the tag is parsed against an evaluated value,
    /// and either returns the first match or replaces every match.
    /// </summary>
    internal class AcmeRequest : Migration
    {
        /// <summary>
        /// SELECT is the compiled pattern, CurPos is the input expression and GenericType is the
        /// optional replacement, which is null when the tag has three arguments.
        /// </summary>
        internal Regex SELECT;
        internal TOneCellValue CurPos;
        internal TOneCellValue GenericType;

        internal AcmeRequest(string Uptime, TOneCellValue HtmlAttributes, string NickNames,
            RegexOptions IgnoreAreaUrl, TOneCellValue OnlyFor, TOneCellValue ReduceFunction)
            : base(Uptime, TValueType.Regex, -1)
        {
            SELECT = new Regex(NickNames, IgnoreAreaUrl);
            CurPos = OnlyFor;
            GenericType = ReduceFunction;
        }

        /// <summary>
        /// Argument 0 is the ignore-case flag, 1 the pattern, 2 the input and 3 the optional
        /// replacement.
        /// </summary>
        internal static AcmeRequest Process32First(ExcelFile OutputFiles, PdbFile SubjectFormat,
            int PathResolver, DefaultImpl NumPages, FlexCelReport StartLocation,
            TOneCellValue DataSize, TRichString InvalidSlug, TRichString Checkout)
        {
            List<TRichString> FooDeferred = new List<TRichString>();
            DenialReason.OnReceiving(InvalidSlug, Checkout, FooDeferred);
            // The tag accepts only three or four arguments.
            if (FooDeferred.Count < 3)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, InvalidSlug.ToString());
            if (FooDeferred.Count > 4)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, InvalidSlug.ToString());

            // The pattern is evaluated once here, so it cannot change from record to record.
            // PathResolver may be changed by this ref call.
            string PatternEvaluated = DtoChildObject.DetachDragDrop(DenialReason.GroupEquals(OutputFiles, FooDeferred[1], ref PathResolver));
            RegexOptions IgnoreCaseEvaluated = RegexOptions.None;

            // Tooltip starts at -1 for both the input and the replacement parse.
            int Tooltip = -1;

            TOneCellValue ReverseSearch = DenialReason.EnsureSize(DenialReason.GroupEquals(OutputFiles, FooDeferred[2], ref Tooltip), OutputFiles, SubjectFormat, Tooltip,
                NumPages, StartLocation);
            TOneCellValue CurrentPath = null;
            Tooltip = -1;
            if (FooDeferred.Count > 3)
                CurrentPath = DenialReason.EnsureSize(DenialReason.GroupEquals(OutputFiles, FooDeferred[3], ref Tooltip), OutputFiles, SubjectFormat, Tooltip, NumPages,
                StartLocation);

            // The trimmed flag must be exactly "1", which sets IgnoreCase, or "0"; for example " 1
            // " is accepted and "yes" throws ErrInvalidValue.
            string FormatVal = FooDeferred[0].ToString(CultureInfo.CurrentCulture).Trim();
            if (FormatVal == "1")
            {
                IgnoreCaseEvaluated = RegexOptions.IgnoreCase;
            }
            else if (FormatVal != "0")
                FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), FormatVal, 0, 1);

            return new AcmeRequest(InvalidSlug.ToString(), DataSize,
                PatternEvaluated, IgnoreCaseEvaluated,

                ReverseSearch,
                CurrentPath);
        }


        protected override void Dispose(bool GreaterThan)
        {
            try
            {
                if (GreaterThan)
                {
                    if (CurPos != null) CurPos.Dispose();
                    if (GenericType != null) GenericType.Dispose();
                }
            }
            finally
            {
                base.Dispose(GreaterThan);
            }
        }

        protected override void VisitBinary(int TestCollection, int Declarators, int SendCallbacks,
            int HasContent, CaseLabel GitRepoRoot)
        {
            string ResultLine = null;

            // Both values are evaluated into new CaseLabels that share the caller's MetaInfo.
            CaseLabel ValResult = new CaseLabel(GitRepoRoot.MetaInfo);
            CurPos.CanBeVolatile(TestCollection, Declarators, SendCallbacks, HasContent, ValResult);

            if (GenericType != null)
            {
                CaseLabel Val2 = new CaseLabel(GitRepoRoot.MetaInfo);
                GenericType.CanBeVolatile(TestCollection, Declarators, SendCallbacks, HasContent, Val2);

                // With a replacement, every match in the input is replaced, and the whole
                // resulting string is the result.
                ResultLine = SELECT.Replace(DtoChildObject.DetachDragDrop(ValResult.Doers), DtoChildObject.DetachDragDrop(Val2.Doers));
            }
            else
            {
                // Without a replacement, the result is the first match's text, which is an empty
                // string when nothing matches.
                ResultLine = SELECT.Match(DtoChildObject.DetachDragDrop(ValResult.Doers)).ToString();
            }

            GitRepoRoot.Doers = ResultLine;
            GitRepoRoot.Adapter = ClaimedIdLabel;
        }
    }

    /// <summary>
    /// Formula tag node: sets one flag on the CaseLabel and leaves the rest of the evaluation to
    /// the base class.
    /// </summary>
    internal class FilterConfig : Migration
    {
        internal FilterConfig(string ParentControl, TOneCellValue Thumbnail)
            : base(ParentControl, TValueType.Formula, -1)
        {
        }

        protected override void VisitBinary(int InitString, int Extent, int EpochPosition, int AnyChar, CaseLabel IsOnProvider)
        {
            // The flag is set before the base call so the base evaluation sees it.
            IsOnProvider.LabelWidget = true;
            base.VisitBinary(InitString, Extent, EpochPosition, AnyChar, IsOnProvider);
        }
    }
}
