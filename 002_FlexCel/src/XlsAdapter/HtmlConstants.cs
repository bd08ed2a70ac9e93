/*
 * Holds one conditional-format rule in internal form: its kind, priority, stop-if-true flag, an
 * index into a shared format table, up to two parsed formulas and settings for each kind, with the
 * color scale, data bar and icon set settings kept in holder objects. ClearSubject builds it from
 * a public TConditionalFormatRule, storing the format through Recycle, and ConvertOrCast rebuilds
 * the public rule, restoring the format with OraclePaging. For evaluation, TriggerExists must run
 * first to capture data taken from the whole range: a TopN threshold, an average, the set of
 * positions DuplicateValues matches, and holder entry values. CreateHasher then tests single
 * cells, ReadFile applies the stored format, and FormatWith, TestSetWrapped and TestEndObject
 * produce color-scale fills, data bar geometry and icons. The remaining methods pass one operation
 * over every formula the rule owns, copy the rule with IsStale, and order rules by priority
 * through CompareTo.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A conditional format rule as stored in the file.
    /// </summary>
    internal class HtmlConstants : IComparable<HtmlConstants>
    {
        /// <summary>
        /// The rule's kind. Every switch in the class dispatches on it, and GetLines5 only merges
        /// two rules whose kinds match.
        /// </summary>
        public TConditionalFormatKind PendingCalls;
        /// <summary>
        /// Index into the ObjectData.TaskQueue format table, as returned by Recycle. ColorScale,
        /// DataBar and IconSet rules get -1, and OraclePaging, ReadFile and GetItems treat any
        /// negative value as having no stored format.
        /// </summary>
        public int AsOfDateTime;
        /// <summary>
        /// Rule priority, copied from TConditionalFormatRule.Priority, and the only key CompareTo
        /// uses. The -1 initializer is always overwritten, since every constructor chains down to
        /// the five-argument one.
        /// </summary>
        public int LeftWidth = -1;
        /// <summary>
        /// StopIfTrue flag, handed back into the rebuilt rule by ConvertOrCast.
        /// </summary>
        public bool Localloc;

        /// <summary>
        /// DataBar settings, set only for DataBar rules. TestSetWrapped reads its entry list as the
        /// bar minimum and maximum.
        /// </summary>
        public InputModel1 DatabaseName;
        /// <summary>
        /// IconSet settings. OnActionUndone reads its thresholds, and RespondNull reads its custom
        /// icons and reverse flag.
        /// </summary>
        public NativeJob UpdateUrl;
        /// <summary>
        /// ColorScale settings. CreateUser reads its thresholds and FormatWith reads its colors.
        /// </summary>
        public ContentFolder Doers;

        /// <summary>
        /// Copied from the AboveAverage rule's StdDev. WriteRVA multiplies it by RepeatCount to
        /// move the threshold away from the average.
        /// </summary>
        public int Unhandled;
        /// <summary>
        /// First parsed formula from GetPrefix, or null when its text was empty. For text rules
        /// built with BearerToken it holds a single Executor token instead.
        /// </summary>
        public FlexCel.Core.SuspensionHost YuiLoaderHttp;
        /// <summary>
        /// Second parsed formula. Only CellIs Between and NotBetween compare against it (through
        /// TestNotExists), and StringRepeat renders it.
        /// </summary>
        public FlexCel.Core.SuspensionHost FHasLongJmp;
        /// <summary>
        /// CellIs comparison operator. Only the ComparisonOperator constructor sets it.
        /// </summary>
        public TConditionType Verify;

        /// <summary>
        /// TopN flag taken from IsBottom. It flips which end of the values TriggerExists reads, and
        /// it turns NotJson1's test from &gt;= into &lt;=.
        /// </summary>
        public bool ScrollExtent;
        /// <summary>
        /// TopN flag taken from IsPercent. It makes TriggerExists read PopupWidth as a percentage
        /// of the value count rather than as a rank.
        /// </summary>
        public bool InvoicePayment;
        /// <summary>
        /// TopN rank or percentage, taken from Rank.
        /// </summary>
        public int PopupWidth;
        /// <summary>
        /// Time period that ToDictionaries tests against.
        /// </summary>
        public TTimePeriod EpochNumber;
        /// <summary>
        /// AboveAverage IsBelowAverage flag. It selects the lower or upper branch in WriteRVA.
        /// </summary>
        public bool IntField4;
        /// <summary>
        /// AboveAverage IncludeAverage flag. When set, WriteRVA compares with &lt;= or &gt;= and
        /// adds the deviation shift.
        /// </summary>
        public bool FinallySym;

        /// <summary>
        /// Set to true when GetPrefix's Foreach.GetBookmark check succeeds for any formula parsed
        /// by a constructor. AddToSetEach then returns true, and GetTypeSpec returns false for a
        /// DataBar asked with false.
        /// </summary>
        private readonly bool NumLoBounds;

        /// <summary>
        /// Text passed to the base constructor. ClearSubject always passes an empty string.
        /// </summary>
        internal string Microseconds;

        /// <summary>
        /// TopN threshold computed by TriggerExists. NotJson1 compares cell values against it.
        /// </summary>
        private double PropertyCustom;
        /// <summary>
        /// Average of the range, sum divided by count, computed by TriggerExists for AboveAverage
        /// rules.
        /// </summary>
        private double EqualsFunc;
        /// <summary>
        /// True when TriggerExists saw a positive value count. While it is false the average is
        /// never divided out, and WriteRVA matches nothing.
        /// </summary>
        private bool TheMedia;
        /// <summary>
        /// Value from TriggerExists that WriteRVA multiplies by Unhandled when it moves the
        /// threshold off the average.
        /// </summary>
        private double RepeatCount;

        /// <summary>
        /// Set of cell positions, keyed by the last two coordinates, that the caller hands to
        /// TriggerExists. The field holds the caller's set itself, and IsStale's clone keeps
        /// sharing it. DuplicateValues matches positions in it and UniqueValues excludes them.
        /// </summary>
        [Borrower]
        private HashSet<IsFunction> WriteOnly;

        /// <summary>
        /// Base constructor that every other constructor chains to. It sets the kind, the text, the
        /// format index, the priority and the stop-if-true flag.
        /// </summary>
        public HtmlConstants(TConditionalFormatKind Energy, string RequestCount, int Information, int LocalVarToken, bool Existing)
        {
            PendingCalls = Energy;
            Microseconds = RequestCount;
            AsOfDateTime = Information;
            LeftWidth = LocalVarToken;
            Localloc = Existing;
        }

        #region ValueOperator
        /// <summary>
        /// Two-formula form, used for Expression rules with an empty second text and, through the
        /// ComparisonOperator constructor, for CellIs. Both texts are parsed with the same
        /// workbook, offsets and prefix flag, and either one can set NumLoBounds.
        /// </summary>
        public HtmlConstants(ExcelFile NotLike, TConditionalFormatKind GetIsSpecified, string SpaPackage1, int NotNullTwo, int AsDateTime, bool Clippy, string IsObsolete, string KeyFile, int CurrentQueue, int TestCollection, bool BottomFrames)
            : this(GetIsSpecified, SpaPackage1, NotNullTwo, AsDateTime, Clippy)
        {
            YuiLoaderHttp = GetPrefix(NotLike, IsObsolete, CurrentQueue, TestCollection, BottomFrames, ref NumLoBounds);
            FHasLongJmp = GetPrefix(NotLike, KeyFile, CurrentQueue, TestCollection, BottomFrames, ref NumLoBounds);
        }
        #endregion

        #region ComparisonOperator
        /// <summary>
        /// CellIs form: parses both formulas through the two-formula constructor, then records the
        /// comparison operator.
        /// </summary>
        public HtmlConstants(ExcelFile EmailContent, TConditionalFormatKind TomorrowLower, string BuiltinType, int QnAServices, int CommitStampEnd, bool EndpointOrder, TConditionType UrlPrefix, string IsAutoClass, string IsOther, int LocalTime, int SomeDate, bool CCFormat)
            : this(EmailContent, TomorrowLower, BuiltinType, QnAServices, CommitStampEnd, EndpointOrder, IsAutoClass, IsOther, LocalTime, SomeDate, CCFormat)
        {
            Verify = UrlPrefix;
        }
        #endregion

        #region StyleDefinition
        /// <summary>
        /// ColorScale form: one formula plus the scale holder. AsOfDateTime arrives as -1 from
        /// ClearSubject.
        /// </summary>
        public HtmlConstants(ExcelFile HasOverloads, TConditionalFormatKind IsStruct, string FidOrder, int StatusUrl, int InnerException, bool PrimaryAddress, string IsExtension, ContentFolder Unacknowledged, int PreviousUrl, int IsReturnValue, bool CanShutdown)
            : this(IsStruct, FidOrder, StatusUrl, InnerException, PrimaryAddress)
        {
            YuiLoaderHttp = GetPrefix(HasOverloads, IsExtension, PreviousUrl, IsReturnValue, CanShutdown, ref NumLoBounds);
            Doers = Unacknowledged;

        }
        #endregion

        #region IsFunction
        /// <summary>
        /// DataBar form: one formula plus the bar holder.
        /// </summary>
        public HtmlConstants(ExcelFile ReadRole, TConditionalFormatKind IsBoundary, string SpanColor, int MsgTypeId, int TrueBool, bool ModelValidator, string ExcludePaths, InputModel1 MoveLayerDown, int CollectionName, int MaxVersion, bool UseRegex)
            : this(IsBoundary, SpanColor, MsgTypeId, TrueBool, ModelValidator)
        {
            YuiLoaderHttp = GetPrefix(ReadRole, ExcludePaths, CollectionName, MaxVersion, UseRegex, ref NumLoBounds);
            DatabaseName = MoveLayerDown;

        }
        #endregion

        #region DataSet
        /// <summary>
        /// IconSet form: one formula plus the icon holder.
        /// </summary>
        public HtmlConstants(ExcelFile SecureTcpPort, TConditionalFormatKind IsNLogPresent, string IsUnpausing, int BaseText, int Succeed, bool QueryResult, string Employer, NativeJob SourceColumn, int ValueAsInt, int IsSized, bool UserFlags)
            : this(IsNLogPresent, IsUnpausing, BaseText, Succeed, QueryResult)
        {
            YuiLoaderHttp = GetPrefix(SecureTcpPort, Employer, ValueAsInt, IsSized, UserFlags, ref NumLoBounds);
            UpdateUrl = SourceColumn;
        }
        #endregion

        #region AutoIncrement
        /// <summary>
        /// TopN form. It parses no formula and keeps only the rank, bottom and percent flags.
        /// </summary>
        public HtmlConstants(TConditionalFormatKind RequiredList, string SpecialVersion, int IgnoreFailures, int StreamsToSend, bool LineTotal, int StatusValue, bool GetName, bool OptionValues)
            : this(RequiredList, SpecialVersion, IgnoreFailures, StreamsToSend, LineTotal)
        {
            PopupWidth = StatusValue;
            ScrollExtent = GetName;
            InvoicePayment = OptionValues;
        }
        #endregion

        #region RangeCheck
        /// <summary>
        /// Text-rule form. When BearerToken is true the text is not parsed but wrapped as one
        /// Executor token that carries the text twice. Otherwise it is parsed like any other
        /// formula.
        /// </summary>
        public HtmlConstants(ExcelFile GroupKeyword, TConditionalFormatKind HasRows, string TimeFormatDay, int RegexValidator, int FooValueBar, bool TokenUri, string HasNext, int QuoteName, int NewLineType, bool MinimumLength, bool BearerToken)
            : this(HasRows, TimeFormatDay, RegexValidator, FooValueBar, TokenUri)
        {
            if (BearerToken)
            {
                YuiLoaderHttp = new FlexCel.Core.SuspensionHost(new EqualValidator[] { new Executor(HasNext, HasNext, true) });
            }
            else
            {
                YuiLoaderHttp = GetPrefix(GroupKeyword, HasNext, QuoteName, NewLineType, MinimumLength, ref NumLoBounds);
            }
        }
        #endregion

        #region FieldDef
        /// <summary>
        /// TimePeriod form. No formula is parsed.
        /// </summary>
        public HtmlConstants(TConditionalFormatKind HostScreen, string Shared, int ThreadPoolSize, int ModeKind, bool AutoFlush, TTimePeriod PublicKey)
            : this(HostScreen, Shared, ThreadPoolSize, ModeKind, AutoFlush)
        {
            EpochNumber = PublicKey;
        }
        #endregion

        #region MemberComparison
        /// <summary>
        /// AboveAverage form. IsBelowAverage, IncludeAverage and StdDev land in IntField4,
        /// FinallySym and Unhandled.
        /// </summary>
        public HtmlConstants(TConditionalFormatKind IfToken, string FullNames, int SampleSize, int Briefcase, bool ToolLayer, bool SubscriptionId, bool WriteState, int SASToken)
            : this(IfToken, FullNames, SampleSize, Briefcase, ToolLayer)
        {
            IntField4 = SubscriptionId;
            FinallySym = WriteState;
            Unhandled = SASToken;
        }
        #endregion

        /// <summary>
        /// Converts a public rule into this form. For rules that are not graphic, the format
        /// definition is stored through Recycle and replaced by its table index. ColorScale,
        /// DataBar and IconSet get -1 as their index and keep their settings in a holder built from
        /// the workbook. Unknown kinds are reported as ErrInvalidCF through
        /// RESTCommand.GetSubSystem, and null is returned if that call comes back.
        /// </summary>
        public static HtmlConstants ClearSubject(TConditionalFormatRule NoElement, ExcelFile Strict, ObjectData LoadPalette)
        {
            switch (NoElement.Kind)
            {
                case TConditionalFormatKind.Expression:
                    TConditionalExpressionRule Expression = (TConditionalExpressionRule)NoElement;
                    // Only Formula is supplied, so the second text is empty and GetPrefix leaves
                    // FHasLongJmp null. Offsets are zero and the prefix flag is off.
                    return new HtmlConstants(Strict, NoElement.Kind, "", Recycle(Expression.FormatDef, LoadPalette), NoElement.Priority, NoElement.StopIfTrue, Expression.Formula, "", 0, 0, false);

                case TConditionalFormatKind.CellIs:
                    TConditionalCellIsRule CellIs = (TConditionalCellIsRule)NoElement;
                    return new HtmlConstants(Strict, NoElement.Kind, "", Recycle(CellIs.FormatDef, LoadPalette), NoElement.Priority, NoElement.StopIfTrue, CellIs.ConditionType, CellIs.Formula1, CellIs.Formula2, 0, 0, false);

                case TConditionalFormatKind.ColorScale:
                    TConditionalColorScaleRule ColorScale = (TConditionalColorScaleRule)NoElement;
                    // A null FormatDef leaves the holder null.
                    ContentFolder Doers = ColorScale.FormatDef == null? null: ContentFolder.PointToPalette(Strict, ColorScale.FormatDef);
                    return new HtmlConstants(Strict, NoElement.Kind, "", -1, NoElement.Priority, NoElement.StopIfTrue, ColorScale.Formula, Doers, 0, 0, false);

                case TConditionalFormatKind.DataBar:
                    TConditionalDataBarRule DataBar = (TConditionalDataBarRule)NoElement;
                    InputModel1 DatabaseName = DataBar.FormatDef == null? null: InputModel1.HashStream(Strict, DataBar.FormatDef);
                    return new HtmlConstants(Strict, NoElement.Kind, "", -1, NoElement.Priority, NoElement.StopIfTrue, DataBar.Formula, DatabaseName, 0, 0, false);

                case TConditionalFormatKind.IconSet:
                    TConditionalIconSetRule IconSet = (TConditionalIconSetRule)NoElement;
                    NativeJob UpdateUrl = IconSet.FormatDef == null? null: NativeJob.RepeatTest2(Strict, IconSet.FormatDef);
                    return new HtmlConstants(Strict, NoElement.Kind, "", -1, NoElement.Priority, NoElement.StopIfTrue, IconSet.Formula, UpdateUrl, 0, 0, false);

                case TConditionalFormatKind.TopN:
                    TConditionalTopNRule TopN = (TConditionalTopNRule)NoElement;
                    return new HtmlConstants(NoElement.Kind, "", Recycle(TopN.FormatDef, LoadPalette), NoElement.Priority, NoElement.StopIfTrue, TopN.Rank, TopN.IsBottom, TopN.IsPercent);

                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:
                    TConditionalFormatStandardDefRule Duplicates = (TConditionalFormatStandardDefRule)NoElement;
                    return new HtmlConstants(NoElement.Kind, "", Recycle(Duplicates.FormatDef, LoadPalette), NoElement.Priority, NoElement.StopIfTrue);

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                    TConditionalBaseTextRule Text = (TConditionalBaseTextRule)NoElement;
                    // isExpression is true when the text is null or does not start with the
                    // formula start token, and the RangeCheck constructor then keeps the text as a
                    // literal token. Text that does start with that token gives false and is
                    // parsed as a formula.
                    bool isExpression = !(Text.Text != null && Text.Text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula)));
                    return new HtmlConstants(Strict, NoElement.Kind, "", Recycle(Text.FormatDef, LoadPalette), NoElement.Priority, NoElement.StopIfTrue, Text.Text, 0, 0, false, isExpression);

                case TConditionalFormatKind.ContainsBlanks:
                case TConditionalFormatKind.NotContainsBlanks:
                case TConditionalFormatKind.ContainsErrors:
                case TConditionalFormatKind.NotContainsErrors:
                    TConditionalFormatStandardDefRule StandardDef = (TConditionalFormatStandardDefRule)NoElement;
                    return new HtmlConstants(NoElement.Kind, "", Recycle(StandardDef.FormatDef, LoadPalette), NoElement.Priority, NoElement.StopIfTrue);

                case TConditionalFormatKind.TimePeriod:
                    TConditionalTimePeriodRule TimePeriod = (TConditionalTimePeriodRule)NoElement;
                    return new HtmlConstants(NoElement.Kind, "", Recycle(TimePeriod.FormatDef, LoadPalette), NoElement.Priority, NoElement.StopIfTrue, TimePeriod.TimePeriod);

                case TConditionalFormatKind.AboveAverage:
                    TConditionalAboveAverageRule AboveAverage = (TConditionalAboveAverageRule)NoElement;
                    return new HtmlConstants(NoElement.Kind, "", Recycle(AboveAverage.FormatDef, LoadPalette), NoElement.Priority, NoElement.StopIfTrue, AboveAverage.IsBelowAverage, AboveAverage.IncludeAverage, AboveAverage.StdDev);

                default:
                    RESTCommand.GetSubSystem(XlsErr.ErrInvalidCF);
                    return null;

            }
        }

        /// <summary>
        /// Inverse of ClearSubject: rebuilds the public rule from the stored kind, priority and
        /// stop-if-true, rendering formulas back to text with zero offsets. Rules that are not
        /// graphic get their format from the shared table through OraclePaging. The three graphic
        /// kinds are filled in by their holder objects, which are dereferenced here and so must be
        /// non-null.
        /// </summary>
        internal TConditionalFormatRule ConvertOrCast(SystemAccount CallbackUri)
        {
            ObjectData Numbers = CallbackUri.Negotiate;
            switch (PendingCalls)
            {
                case TConditionalFormatKind.Expression:
                    // IsCapped renders the first formula and gives an empty string when there is
                    // none.
                    return OraclePaging(Numbers, new TConditionalExpressionRule(LeftWidth, Localloc, IsCapped(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.CellIs:
                    // CellIs is the only kind that also needs the second formula, rendered by
                    // StringRepeat.
                    return OraclePaging(Numbers, new TConditionalCellIsRule(LeftWidth, Localloc, Verify, IsCapped(CallbackUri, 0, 0, false), StringRepeat(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.ColorScale:
                    return Doers.WriteOperation(CallbackUri, new TConditionalColorScaleRule(LeftWidth, IsCapped(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.DataBar:
                    return DatabaseName.HashElements(CallbackUri, new TConditionalDataBarRule(LeftWidth, IsCapped(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.IconSet:
                    return UpdateUrl.VisitBinding(CallbackUri, new TConditionalIconSetRule(LeftWidth, IsCapped(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.TopN:
                    return OraclePaging(Numbers, new TConditionalTopNRule(LeftWidth, Localloc, PopupWidth, ScrollExtent, InvoicePayment));

                case TConditionalFormatKind.UniqueValues:
                    return OraclePaging(Numbers, new TConditionalUniqueValuesRule(LeftWidth, Localloc));

                case TConditionalFormatKind.DuplicateValues:
                    return OraclePaging(Numbers, new TConditionalDuplicateValuesRule(LeftWidth, Localloc));

                case TConditionalFormatKind.ContainsText:
                    // Text rules go through OnRowDeleted. When the first formula is a single
                    // reference-type token whose text lacks the formula start token, that text
                    // comes back as it is.
                    return OraclePaging(Numbers, new TConditionalContainsTextRule(LeftWidth, Localloc, OnRowDeleted(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.NotContainsText:
                    return OraclePaging(Numbers, new TConditionalNotContainsTextRule(LeftWidth, Localloc, OnRowDeleted(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.BeginsWith:
                    return OraclePaging(Numbers, new TConditionalBeginsWithTextRule(LeftWidth, Localloc, OnRowDeleted(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.EndsWith:
                    return OraclePaging(Numbers, new TConditionalEndsWithTextRule(LeftWidth, Localloc, OnRowDeleted(CallbackUri, 0, 0, false)));

                case TConditionalFormatKind.ContainsBlanks:
                    return OraclePaging(Numbers, new TConditionalContainsBlanksRule(LeftWidth, Localloc));

                case TConditionalFormatKind.NotContainsBlanks:
                    return OraclePaging(Numbers, new TConditionalNotContainsBlanksRule(LeftWidth, Localloc));

                case TConditionalFormatKind.ContainsErrors:
                    return OraclePaging(Numbers, new TConditionalContainsErrorsRule(LeftWidth, Localloc));

                case TConditionalFormatKind.NotContainsErrors:
                    return OraclePaging(Numbers, new TConditionalNotContainsErrorsRule(LeftWidth, Localloc));

                case TConditionalFormatKind.TimePeriod:
                    return OraclePaging(Numbers, new TConditionalTimePeriodRule(LeftWidth, Localloc, EpochNumber));

                case TConditionalFormatKind.AboveAverage:
                    return OraclePaging(Numbers, new TConditionalAboveAverageRule(LeftWidth, Localloc, IntField4, FinallySym, Unhandled));

                default:
                    RESTCommand.GetSubSystem(XlsErr.ErrInvalidCF);
                    return null;
            }
        }

        /// <summary>
        /// Copies the stored format at AsOfDateTime back into the rule's FormatDef and returns the
        /// same rule object. A negative index returns the rule untouched. Font and border values
        /// are copied only when both the apply part and the value part exist. The fill and its
        /// apply flags are copied in every case, the fill through Clone().
        /// </summary>
        private TConditionalFormatRule OraclePaging(ObjectData Numbers, TConditionalFormatStandardDefRule NotIncluded)
        {
            if (AsOfDateTime < 0) return NotIncluded;
            TConditionalFormatDefStandard Def = NotIncluded.FormatDef;
            // The index is used unchecked, so it must lie within TaskQueue.
            SubClass Definition = Numbers.TaskQueue[AsOfDateTime];
            
            if (Definition.NoAttendees != null)
            {
                if (Definition.DoWhilePattern != null)
                {
                    Def.ApplyFont.Size20 = Definition.NoAttendees.Size20;
                    Def.Font.Size20 = Definition.DoWhilePattern.Size20;
                    
                    Def.ApplyFont.Color = Definition.NoAttendees.Color;
                    Def.Font.Color = Definition.DoWhilePattern.Color;

                    // The packed style flags are split back into the three apply flags that
                    // AddListener combined in Recycle.
                    Def.ApplyFont.BoldAndItalic = Definition.NoAttendees.VisitMember();
                    Def.ApplyFont.Strikeout = Definition.NoAttendees.HasStyleStrikeout();
                    Def.ApplyFont.SubSuperscript = Definition.NoAttendees.FormatTypeName();
                    Def.Font.Style = Definition.DoWhilePattern.Style;

                    Def.ApplyFont.Underline = Definition.NoAttendees.Underline;
                    Def.Font.Underline = Definition.DoWhilePattern.Underline;                    
                }
            }

            // The numeric-format apply flag is not stored on its own; it is derived from whether
            // the table entry holds a format.
            Def.ApplyNumericFormat = Definition.Lookups != null;
            if (Definition.Lookups != null)
            {
                Def.NumericFormat = Definition.Lookups.CuisinesGerman;
            }

            Def.ApplyFill = Definition.BlendOp;
            Def.Fill = Definition.WhenToKill.Clone();

            if (Definition.Strict != null)
            {
                if (Definition.StartPos != null)
                {
                    Def.ApplyBorders.Left = Definition.Strict.Left;
                    Def.Borders.Left = Definition.StartPos.Left;
                    Def.ApplyBorders.Right = Definition.Strict.Right;
                    Def.Borders.Right = Definition.StartPos.Right;
                    Def.ApplyBorders.Top = Definition.Strict.Top;
                    Def.Borders.Top = Definition.StartPos.Top;
                    Def.ApplyBorders.Bottom = Definition.Strict.Bottom;
                    Def.Borders.Bottom = Definition.StartPos.Bottom;
                }
            }
            return NotIncluded;
        }

        /// <summary>
        /// Builds a SubClass entry from a standard format definition, adds it to ThisName.TaskQueue
        /// and returns the index AfterRollback gives; the out flag is ignored. A null definition
        /// still adds an empty entry. A non-null definition of any other TConditionalFormatDef type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        private static int Recycle(TConditionalFormatDef ADateTime, ObjectData ThisName)
        {
            TConditionalFormatDefStandard def = (TConditionalFormatDefStandard)ADateTime;
            SubClass Definition = new SubClass();
            if (def != null)
            {
                if (def.HasFontBlock)
                {
                    // The font name is the placeholder "." and ApplyFont.Name is false, so the
                    // entry records the name as not applied.
                    Definition.DoWhilePattern = new TFlxFont(".", def.Font.Size20, def.Font.Color, def.Font.Style, def.Font.Underline, 0, 0, TFontScheme.None);
                    Definition.NoAttendees = new TFlxApplyFont();
                    Definition.NoAttendees.Name = false;
                    Definition.NoAttendees.Size20 = def.ApplyFont.Size20;
                    Definition.NoAttendees.Color = def.ApplyFont.Color;
                    Definition.NoAttendees.StyleEx = AddListener(def.ApplyFont.BoldAndItalic, def.ApplyFont.Strikeout, def.ApplyFont.SubSuperscript);
                    Definition.NoAttendees.Underline = def.ApplyFont.Underline;
                }

                if (def.ApplyNumericFormat && def.NumericFormat != null)
                {
                    // Both a true apply flag and a non-null format string are required. The format
                    // is registered in ThisName.CamelCased and the value it returns is stored
                    // alongside the text.
                    Definition.BuildTypes(new BigDecimalOps(def.NumericFormat, ThisName.CamelCased.GetExpecting(def.NumericFormat), false, ""));
                }

                Definition.BlendOp = def.ApplyFill;
                // The fill is stored whatever ApplyFill says. Both are kept, so OraclePaging can
                // restore them as they were.
                Definition.WhenToKill = def.Fill.Clone();

                if (def.HasBorderBlock)
                {
                    Definition.Strict = new TFlxApplyBorders();
                    Definition.StartPos = new TFlxBorders();
                    Definition.Strict.Top = def.ApplyBorders.Top;
                    Definition.StartPos.Top = def.Borders.Top;
                    Definition.Strict.Left = def.ApplyBorders.Left;
                    Definition.StartPos.Left = def.Borders.Left;
                    Definition.Strict.Bottom = def.ApplyBorders.Bottom;
                    Definition.StartPos.Bottom = def.Borders.Bottom;
                    Definition.Strict.Right = def.ApplyBorders.Right;
                    Definition.StartPos.Right = def.Borders.Right;
                }
            }
            bool Apply;
            return ThisName.TaskQueue.AfterRollback(Definition, out Apply);
        }

        /// <summary>
        /// Packs the three apply flags into one TFlxFontStyles value, where the first and third
        /// flags each stand for two bits. Example: (true, false, true) gives Bold | Italic |
        /// Superscript | Subscript, and all false gives None.
        /// </summary>
        private static TFlxFontStyles AddListener(bool EncryptedKey, bool LastWarning, bool PolicyUrl)
        {
            TFlxFontStyles Result = TFlxFontStyles.None;
            if (EncryptedKey)
            {
                Result |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
            }
            if (LastWarning)
            {
                Result |= TFlxFontStyles.StrikeOut;
            }
            if (PolicyUrl)
            {
                Result |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
            }
            return Result;
        }

        /// <summary>
        /// Parses formula text into a SuspensionHost; null or empty text returns null. With
        /// OrderReference the formula start token is put in front of the text. Without a workbook,
        /// 1 is used in place of the active sheet. InputBindings is only ever set to true, never
        /// cleared, so one flagged formula marks the whole rule.
        /// </summary>
        public static FlexCel.Core.SuspensionHost GetPrefix(ExcelFile ADouble, string RawValues, int Decimal1, int DateProperty, bool OrderReference, ref bool InputBindings)
        {
            if (string.IsNullOrEmpty(RawValues)) return null;

            string Prefix = OrderReference ? TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) : "";

            int NameBegin = ADouble == null ? 1 : ADouble.ActiveSheet;
            NamedModule NameState = new NamedModule(ADouble, NameBegin, true, Prefix + RawValues, true, true);
            NameState.SetFontWeight(Decimal1, DateProperty);

            // The passes run in this order, after which GetPageRanges hands back the parsed
            // result.
            if (OrderReference) NameState.WithOptions(null);
            NameState.OnNavigatedTo();
            NameState.TryFindParent();
            FlexCel.Core.SuspensionHost Task = NameState.GetPageRanges();
            if (Foreach.GetBookmark(Task, false)) InputBindings = true;
            return Task;
        }

        /// <summary>
        /// Copies the extended DataBar or IconSet settings from another rule of the same kind onto
        /// this rule's holder. Nothing happens when the other rule is null, is of another kind, is
        /// of neither of these two kinds, or when either holder is missing.
        /// </summary>
        internal void GetLines5(HtmlConstants ShouldRefresh)
        {
            if (ShouldRefresh == null) return;
            if (ShouldRefresh.PendingCalls != PendingCalls) return;

            switch (PendingCalls)
            {
                case TConditionalFormatKind.DataBar:
                    InputModel1 thisDataBar = DatabaseName;
                    InputModel1 otherDataBar = ShouldRefresh.DatabaseName;
                    if (thisDataBar == null || otherDataBar == null) return;
                    
                    thisDataBar.DarkGray = otherDataBar.DarkGray;
                    thisDataBar.ComErrorMask = otherDataBar.ComErrorMask;
                    thisDataBar.TestCase = otherDataBar.TestCase;
                    thisDataBar.TimeProvider = otherDataBar.TimeProvider;
                    thisDataBar.IndexEntrySize = otherDataBar.IndexEntrySize;
                    thisDataBar.PromptText = otherDataBar.PromptText;

                    thisDataBar.WrittenPos.BorderColor = otherDataBar.WrittenPos.BorderColor;
                    thisDataBar.WrittenPos.NegativeFillColor = otherDataBar.WrittenPos.NegativeFillColor;
                    thisDataBar.WrittenPos.NegativeBorderColor = otherDataBar.WrittenPos.NegativeBorderColor;
                    thisDataBar.WrittenPos.AxisColor = otherDataBar.WrittenPos.AxisColor;

                    // The entry list is merged through AppendSelector rather than replaced by
                    // assignment.
                    thisDataBar.NameEscaped.AppendSelector(otherDataBar.NameEscaped);

                    thisDataBar.Specials = otherDataBar.Specials;
                    thisDataBar.IsCachePublic = otherDataBar.IsCachePublic;
                    break;

                case TConditionalFormatKind.IconSet:
                    NativeJob thisIconSet = UpdateUrl;
                    NativeJob otherIconSet = ShouldRefresh.UpdateUrl;
                    if (thisIconSet == null || otherIconSet == null) return;

                    thisIconSet.VirtualSize = otherIconSet.VirtualSize;
                    thisIconSet.UpdateLock = otherIconSet.UpdateLock;
                    break;
            }
        }

        #region IComparable<CFRule> Members

        /// <summary>
        /// Returns true when NumLoBounds is set, or by kind: a ColorScale whose holder reports
        /// HasOutput, every DataBar, an IconSet with ToColor, custom icons or a set accepted by
        /// TestReset, and a text rule unless its first formula is the single-token case below.
        /// Every other kind returns false.
        /// </summary>
        internal bool AddToSetEach()
        {
            if (NumLoBounds) return true;

            switch (PendingCalls)
            {
                case TConditionalFormatKind.ColorScale:
                    if (Doers != null && Doers.HasOutput()) return true;
                    return false;

                case TConditionalFormatKind.DataBar:
                    return true;

                case TConditionalFormatKind.IconSet:
                    if (UpdateUrl == null) return false;
                    if (UpdateUrl.ToColor()) return true;
                    if (UpdateUrl.Updated) return true;
                    // TestReset compares by the enum's numeric order: NoIcons, or any value from
                    // ThreeStars through FiveBoxes, so reordering TCondFmtIconSet changes the
                    // answer.
                    if (TestReset(UpdateUrl.VirtualSize)) return true;
                    return false;

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                    if (YuiLoaderHttp == null) return false;
                    
                    //If there's a single 1st formula, and it's a reference to a 1 cell range
                    //We don't need to replicate it.
                    if (YuiLoaderHttp.AutoIndexId == 1 && YuiLoaderHttp.BuildModQuery(0).TextMarkers == CompileContext.CommonShPaths &&
                        !AssertJArray(((Executor)YuiLoaderHttp.BuildModQuery(0)).OtherOperators())) return false;

                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for non-empty text that starts with the formula start token.
        /// </summary>
        private bool AssertJArray(string IncrementValue)
        {
            if (string.IsNullOrEmpty(IncrementValue)) return false;
            return IncrementValue.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
        }

        private bool TestReset(TCondFmtIconSet MessageLog)
        {
            if (MessageLog == TCondFmtIconSet.NoIcons || (MessageLog >= TCondFmtIconSet.ThreeStars && MessageLog <= TCondFmtIconSet.FiveBoxes))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// For DataBar, an argument of true always returns true. Otherwise the result is false when
        /// NumLoBounds is set or the holder's AcceptEvent reports true, and true in every other
        /// case. Other kinds return true when AddToSetEach equals the argument; for example,
        /// AddToSetEach true with IsSingleton false gives false.
        /// </summary>
        internal bool GetTypeSpec(bool IsSingleton)
        {
            if (PendingCalls == TConditionalFormatKind.DataBar) 
            {
                if (IsSingleton) return true;
                if (NumLoBounds) return false;
                if (DatabaseName != null && DatabaseName.AcceptEvent()) return false;
                return true;
            }

            return AddToSetEach() == IsSingleton;
        }

        /// <summary>
        /// True for the kinds whose evaluation reads state that TriggerExists fills (scales, bars,
        /// icons, TopN, unique and duplicate values, above average) and for unknown kinds. False
        /// for kinds that test each cell on its own.
        /// </summary>
        internal bool GetDataForSlot()
        {
            switch (PendingCalls)
            {
                case TConditionalFormatKind.Expression:
                case TConditionalFormatKind.CellIs:
                    return false;

                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    return true;

                case TConditionalFormatKind.TopN:
                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:
                    return true;

                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                case TConditionalFormatKind.ContainsBlanks:
                case TConditionalFormatKind.NotContainsBlanks:
                case TConditionalFormatKind.ContainsErrors:
                case TConditionalFormatKind.NotContainsErrors:
                case TConditionalFormatKind.TimePeriod:
                    return false;

                case TConditionalFormatKind.AboveAverage:
                    return true;

                default:
                    return true;
            }
        }

        internal string OnRowDeleted(SystemAccount HasMethods, int IndexCount, int InvalidSlug, bool HasArglist)
        {
            //if contains text, notcontains, begins with or ends with
            //Always return as Resource object, do not evaluate formulas, if "3" receives ResourceAsString true, it may break, but that's a corner case, and the formatting is correct.
            //and it will only happen if the formula refers to another cell, so it is not a constant.
            if (YuiLoaderHttp != null && YuiLoaderHttp.AutoIndexId == 1 && YuiLoaderHttp.BuildModQuery(0).TextMarkers == CompileContext.CommonShPaths)
            {
                string RefText = ((Executor)YuiLoaderHttp.BuildModQuery(0)).OtherOperators();
                if (RefText != null && !RefText.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula)))
                {
                    return RefText;
                }
            }

            // Fallback: the first formula rendered through IsCapped with the caller's offsets.
            return IsCapped(HasMethods, IndexCount, InvalidSlug, HasArglist);
        }

        /// <summary>
        /// Renders the first formula as text, or "" when there is none.
        /// </summary>
        internal string IsCapped(SystemAccount TenantName, int ProcessedItems, int ErrorException, bool IsWriteable)
        {
            return ReadXmlIdent(YuiLoaderHttp, TenantName, ProcessedItems, ErrorException, IsWriteable);
        }

        /// <summary>
        /// Renders the second formula the same way as IsCapped does the first.
        /// </summary>
        internal string StringRepeat(SystemAccount EndLine, int CausesDirty, int Studio, bool InMemory)
        {
            return ReadXmlIdent(FHasLongJmp, EndLine, CausesDirty, Studio, InMemory);
        }

        /// <summary>
        /// Shared renderer. ListBox must be non-null because its Negotiate data is passed along;
        /// the remaining flags are fixed.
        /// </summary>
        private static string ReadXmlIdent(FlexCel.Core.SuspensionHost TimesTriggered, SystemAccount ListBox, int MyName, int TextEditor, bool SecondaryMail)
        {
            if (TimesTriggered == null) return "";
            return StringMapper.DeserializeXml(TimesTriggered, MyName, TextEditor, ListBox, ListBox.Negotiate, FlxConsts.Max_FormulaStringConstant, SecondaryMail, true, false, false, MvxSettings.TheGraph);
        }

        /// <summary>
        /// True when there is no first formula or its AutoIndexId is 0.
        /// </summary>
        internal bool UpdateAnchors()
        {
            return YuiLoaderHttp == null || YuiLoaderHttp.AutoIndexId == 0;
        }

        /// <summary>
        /// Same test as UpdateAnchors, applied to the second formula.
        /// </summary>
        internal bool ToPascalCase()
        {
            return FHasLongJmp == null || FHasLongJmp.AutoIndexId == 0;
        }

        /// <summary>
        /// Forwards CaretBlinkTime to both formulas and to whichever holder exists, skipping null
        /// ones.
        /// </summary>
        internal void DeleteEmail(EventReference CaretBlinkTime)
        {
            if (YuiLoaderHttp != null) Foreach.TestInitialize(YuiLoaderHttp, CaretBlinkTime);
            if (FHasLongJmp != null) Foreach.TestInitialize(FHasLongJmp, CaretBlinkTime);
            if (DatabaseName != null) DatabaseName.MapArea(CaretBlinkTime);
            if (UpdateUrl != null) UpdateUrl.MakeNewVersion(CaretBlinkTime);
            if (Doers != null) Doers.TestClassMap(CaretBlinkTime);
        }

        /// <summary>
        /// Runs Foreach.GetLines on one formula. An ETokenException becomes ErrBadCF with the
        /// failing token, through RESTCommand.GetSubSystem.
        /// </summary>
        private static void ParseColor(FlexCel.Core.SuspensionHost TextWrapping, TXlsCellRange MinusOne, int AppliesTo, int ToolToolBar, int Pipeline, int TravelMode, int DrawChart, int ArrivalTime, MessageSender CanSetText)
        {
            try
            {
                Foreach.GetLines(TextWrapping, MinusOne, AppliesTo, ToolToolBar, Pipeline, TravelMode, DrawChart, ArrivalTime, CanSetText, true, null);
            }
            catch (ETokenException ex) //can happen for cond. formats as many things (lie UDFs) are not supported.
            {
                RESTCommand.GetSubSystem(XlsErr.ErrBadCF, ex.Token);
            }
        }


        /// <summary>
        /// Runs ParseColor on each holder entry's formula in index order, skipping entries with no
        /// formula.
        /// </summary>
        private static void ReadAsJson(TXlsCellRange ModulesFolder, int MsDateUtc, int IsBase, int Paintcan, int SourceCount, MessageSender FromFormat, EMoveMethod ProfileValues)
        {
            for (int i = 0; i < ProfileValues.CreatedOn; i++)
            {
                FlexCel.Core.SuspensionHost Task = ProfileValues[i].InitObject;
                if (Task != null) ParseColor(Task, ModulesFolder, MsDateUtc, IsBase, Paintcan, SourceCount, 0, 0, FromFormat);
            }
        }

        /// <summary>
        /// Runs the same GetLines pass over both formulas and over the entry formulas of the
        /// DataBar, IconSet and ColorScale holders, so every formula the rule owns gets the same
        /// range arguments.
        /// </summary>
        internal void OnExpanding(TXlsCellRange IsBackground, int MyLookup, int ToolTip, int MobilePhone, int Projects, MessageSender HasEndTag)
        {
            if (YuiLoaderHttp != null) ParseColor(YuiLoaderHttp, IsBackground, MyLookup, ToolTip, MobilePhone, Projects, 0, 0, HasEndTag);
            if (FHasLongJmp != null) ParseColor(FHasLongJmp, IsBackground, MyLookup, ToolTip, MobilePhone, Projects, 0, 0, HasEndTag);
            if (DatabaseName != null) ReadAsJson(IsBackground, MyLookup, ToolTip, MobilePhone, Projects, HasEndTag, DatabaseName.NameEscaped);
            if (UpdateUrl != null) ReadAsJson(IsBackground, MyLookup, ToolTip, MobilePhone, Projects, HasEndTag, UpdateUrl.NewIn2);
            if (Doers != null) ReadAsJson(IsBackground, MyLookup, ToolTip, MobilePhone, Projects, HasEndTag, Doers.RestorePending.Chaser);
        }

        internal static void AddLink(int DefaultAccents, int Int64Value)
        {
        }
        
        /// <summary>
        /// Same pattern as ParseColor, using Foreach.ReadTimestamp instead.
        /// </summary>
        private static void GetRoomType(FlexCel.Core.SuspensionHost DurationType, TXlsCellRange AllowDropOrder, int ControllerName, int Remaining, int ProductName, int Finders, MessageSender IsAbsolute)
        {
            try
            {
                Foreach.ReadTimestamp(DurationType, AllowDropOrder, ControllerName, Remaining, ProductName, Finders, IsAbsolute, null);
            }
            catch (ETokenException ex) //can happen for cond. formats as many things (lie UDFs) are not supported.
            {
                RESTCommand.GetSubSystem(XlsErr.ErrBadCF, ex.Token);
            }
        }


        /// <summary>
        /// Runs GetRoomType on each holder entry formula that is present.
        /// </summary>
        private static void MakeVisible(TXlsCellRange RankCode, int WrappedTarget, int LuisResult, int SmtpPort, int ReturnLabel, MessageSender RevertToSelf, EMoveMethod NewStartDate)
        {
            for (int i = 0; i < NewStartDate.CreatedOn; i++)
            {
                FlexCel.Core.SuspensionHost Task = NewStartDate[i].InitObject;
                if (Task != null) GetRoomType(Task, RankCode, WrappedTarget, LuisResult, SmtpPort, ReturnLabel, RevertToSelf);
            }
        }

        /// <summary>
        /// Counterpart of OnExpanding for ReadTimestamp, covering the same set of formulas.
        /// </summary>
        internal void TestSafe(TXlsCellRange KeepTemp, int SpaPackage2, int DeltaSinceLast, int MessageList, int HasFile, MessageSender SecretKey)
        {
            if (YuiLoaderHttp != null) GetRoomType(YuiLoaderHttp, KeepTemp, SpaPackage2, DeltaSinceLast, MessageList, HasFile, SecretKey);
            if (FHasLongJmp != null) GetRoomType(FHasLongJmp, KeepTemp, SpaPackage2, DeltaSinceLast, MessageList, HasFile, SecretKey);
            if (DatabaseName != null) MakeVisible(KeepTemp, SpaPackage2, DeltaSinceLast, MessageList, HasFile, SecretKey, DatabaseName.NameEscaped);
            if (UpdateUrl != null) MakeVisible(KeepTemp, SpaPackage2, DeltaSinceLast, MessageList, HasFile, SecretKey, UpdateUrl.NewIn2);
            if (Doers != null) MakeVisible(KeepTemp, SpaPackage2, DeltaSinceLast, MessageList, HasFile, SecretKey, Doers.RestorePending.Chaser);
        }

        /// <summary>
        /// Orders by priority only. Rules with equal priority compare as 0, and a null argument
        /// throws NullReferenceException.
        /// </summary>
        public int CompareTo(HtmlConstants PrimaryKeySql)
        {
            return this.LeftWidth.CompareTo(PrimaryKeySql.LeftWidth);
        }
        #endregion

        /// <summary>
        /// Returns a copy prepared with AnythingElse. MemberwiseClone leaves the copy pointing at
        /// the same holders and formulas, so each one present is replaced by the result of its own
        /// method given AnythingElse. The format index is mapped through GetSafeModel. WriteOnly
        /// stays shared, and the numeric statistics are copied as values.
        /// </summary>
        internal HtmlConstants IsStale(MessageSender AnythingElse)
        {
            HtmlConstants Result = (HtmlConstants)this.MemberwiseClone();

            if (DatabaseName != null) Result.DatabaseName = DatabaseName.PrintDecimal(AnythingElse);
            if (UpdateUrl != null) Result.UpdateUrl = UpdateUrl.CtorFull(AnythingElse);
            if (Doers != null) Result.Doers = Doers.TestBinary(AnythingElse);
            if (YuiLoaderHttp != null)
            {
                Result.YuiLoaderHttp = Result.YuiLoaderHttp.ToDoubleWorks();
                Foreach.GetVariable(Result.YuiLoaderHttp, AnythingElse);
            }

            if (FHasLongJmp != null)
            {
                Result.FHasLongJmp = Result.FHasLongJmp.ToDoubleWorks();
                Foreach.GetVariable(Result.FHasLongJmp, AnythingElse);
            }

            Microseconds = "";

            Result.AsOfDateTime = AnythingElse.GetSafeModel(this.AsOfDateTime);
            return Result;
        }

        /// <summary>
        /// Applies Foreach.IsMemberMatch with ManualMapper.EventXml to both formulas and to every
        /// holder entry formula.
        /// </summary>
        internal void DelayedRaise(int IsSecure, int ImageFormats)
        {
            if (YuiLoaderHttp != null) Foreach.IsMemberMatch(YuiLoaderHttp, IsSecure, ImageFormats, ManualMapper.EventXml);
            if (FHasLongJmp != null) Foreach.IsMemberMatch(FHasLongJmp, IsSecure, ImageFormats, ManualMapper.EventXml);
            if (DatabaseName != null) AddDistinct(DatabaseName.NameEscaped, IsSecure, ImageFormats);
            if (UpdateUrl != null) AddDistinct(UpdateUrl.NewIn2, IsSecure, ImageFormats);
            if (Doers != null) AddDistinct(Doers.RestorePending.Chaser, IsSecure, ImageFormats);
        }

        /// <summary>
        /// A null entry list is allowed and does nothing.
        /// </summary>
        private void AddDistinct(EMoveMethod AverageRating, int AbsoluteUrl, int ParentControl)
        {
            if (AverageRating == null) return;
            for (int i = 0; i < AverageRating.CreatedOn; i++)
            {
                if (AverageRating[i].InitObject != null) Foreach.IsMemberMatch(AverageRating[i].InitObject, AbsoluteUrl, ParentControl, ManualMapper.EventXml);
            }
        }

        /// <summary>
        /// Evaluates the first formula for the given cell through a DataFormat built from the
        /// workbook and the indexes. Without a formula it yields #N/A, which GetMethodImpl and
        /// UpdateWiki treat as failure.
        /// </summary>
        private object ResetHistogram(ExcelFile IsFinal, int CanRead, int HttpWebRequest, int SelectedThread)
        {
            if (YuiLoaderHttp == null) return TFlxFormulaErrorValue.ErrNA;
            DataFormat DataFormatLocal = new DataFormat(IsFinal, CanRead, 0, 0, 0, 0, HttpWebRequest, SelectedThread, true);
            return ResourceLoader.ConvertCast(YuiLoaderHttp, DataFormatLocal);
        }

        /// <summary>
        /// Same evaluation for the second formula.
        /// </summary>
        private object TestNotExists(ExcelFile ValueInt, int NewImageHeight, int OptionKeyword, int FixedInstances)
        {
            if (FHasLongJmp == null) return TFlxFormulaErrorValue.ErrNA;
            DataFormat DataFormatLocal = new DataFormat(ValueInt, NewImageHeight, 0, 0, 0, 0, OptionKeyword, FixedInstances, true);
            return ResourceLoader.ConvertCast(FHasLongJmp, DataFormatLocal);
        }

        /// <summary>
        /// Turns a formula result into a boolean. Null, an error value, an empty array, or a value
        /// that EqualValidator.GetOperation cannot convert or rejects with FormatException all give
        /// false. An array contributes only its top-left element; a 2x3 result, for example,
        /// reduces to arr[0,0].
        /// </summary>
        private static bool GetMethodImpl(object TextLines)
        {
            object ev = TextLines;
            
            if (ev == null) return false;

            object[,] arr = ev as object[,];

            if (arr != null)
            {
                if (arr.GetLength(0) == 0) return false;
                if (arr.GetLength(1) == 0) return false;
                ev = arr[0, 0];
            }

            if ((ev is TFlxFormulaErrorValue)) return false;

            bool Result = false; 
            try
            {
                if (!EqualValidator.GetOperation(ev, out Result)) return false;
            }
            catch (FormatException)
            {
                return false;
            }

            return Result;
        }

        /// <summary>
        /// Compares a formula result with a cell value after ConvertToAllowedObject, passing the
        /// date flag through. Discount stays 0 and false is returned when either side is an error
        /// value or the comparison reports an error.
        /// </summary>
        private static bool UpdateWiki(object IsCompound, object Evaluating, out int Discount, bool IsWarnEnabled)
        {
            Discount = 0;
            if ((IsCompound is TFlxFormulaErrorValue) || (Evaluating is TFlxFormulaErrorValue)) return false;
            
            TFlxFormulaErrorValue compareErrorValue;
            Discount = EqualValidator.TestDecode(TExcelTypes.ConvertToAllowedObject(IsCompound, IsWarnEnabled), TExcelTypes.ConvertToAllowedObject(Evaluating, IsWarnEnabled), out compareErrorValue);
            if (compareErrorValue != TFlxFormulaErrorValue.NoError) return false;

            return true;
        }

        /// <summary>
        /// Tests whether one cell matches the rule. For TopN, UniqueValues, DuplicateValues and
        /// AboveAverage, TriggerExists must have run first, because these cases read the fields it
        /// fills. The last two indexes also form the key looked up in WriteOnly.
        /// </summary>
        internal bool CreateHasher(ExcelFile PersistIfNull, int MsDateLocal, int ObjectsToParse, int FormatProvider)
        {
            switch (PendingCalls)
            {
                case TConditionalFormatKind.Expression:
                    return GetMethodImpl(ResetHistogram(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider));

                case TConditionalFormatKind.CellIs:
                    return ContainsKey(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);

                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    // For the graphic kinds a cell passes when there is no condition formula or
                    // ResultPaths is set; otherwise the formula result decides.
                    if (YuiLoaderHttp == null || YuiLoaderHttp.ResultPaths) return true;
                    return GetMethodImpl(ResetHistogram(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider));

                case TConditionalFormatKind.TopN:
                    return NotJson1(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);

                case TConditionalFormatKind.UniqueValues:
                    if (WriteOnly == null) return false;
                    // A position found in the set is not unique. A position outside it matches
                    // when the cell holds a value.
                    if (WriteOnly.Contains(new IsFunction(ObjectsToParse, FormatProvider))) return false;
                    return GetILCode(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);

                case TConditionalFormatKind.DuplicateValues:
                    if (WriteOnly == null) return false;
                    return WriteOnly.Contains(new IsFunction(ObjectsToParse, FormatProvider));

                case TConditionalFormatKind.ContainsText:
                    return JTokenReader(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);
                    
                case TConditionalFormatKind.NotContainsText:
                    return !JTokenReader(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);
                    
                case TConditionalFormatKind.BeginsWith:
                    return SetMode(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);
                    
                case TConditionalFormatKind.EndsWith:
                    return Important(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);
                    
                case TConditionalFormatKind.ContainsBlanks:
                    return CtorNullType(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);
                    
                case TConditionalFormatKind.NotContainsBlanks:
                    return !CtorNullType(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);
                    
                case TConditionalFormatKind.ContainsErrors:
                    return GetSentences4(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);
                    
                case TConditionalFormatKind.NotContainsErrors:
                    return !GetSentences4(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);
                    
                case TConditionalFormatKind.TimePeriod:
                    return ToDictionaries(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);

                case TConditionalFormatKind.AboveAverage:
                    return WriteRVA(PersistIfNull, MsDateLocal, ObjectsToParse, FormatProvider);

                default:
                    return false;
            }

		}

        /// <summary>
        /// CellIs test. The cell is read with both position indexes plus one, and an error value in
        /// the cell never matches. Each case compares formula results with the cell through
        /// UpdateWiki, and any failed comparison gives false.
        /// </summary>
        private bool ContainsKey(ExcelFile RequestEmail, int AddressExample, int Collections, int RecordCount)
        {
            object Value0 = RequestEmail.NullCheck(AddressExample, Collections + 1, RecordCount + 1, -1, new NancyContext(), default(WithSym32));

            if (Value0 is TFlxFormulaErrorValue) return false;

            int Compare1;
            int Compare2;

            switch (Verify)
            { 
                case TConditionType.Between:
                    if (!UpdateWiki(ResetHistogram(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare1, RequestEmail.OptionsDates1904)) return false;
                    if (!UpdateWiki(TestNotExists(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare2, RequestEmail.OptionsDates1904)) return false;
                    // The product is zero or negative when one bound equals the cell or the two
                    // signs differ. Example: bounds 10 and 20 with cell 15 give signs -1 and +1,
                    // product -1, a match; cell 25 gives -1 and -1, product +1, no match. The
                    // bounds may come in either order.
                    return Compare1 * Compare2 <= 0;

                case TConditionType.NotBetween:
                    if (!UpdateWiki(ResetHistogram(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare1, RequestEmail.OptionsDates1904)) return false;
                    if (!UpdateWiki(TestNotExists(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare2, RequestEmail.OptionsDates1904)) return false;
                    // Complement of Between: both bounds lie strictly on the same side of the
                    // cell.
                    return Compare1 * Compare2 > 0;

                case TConditionType.Equal:
                    if (!UpdateWiki(ResetHistogram(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare1, RequestEmail.OptionsDates1904)) return false;
                    return Compare1 == 0;

                case TConditionType.NotEqual:
                    if (!UpdateWiki(ResetHistogram(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare1, RequestEmail.OptionsDates1904)) return false;
                    return Compare1 != 0;

                case TConditionType.GreaterThan:
                    if (!UpdateWiki(ResetHistogram(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare1, RequestEmail.OptionsDates1904)) return false;
                    // A negative result means the formula value is below the cell, so the cell is
                    // the greater one. Example: formula 10 with cell 12 matches.
                    return Compare1 < 0;

                case TConditionType.LessThan:
                    if (!UpdateWiki(ResetHistogram(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare1, RequestEmail.OptionsDates1904)) return false;
                    return Compare1 > 0;

                case TConditionType.GreaterOrEqual:
                    if (!UpdateWiki(ResetHistogram(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare1, RequestEmail.OptionsDates1904)) return false;
                    return Compare1 <= 0;

                case TConditionType.LessOrEqual:
                    if (!UpdateWiki(ResetHistogram(RequestEmail, AddressExample, Collections, RecordCount), Value0, out Compare1, RequestEmail.OptionsDates1904)) return false;
                    return Compare1 >= 0;

                default:
                    return false;
            }
        }

        /// <summary>
        /// True when the cell reports TCellType.Empty.
        /// </summary>
        private bool CtorNullType(ExcelFile ViewportHeight, int OriginalItems, int MojePrezime, int IsPrivate)
        {
            TCellType CalculateCellType;
            TFlxFormulaErrorValue ErrorValue;
            ViewportHeight.AddHeader(OriginalItems, MojePrezime + 1, IsPrivate + 1, -1, new NancyContext(), default(WithSym32), out CalculateCellType, out ErrorValue);
            return CalculateCellType == TCellType.Empty;
        }

        /// <summary>
        /// True when the cell carries any error value.
        /// </summary>
        private bool GetSentences4(ExcelFile HttpForbidden, int AdjustLocation, int NewLineChars, int AsBsonSymbol)
        {
            TCellType CalculateCellType;
            TFlxFormulaErrorValue ErrorValue;
            HttpForbidden.AddHeader(AdjustLocation, NewLineChars + 1, AsBsonSymbol + 1, -1, new NancyContext(), default(WithSym32), out CalculateCellType, out ErrorValue);
            return ErrorValue != TFlxFormulaErrorValue.NoError;
        }

        /// <summary>
        /// ContainsText test. Error or null cells never match, while a missing or empty search text
        /// matches every other cell. The comparison uses the current culture and ignores case, and
        /// any non-negative result from FromString.GenerateName counts as found.
        /// </summary>
        private bool JTokenReader(ExcelFile TopIntentScore, int BookMeeting, int WrappedNode, int HasWarnings)
        {
            object Value1 = TopIntentScore.NullCheck(BookMeeting, WrappedNode + 1, HasWarnings + 1, -1, new NancyContext(), default(WithSym32));
            if (Value1 is TFlxFormulaErrorValue || Value1 == null) return false;
            if (YuiLoaderHttp == null) return true;
            string Val1AsString = FileTable.FindVariable(ResetHistogram(TopIntentScore, BookMeeting, WrappedNode, HasWarnings));

            if (string.IsNullOrEmpty(Val1AsString)) return true; //As Excel :)!

            return FromString.GenerateName(Val1AsString, FileTable.FindVariable(Value1), 0, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// BeginsWith test. Unlike ContainsText, the search text is checked before the cell is
        /// read, so an empty search text matches even blank or error cells. The comparison is
        /// ordinal and ignores case.
        /// </summary>
        private bool SetMode(ExcelFile Browser, int Answers, int XmlEncode, int AlsoInPath)
        {
            if (YuiLoaderHttp == null) return true;
            string Val1AsString = FileTable.FindVariable(ResetHistogram(Browser, Answers, XmlEncode, AlsoInPath));

            if (string.IsNullOrEmpty(Val1AsString)) return true; //As Excel :)!

            object Value1 = Browser.NullCheck(Answers, XmlEncode + 1, AlsoInPath + 1, -1, new NancyContext(), default(WithSym32));
            if (Value1 is TFlxFormulaErrorValue || Value1 == null) return false;

            return FileTable.FindVariable(Value1).StartsWith(Val1AsString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// EndsWith test, with the same order of checks and the same comparison as BeginsWith.
        /// </summary>
        private bool Important(ExcelFile BuildLogger, int CastTypeToken, int ImplClassName, int TryEnd)
        {
            if (YuiLoaderHttp == null) return true;
            string Val1AsString = FileTable.FindVariable(ResetHistogram(BuildLogger, CastTypeToken, ImplClassName, TryEnd));

            if (string.IsNullOrEmpty(Val1AsString)) return true; //As Excel :)!

            object Value1 = BuildLogger.NullCheck(CastTypeToken, ImplClassName + 1, TryEnd + 1, -1, new NancyContext(), default(WithSym32));
            if (Value1 is TFlxFormulaErrorValue || Value1 == null) return false;

            return FileTable.FindVariable(Value1).EndsWith(Val1AsString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// TopN test against the threshold that TriggerExists stored; non-numeric cells never
        /// match. Example: with threshold 80, a top rule matches 80 and 95 but not 79.
        /// </summary>
        private bool NotJson1(ExcelFile CanonicalID, int Operation, int LastResult, int AllEndpoints)
        {
            TCellType CalculateCellType;
            TFlxFormulaErrorValue ErrorValue;
            double Value1 = CanonicalID.AddHeader(Operation, LastResult + 1, AllEndpoints + 1, -1, new NancyContext(), default(WithSym32), out CalculateCellType, out ErrorValue);
            if (CalculateCellType != TCellType.Number) return false;

            if (ScrollExtent) 
                return Value1 <= PropertyCustom;
            else 
                return Value1 >= PropertyCustom;
        }

        /// <summary>
        /// Position indexes are passed with one added. CachedIndex starts at -1 and is then
        /// discarded; a non-null value counts as a match.
        /// </summary>
        private bool GetILCode(ExcelFile GivenName, int Stateless, int GlobalSettings, int RunTrotterStep)
        {
            int CachedIndex = -1;
            return GivenName.GetCellValue(Stateless, GlobalSettings + 1, RunTrotterStep + 1, ref CachedIndex) != null;
        }

        /// <summary>
        /// TimePeriod test. Numeric cells are converted from serial dates using the workbook's 1904
        /// setting and compared, date part only, with DateTime.Today, so the result follows the
        /// local clock. Non-numeric cells and serials that fail to convert never match.
        /// </summary>
        private bool ToDictionaries(ExcelFile DataSubtypeId, int XrdElements, int ResponseFlag, int Minimize)
        {
            TCellType CalculateCellType;
            TFlxFormulaErrorValue ErrorValue;
            double Value1 = DataSubtypeId.AddHeader(XrdElements, ResponseFlag + 1, Minimize + 1, -1, new NancyContext(), default(WithSym32), out CalculateCellType, out ErrorValue);

            if (CalculateCellType != TCellType.Number) return false;

            DateTime DefinitionHandle;
            if (!FlxDateTime.TryFromOADate(Value1, DataSubtypeId.OptionsDates1904, out DefinitionHandle)) return false;
            DateTime Date = DefinitionHandle.Date;
            DateTime Today = DateTime.Today;

            switch (EpochNumber)
            {
                case TTimePeriod.Today:
                    return Date == Today;

                case TTimePeriod.Yesterday:
                    return Date == Today.AddDays(-1).Date;

                case TTimePeriod.Tomorrow:
                    return Date == Today.AddDays(1).Date;

                case TTimePeriod.Last7Days:
                    // Example: with today a Friday, dates from the previous Saturday through today
                    // match. Future dates give a negative day count and are excluded by the second
                    // test.
                    return Today.Subtract(Date).Days <= 6 && Date <= Today;

                case TTimePeriod.ThisMonth:
                    // The year is checked too, so the same month of another year does not match;
                    // AddMonths(-1) in January gives December of the previous year.
                    return Today.Month == Date.Month && Today.Year == Date.Year;

                case TTimePeriod.LastMonth:
                    return Today.AddMonths(-1).Month == Date.Month && Today.AddMonths(-1).Year == Date.Year;

                case TTimePeriod.NextMonth:
                    return Today.AddMonths(1).Month == Date.Month && Today.AddMonths(1).Year == Date.Year;

                // Weeks run Sunday through Saturday by DayOfWeek. Example: with today a Wednesday
                // (3), dates up to 3 days back and up to 3 days ahead match.
                case TTimePeriod.ThisWeek:
                    //CLR considers Monday=1, Sunday=0. But Excel wants a 1 for sunday and moves monday to 2. We follow CLR in this case.
                    return Today.Subtract(Date).Days <= (int)Today.DayOfWeek && Date.Subtract(Today).Days <= 6 - ((int)Today.DayOfWeek);

                case TTimePeriod.LastWeek:
                    // Example: with today a Wednesday (3), dates 4 to 10 days back match, which is
                    // the previous Saturday back to the Sunday before it.
                    return Today.Subtract(Date).Days >= ((int)Today.DayOfWeek + 1) && Today.Subtract(Date).Days < (int)Today.DayOfWeek + 8;

                case TTimePeriod.NextWeek:
                    // Example: with today a Wednesday (3), dates 4 to 10 days ahead match, which
                    // is the coming Sunday through Saturday.
                    return Date.Subtract(Today).Days > 6 - (int)Today.DayOfWeek && Date.Subtract(Today).Days < 14 - (int)Today.DayOfWeek;

                default:
                    return false;
            }

        }

        /// <summary>
        /// AboveAverage test using EqualsFunc and RepeatCount from TriggerExists. Nothing matches
        /// when no values were counted or the cell is not numeric. Example: average 50, Unhandled 1
        /// and RepeatCount 10 make an above rule match 60 or more and a below rule 40 or less. With
        /// Unhandled 0 and IncludeAverage set, the average itself is the inclusive threshold.
        /// </summary>
        private bool WriteRVA(ExcelFile SecurePassword, int FalseStatement, int AddDupTask, int ToDoSynonym)
        {
            if (!TheMedia) return false;
            TCellType CalculateCellType;
            TFlxFormulaErrorValue ErrorValue;
            double Value1 = SecurePassword.AddHeader(FalseStatement, AddDupTask + 1, ToDoSynonym + 1, -1, new NancyContext(), default(WithSym32), out CalculateCellType, out ErrorValue);

            if (CalculateCellType != TCellType.Number) return false;
            
                if (IntField4)
                {
                    if (FinallySym || Unhandled != 0)
                    {
                        return Value1 <= EqualsFunc - Unhandled * RepeatCount;
                    }
                    else
                    {
                        // With no deviation count and no IncludeAverage the test is strict, so a
                        // value equal to the average does not match.
                        return Value1 < EqualsFunc;
                    }                    
                }
                else
                {
                    if (FinallySym || Unhandled != 0)
                    {
                        return Value1 >= EqualsFunc + Unhandled * RepeatCount;
                    }
                    else
                    {
                        return Value1 > EqualsFunc;
                    }                                        
                }
            }

        /// <summary>
        /// Applies the stored format at AsOfDateTime onto TypeParameters. Font, borders, fill and
        /// numeric format are each applied only when the entry holds them, and a negative index
        /// leaves the format unchanged.
        /// </summary>
        internal void ReadFile(ObjectData MediaPath, TFlxFormat TypeParameters)
        {
            if (AsOfDateTime < 0) return;
            SubClass Sub = MediaPath.TaskQueue[AsOfDateTime];
            if (Sub.NoAttendees != null)
            {
                Sub.IsInDesignMode(TypeParameters.Font);
            }

            if (Sub.Strict != null)
            {
                Sub.SetAll(TypeParameters.Borders);
            }

            if (!Sub.BlendOp.IsEmpty)
            {
                Sub.BasicQuerying(ref TypeParameters.FillPattern);
            }

            if (Sub.Lookups != null)
            {
                TypeParameters.Format = Sub.Lookups.CuisinesGerman;
            }
        }

        /// <summary>
        /// True for the three kinds for which ClearSubject stores no format index and keeps
        /// settings in a holder instead.
        /// </summary>
        internal bool GetHttpVerb()
        {
            switch (PendingCalls)
            {
                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// ColorScale rendering. For a numeric cell, CreateUser picks two neighbouring scale
        /// entries and the position between them, and the cell gets a solid fill of the blended
        /// color. Non-numeric cells, unreadable thresholds or indexes outside the color list leave
        /// NumJobsFired unchanged.
        /// </summary>
        internal void FormatWith(ExcelFile MachineName, int ShowEventIndex, int ConsumerId, int Sensitive, TFlxFormat NumJobsFired)
        {
            TCellType CalculateCellType;
            TFlxFormulaErrorValue ErrorValue;
            double Value1 = MachineName.AddHeader(ShowEventIndex, ConsumerId + 1, Sensitive + 1, -1, new NancyContext(), default(WithSym32), out CalculateCellType, out ErrorValue);
            if (CalculateCellType != TCellType.Number) return;

            int Index, Index2;
            double Perc;
            if (!CreateUser(Value1, out Perc, out Index, out Index2)) return;

            if (Index < 0 || Index >= Doers.RestorePending.OkButton.Count) return;
            if (Index2 < 0 || Index2 >= Doers.RestorePending.OkButton.Count) return;

            TExcelColor MinColor = Doers.RestorePending.OkButton[Index];
            TExcelColor MaxColor = Doers.RestorePending.OkButton[Index2];

            NumJobsFired.FillPattern.Pattern = TFlxPatternStyle.Solid;
            NumJobsFired.FillPattern.FgColor = GetAccessors(MinColor.ToColor(MachineName), MaxColor.ToColor(MachineName), Perc);
        }

        /// <summary>
        /// Finds the first entry whose threshold is above the value. Example: thresholds 0, 50 and
        /// 100 with value 75 give indexes 1 and 2 and fraction (75-50)/(100-50) = 0.5. A value
        /// below the first threshold uses entry 0 alone; a value at or above the last uses the last
        /// entry with fraction 0. Any threshold that cannot be read makes the whole call fail.
        /// </summary>
        private bool CreateUser(double IsProbingOnly, out double IsArbiter, out int CanGet, out int IdGenerator)
        {
            IsArbiter = 0;
            CanGet = 0;
            IdGenerator = 0;
            UInt64Enum cfAttr = Doers.RestorePending;

            double Perc0 = 0;
            double Perc = 0;
            for (int i = 0; i < cfAttr.Chaser.CreatedOn; i++)
            {
                Perc0 = Perc;
                if (!cfAttr.Chaser[i].AddNextItems(out Perc)) return false;

                if (IsProbingOnly < Perc)
                {
                    if (i == 0)
                    {
                        IsArbiter = 0;
                        CanGet = 0;
                        IdGenerator = 0;
                        return true;
                    }

                    CanGet = i - 1;
                    IdGenerator = i;
                    // Equal or falling thresholds would divide by zero or give a negative
                    // fraction, so the fraction becomes 0 and the lower color is used.
                    if (Perc0 >= Perc) IsArbiter = 0;
                    else IsArbiter = (IsProbingOnly - Perc0) / (Perc - Perc0);

                    return true;
                }
            }
            // With no entries this leaves index -1, which FormatWith's range check rejects.
            CanGet = cfAttr.Chaser.CreatedOn - 1;
            IdGenerator = CanGet;
            IsArbiter = 0;
            return true;
        }

        /// <summary>
        /// Blends two colors channel by channel, returning an end color whenever the fraction is 0
        /// or less, or 1 or more. Example: red 200 and 100 at 0.5 give 150. The byte cast
        /// truncates, so 150.9 becomes 150.
        /// </summary>
        private TExcelColor GetAccessors(TUIColor IsCount, TUIColor LayoutName, double AttributeType)
        { 
            if (AttributeType >= 1) return (TExcelColor)LayoutName;
            if (AttributeType <= 0) return (TExcelColor)IsCount;

            double red = IsCount.R * (1 - AttributeType) + LayoutName.R * AttributeType;
            double green = IsCount.G * (1 - AttributeType) + LayoutName.G * AttributeType;
            double blue = IsCount.B * (1 - AttributeType) + LayoutName.B * AttributeType;

            return TExcelColor.FromArgb((byte)red, (byte)green, (byte)blue, 0);
        }


        /// <summary>
        /// DataBar rendering. It needs exactly two entries, read as minimum and maximum, and a
        /// numeric cell; otherwise OptionValue comes back as given. A new drawing format with an
        /// empty icon set is created when none is passed in; otherwise only its DataBar is
        /// replaced, which keeps any icon set TestEndObject placed there.
        /// </summary>
        public TDrawingConditionalFormat TestSetWrapped(ExcelFile OffLabel, int RealMethodName, int NonceStore, int SomeField2, TDrawingConditionalFormat OptionValue)
        {
            if (DatabaseName == null) return OptionValue;
            if (DatabaseName.NameEscaped.CreatedOn != 2) return OptionValue;

            TCellType CalculateCellType;
            TFlxFormulaErrorValue ErrorValue;
            double Value1 = OffLabel.AddHeader(RealMethodName, NonceStore + 1, SomeField2 + 1, -1, new NancyContext(), default(WithSym32), out CalculateCellType, out ErrorValue);
            if (CalculateCellType != TCellType.Number) return OptionValue;

            bool RightToLeft = OffLabel.SheetIsRightToLeft;
            double NegativeVal;
            if (!DatabaseName.NameEscaped[0].AddNextItems(out NegativeVal)) return OptionValue;
            double PositiveVal;
            if (!DatabaseName.NameEscaped[1].AddNextItems(out PositiveVal)) return OptionValue;

            // Reversed bounds are swapped so the geometry code can rely on NegativeVal <=
            // PositiveVal.
            if (PositiveVal < NegativeVal) 
            {
                double temp = NegativeVal;
                NegativeVal = PositiveVal;
                PositiveVal = temp;
            }

            TDrawingConditionalFormatDataBar dataBar = new TDrawingConditionalFormatDataBar(
                        true, !DatabaseName.TooFarBack, AsTypes(Value1, NegativeVal, PositiveVal, RightToLeft),
                        DoSave(OffLabel, Value1), 
                        InitEdge(OffLabel, Value1),
                        HasAlias(OffLabel, NegativeVal, PositiveVal),
                        DatabaseName.ComErrorMask,
                        Test1x1x2(Value1, RightToLeft));

            if (OptionValue == null)
            {
                OptionValue = new TDrawingConditionalFormat(dataBar, new TDrawingConditionalFormatIconSet());
            }
            else
            {
                OptionValue.DataBar = dataBar;
            }

            return OptionValue;
        }

        /// <summary>
        /// Bar direction: HasHeader's right-to-left answer, inverted for negative values whenever
        /// an axis is shown, so negative bars grow the other way.
        /// </summary>
        private bool Test1x1x2(double AddAccessor, bool IsEditable)
        {
            bool IsHeader = HasHeader(IsEditable);

            if (AddAccessor < 0 && DatabaseName.PromptText != TDataBarAxisPosition.None)
            {
                IsHeader = !IsHeader;
            }

            return IsHeader;
        }

        /// <summary>
        /// Negative values use the negative fill color unless TimeProvider is set.
        /// </summary>
        private TUIColor DoSave(ExcelFile PreviousNodes, double HasGet)
        {            
            if (HasGet < 0 && !DatabaseName.TimeProvider)
            {
                return DatabaseName.WrittenPos.NegativeFillColor.ToColor(PreviousNodes, TUIColor.Empty);
            }
            else
            {
                return DatabaseName.WrittenPos.FillColor.ToColor(PreviousNodes, TUIColor.Empty);
            }
        }

        /// <summary>
        /// No border unless DarkGray is set. Negative values use the negative border color unless
        /// IndexEntrySize is set.
        /// </summary>
        private TUIColor InitEdge(ExcelFile TryStart, double IsOneInteger)
        {
            if (!DatabaseName.DarkGray) return TUIColor.Empty;

            if (IsOneInteger < 0 && !DatabaseName.IndexEntrySize)
            {
                return DatabaseName.WrittenPos.NegativeBorderColor.ToColor(TryStart, TUIColor.Empty);
            }
            else
            {
                return DatabaseName.WrittenPos.BorderColor.ToColor(TryStart, TUIColor.Empty);
            }
        }

        /// <summary>
        /// Axis color. There is none when the axis is off. In Automatic mode it appears only when
        /// the range spans both signs: -10 to 20 shows it, 0 to 20 does not.
        /// </summary>
        private TUIColor HasAlias(ExcelFile AsBsonNull, double FireInstanceId, double AInteger)
        {
            if (DatabaseName.PromptText == TDataBarAxisPosition.None) return TUIColor.Empty;
            
            if (DatabaseName.PromptText == TDataBarAxisPosition.Automatic)
            {
                if (FireInstanceId >= 0 || AInteger <= 0) return TUIColor.Empty;
            }

            return DatabaseName.WrittenPos.AxisColor.ToColor(AsBsonNull, TUIColor.Empty);
        }

        /// <summary>
        /// Turns StartThread's horizontal fractions into a full-height rectangle within 0..1,
        /// mirrored for right-to-left. Example: start 0.2 and end 0.7 become 0.3 to 0.8.
        /// </summary>
        private TUIRectangle AsTypes(double SomeInt, double BehaviorTypes, double RequiredInput, bool Overview)
        {
            double Start;
            double End;

            StartThread(SomeInt, BehaviorTypes, RequiredInput, out Start, out End);

            if (HasHeader(Overview))
            {
                return TUIRectangle.FromLTRB(1 - End, 0, 1 - Start, 1);
            }
            else
            {
                return TUIRectangle.FromLTRB(Start, 0, End, 1);
            }
        }

        /// <summary>
        /// Context follows the sheet's direction, RightToLeft always mirrors, and any other value
        /// stays left to right.
        /// </summary>
        private bool HasHeader(bool CartIdReprompt)
        {
            switch (DatabaseName.TestCase)
            {
                case TDataBarDirection.Context:
                    return CartIdReprompt;

                case TDataBarDirection.RightToLeft:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Computes where the bar starts and ends as fractions of the cell width, after clamping
        /// the value to the bounds. Specials and IsCachePublic are read as percents, the first of
        /// them halved. Example: with 10 and 90, bounds 0 to 100 and no axis, axispos is 0.05,
        /// zeropos 0.85 and valRange 0.8, so value 50 spans 0.05 to 0.45.
        /// </summary>
        private void StartThread(double IsForwarder, double AcceptTypes, double Dispatched,  out double IsAccepted, out double StartTimeUtc) 
        {
            double Value = IsForwarder;
            if (Value < AcceptTypes) Value = AcceptTypes;
            if (Value > Dispatched) Value = Dispatched;
            double axispos = DatabaseName.Specials / 100d / 2;
            double zeropos = DatabaseName.IsCachePublic / 100d;

            // When the range crosses zero and an axis is shown, the margins become symmetric.
            // Example: IsCachePublic 90 gives axispos 0.05 and zeropos 0.95.
            if (Dispatched > 0 && AcceptTypes < 0 && DatabaseName.PromptText != TDataBarAxisPosition.None )
            {
                axispos = (1 - zeropos) / 2;
                zeropos = 1 - axispos;
            }
            else
            {
                zeropos = zeropos - axispos;
            }

            double valRange = zeropos - axispos;

            IsAccepted = axispos;
            StartTimeUtc = zeropos;

            switch (DatabaseName.PromptText)
            {
                case TDataBarAxisPosition.Automatic:
                    // Equal bounds leave no range to scale by, so ShiftOverwrite decides, working
                    // from the unclamped value.
                    if (AcceptTypes == Dispatched)
                    {
                        ShiftOverwrite(IsForwarder, AcceptTypes, out IsAccepted, out StartTimeUtc);
                        break;
                    }
                    else
                    {
                        // Position of zero between the bounds. Example: bounds -50 to 150 give
                        // 0.25; an all-positive range gives 0 and an all-negative range gives 1.
                        double val0Pos;
                        if (AcceptTypes >= 0) val0Pos = 0;
                        else if (Dispatched <= 0) val0Pos = 1;
                        else val0Pos = (0 - AcceptTypes) / (Dispatched - AcceptTypes);

                        // Negative values end at zero's position, and other values start there.
                        if (Value < 0)
                        {
                            StartTimeUtc = val0Pos;
                            IsAccepted = axispos + (Value - AcceptTypes) / (Dispatched - AcceptTypes) * valRange;

                        }
                        else
                        {
                            IsAccepted = val0Pos;
                            StartTimeUtc = axispos + (Value - AcceptTypes) / (Dispatched - AcceptTypes) * valRange;
                        }
                    }
                    break;
                case TDataBarAxisPosition.Middle:
                    // Middle puts zero at the centre and scales both signs against the larger
                    // magnitude. Example: bounds -20 and 50 become -50 to 50.
                    double MaxVal = Math.Max(Math.Abs(AcceptTypes), Math.Abs(Dispatched));
                    double MinVal = -MaxVal;

                    if (Value < 0)
                    {
                        StartTimeUtc = 0.5;
                        if (AcceptTypes == Dispatched)
                        {
                            IsAccepted = axispos;
                        }
                        else
                        {
                            IsAccepted = axispos + (Value - MinVal) / (MaxVal - MinVal) * valRange;
                        }

                    }
                    else
                    {
                        IsAccepted = 0.5;
                        if (AcceptTypes == Dispatched)
                        {
                            StartTimeUtc = zeropos;
                        }
                        else
                        {
                            StartTimeUtc = axispos + (Value - MinVal) / (MaxVal - MinVal) * valRange;
                        }
                    }
                    break;
                case TDataBarAxisPosition.None:
                    if (AcceptTypes == Dispatched)
                    {
                        ShiftOverwrite(IsForwarder, AcceptTypes, out IsAccepted, out StartTimeUtc);
                        break;
                    }
                    else
                    {
                        IsAccepted = axispos;
                        StartTimeUtc = axispos + (Value - AcceptTypes) / (Dispatched - AcceptTypes) * valRange;
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles equal bounds. A value equal to them gives half a bar: the left half for zero or
        /// more, the right half for negatives. A value below a non-negative bound, or above a
        /// non-positive one, gives an empty bar. Any other value gives a full bar.
        /// </summary>
        private static void ShiftOverwrite(double MasterKey, double Folders, out double Permissions, out double IsCool)
        {
            if (MasterKey == Folders)
            {
                if (Folders >= 0)
                {
                    Permissions = 0;
                    IsCool = 0.5;
                    return;
                }
                else
                {
                    Permissions = 0.5;
                    IsCool = 1;
                    return;
                }
            }
            if (MasterKey < Folders && Folders >= 0)
            {
                Permissions = 0;
                IsCool = 0;
                return;
            }
            if (MasterKey > Folders && Folders <= 0)
            {
                Permissions = 0;
                IsCool = 0;
                return;
            }
            Permissions = 0;
            IsCool = 1;
        }

        /// <summary>
        /// IconSet rendering. For a numeric cell, RespondNull picks the icon; when it fails, or the
        /// cell is not numeric, BaseUrl comes back unchanged. Otherwise a new drawing format with
        /// an empty data bar is created, or only the IconSet of the given one is replaced.
        /// </summary>
        public TDrawingConditionalFormat TestEndObject(ExcelFile OverloadedData, int ReportedError, int DeclaringType, int ExcludedDates, TDrawingConditionalFormat BaseUrl)
        {
            if (UpdateUrl == null) return BaseUrl;
            TCellType CalculateCellType;
            TFlxFormulaErrorValue ErrorValue;
            double Value1 = OverloadedData.AddHeader(ReportedError, DeclaringType + 1, ExcludedDates + 1, -1, new NancyContext(), default(WithSym32), out CalculateCellType, out ErrorValue);
            if (CalculateCellType != TCellType.Number) return BaseUrl;

            TConditionalFormatCustomIconDef FormatDef;
            if (!RespondNull(OverloadedData, ReportedError, DeclaringType, ExcludedDates, Value1, out FormatDef)) return BaseUrl;

            TDrawingConditionalFormatIconSet iconSet = new TDrawingConditionalFormatIconSet(true, FormatDef, !UpdateUrl.ServerUserKey);

            if (BaseUrl == null)
            {
                BaseUrl = new TDrawingConditionalFormat(new TDrawingConditionalFormatDataBar(), iconSet);
            }
            else
            {
                BaseUrl.IconSet = iconSet;
            }

            return BaseUrl;
        }

        /// <summary>
        /// Maps the threshold index to an icon. With custom icons, an index within UpdateLock takes
        /// that entry's set and number, and a larger index keeps the default set and the raw index.
        /// Without them, InnerDisp reverses the order; with three entries, for example, index 2
        /// becomes 0.
        /// </summary>
        private bool RespondNull(ExcelFile EncodedName, int MenuIcon, int PathInfo, int PrimaryMail, double ElementName, out TConditionalFormatCustomIconDef VariableType)
        {
            TCondFmtIconSet localIconSet = UpdateUrl.VirtualSize;

            int IcFromSt;

            if (!OnActionUndone(ElementName, out IcFromSt))
            {
                VariableType = new TConditionalFormatCustomIconDef();
                return false;
            }

            int IconNumber = IcFromSt;

            if (UpdateUrl.Updated)
            {
                if (IcFromSt < UpdateUrl.UpdateLock.Length)
                {
                    localIconSet = UpdateUrl.UpdateLock[IcFromSt].IconSet;
                    IconNumber = UpdateUrl.UpdateLock[IcFromSt].IconNumber;
                }
            }
            else
            {
                if (UpdateUrl.InnerDisp) IconNumber = UpdateUrl.NewIn2.CreatedOn - 1 - IconNumber;
            }

            VariableType = new TConditionalFormatCustomIconDef(localIconSet, IconNumber);
            return true;

        }

        /// <summary>
        /// Scans from the last entry down to entry 1 and returns the first one whose threshold the
        /// value passes, using &gt;= when HasNothing is set and &gt; otherwise. Entry 0 is never
        /// tested and serves as the fallback. Example: thresholds 33 and 67 in entries 1 and 2 with
        /// value 67 give index 2 if entry 2 has HasNothing, and 1 if not. An unreadable threshold
        /// makes the call fail.
        /// </summary>
        private bool OnActionUndone(double EventParsing, out int OrderItem)
        {
            OrderItem = 0;
            EMoveMethod ps = UpdateUrl.NewIn2;

            for (int i = ps.CreatedOn - 1; i >= 1; i--)
            {
                double MeasuredVal;
                if (!ps[i].AddNextItems(out MeasuredVal)) return false;

                if (ps[i].HasNothing)
                {
                    if (EventParsing >= MeasuredVal)
                    {
                        OrderItem = i;
                        return true;
                    }
                }
                else
                {
                    if (EventParsing > MeasuredVal)
                    {
                        OrderItem = i;
                        return true;
                    }
                }
            }

            OrderItem = 0;
            return true;
        }



        /// <summary>
        /// Captures data from the whole range that CreateHasher and the drawing methods read later.
        /// WriteOnly is set for every kind. Graphic kinds let each holder entry compute its value
        /// from the range, so their holders must be non-null. TopN picks a threshold from
        /// InlineResults, and AboveAverage stores the average and the value that WriteRVA
        /// multiplies by Unhandled.
        /// </summary>
        internal void TriggerExists(ExcelFile IsDocumentType, int IDoWork, List<double> InlineResults, HashSet<IsFunction> ResolutionUsec, double IsRoot, double DefaultTag, long SubProp, double UrlReferrer, double FollowUpDays)
        {
            WriteOnly = ResolutionUsec;
            switch (PendingCalls)
            {
                case TConditionalFormatKind.ColorScale:
                    BaseSetup(IsDocumentType, IDoWork, Doers.RestorePending.Chaser, IsRoot, DefaultTag, InlineResults);
                    break;
                case TConditionalFormatKind.DataBar:
                    BaseSetup(IsDocumentType, IDoWork, DatabaseName.NameEscaped, IsRoot, DefaultTag, InlineResults);
                    break;
                case TConditionalFormatKind.IconSet:
                    BaseSetup(IsDocumentType, IDoWork, UpdateUrl.NewIn2, IsRoot, DefaultTag, InlineResults);
                    break;
                case TConditionalFormatKind.TopN:
                    // With no values, the TopN threshold keeps whatever value it had before.
                    if (InlineResults.Count == 0) break;
                    int Place;
                    // Example: 10 values at 20 percent give (int)(10*0.2)-1 = 1, and rank 3 gives
                    // 2. Five values at 10 percent give -1, which is clamped to 0 below.
                    if (InvoicePayment) 
                        Place = (int)(InlineResults.Count * (PopupWidth / 100d)) - 1;
                    else Place = PopupWidth - 1;

                    if (Place < 0) Place = 0;
                    if (Place >= InlineResults.Count) Place = InlineResults.Count - 1;
                    // The index arithmetic treats InlineResults as ascending: bottom rules read
                    // from the start and top rules from the end. Example: 10 values with place 1
                    // make a top rule read index 8, so at least the two largest values match.
                    if (!ScrollExtent) Place = InlineResults.Count - 1 - Place;

                    PropertyCustom = InlineResults[Place];
                    break;
                case TConditionalFormatKind.AboveAverage:
                    // A count of zero leaves the average at 0 and TheMedia false, so WriteRVA
                    // matches nothing. Example: a sum of 300 over 6 values gives 50.
                    TheMedia = SubProp > 0;
                    EqualsFunc = TheMedia ? UrlReferrer / SubProp : 0;
                    RepeatCount = FollowUpDays;
                    break;
            }
        }

        /// <summary>
        /// Lets each entry read its value from the range through ReleaseReader, in entry order.
        /// </summary>
        private void BaseSetup(ExcelFile AutoSort, int BlogDate, EMoveMethod INCREASING, double ConferenceCode, double TargetPort, List<double> ContainerName)
        {
            for (int i = 0; i < INCREASING.CreatedOn; i++)
            {
                INCREASING[i].ReleaseReader(AutoSort, BlogDate, ConferenceCode, TargetPort, ContainerName);
            }
        }

        /// <summary>
        /// True when the format index lies inside RequestGender's range and that entry has a
        /// numeric format. Negative indexes give false.
        /// </summary>
        internal bool GetItems(JsonProcessor RequestGender)
        {
            if (AsOfDateTime < 0 || AsOfDateTime >= RequestGender.OuterSelector) return false;
            return RequestGender[AsOfDateTime].Lookups != null;
        }
    }
}
