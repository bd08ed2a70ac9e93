/*
 * Holds one conditional-format rule in a flat internal form and converts it to and from the public
 * TConditionalFormatRule classes. ShowWidget builds an instance for each rule kind, parsing
 * formula text and registering the differential format in a shared list, and TraceEvent rebuilds
 * the public rule from the stored fields. The kind in Adress decides which fields matter, so each
 * switch reads only the fields that the matching constructor filled. DownloadItem must run before
 * SetOnlyIndexer tests a cell, because the TopN, UniqueValues, DuplicateValues and AboveAverage
 * tests read the threshold, duplicate set and average it stores. GetCref, TypeMatches and
 * UnaryOperator turn a cell's number into data bar geometry, an icon or a blended fill color,
 * while the remaining methods copy, remap or walk the parsed formulas.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

/// <summary>
/// Instances sort through IComparable by the priority kept in BehaviorGraph.
/// </summary>
internal class RestHelper: IComparable<RestHelper>
{
        /// <summary>
        /// Rule kind. Every switch in this type branches on it, and a kind that a switch does not
        /// list falls to its default.
        /// </summary>
        public TConditionalFormatKind       Adress;

        /// <summary>
        /// Holds the index returned by WriteToTargets into the shared differential-format list.
        /// ShowWidget passes -1 for color scale, data bar and icon set rules, and any negative
        /// value makes DependsOnMsSql and CreateTagSpans skip formatting.
        /// </summary>
        public int DictionaryName = -1; //-1 = not used anywhere.

        /// <summary>
        /// Priority copied from the public rule; CompareTo orders by it.
        /// </summary>
        public int      BehaviorGraph;
        /// <summary>
        /// The public rule's StopIfTrue flag, handed back to the rebuilt rule in TraceEvent.
        /// </summary>
        public bool     AuthSvc;
        /// <summary>
        /// Data bar definition, filled only for DataBar rules; RuleSet, GetCref and RotateImageCW
        /// read its settings.
        /// </summary>
        public NestedEnum? CssSettings;
        /// <summary>
        /// Icon set definition, filled only for IconSet rules; TypeMatches, ModifyBy and SetService
        /// read it.
        /// </summary>
        public ModelObject? FieldInits;
        /// <summary>
        /// Color scale definition, filled only for ColorScale rules; UnaryOperator and JoinTest
        /// read its thresholds and colors.
        /// </summary>
        public FloatAuto? OriginName;
        /// <summary>
        /// First parsed formula, or for text rules the text itself. It is null when the source
        /// string was null or empty.
        /// </summary>
        public BaseClass? Overridable;
        /// <summary>
        /// Second parsed formula, set only by the constructors that take two formula strings;
        /// CellIs uses it as the second bound.
        /// </summary>
        public BaseClass? Timestamps;
        /// <summary>
        /// CellIs operator that GetWikiById switches on.
        /// </summary>
        public TConditionType MonitorExit;
        /// <summary>
        /// TopN: true for a bottom rank. It flips the offset in DownloadItem and the comparison in
        /// CreateFrom.
        /// </summary>
        public bool PingTimes;
        /// <summary>
        /// TopN: true when HttpTimeout is a percentage of the value count instead of a plain count.
        /// </summary>
        public bool MultiThread;
        /// <summary>
        /// TopN rank, read as a count or as a percent depending on MultiThread.
        /// </summary>
        public int HttpTimeout;

        /// <summary>
        /// String from the base constructor; every call in ShowWidget passes an empty string.
        /// </summary>
        internal string IndentChars;
        /// <summary>
        /// Becomes true when CtorNullStore reports through its ref argument. Because the field is
        /// readonly, only constructors can set it; GetTextArea and ResetEnum read it.
        /// </summary>
        private readonly bool DataProperty = false;
        /// <summary>
        /// Base constructor that every other constructor chains to. It stores the kind, format
        /// index, priority and stop flag, and leaves all kind-specific fields at their defaults.
        /// </summary>
        public RestHelper(TConditionalFormatKind IsFixed, string RememberMe, int TrimTo, int ItemConverter, bool RouteLength)
        {
            Adress = IsFixed;
            IndentChars = RememberMe;
            DictionaryName = TrimTo;
            BehaviorGraph = ItemConverter;
            AuthSvc = RouteLength;
        }

        /// <summary>
        /// Parses up to two formula strings. An empty string leaves the matching field null, which
        /// is how the Expression case in ShowWidget ends up with no second formula.
        /// </summary>
        public RestHelper(ExcelFile Xcel, TConditionalFormatKind ReferenceList, string CodeString, int GrandChildInt, int Object2, bool SmtpPort, string WriteConcern, string IsSuccess, int WarningsCount, int RootVisual, bool IsManaged)
            : this(ReferenceList, CodeString, GrandChildInt, Object2, SmtpPort)

        {
            // Both formulas are parsed with the same row and column values and the same flag, and
            // either one can set DataProperty.
            Overridable = CtorNullStore(Xcel, WriteConcern, WarningsCount, RootVisual, IsManaged, ref this.DataProperty);
            Timestamps = CtorNullStore(Xcel, IsSuccess, WarningsCount, RootVisual, IsManaged, ref this.DataProperty);
        }

        /// <summary>
        /// CellIs constructor: the two formulas go through the constructor above, and then the
        /// operator is stored.
        /// </summary>
        public RestHelper(ExcelFile BulkCount, TConditionalFormatKind IntMessage, string JobEndDate, int WrongColumn, int ZeroAccess, bool SourceType, TConditionType Query, string Path, string Wcf, int HttpValue, int CsvDataManager, bool TaskName)
            : this(BulkCount, IntMessage, JobEndDate, WrongColumn, ZeroAccess, SourceType, Path, Wcf, HttpValue, CsvDataManager, TaskName)
        {
            MonitorExit = Query;
        }


        /// <summary>
        /// ColorScale constructor: one formula plus the converted color scale definition.
        /// </summary>
        public RestHelper(ExcelFile IsOver9000, TConditionalFormatKind Departures, string UserAgent, int FixedLength, int SubJoinQuery, bool MatchCaseText, string IsDebugging, FloatAuto MethodFlags, int SmallThumbnail, int Variance, bool HttpResponse)
            : this(Departures, UserAgent, FixedLength, SubJoinQuery, MatchCaseText)
        {
            Overridable = CtorNullStore(IsOver9000, IsDebugging, SmallThumbnail, Variance, HttpResponse, ref this.DataProperty);
            OriginName = MethodFlags;
        }

        /// <summary>
        /// DataBar constructor: one formula plus the converted data bar definition.
        /// </summary>
        public RestHelper(ExcelFile MergePolicy, TConditionalFormatKind MaxBatchSize, string CurrentPolicy, int Accuracy, int MasterName, bool ResultType, string Ellipsis, NestedEnum Ignore, int NamingStyle, int DefaultAnswer, bool IgnoredIfNull)
            : this(MaxBatchSize, CurrentPolicy, Accuracy, MasterName, ResultType)
        {
            Overridable = CtorNullStore(MergePolicy, Ellipsis, NamingStyle, DefaultAnswer, IgnoredIfNull, ref this.DataProperty);
            CssSettings = Ignore;
        }

        /// <summary>
        /// IconSet constructor: one formula plus the converted icon set definition.
        /// </summary>
        public RestHelper(ExcelFile ReservationId, TConditionalFormatKind KeepRule, string InvalidXri, int JobName, int DisabledMode, bool IsEmptyTag, string ShowToDoList, ModelObject ResizeWithGrip, int SymMethod, int RequiredInput, bool HasNamed)
            : this(KeepRule, InvalidXri, JobName, DisabledMode, IsEmptyTag)
        {
            Overridable = CtorNullStore(ReservationId, ShowToDoList, SymMethod, RequiredInput, HasNamed, ref this.DataProperty);
            FieldInits = ResizeWithGrip;
        }

        /// <summary>
        /// TopN constructor, which takes the rank, the bottom flag and the percent flag in that
        /// order.
        /// </summary>
        public RestHelper(TConditionalFormatKind WasDisposed, string Version1, int LogsDir, int LayoutNames, bool CacheDiscovery, int SystemState, bool Passwd, bool PageEnumerator)
            : this(WasDisposed, Version1, LogsDir, LayoutNames, CacheDiscovery)
        {
            HttpTimeout = SystemState;
            PingTimes = Passwd;
            MultiThread = PageEnumerator;
        }


        /// <summary>
        /// Text-rule constructor. The last flag decides whether the text is kept as a literal or
        /// parsed as a formula.
        /// </summary>
        public RestHelper(ExcelFile TextLines, TConditionalFormatKind Histogram, string ReduceFunction, int Sensitive, int IncrementValue, bool CartSuppliers, string SubSomething, int Afternoon, int ShouldShow, bool ExpectedUser, bool SymDocuments)
            : this(Histogram, ReduceFunction, Sensitive, IncrementValue, CartSuppliers)
        {
            if(SymDocuments)
            {
                // A literal text is wrapped as a single-token expression that holds the text
                // unchanged. It is never parsed and so cannot set DataProperty.
                Overridable = new BaseClass(new CheckIdWindow[] { new FlexCel.Core.ScopeWrapper(SubSomething, SubSomething, true) });
                return;
            }
            // Otherwise the text already carries its own start-formula token, so it is parsed
            // without adding one; ShowWidget passes false for that flag.
            Overridable = CtorNullStore(TextLines, SubSomething, Afternoon, ShouldShow, ExpectedUser, ref this.DataProperty);
        }

        /// <summary>
        /// TimePeriod constructor, which also stores the period that GetExpectedSet switches on.
        /// </summary>
        public RestHelper(TConditionalFormatKind EqualValidator, string ParentFolder, int ReceiveCalls, int MarshalInfo, bool IsBsonMinKey, TTimePeriod WasProcessed)
            : this(EqualValidator, ParentFolder, ReceiveCalls, MarshalInfo, IsBsonMinKey)
        {
            // StartArray is declared just below and is read only by TraceEvent and GetExpectedSet.
            StartArray = WasProcessed;
        }

        public TTimePeriod StartArray;

        /// <summary>
        /// AboveAverage constructor: below-average flag, include-average flag and the standard
        /// deviation count, in that order.
        /// </summary>
        public RestHelper(TConditionalFormatKind IsCancel, string HmacProvider, int Dispatched, int ArrivalTime, bool InMainThread, bool ClientSecret, bool JsonConvert, int ADateTime)
            : this(IsCancel, HmacProvider, Dispatched, ArrivalTime, InMainThread)
        {
            // These three values feed WordBoundary5 and are handed back unchanged in TraceEvent.
            FManaged = ClientSecret;
            OriginalFile = JsonConvert;
            SignOutFunc = ADateTime;
        }

        public bool FManaged;
        public bool OriginalFile;

        /// <summary>
        /// TopN threshold value, set by DownloadItem and compared by CreateFrom. It stays 0 until
        /// DownloadItem runs.
        /// </summary>
        private double Scavenger;
        /// <summary>
        /// Average that DownloadItem computes as a sum divided by a count.
        /// </summary>
        private double RequestContext;
        /// <summary>
        /// True only when DownloadItem saw a positive count. WordBoundary5 matches nothing while
        /// this is false.
        /// </summary>
        private bool Reserved2;
        /// <summary>
        /// Multiplier for SignOutFunc in WordBoundary5, taken from DownloadItem's last argument.
        /// </summary>
        private double File1Contents;

        /// <summary>
        /// Set of cell positions handed in by DownloadItem. UniqueValues and DuplicateValues rules
        /// test membership in it, and the reference is stored, not rebuilt.
        /// </summary>
        [Borrower]
        private HashSet<SavedAdorner>? FFunction;

        /// <summary>
        /// AboveAverage standard deviation count from the public rule.
        /// </summary>
        public int SignOutFunc;

        /// <summary>
        /// Builds the internal record for a public rule. Each kind casts to its concrete rule class
        /// and picks the constructor that stores that kind's fields. Rules with a standard format
        /// definition register it with WriteToTargets and keep the returned index. Formula strings
        /// are parsed with 0 for both ints and no start-formula token added.
        /// </summary>
        public static RestHelper ShowWidget(TConditionalFormatRule InternalTcpIp, ExcelFile ReaderType, Model4 TargetElement)
        {
            switch (InternalTcpIp.Kind)
            {
                case TConditionalFormatKind.Expression:
                {
                    var conditionalRule = (TConditionalExpressionRule)InternalTcpIp;
                    return new RestHelper(ReaderType, InternalTcpIp.Kind, "", WriteToTargets(conditionalRule.FormatDef, TargetElement), InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.Formula, "", 0, 0, false);
                }
                case TConditionalFormatKind.CellIs:
                {
                    var conditionalRule = (TConditionalCellIsRule)InternalTcpIp;
                    // CellIs passes both formulas and the operator, which selects the
                    // twelve-argument constructor.
                    return new RestHelper(ReaderType, InternalTcpIp.Kind, "", WriteToTargets(conditionalRule.FormatDef, TargetElement), InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.ConditionType, conditionalRule.Formula1, conditionalRule.Formula2, 0, 0, false);
                }
                case TConditionalFormatKind.ColorScale:
                {
                    var conditionalRule = (TConditionalColorScaleRule)InternalTcpIp;
                    // Visual kinds have no standard format definition, so they store -1 as the
                    // format index. They also store a converted definition, or null when FormatDef
                    // is null.
                    var colorScale = conditionalRule.FormatDef == null? null : FloatAuto.MoveCaret(ReaderType, conditionalRule.FormatDef);
                    return new RestHelper(ReaderType, InternalTcpIp.Kind, "", -1, InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.Formula, colorScale, 0, 0, false);
                }
                case TConditionalFormatKind.DataBar:
                {
                    var conditionalRule = (TConditionalDataBarRule)InternalTcpIp;
                    var dataBar = conditionalRule.FormatDef == null? null : NestedEnum.ReadAsync(ReaderType, conditionalRule.FormatDef);
                    return new RestHelper(ReaderType, InternalTcpIp.Kind, "", -1, InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.Formula, dataBar, 0, 0, false);
                }
                case TConditionalFormatKind.IconSet:
                {
                    var conditionalRule = (TConditionalIconSetRule)InternalTcpIp;
                    var iconSet = conditionalRule.FormatDef == null? null : ModelObject.GetCheckSum(ReaderType, conditionalRule.FormatDef);
                    return new RestHelper(ReaderType, InternalTcpIp.Kind, "", -1, InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.Formula, iconSet, 0, 0, false);
                }
                case TConditionalFormatKind.TopN:
                {
                    var conditionalRule = (TConditionalTopNRule)InternalTcpIp;
                    // TopN uses the eight-argument constructor with an int in sixth place, and
                    // AboveAverage below uses the one with an int last; the argument types alone
                    // choose between the two.
                    return new RestHelper(InternalTcpIp.Kind, "", WriteToTargets(conditionalRule.FormatDef, TargetElement), InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.Rank, conditionalRule.IsBottom, conditionalRule.IsPercent);
                }
                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:
                {
                    var conditionalRule = (TConditionalFormatStandardDefRule)InternalTcpIp;
                    // These kinds need only priority, stop flag and format, so the base
                    // constructor is enough.
                    return new RestHelper(InternalTcpIp.Kind, "", WriteToTargets(conditionalRule.FormatDef, TargetElement), InternalTcpIp.Priority, InternalTcpIp.StopIfTrue);
                }
                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                {
                    var conditionalRule = (TConditionalBaseTextRule)InternalTcpIp;
                    // A null text, or one that does not begin with the start-formula token, is
                    // treated as a literal.
                    bool LocalRemote = conditionalRule.Text == null || !conditionalRule.Text.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
                    return new RestHelper(ReaderType, InternalTcpIp.Kind, "", WriteToTargets(conditionalRule.FormatDef, TargetElement), InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.Text, 0, 0, false, LocalRemote);
                }
                case TConditionalFormatKind.ContainsBlanks:
                case TConditionalFormatKind.NotContainsBlanks:
                case TConditionalFormatKind.ContainsErrors:
                case TConditionalFormatKind.NotContainsErrors:
                {
                    var conditionalRule = (TConditionalFormatStandardDefRule)InternalTcpIp;
                    return new RestHelper(InternalTcpIp.Kind, "", WriteToTargets(conditionalRule.FormatDef, TargetElement), InternalTcpIp.Priority, InternalTcpIp.StopIfTrue);
                }
                case TConditionalFormatKind.TimePeriod:
                {
                    var conditionalRule = (TConditionalTimePeriodRule)InternalTcpIp;
                    return new RestHelper(InternalTcpIp.Kind, "", WriteToTargets(conditionalRule.FormatDef, TargetElement), InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.TimePeriod);
                }
                case TConditionalFormatKind.AboveAverage:
                {
                    var conditionalRule = (TConditionalAboveAverageRule)InternalTcpIp;
                    return new RestHelper(InternalTcpIp.Kind, "", WriteToTargets(conditionalRule.FormatDef, TargetElement), InternalTcpIp.Priority, InternalTcpIp.StopIfTrue, conditionalRule.IsBelowAverage,  conditionalRule.IncludeAverage, conditionalRule.StdDev);
                }
                default:
                    XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
                    return null;//for the compiler
            }
        }


        /// <summary>
        /// Rebuilds a public rule from this record. Formulas are turned back into text at row and
        /// column 0. DependsOnMsSql fills the format for standard kinds from the list in
        /// PausedReason.EncodeMessage, and the three visual kinds let their own definition objects
        /// finish the rule.
        /// </summary>
        internal TConditionalFormatRule TraceEvent(ShellService PausedReason)
        {
            var TargetElementBox = PausedReason.EncodeMessage;
            switch (Adress)
            {
                case TConditionalFormatKind.Expression:
                    return DependsOnMsSql(TargetElementBox, new TConditionalExpressionRule(BehaviorGraph, AuthSvc, TryCreateJoin(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.CellIs:
                    // CellIs needs both formula strings: the first comes from Overridable and the
                    // second from Timestamps.
                    return DependsOnMsSql(TargetElementBox, new TConditionalCellIsRule(BehaviorGraph, AuthSvc, MonitorExit, TryCreateJoin(PausedReason, 0, 0, false), CompileImpl(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.ColorScale:
                    return OriginName.GetMethodProps(PausedReason, new TConditionalColorScaleRule(BehaviorGraph, TryCreateJoin(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.DataBar:
                    return CssSettings.CreateLayer(PausedReason, new TConditionalDataBarRule(BehaviorGraph, TryCreateJoin(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.IconSet:
                    return FieldInits.ValueOr(PausedReason, new TConditionalIconSetRule(BehaviorGraph, TryCreateJoin(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.TopN:
                    // The TopN fields are passed back in the same order the TopN constructor took
                    // them.
                    return DependsOnMsSql(TargetElementBox, new TConditionalTopNRule(BehaviorGraph, AuthSvc, HttpTimeout, PingTimes, MultiThread));
                case TConditionalFormatKind.UniqueValues:
                    return DependsOnMsSql(TargetElementBox, new TConditionalUniqueValuesRule(BehaviorGraph, AuthSvc));
                case TConditionalFormatKind.DuplicateValues:
                    return DependsOnMsSql(TargetElementBox, new TConditionalDuplicateValuesRule(BehaviorGraph, AuthSvc));
                case TConditionalFormatKind.ContainsText:
                    // Text kinds go through CancelAll, which returns a literal text as is instead
                    // of rendering it as a formula.
                    return DependsOnMsSql(TargetElementBox, new TConditionalContainsTextRule(BehaviorGraph, AuthSvc, CancelAll(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.NotContainsText:
                    return DependsOnMsSql(TargetElementBox, new TConditionalNotContainsTextRule(BehaviorGraph, AuthSvc, CancelAll(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.BeginsWith:
                    return DependsOnMsSql(TargetElementBox, new TConditionalBeginsWithTextRule(BehaviorGraph, AuthSvc, CancelAll(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.EndsWith:
                    return DependsOnMsSql(TargetElementBox, new TConditionalEndsWithTextRule(BehaviorGraph, AuthSvc, CancelAll(PausedReason, 0, 0, false)));
                case TConditionalFormatKind.ContainsBlanks:
                    return DependsOnMsSql(TargetElementBox, new TConditionalContainsBlanksRule(BehaviorGraph, AuthSvc));
                case TConditionalFormatKind.NotContainsBlanks:
                    return DependsOnMsSql(TargetElementBox, new TConditionalNotContainsBlanksRule(BehaviorGraph, AuthSvc));
                case TConditionalFormatKind.ContainsErrors:
                    return DependsOnMsSql(TargetElementBox, new TConditionalContainsErrorsRule(BehaviorGraph, AuthSvc));
                case TConditionalFormatKind.NotContainsErrors:
                    return DependsOnMsSql(TargetElementBox, new TConditionalNotContainsErrorsRule(BehaviorGraph, AuthSvc));
                case TConditionalFormatKind.TimePeriod:
                    return DependsOnMsSql(TargetElementBox, new TConditionalTimePeriodRule(BehaviorGraph, AuthSvc, StartArray));
                case TConditionalFormatKind.AboveAverage:
                    return DependsOnMsSql(TargetElementBox, new TConditionalAboveAverageRule(BehaviorGraph, AuthSvc, FManaged, OriginalFile, SignOutFunc));

                default:
                    XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
                    return null; //for the compiler
            }
        }

        /// <summary>
        /// Copies the stored differential format at DictionaryName into the rule's format
        /// definition and returns the same rule object. With a negative index the rule is returned
        /// untouched. Font and border values are copied only when both their apply record and value
        /// record exist, while the fill is copied in every case.
        /// </summary>
        private TConditionalFormatRule DependsOnMsSql(Model4 NavigateToData, TConditionalFormatStandardDefRule IsRecurContext)
        {
            TConditionalFormatDefStandard HiddenMembersName = IsRecurContext.FormatDef;
            if (DictionaryName < 0) return IsRecurContext;
            // When DictionaryName is not negative, it must be a valid position in UnderlyingList.
            var CrawlRecord = NavigateToData.UnderlyingList[DictionaryName];
            if (CrawlRecord.Analytics != null && CrawlRecord.RestParm != null)
            {
                HiddenMembersName.ApplyFont.Size20 = CrawlRecord.Analytics.Size20;
                HiddenMembersName.Font.Size20 = CrawlRecord.RestParm.Size20;
                
                HiddenMembersName.ApplyFont.Color = CrawlRecord.Analytics.Color;
                HiddenMembersName.Font.Color = CrawlRecord.RestParm.Color;

                // The three style apply flags come from three separate queries on the stored
                // apply-font record, while the font style itself is copied in one piece.
                HiddenMembersName.ApplyFont.BoldAndItalic = CrawlRecord.Analytics.HtmlDecode();
                HiddenMembersName.ApplyFont.Strikeout = CrawlRecord.Analytics.HasStyleStrikeout();
                HiddenMembersName.ApplyFont.SubSuperscript = CrawlRecord.Analytics.GetRuleSet();
                HiddenMembersName.Font.Style = CrawlRecord.RestParm.Style;

                HiddenMembersName.ApplyFont.Underline = CrawlRecord.Analytics.Underline;
                HiddenMembersName.Font.Underline = CrawlRecord.RestParm.Underline;
            }

            // The numeric-format flag follows whether a format record exists, so a record without
            // one clears ApplyNumericFormat.
            HiddenMembersName.ApplyNumericFormat = CrawlRecord.InvertEffect != null;
            if (CrawlRecord.InvertEffect != null)
            {
                HiddenMembersName.NumericFormat = CrawlRecord.InvertEffect.Behaviors;
            }

            HiddenMembersName.ApplyFill = CrawlRecord.NestedPrivate;
            HiddenMembersName.Fill = CrawlRecord.RemotePath.Clone();

            if (CrawlRecord.Win32IconFile != null && CrawlRecord.UsFill != null)
            {

                HiddenMembersName.ApplyBorders.Left = CrawlRecord.Win32IconFile.Left;
                HiddenMembersName.Borders.Left = CrawlRecord.UsFill.Left;

                HiddenMembersName.ApplyBorders.Right = CrawlRecord.Win32IconFile.Right;
                HiddenMembersName.Borders.Right = CrawlRecord.UsFill.Right;

                HiddenMembersName.ApplyBorders.Top = CrawlRecord.Win32IconFile.Top;
                HiddenMembersName.Borders.Top = CrawlRecord.UsFill.Top;

                HiddenMembersName.ApplyBorders.Bottom = CrawlRecord.Win32IconFile.Bottom;
                HiddenMembersName.Borders.Bottom = CrawlRecord.UsFill.Bottom;

            }

            return IsRecurContext;
        }

        /// <summary>
        /// Converts a standard format definition into a DirtyFlagMap, adds it to the list owned by
        /// RBracketToken and returns the index that PopScanbeam reports. A null definition still
        /// goes through PopScanbeam with an empty map. A definition of any other type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        private static int WriteToTargets(TConditionalFormatDef? IsHoisted, Model4 RBracketToken)
        {
            TConditionalFormatDefStandard? ActiveSection = (TConditionalFormatDefStandard?)IsHoisted;
            DirtyFlagMap FullDocumentString = new DirtyFlagMap();

            if (ActiveSection != null)
            {
                if (ActiveSection.HasFontBlock)
                {
                    // The font is stored only when HasFontBlock is set. Its name is never applied,
                    // because the name apply flag is cleared right after.
                    FullDocumentString.RestParm = new TFlxFont(".", ActiveSection.Font.Size20, ActiveSection.Font.Color, ActiveSection.Font.Style, ActiveSection.Font.Underline, 0, 0, TFontScheme.None);
                    FullDocumentString.Analytics = new TFlxApplyFont();
                    FullDocumentString.Analytics.Name = false;

                    FullDocumentString.Analytics.Size20 = ActiveSection.ApplyFont.Size20;
                    FullDocumentString.Analytics.Color = ActiveSection.ApplyFont.Color;
                    // GetTokenType merges the three style apply flags into one mask.
                    FullDocumentString.Analytics.StyleEx = GetTokenType(ActiveSection.ApplyFont.BoldAndItalic, ActiveSection.ApplyFont.Strikeout, ActiveSection.ApplyFont.SubSuperscript);
                    FullDocumentString.Analytics.Underline = ActiveSection.ApplyFont.Underline;
                }


                
                // A numeric format is stored only when it is both applied and not null.
                // RunFindTest on the file's TopExpression supplies the second argument.
                if (ActiveSection.ApplyNumericFormat && ActiveSection.NumericFormat != null)
                {
                    FullDocumentString.GetMemberNames(new SelectionLayer(ActiveSection.NumericFormat, RBracketToken.TopExpression.RunFindTest(ActiveSection.NumericFormat), false, ""));
                }
                


                // The fill flag and the fill are copied whether or not the fill is applied.
                FullDocumentString.NestedPrivate = ActiveSection.ApplyFill;
                FullDocumentString.RemotePath = ActiveSection.Fill.Clone();


                // Borders are stored only when HasBorderBlock is set, each side's apply flag
                // together with its value.
                if (ActiveSection.HasBorderBlock)
                {
                    FullDocumentString.Win32IconFile = new TFlxApplyBorders();
                    FullDocumentString.UsFill = new TFlxBorders();
                    FullDocumentString.Win32IconFile.Top = ActiveSection.ApplyBorders.Top;
                    FullDocumentString.UsFill.Top = ActiveSection.Borders.Top;

                    FullDocumentString.Win32IconFile.Left = ActiveSection.ApplyBorders.Left;
                    FullDocumentString.UsFill.Left = ActiveSection.Borders.Left;

                    FullDocumentString.Win32IconFile.Bottom = ActiveSection.ApplyBorders.Bottom;
                    FullDocumentString.UsFill.Bottom = ActiveSection.Borders.Bottom;

                    FullDocumentString.Win32IconFile.Right = ActiveSection.ApplyBorders.Right;
                    FullDocumentString.UsFill.Right = ActiveSection.Borders.Right;
                }
            }

            // The out flag from PopScanbeam is not used.
            return RBracketToken.UnderlyingList.PopScanbeam(FullDocumentString, out bool Azure);
        }

        /// <summary>
        /// Merges three apply flags into a style mask; the first and third flags each set two bits.
        /// Example: (true, false, true) gives Bold | Italic | Superscript | Subscript, and (false,
        /// true, false) gives StrikeOut only.
        /// </summary>
        private static TFlxFontStyles GetTokenType(bool Poweroutput, bool UserMapper, bool DailyToken)
        {
            TFlxFontStyles Str = TFlxFontStyles.None;
            if (Poweroutput)
            {
                Str = TFlxFontStyles.Bold | TFlxFontStyles.Italic;
            }
            if (UserMapper)
            {
                Str |= TFlxFontStyles.StrikeOut;
            }
            if (DailyToken)
            {
                Str |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
            }
            return Str;
        }

        /// <summary>
        /// Parses one formula string into a BaseClass, or returns null for a null or empty string.
        /// When PresetBorder is true the start-formula token is prepended, so the string may come
        /// without it. The parse uses the file's active sheet, or sheet 1 when ItemLayouts is null,
        /// and runs in a fixed order: GetDateTime with the two ints, an optional DumpOptions,
        /// AsAlpha, ToCommand, then RemoveField for the result.
        /// </summary>
        public static BaseClass? CtorNullStore(ExcelFile ItemLayouts, string Closes, int UniversalTime, int TimesTriggered, bool PresetBorder, ref bool Combine)
        {
            if (string.IsNullOrEmpty(Closes)) return null;
            string StartA = PresetBorder ? TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) : "";
            int sheet = ItemLayouts == null ? 1 : ItemLayouts.ActiveSheet;
            var Lp = new MetroWindow(ItemLayouts, sheet, true, StartA + Closes, true, true);
                    
            Lp.GetDateTime(UniversalTime, TimesTriggered);
            if (PresetBorder)
            {
                Lp.DumpOptions(null);
            }
            Lp.AsAlpha(); 
            Lp.ToCommand();
                    
            BaseClass Value = Lp.RemoveField();


            // Combine is only ever set to true here, never reset, so one matching formula is
            // enough to keep it true.
            if (Channel.OnPreRender(Value, false))
            {
                Combine = true;
            }
            return Value;
        }

        /// <summary>
        /// Copies display settings from another rule of the same kind onto this one, for DataBar
        /// and IconSet only. A null rule, a different kind or a missing definition on either side
        /// leaves this rule unchanged. For an icon set only BasePriority and AddHandlerRole are
        /// copied, so its thresholds in TheDictionary stay as they were.
        /// </summary>
        internal void RuleSet(RestHelper? InStandbyMode)
        {
            if (InStandbyMode == null) return;
            if (InStandbyMode.Adress != Adress) return;
            switch (Adress)
            {
                case TConditionalFormatKind.DataBar:	
                    NestedEnum? CpuSpec = CssSettings;
                    NestedEnum? MemorySpec = InStandbyMode.CssSettings;
                    if (CpuSpec == null || MemorySpec == null) return;
                    CpuSpec.PerTrial = MemorySpec.PerTrial;
                    CpuSpec.MarkToDo = MemorySpec.MarkToDo;
                    CpuSpec.InlineKeyword = MemorySpec.InlineKeyword;
                    CpuSpec.Layers =  MemorySpec.Layers;
                    CpuSpec.StandAlone = MemorySpec.StandAlone;
                    CpuSpec.HashProv = MemorySpec.HashProv;

                    // Colors are copied field by field into this rule's existing KeyboardMap, not
                    // by replacing the map object.
                    CpuSpec.KeyboardMap.BorderColor = MemorySpec.KeyboardMap.BorderColor;
                    CpuSpec.KeyboardMap.NegativeFillColor = MemorySpec.KeyboardMap.NegativeFillColor;
                    CpuSpec.KeyboardMap.NegativeBorderColor = MemorySpec.KeyboardMap.NegativeBorderColor;
                    CpuSpec.KeyboardMap.AxisColor = MemorySpec.KeyboardMap.AxisColor;

                    CpuSpec.Processor.OnFrameLeave(MemorySpec.Processor);

                   CpuSpec.SetupModeLabel = MemorySpec.SetupModeLabel;
                   CpuSpec.PythonLegacy = MemorySpec.PythonLegacy;

                   break;
                case TConditionalFormatKind.IconSet:
                    if (FieldInits == null || InStandbyMode.FieldInits == null) return;
                    FieldInits!.BasePriority = InStandbyMode.FieldInits!.BasePriority;
                    FieldInits.AddHandlerRole = InStandbyMode.FieldInits.AddHandlerRole;

                   break;
            }

       

        }

        /// <summary>
        /// Returns true when DataProperty is set; otherwise the result depends on the kind.
        /// ColorScale asks OriginName.ShouldBe, and DataBar is always true. IconSet is true for
        /// CreateMarker, for custom icons (Discount) or for the icon sets CheckPassword lists. Text
        /// kinds are true unless the formula is a single literal text token. Every other kind gives
        /// false.
        /// </summary>
        internal bool GetTextArea()
        {
            if(DataProperty)
            {
                return true;
            }

            switch (Adress)
            {
                case TConditionalFormatKind.ColorScale:
                    if (OriginName == null) return false;
                    if (OriginName.ShouldBe()) return true;
                    return false;
                case TConditionalFormatKind.DataBar:
                    return true;
                case TConditionalFormatKind.IconSet:
                    if (FieldInits == null) return false;
                    if (FieldInits.CreateMarker()) return true;
                    if (FieldInits.Discount) return true;
                    if (CheckPassword(FieldInits.BasePriority)) return true;
                    return false;

                  case TConditionalFormatKind.ContainsText:
                  case TConditionalFormatKind.NotContainsText:
                  case TConditionalFormatKind.BeginsWith:
                  case TConditionalFormatKind.EndsWith:
                  if (Overridable == null) return false;
                  // A single token of kind SortHelpers.Cnested whose text lacks the start-formula
                  // token is a literal and gives false. A formula of any other shape gives true.
                  if (Overridable.Int16Property == 1 && Overridable.LongStringTest(0).IncludeLinks == SortHelpers.Cnested
                        && !IsCandidate(((FlexCel.Core.ScopeWrapper)Overridable.LongStringTest(0)).DeleteJob())) return false;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for a non-empty string that starts with the start-formula token.
        /// </summary>
        private bool IsCandidate(string? HandlerFactory)
        {
            if (string.IsNullOrEmpty(HandlerFactory)) return false;
            return HandlerFactory!.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula));
        }

        /// <summary>
        /// True for Custom and for the three star ratings listed; every other icon set gives false.
        /// </summary>
        private bool CheckPassword(TCondFmtIconSet SkipPhrases)
        {
            switch (SkipPhrases)
            {
                case TCondFmtIconSet.Custom:
                    return true;
                case TCondFmtIconSet.Rating4StarGray:
                case TCondFmtIconSet.Rating4StarBlack:
                case TCondFmtIconSet.Rating5StarGray:
                    return true;
                default:
                    return false;
            }
 
        }

        /// <summary>
        /// For kinds other than DataBar this returns GetTextArea() == SecondOne, so exactly one of
        /// ResetEnum(true) and ResetEnum(false) is true. A DataBar gives true for SecondOne. For
        /// false it gives true unless DataProperty is set or the data bar reports IsInMemory, so
        /// both calls can be true.
        /// </summary>
        internal bool ResetEnum(bool SecondOne)
        {
            if (Adress == TConditionalFormatKind.DataBar)
            {
                if (SecondOne) return true;
                if (DataProperty) return false;
                if (CssSettings != null && CssSettings.IsInMemory()) return false;
                return true;
            }
            return GetTextArea() == SecondOne;
        }

        /// <summary>
        /// True for ColorScale, DataBar, IconSet, TopN, UniqueValues, DuplicateValues, AboveAverage
        /// and any kind not listed, which are the kinds DownloadItem has a case for. It is false
        /// for the formula, text, blank, error and time period kinds.
        /// </summary>
        internal bool TimeSpanTest()
        {
            switch (Adress)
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
                default:
                    return true;
            }
        }



        /// <summary>
        /// Gives the text a text rule shows. A single literal token returns its text directly.
        /// Anything else, including a token that starts with the start-formula token, is rendered
        /// from Overridable by TryCreateJoin.
        /// </summary>
        internal string CancelAll(ShellService OnSerialized, int SecretKey, int InpcProperty, bool BucketColumn)
        {
            if (Overridable != null && Overridable.Int16Property == 1 && Overridable.LongStringTest(0).IncludeLinks == SortHelpers.Cnested)
            {
                string? TimeFormats = ((FlexCel.Core.ScopeWrapper)Overridable.LongStringTest(0)).DeleteJob();
                if (TimeFormats != null && !TimeFormats.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula))) return TimeFormats!;
            }
            return TryCreateJoin(OnSerialized, SecretKey, InpcProperty, BucketColumn);
        }


        /// <summary>
        /// Renders the first formula as text; CompileImpl does the same for the second.
        /// </summary>
        internal string TryCreateJoin(ShellService SentimentScore, int LastDocument, int AsBoolean, bool LazyLoading)
        {
            return GetBit(Overridable, SentimentScore, LastDocument, AsBoolean, LazyLoading);
        }

        internal string CompileImpl(ShellService IsDouble, int DocType, int SupportsMeta, bool JobStoreType)
        {
            return GetBit(Timestamps, IsDouble, DocType, SupportsMeta, JobStoreType);
        }


        /// <summary>
        /// Returns an empty string for a missing formula. Otherwise it renders the formula with the
        /// shell's EncodeMessage, the maximum string-constant length and the caller's flag.
        /// </summary>
        private static string GetBit(BaseClass? ModFlags, ShellService PaddingRight, int KeyFile, int ShowSpinner, bool ReadOnlyProxy)
        {
            if (ModFlags == null) return "";
            return ProactiveState.StaleQueries(ModFlags, KeyFile, ShowSpinner, PaddingRight, PaddingRight.EncodeMessage, FlxConsts.Max_FormulaStringConstant, ReadOnlyProxy, true, false, false, FlexCel.Core.BotServices.OverlayStatic);
        }

        /// <summary>
        /// True when the first formula is missing or its Int16Property is 0, the same property that
        /// GetTextArea and CancelAll compare with 1.
        /// </summary>
        internal bool ToXmlDocument()
        {
            return Overridable == null || Overridable.Int16Property == 0;
        }

        /// <summary>
        /// Same test as ToXmlDocument, for the second formula.
        /// </summary>
        internal bool WriteGuidHeap()
        {
            return Timestamps == null || Timestamps.Int16Property == 0;
        }

        /// <summary>
        /// Passes both formulas and whichever of the three visual definitions exist to CounterName;
        /// any of them may be absent.
        /// </summary>
        internal void IsSome(UsageProcessor CounterName)
        {
            if (Overridable != null) Channel.PrintByteArray(Overridable, CounterName);
            if (Timestamps != null) Channel.PrintByteArray(Timestamps, CounterName);

            CssSettings?.AddWorkspace(CounterName);
            FieldInits?.MinusTest(CounterName);

            OriginName?.SetFieldProps(CounterName);
        }

        #region CCode

        /// <summary>
        /// Runs Channel.OutputJson1 on one formula. An ETokenException is turned into ErrBadCF
        /// carrying the offending token, so callers see a conditional-format error instead.
        /// </summary>
        private static void GetColor(BaseClass? SomeValuefff, TXlsCellRange RecreateState, int CuisinesGerman, int InnerFormat, int HasLoadError, int Co2emission, int LessSource, int MinimumItems, CreateBug BuiltinTypes)
        {
            try
            {
                Channel.OutputJson1(SomeValuefff, RecreateState, CuisinesGerman, InnerFormat, HasLoadError, Co2emission, LessSource, MinimumItems, BuiltinTypes,true, null);
            }
            catch(ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadCF, e.Token);
            }

        }


        /// <summary>
        /// Applies GetColor to the formula of each entry in a threshold list, skipping entries
        /// without one. The two extra counts are passed as 0.
        /// </summary>
        private static void BaseTestMethod(TXlsCellRange WriteRole, int PendingRequest, int DeviceId, int SpaRoom8, int MacKey, CreateBug DatabaseSchema, DefaultModel EmptySubject)
        {
            for (int token = 0; token < EmptySubject.RemovalLength; token ++)
            {
                BaseClass? ErrorTest2 = EmptySubject[token].DomainLength;
                if (ErrorTest2 == null) continue;
                GetColor(ErrorTest2, WriteRole, PendingRequest, DeviceId, SpaRoom8, MacKey, 0, 0, DatabaseSchema);
            }
        }

        /// <summary>
        /// Runs the same update over every formula this rule holds: the two main formulas and the
        /// threshold formulas of whichever visual definition is present.
        /// </summary>
        internal void GetDataForSpan(TXlsCellRange IsPrimary, int JobType, int Param1, int AppSettings, int Binding, CreateBug IsInDesignTool)
        {
            if (Overridable != null) GetColor(Overridable, IsPrimary, JobType,Param1, AppSettings, Binding, 0 ,0, IsInDesignTool);
            if (Timestamps != null) GetColor(Timestamps, IsPrimary, JobType,Param1, AppSettings, Binding, 0, 0, IsInDesignTool);

            if (CssSettings != null) BaseTestMethod(IsPrimary, JobType,Param1, AppSettings, Binding, IsInDesignTool, CssSettings.Processor);
            if (FieldInits != null) BaseTestMethod(IsPrimary, JobType,Param1, AppSettings, Binding, IsInDesignTool, FieldInits.TheDictionary);
            if (OriginName != null) BaseTestMethod(IsPrimary, JobType,Param1, AppSettings, Binding, IsInDesignTool, OriginName.DefaultCharSet.BindName);
        }

        internal static void WriteRegex(int ExpiredMessage, int FetchResponse)
       {

        }

        #endregion

        #region CCode
        
        /// <summary>
        /// Same wrapping as GetColor, around Channel.GetProcessId, with the same error translation.
        /// </summary>
        private static void GetAccountById(BaseClass? Business, TXlsCellRange ResultString, int DocumentLength, int IsModified, int IsFooBarred, int ShowError, CreateBug MatchLength)
        {
            try
            {
                Channel.GetProcessId(Business, ResultString, DocumentLength, IsModified, IsFooBarred, ShowError, MatchLength, null!);
            }
            catch(ETokenException e)
            {
                XlsMessages.ThrowException(XlsErr.ErrBadCF, e.Token);
            }

        }
        /// <summary>
        /// Applies GetAccountById to each threshold formula, skipping entries without one.
        /// </summary>
        private static void CreateTemplate(TXlsCellRange Splorg, int ImageId, int KeystoreName, int ActionName, int CodeSize, CreateBug Evaluated, DefaultModel PhysicalPaths)
        {
            for (int token = 0; token < PhysicalPaths.RemovalLength; token ++)
            {
                BaseClass? ErrorTest2 = PhysicalPaths[token].DomainLength;
                if (ErrorTest2 == null) continue;
                GetAccountById(ErrorTest2, Splorg, ImageId, KeystoreName, ActionName, CodeSize, Evaluated);
            }
        }
        /// <summary>
        /// Runs GetAccountById over both main formulas and every threshold formula present, in the
        /// same order as GetDataForSpan.
        /// </summary>
        internal void AppendItem(TXlsCellRange SomeStrings, int HasTypes, int ReplyEmails, int InLock, int NotRequired, CreateBug MimeType)
        {


            if (Overridable != null) GetAccountById(Overridable, SomeStrings, HasTypes, ReplyEmails, InLock, NotRequired, MimeType);
            if (Timestamps != null) GetAccountById(Timestamps, SomeStrings, HasTypes, ReplyEmails, InLock, NotRequired, MimeType);

            if (CssSettings != null) CreateTemplate(SomeStrings, HasTypes, ReplyEmails, InLock, NotRequired, MimeType, CssSettings.Processor);
            if (FieldInits != null) CreateTemplate(SomeStrings, HasTypes, ReplyEmails, InLock, NotRequired, MimeType, FieldInits.TheDictionary);
            if (OriginName != null) CreateTemplate(SomeStrings, HasTypes, ReplyEmails, InLock, NotRequired, MimeType, OriginName.DefaultCharSet.BindName);
        }

        #endregion
        /// <summary>
        /// Compares the priority of this rule with the priority of another rule.
        /// </summary>
        /// <param name="ValidatorType">The rule to compare, or null.</param>
        /// <returns>Less than zero if this rule has a lower priority number and precedes the other rule,
        /// zero if both have the same priority number, and greater than zero if this rule follows the other rule or the other rule is null.
        /// </returns>
        public int CompareTo(RestHelper? ValidatorType)
        {
            if (ValidatorType == null) return 1;
            return BehaviorGraph.CompareTo(ValidatorType.BehaviorGraph);
        }

        /// <summary>
        /// Makes a copy of the rule for IsInstance. MemberwiseClone copies every field; then the
        /// visual definitions and both formulas are replaced by copies made for IsInstance, and the
        /// format index is remapped through ScrollToLine. Fields not replaced, such as FFunction,
        /// still refer to the same objects as this rule.
        /// </summary>
        internal RestHelper TokenizeNumber(CreateBug IsInstance)
        {
            RestHelper Rule = (RestHelper)MemberwiseClone();
            if (CssSettings != null) Rule.CssSettings = CssSettings.NoMoreSegments(IsInstance);
            if (FieldInits != null) Rule.FieldInits = FieldInits.ReferenceLocal(IsInstance);
            if (OriginName != null) Rule.OriginName = OriginName.EnterWriteLock(IsInstance);

            if (Overridable != null)
            {
                Rule.Overridable = Overridable.ReadAssembly();
                Channel.ReplaceChar2(Rule.Overridable, IsInstance);
            }

            if (Timestamps != null)
            {
                Rule.Timestamps = Timestamps.ReadAssembly();
                Channel.ReplaceChar2(Rule.Timestamps, IsInstance);
            }



            #region Delete text



            IndentChars = "";


            #endregion

            // ScrollToLine receives the index as is, including -1.
            Rule.DictionaryName = IsInstance.ScrollToLine(DictionaryName);
            return Rule;
        }

        /// <summary>
        /// Calls Channel.SetWindowPos with the two ints and ReaderChain.RequestID on both main
        /// formulas and on every threshold formula.
        /// </summary>
        internal void TestMapByte(int IsWarning, int OhlohProject)
        {
            if (Overridable != null) Channel.SetWindowPos(Overridable, IsWarning, OhlohProject, ReaderChain.RequestID);
            if (Timestamps != null) Channel.SetWindowPos(Timestamps, IsWarning, OhlohProject, ReaderChain.RequestID);

            if (CssSettings != null) KillCursor(CssSettings.Processor, IsWarning, OhlohProject);
            if (FieldInits != null) KillCursor(FieldInits.TheDictionary, IsWarning, OhlohProject);
            if (OriginName != null) KillCursor(OriginName.DefaultCharSet.BindName, IsWarning, OhlohProject);
        }

        /// <summary>
        /// A null list does nothing, and entries without a formula are skipped.
        /// </summary>
        private void KillCursor(DefaultModel? Sensors, int Discriminator, int RBraceToken)
        {
            if (Sensors == null) return;
            for (int token = 0; token < Sensors.RemovalLength; token++)
            {
                if (Sensors[token].DomainLength == null) continue;
                Channel.SetWindowPos(Sensors[token].DomainLength, Discriminator, RBraceToken, ReaderChain.RequestID);
            }
        }

        /// <summary>
        /// Evaluates the first formula for the given sheet, row and column. With no formula the
        /// result is ErrNA, for which InsertAddEnd and AreEquivalent return false.
        /// </summary>
        private object ParseAliases(ExcelFile ReplicaSetName, int IsUnpausing, int NumberUpdated, int YOffset)
        {
            if (Overridable == null) return TFlxFormulaErrorValue.ErrNA;
            var Lp = new FlexCel.Core.InsertMarker(ReplicaSetName, IsUnpausing, 0, 0, 0, 0, NumberUpdated, YOffset, true);
            return ModuleReader.TestUnderflow(Overridable,  Lp);
        }

        /// <summary>
        /// Same as ParseAliases, for the second formula.
        /// </summary>
        private object ToBson(ExcelFile TcpPort, int MainMenu, int BigNumber, int OnFirstWrite)
        {
            if (Timestamps == null) return TFlxFormulaErrorValue.ErrNA;
            var Lp = new FlexCel.Core.InsertMarker(TcpPort, MainMenu, 0, 0, 0, 0, BigNumber, OnFirstWrite, true);
            return  ModuleReader.TestUnderflow(Timestamps, Lp);
        }

        /// <summary>
        /// Reduces a formula result to a boolean. A null, an empty array, an error value or a value
        /// that CheckIdWindow.HandleEsc cannot convert gives false, and an array counts by its
        /// top-left item. Example: a 2x3 array whose first item converts to true gives true.
        /// </summary>
        private static bool InsertAddEnd(object AppGuid)
        {
            object? MinStringLen = AppGuid;

            if (MinStringLen == null) return false;
            if (MinStringLen is object[,] Map)
            {
                if (Map.GetLength(0) == 0) return false;
                if (Map.GetLength(1) == 0) return false;
                MinStringLen = Map[0, 0];
            }

            if (MinStringLen is TFlxFormulaErrorValue) return false;

            bool Password = false;
            try
            {
                if (!CheckIdWindow.HandleEsc(MinStringLen, out Password)) return false;
            }
            catch (FormatException)
            {
                // A FormatException during conversion also counts as false.
                return false;
            }
            return Password;
        }

        /// <summary>
        /// Marker for no error. It is compared with the error values reported by SetMin and
        /// Remove2, and any other value means the comparison or the cell had an error.
        /// </summary>
        private const TFlxFormulaErrorValue NoFormulaError = (TFlxFormulaErrorValue)255;

        /// <summary>
        /// Compares a formula value with a cell value, both converted with the workbook's 1904 date
        /// setting, and returns the comparison result in SensorReading. It fails when the formula
        /// value is an error or SetMin reports an error, and callers then return false without
        /// using SensorReading.
        /// </summary>
        private static bool AreEquivalent(object UseConfigLocal, object IsUnhandled, out int SensorReading, bool HasCookies)
        {
            SensorReading = 0;
            if (UseConfigLocal is TFlxFormulaErrorValue) return false;

            TFlxFormulaErrorValue Err;
            SensorReading = CheckIdWindow.SetMin(TExcelTypes.ConvertToAllowedObject(UseConfigLocal, HasCookies), TExcelTypes.ConvertToAllowedObject(IsUnhandled, HasCookies), out Err);
            if (Err != NoFormulaError) return false;
            return true;
        }
        /// <summary>
        /// Tests whether the rule applies to one cell; each kind goes to its own test. Row and
        /// column arrive one lower than the values passed to the ExcelFile reads. TopN,
        /// UniqueValues, DuplicateValues and AboveAverage read state stored by DownloadItem, and
        /// the last three give false if it has not run.
        /// </summary>
        internal bool SetOnlyIndexer(ExcelFile Models, int PackageVersion, int Secondary, int BoolNull)
        {
            switch (Adress)
            {
                case TConditionalFormatKind.Expression:
                    return InsertAddEnd(ParseAliases(Models, PackageVersion, Secondary, BoolNull));
                case TConditionalFormatKind.CellIs:
                    return GetWikiById(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    // Visual kinds apply to every cell unless they carry a formula whose
                    // TypeFormat is false; in that case the formula's value decides.
                    if (Overridable == null || Overridable.TypeFormat) return true;
                    return InsertAddEnd(ParseAliases(Models, PackageVersion, Secondary, BoolNull));

                case TConditionalFormatKind.TopN:
                    return CreateFrom(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.UniqueValues:
                    // UniqueValues: cells in the set that DuplicateValues matches on are excluded,
                    // and of the rest only cells with a non-null value match.
                    if (FFunction == null) return false;
                    if (FFunction.Contains(new SavedAdorner(Secondary, BoolNull))) return false;
                    return TrickyCast4(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.DuplicateValues:
                    if (FFunction == null) return false;
                    return FFunction.Contains(new SavedAdorner(Secondary, BoolNull));
                case TConditionalFormatKind.ContainsText:
                    return ReadYaml(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.NotContainsText:
                    return !ReadYaml(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.BeginsWith:
                    return GetReader(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.EndsWith:
                    return Start1(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.ContainsBlanks:
                    return CreateSet(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.NotContainsBlanks:
                    return !CreateSet(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.ContainsErrors:
                    return AddBinding(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.NotContainsErrors:
                    return !AddBinding(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.TimePeriod:
                    return GetExpectedSet(Models, PackageVersion, Secondary, BoolNull);
                case TConditionalFormatKind.AboveAverage:
                    return WordBoundary5(Models, PackageVersion, Secondary, BoolNull); 

            }
            // Reached only for kinds not listed in the switch.
            return false;
        }

        /// <summary>
        /// CellIs test. The cell value is read once, and an error value fails at once. Each
        /// operator then reads the sign of AreEquivalent with the formula value first and the cell
        /// value second, so GreaterThan needs a negative result, meaning the formula value is below
        /// the cell.
        /// </summary>
        private bool GetWikiById(ExcelFile HasMarshalInfo, int FullLength, int TotalAmount, int AsObjectId)
        {
            object ReconnectPolicy = HasMarshalInfo.CanExecuteRedo(FullLength, TotalAmount + 1, AsObjectId + 1);
            if (ReconnectPolicy is TFlxFormulaErrorValue) return false;
            switch (MonitorExit)
            {
                case TConditionType.Between:
                    if (!AreEquivalent(ParseAliases(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int x, HasMarshalInfo.OptionsDates1904)) return false;
                    if (!AreEquivalent(ToBson(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int y, HasMarshalInfo.OptionsDates1904)) return false;

                    // Between holds when the two signs differ or one is zero, so the order of the
                    // bounds does not matter. Example: bounds 10 and 20 with a cell of 15 give a
                    // negative and a positive sign, a negative product and true. A cell of 25
                    // gives two negatives and false. Bounds 20 and 10 give the same results.
                    return x* y <= 0;

                case TConditionType.NotBetween:
                    if (!AreEquivalent(ParseAliases(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int x2, HasMarshalInfo.OptionsDates1904)) return false;
                    if (!AreEquivalent(ToBson(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int y2, HasMarshalInfo.OptionsDates1904)) return false;

                    // NotBetween holds only when both signs are nonzero and equal, so a cell equal
                    // to either bound never matches.
                    return x2 * y2 >  0;

                case TConditionType.Equal:
                    if (!AreEquivalent(ParseAliases(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int x3,  HasMarshalInfo.OptionsDates1904)) return false;
                    return x3 == 0;

                case TConditionType.NotEqual:
                    if (!AreEquivalent(ParseAliases(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int x4, HasMarshalInfo.OptionsDates1904)) return false;
                    return x4 != 0;

                case TConditionType.GreaterThan:
                    if (!AreEquivalent(ParseAliases(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int x5, HasMarshalInfo.OptionsDates1904)) return false;
                    // A negative result means the formula value is lower, so the cell is greater.
                    return x5 < 0;

                case TConditionType.LessThan:
                    if (!AreEquivalent(ParseAliases(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int x6, HasMarshalInfo.OptionsDates1904)) return false;
                    // A positive result means the formula value is higher, so the cell is smaller.
                    return x6 > 0;

                case TConditionType.GreaterOrEqual:
                    if (!AreEquivalent(ParseAliases(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int x7, HasMarshalInfo.OptionsDates1904)) return false;
                    return x7 <= 0;

                case TConditionType.LessOrEqual:
                    if (!AreEquivalent(ParseAliases(HasMarshalInfo, FullLength, TotalAmount, AsObjectId), ReconnectPolicy, out int x8, HasMarshalInfo.OptionsDates1904)) return false;
                    return x8 >= 0;

                default:
                    return false;
            }
        }

        /// <summary>
        /// ContainsBlanks test: true only when the cell type read is Empty. The numeric result and
        /// the error are not used.
        /// </summary>
        private bool CreateSet(ExcelFile IsComplex, int SuperProp, int VisualLineMode, int NumberReturned)
        {
            IsComplex.Remove2(SuperProp, VisualLineMode + 1, NumberReturned + 1, out TCellType Splitter, out TFlxFormulaErrorValue Seam);
            return Splitter == TCellType.Empty;
        }

        /// <summary>
        /// ContainsErrors test: true when the error read for the cell differs from NoFormulaError.
        /// </summary>
        private bool AddBinding(ExcelFile IntProperty, int IsPartialPart, int AllEndpoints, int LayoutProperty)
        {
            IntProperty.Remove2(IsPartialPart, AllEndpoints+ 1, LayoutProperty+ 1, out TCellType Splitter, out TFlxFormulaErrorValue Seam);
            return Seam != NoFormulaError;
        }
        /// <summary>
        /// ContainsText test. A null or error cell never matches, and a rule without text or with
        /// an empty text matches every other cell. Otherwise the rule text is searched anywhere in
        /// the cell text with a current-culture, case-insensitive comparison. Because
        /// NotContainsText negates this, a null or error cell matches NotContainsText.
        /// </summary>
        private bool ReadYaml(ExcelFile StrokeColor, int AdminDistrict, int Repository, int ActualSize)
        {
            object ReconnectPolicy = StrokeColor.CanExecuteRedo(AdminDistrict, Repository  + 1, ActualSize + 1);
            if (ReconnectPolicy is TFlxFormulaErrorValue || ReconnectPolicy == null) return false;
            if (Overridable == null) return true;
            string Keyword = Anchor.LoadLayout(ParseAliases(StrokeColor, AdminDistrict, Repository, ActualSize));
            if (string.IsNullOrEmpty(Keyword)) return true;
            return Accent.IsElseIf( Keyword, Anchor.LoadLayout(ReconnectPolicy), 0, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// BeginsWith test with an ordinal, case-insensitive comparison. Unlike ReadYaml, the rule
        /// text is checked before the cell is read, so an empty rule text matches even a null or
        /// error cell.
        /// </summary>
        private bool GetReader(ExcelFile ChildRules, int DBHost, int LocalInfo, int ItemId)
        {
            if (Overridable == null) return true;
            string Keyword = Anchor.LoadLayout(ParseAliases(ChildRules, DBHost, LocalInfo, ItemId));
            if (string.IsNullOrEmpty(Keyword)) return true;
            object ReconnectPolicy = ChildRules.CanExecuteRedo(DBHost, LocalInfo + 1, ItemId + 1);
            if (ReconnectPolicy is TFlxFormulaErrorValue || ReconnectPolicy == null) return false;
            return Anchor.LoadLayout( ReconnectPolicy).StartsWith(Keyword, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// EndsWith test, with the same order of checks and the same comparison as GetReader.
        /// </summary>
        private bool Start1(ExcelFile RouteUrl, int LoadPalette, int LineCount, int TheGuid2)
        {
            if (Overridable == null) return true;
            string Keyword = Anchor.LoadLayout(ParseAliases(RouteUrl, LoadPalette, LineCount, TheGuid2));
            if (string.IsNullOrEmpty(Keyword)) return true;
            object ReconnectPolicy = RouteUrl.CanExecuteRedo(LoadPalette, LineCount + 1, TheGuid2 + 1);
            if (ReconnectPolicy is TFlxFormulaErrorValue || ReconnectPolicy == null) return false;
            return Anchor.LoadLayout( ReconnectPolicy).EndsWith(Keyword, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// TopN test; only numeric cells can match. A bottom rule matches values at or below the
        /// threshold from DownloadItem, and a top rule matches values at or above it, so every
        /// value tied with the threshold matches.
        /// </summary>
        private bool CreateFrom(ExcelFile LastExpr, int EventSourcing, int IsActive, int StringC)
        {
            double ElementIndex = LastExpr.Remove2(EventSourcing, IsActive + 1, StringC + 1, out TCellType ElementType, out TFlxFormulaErrorValue ElementValue);
            if (ElementType != TCellType.Number) return false;
            
            if (PingTimes)
                return ElementIndex <= Scavenger;
            return ElementIndex >= Scavenger;
        }

        /// <summary>
        /// True when the cell holds any non-null value; the format index returned through XF is not
        /// used.
        /// </summary>
        private bool TrickyCast4(ExcelFile LBraceToken, int ModuleType, int Beaker, int ILRanges)
        {
            int XF = -1;
            object Cell = LBraceToken.GetCellValue(ModuleType, Beaker + 1, ILRanges + 1, ref XF);
            return Cell != null;
        }
        
        /// <summary>
        /// TimePeriod test. The cell must be a number that converts to a date under the workbook's
        /// 1904 setting. The date part is compared with today's date from the local clock.
        /// </summary>
        private bool GetExpectedSet(ExcelFile IsProcessed, int IsFixedSize, int TypeUnderTest, int Collections)
        {
            double ElementIndex = IsProcessed.Remove2(IsFixedSize, TypeUnderTest + 1, Collections + 1, out TCellType ElementType, out TFlxFormulaErrorValue ElementValue);
            if (ElementType != TCellType.Number) return false;
            if (!FlxDateTime.TryFromOADate(ElementIndex, IsProcessed.OptionsDates1904, out DateTime Date)) return false;

            DateTime CachedQuery = Date.Date;
            DateTime LoadValue = DateTime.Today;

            switch (StartArray)
            {
                case TTimePeriod.Today:
                    return CachedQuery == LoadValue;
                case TTimePeriod.Yesterday:
                    return CachedQuery == LoadValue.AddDays(-1).Date;
                case TTimePeriod.Tomorrow:
                    return CachedQuery ==  LoadValue.AddDays(1).Date;
                case TTimePeriod.Last7Days:
                    // The last 7 days are today and the six days before it; future dates are
                    // excluded.
                    return LoadValue.Subtract(CachedQuery).Days <= 6 && CachedQuery <= LoadValue;
                case TTimePeriod.ThisMonth:
                    return LoadValue.Month == CachedQuery.Month &&
                           LoadValue.Year == CachedQuery.Year;
                case TTimePeriod.LastMonth:
                    // AddMonths carries the year across a year end, so in January this asks for
                    // December of the previous year.
                    return LoadValue.AddMonths(-1).Month == CachedQuery.Month &&
                           LoadValue.AddMonths(-1).Year == CachedQuery.Year;
                case TTimePeriod.NextMonth:
                    return LoadValue.AddMonths(1).Month == CachedQuery.Month &&
                           LoadValue.AddMonths(1).Year == CachedQuery.Year;
                case TTimePeriod.ThisWeek:
                    // Weeks start on Sunday because DayOfWeek numbers Sunday as 0. Example: on a
                    // Wednesday (3), dates from 3 days back through 3 days ahead match, which is
                    // Sunday to Saturday.
                    return LoadValue.Subtract(CachedQuery).Days <= (int)LoadValue.DayOfWeek &&
                           CachedQuery.Subtract(LoadValue).Days <= (6 - (int)LoadValue.DayOfWeek);
                case TTimePeriod.LastWeek:
                    // On that Wednesday, last week covers 4 to 10 days back, from the previous
                    // Saturday back to the Sunday that started that week.
                    return LoadValue.Subtract(CachedQuery).Days >= (int)LoadValue.DayOfWeek + 1 &&
                           LoadValue.Subtract(CachedQuery).Days < (int)LoadValue.DayOfWeek + 8;
                case TTimePeriod.NextWeek:
                    // On that Wednesday, next week covers 4 to 10 days ahead, Sunday through
                    // Saturday.
                    return CachedQuery.Subtract(LoadValue).Days > (6 - (int)LoadValue.DayOfWeek) &&
                           CachedQuery.Subtract(LoadValue).Days < 14 - (int)LoadValue.DayOfWeek;
                default:
                    return false;
            }
        }



        /// <summary>
        /// AboveAverage test against the average stored by DownloadItem. When no values were
        /// counted nothing matches, and non-numeric cells never match. Below-average rules
        /// (FManaged) compare downward and the others upward. The bound moves by SignOutFunc times
        /// File1Contents when OriginalFile is set or SignOutFunc is nonzero.
        /// </summary>
        private bool WordBoundary5(ExcelFile PROMPT, int RevertToSelf, int Localization, int Actual)
        {
            if (!Reserved2) return false;
            double ElementIndex = PROMPT.Remove2(RevertToSelf, Localization + 1, Actual+ 1, out TCellType ElementType, out TFlxFormulaErrorValue ElementValue);
            if (ElementType != TCellType.Number) return false;
            if (FManaged)
            {
                // This bound includes its limit. Example: average 50, SignOutFunc 1 and
                // File1Contents 10 make a below rule match cells up to 40 inclusive; with
                // SignOutFunc 0 and OriginalFile set it matches up to 50 inclusive.
                if (OriginalFile || SignOutFunc != 0) return ElementIndex <= RequestContext - SignOutFunc * File1Contents;
                // Without either setting the comparison is strict, so a cell equal to the average
                // does not match.
                return ElementIndex < RequestContext;
            }
            else
            {
                if (OriginalFile || SignOutFunc != 0) return ElementIndex >= RequestContext + SignOutFunc * File1Contents;
                return ElementIndex > RequestContext;
            }
        }

        /// <summary>
        /// Applies the stored differential format onto OperationState. Font, borders, fill and
        /// number format each apply only when the stored record has them, and the fill only when it
        /// is not empty. A negative index leaves OperationState unchanged.
        /// </summary>
        internal void CreateTagSpans(Model4 KeepTemp, TFlxFormat OperationState)
        {
            if (DictionaryName < 0) return;
            DirtyFlagMap RestHelper = KeepTemp.UnderlyingList[DictionaryName];
            if (RestHelper.Analytics != null) RestHelper.AddPolicies(OperationState.Font);
            if (RestHelper.Win32IconFile != null) RestHelper.ParseReference(OperationState.Borders); 
            // FillPattern is passed by ref, so ApplyFilters can assign to the field in
            // OperationState itself.
            if (!RestHelper.NestedPrivate.IsEmpty) RestHelper.ApplyFilters(ref OperationState.FillPattern);
            if (RestHelper.InvertEffect != null) OperationState.Format = RestHelper.InvertEffect.Behaviors;
        }

        /// <summary>
        /// True only for the three visual kinds ColorScale, DataBar and IconSet.
        /// </summary>
        internal bool TestTimeZone()
        {
            switch (Adress)
            {
                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.IconSet:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets a solid fill whose color is blended from the color scale for the cell's number.
        /// Nothing changes when there is no color scale, the cell is not numeric, a threshold has
        /// no numeric value, or the chosen indexes fall outside the color list.
        /// </summary>
        internal void UnaryOperator(ExcelFile BaseTypes, int ObjectType, int CurrentVal, int MINUTE, TFlxFormat PersistIfNull)
        {
            if (OriginName == null) return;
            double d = BaseTypes.Remove2(ObjectType, CurrentVal + 1, MINUTE+ 1, out TCellType Splitter, out TFlxFormulaErrorValue Seam);
            if (Splitter != TCellType.Number) return;
            
            int x, y;
            double fract;
            if (!JoinTest(d, out fract, out x, out y)) return;
            // JoinTest returns threshold positions, which are used directly as indexes into the
            // color list, so the two lists must line up.
            if (x < 0 || x >= OriginName.DefaultCharSet.TextBox.Count ) return;
            if (y < 0 || y >= OriginName.DefaultCharSet.TextBox.Count ) return;
            
            TExcelColor ColorIni = OriginName.DefaultCharSet.TextBox[x];
            TExcelColor ColorFin = OriginName.DefaultCharSet.TextBox[y];

            PersistIfNull.FillPattern.Pattern = TFlxPatternStyle.Solid;
            PersistIfNull.FillPattern.FgColor = CanMatch(ColorIni.ToColor(BaseTypes), ColorFin.ToColor(BaseTypes), fract);

        }
        /// <summary>
        /// Finds the two thresholds around FillColor and how far between them it lies. Example:
        /// thresholds 0, 50 and 100 with a value of 75 give indexes 1 and 2 and a fraction of 0.5.
        /// A value below the first threshold gives 0, 0 and 0, and a value at or above the last
        /// gives the last index twice with 0. It returns false only when a threshold has no numeric
        /// value.
        /// </summary>
        private bool JoinTest(double FillColor, out double Instagram, out int Outputs, out int IsHealthy)
        {
            Instagram = 0;
            Outputs = 0;		IsHealthy = 0;
            
            MongoIdentity ccfSet = OriginName!.DefaultCharSet;
            double LowerValue;
            double UpperValue = 0;

            for (int i = 0; i < ccfSet.BindName.RemovalLength; i++)
            {
                LowerValue = UpperValue;
                if (!ccfSet.BindName[i].GenLetFnInits(out UpperValue)) return false;

                if (FillColor < UpperValue)
                {
                    if (i == 0)
                    {
                        Instagram = 0;
                        Outputs = 0; IsHealthy = 0;
                        return true;
                    }

                    Outputs = i - 1;
                    IsHealthy = i;
                    // Equal or reversed neighboring thresholds give a fraction of 0, which avoids
                    // dividing by a zero or negative width.
                    if (LowerValue >= UpperValue) Instagram = 0;
                    else Instagram = (FillColor - LowerValue) / (UpperValue - LowerValue);

                    return true;
                }
            }


            Outputs = ccfSet.BindName.RemovalLength - 1;
            IsHealthy= Outputs;
            Instagram = 0;
            return true;
        }


        /// <summary>
        /// Blends linearly per RGB channel; a fraction at or beyond 0 or 1 returns that end color
        /// unchanged. Example: red (255, 0, 0) to blue (0, 0, 255) at 0.25 gives 191.25 and 63.75,
        /// which the byte casts truncate to (191, 0, 63).
        /// </summary>
        private TExcelColor CanMatch(TUIColor TestLogger, TUIColor EndExpression, double AgeSpecified)
        {
            if (AgeSpecified >= 1) return EndExpression;
            if (AgeSpecified <= 0) return TestLogger;

            double r = TestLogger.R * (1 - AgeSpecified) + EndExpression.R * AgeSpecified;
            double g = TestLogger.G * (1 - AgeSpecified) + EndExpression.G * AgeSpecified;
            double b = TestLogger.B * (1 - AgeSpecified) + EndExpression.B * AgeSpecified;

            return TExcelColor.FromArgb((byte)r, (byte)g, (byte)b);
        }


        /// <summary>
        /// Builds the data bar drawing for a cell. It returns CanTransform unchanged when the rule
        /// has no data bar, the bar does not have exactly two thresholds, the cell is not numeric
        /// or a threshold has no numeric value. A null CanTransform is replaced by a new object
        /// with an empty icon set; otherwise only its DataBar is replaced.
        /// </summary>
        public TDrawingConditionalFormat GetCref(ExcelFile Latitude, int ReadMode, int CurrentSize, int CallbackUri, TDrawingConditionalFormat? CanTransform)
       {
          if(CssSettings == null) return CanTransform;
          if(CssSettings.Processor.RemovalLength != 2) return CanTransform;

          double val = Latitude.Remove2(ReadMode, CurrentSize + 1, CallbackUri + 1, out TCellType Splitter, out TFlxFormulaErrorValue Seam);
          if (Splitter != TCellType.Number) return CanTransform;

          bool isRTL = Latitude.SheetIsRightToLeft;
          double m1;
          if (!CssSettings.Processor[0].GenLetFnInits(out m1)) return CanTransform;
          double m2;
          if (!CssSettings.Processor[1].GenLetFnInits(out m2)) return CanTransform;

            // Orders the thresholds so that m1 is the minimum, whichever order they were stored
            // in.
            if(m2 < m1)
          {
              double temp = m1;
              m1 = m2;
              m2 = temp;
          }


            // The bar rectangle, fill, border and axis colors and the direction flag all come from
            // the helpers below, for this value and range.
            var dataBar = new TDrawingConditionalFormatDataBar(
              true,
              !CssSettings.Display,
              DivMod(val, m1, m2, isRTL),
              DidTagsChange(Latitude, val),
              AddReference(Latitude, val),
              FailureSupport(Latitude, m1, m2),
              CssSettings.MarkToDo,
              GetCountBasic(val, isRTL));

          if(CanTransform == null)
          {
              CanTransform = new TDrawingConditionalFormat(dataBar, new TDrawingConditionalFormatIconSet());
          }
          else
          {
              CanTransform.DataBar = dataBar;
          }

          return CanTransform;
        }

        /// <summary>
        /// Starts from the bar direction and flips it for negative values when an axis is drawn.
        /// </summary>
        private bool GetCountBasic(double TitleCaps, bool LastAccessDate)
        {
            bool basic = WriteAsXml(LastAccessDate);

            if (TitleCaps < 0 && CssSettings!.HashProv != TDataBarAxisPosition.None)
                basic = !basic;

            return basic;
        }

        /// <summary>
        /// Negative values use the negative fill color unless Layers is set; every other case uses
        /// the normal fill color.
        /// </summary>
        private TUIColor DidTagsChange(ExcelFile KeyUpdates, double HistorySize)
        {
            if(HistorySize < 0 && !CssSettings!.Layers)
                return CssSettings.KeyboardMap.NegativeFillColor.ToColor(KeyUpdates, TUIColor.Empty);
            else
                return CssSettings!.KeyboardMap.FillColor.ToColor(KeyUpdates, TUIColor.Empty);

        }

        /// <summary>
        /// There is no border color unless PerTrial is set; negative values then use the negative
        /// border color unless StandAlone is set.
        /// </summary>
        private TUIColor AddReference(ExcelFile ProxyFormat, double MySyntaxErrors)
        {
            if (CssSettings == null) return TUIColor.Empty;
            if(!CssSettings.PerTrial) return TUIColor.Empty;

            if(MySyntaxErrors < 0 && !CssSettings.StandAlone)
                return CssSettings.KeyboardMap.NegativeBorderColor.ToColor(ProxyFormat, TUIColor.Empty);
            else
                return CssSettings.KeyboardMap.BorderColor.ToColor(ProxyFormat, TUIColor.Empty);
        }

        /// <summary>
        /// There is no axis color for axis None. For Automatic the axis color is used only when the
        /// range spans zero, with the minimum below 0 and the maximum above 0.
        /// </summary>
        private TUIColor FailureSupport(ExcelFile SubTenantName, double LeafChildren, double AboutMe)
        {
            if (CssSettings == null) return TUIColor.Empty;
            if (CssSettings.HashProv == TDataBarAxisPosition.None) return TUIColor.Empty;

            if (CssSettings.HashProv == TDataBarAxisPosition.Automatic)
            {
                if (LeafChildren >= 0 || AboutMe <= 0) return TUIColor.Empty;
            }

            return CssSettings.KeyboardMap.AxisColor.ToColor(SubTenantName, TUIColor.Empty);
        }

        /// <summary>
        /// Turns the start and end fractions from RotateImageCW into a rectangle in the unit
        /// square, mirroring both edges for right-to-left bars. Example: start 0.05 and end 0.45
        /// give left 0.05 and right 0.45, or left 0.55 and right 0.95 when mirrored.
        /// </summary>
        private TUIRectangle DivMod(double PrefixString, double MyProperty, double HasSecurity, bool Schemas)
        {
            double start;
            double len;

            RotateImageCW(PrefixString, MyProperty, HasSecurity, out start, out len);

            if (WriteAsXml(Schemas))
            {
                return TUIRectangle.FromLTRB(1 - len, 0, 1 - start, 1);
            }
            else
            {
                return TUIRectangle.FromLTRB(start, 0, len, 1);
            }
        }

        /// <summary>
        /// Decides right-to-left drawing: Context follows the sheet's direction flag, RightToLeft
        /// is always true, and any other direction is false.
        /// </summary>
        private bool WriteAsXml(bool Keyword)
        {
            switch (CssSettings!.InlineKeyword)
            {
                case TDataBarDirection.Context:
                    return Keyword;
                case TDataBarDirection.RightToLeft:
                    return true;
                default:
                    return false;
            }
          }

        /// <summary>
        /// Computes where a bar starts and ends as fractions of the cell width, for a value between
        /// the minimum and the maximum. The value is clamped to the range, and SetupModeLabel and
        /// PythonLegacy are read as percents. The usable width between them depends on whether an
        /// axis splits a range that spans zero.
        /// </summary>
        private void RotateImageCW(double IsSslRequired, double Addresses, double InlineResults, out double DeletedSize, out double BuiltinType)
        {
            double f2 = IsSslRequired;
            if (f2 < Addresses) f2 = Addresses;
            if (f2 > InlineResults) f2 = InlineResults;
            // Example: SetupModeLabel 10 and PythonLegacy 90 give zeroSize 0.05 and zeroPos 0.9
            // before the adjustment below.
            double zeroSize = CssSettings!.SetupModeLabel / 100.0 / 2;
            double zeroPos = CssSettings.PythonLegacy / 100.0;

            if(InlineResults > 0 && Addresses < 0 && CssSettings.HashProv != TDataBarAxisPosition.None)
            {
                // With an axis over a range that spans zero, the example gives zeroSize 0.05 and
                // zeroPos 0.95, so the work area is 0.9.
                zeroSize = (1 - zeroPos) / 2;
                zeroPos = 1 - zeroSize;
            }
            else
            {
                // Otherwise the example gives zeroPos 0.85, so the work area is 0.8.
                zeroPos = zeroPos - zeroSize;
            }

            double workArea = zeroPos - zeroSize;


            // These defaults are kept only when HashProv matches none of the cases below.
            DeletedSize = zeroSize;
            BuiltinType = zeroPos;

            switch (CssSettings.HashProv)
            {
                case TDataBarAxisPosition.Automatic:
                {
                    // A zero-width range cannot be scaled, so ToPascalCase picks fixed positions.
                    if (Addresses == InlineResults)
                    {
                        ToPascalCase(IsSslRequired, Addresses, out DeletedSize, out BuiltinType);
                        break;
                    }
                    double axisZeroPos;
                    if (Addresses >= 0)
                    {
                        axisZeroPos = 0;
                    }
                    else if (InlineResults <= 0)
                    {
                        axisZeroPos = 1;
                    }
                    else
                    {
                        // Share of the range that lies below zero. Example: minimum -50 and
                        // maximum 150 put the axis at 0.25.
                        axisZeroPos = (0 - Addresses) / (InlineResults - Addresses);
                    }

                    // Negative values end at the axis and positive values start there, so bars
                    // grow away from zero.
                    if (f2 < 0)
                    {
                        BuiltinType = axisZeroPos;
                        DeletedSize = zeroSize + (f2 - Addresses) / (InlineResults - Addresses) * workArea;
                    }
                    else
                    {
                        DeletedSize = axisZeroPos;
                        BuiltinType = zeroSize + (f2 - Addresses) / (InlineResults - Addresses) * workArea;
                    }
                    break;
                }
                case TDataBarAxisPosition.Middle:
                {
                    // Middle makes the range symmetric around zero, using the larger magnitude, so
                    // zero sits at the center, 0.5.
                    double maxZero = Math.Max(Math.Abs(Addresses), Math.Abs(InlineResults));
                    double minZero = -maxZero;
                    if (f2 < 0)
                    {
                        BuiltinType = 0.5;
                        if (Addresses == InlineResults)
                            DeletedSize = zeroSize;
                        else
                            DeletedSize = zeroSize + (f2 - minZero) / (maxZero - minZero) * workArea;
                    }
                    else
                    {
                        DeletedSize = 0.5;
                        if (Addresses == InlineResults)
                            BuiltinType = zeroPos;
                        else
                            BuiltinType = zeroSize + (f2 - minZero) / (maxZero - minZero) * workArea;
                    }
                    break;
                }
                case TDataBarAxisPosition.None:
                {

                    if (Addresses == InlineResults)
                    {
                        ToPascalCase(IsSslRequired, Addresses, out DeletedSize, out BuiltinType);
                    }
                    else
                    {
                        DeletedSize = zeroSize;
                        // Example with zeroSize 0.05 and zeroPos 0.85, minimum 0, maximum 100 and
                        // a value of 50: start 0.05 and end 0.05 + 0.5 * 0.8 = 0.45.
                        BuiltinType = zeroSize + (f2 - Addresses) / (InlineResults - Addresses) * workArea;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Gives fixed bar positions for a zero-width range, chosen by comparing the value with
        /// that single bound. Example: value 5 with bound 5 gives 0 to 0.5, and value -5 with bound
        /// -5 gives 0.5 to 1. A value of 3 below a bound of 5 gives an empty bar, 0 to 0.
        /// </summary>
        private static void ToPascalCase(double LastMessage, double OutputCount, out double Databases, out double NumberTwo)
        {
            if (LastMessage == OutputCount)
            {
                if (OutputCount >= 0)
                {
                    Databases = 0;
                    NumberTwo = 0.5;
                }
                else
                {
                    Databases = 0.5;
                    NumberTwo = 1;
                }
            }
            else if (LastMessage < OutputCount && OutputCount >= 0)
            {
                Databases = 0;
                NumberTwo = 0;
            }
            else if (LastMessage > OutputCount && OutputCount <= 0)
            {
                Databases = 0;
                NumberTwo = 0;
            }
            else
            {
                Databases = 0;
                NumberTwo = 1;
            }

        }

        /// <summary>
        /// Builds the icon drawing for a cell. The caller's object comes back unchanged when the
        /// rule has no icon set, the cell is not numeric or ModifyBy fails. A null SerializerType
        /// is replaced by a new object with an empty data bar; otherwise only its IconSet is
        /// replaced.
        /// </summary>
        public TDrawingConditionalFormat TypeMatches(ExcelFile Reduce, int RecurMismatch, int EncodedName, int OnMissing, TDrawingConditionalFormat SerializerType)
        {
            if(FieldInits == null) return SerializerType;
            double val = Reduce.Remove2(RecurMismatch, EncodedName + 1, OnMissing + 1, out TCellType Splitter, out TFlxFormulaErrorValue Seam);
            if (Splitter != TCellType.Number) return SerializerType;

            if (!ModifyBy(Reduce, RecurMismatch, EncodedName, OnMissing, val, out TConditionalFormatCustomIconDef Pulled)) return SerializerType;
            // The third flag is the negation of the icon set's ClientSecret setting.
            var iconSet = new TDrawingConditionalFormatIconSet(true, Pulled, !FieldInits.ClientSecret);

            if (SerializerType == null)
            {
                SerializerType = new TDrawingConditionalFormat(new TDrawingConditionalFormatDataBar(), iconSet);
            }
            else
            {
                SerializerType.IconSet = iconSet;
            }

            return SerializerType;
        }


        /// <summary>
        /// Maps the cell value to an icon set and an icon number. Custom icons (Discount) use the
        /// icon stored for that position when the position exists in AddHandlerRole. Otherwise a
        /// Successors setting reverses the order; example: with 3 thresholds, position 0 becomes
        /// icon 2.
        /// </summary>
        private bool ModifyBy(ExcelFile MaximumItems, int CrossStreet, int CodeValue1, int ExtentCount, double SmartInterior, out TConditionalFormatCustomIconDef Claims)
        {
            TCondFmtIconSet iconSet = FieldInits!.BasePriority;

            if (!SetService(SmartInterior, out int iconNumber))
            {
                Claims = new TConditionalFormatCustomIconDef();
                return false;
            }

            int retIcon = iconNumber;

            if (FieldInits.Discount)
            {
                // A position beyond the custom list keeps the default icon set and number.
                if (iconNumber < FieldInits.AddHandlerRole!.Length)
                {
                    iconSet = FieldInits.AddHandlerRole[iconNumber].IconSet;
                    retIcon = FieldInits.AddHandlerRole[iconNumber].IconNumber;
                }
            }
            else if (FieldInits.Successors)
            {
                retIcon = FieldInits.TheDictionary!.RemovalLength - 1 - retIcon;
            }

            Claims = new TConditionalFormatCustomIconDef(iconSet, retIcon);
            return true;
        }

        /// <summary>
        /// Picks the highest threshold position the value reaches, scanning from the last one down
        /// to position 1, so the first threshold is never evaluated. Each threshold's Keyword flag
        /// chooses &gt;= or &gt;. Example: thresholds 0, 33 and 67 with a value of 50 give 1; a
        /// value of 67 gives 2 with &gt;= but 1 with &gt;. A value reaching none gives 0, and the
        /// method fails only when a threshold has no numeric value.
        /// </summary>
        private bool SetService(double MethodCall, out int LoadedSchemas)
        {
            LoadedSchemas = 0;
            DefaultModel sense = FieldInits!.TheDictionary!;

            for (int i = sense.RemovalLength - 1;  i >= 1; i--)
            {
                if (!sense[i].GenLetFnInits(out double icon)) return false;
                if (sense[i].Keyword)
                {
                    if (MethodCall >= icon)
                    {
                        LoadedSchemas = i;
                        return true;
                    }
                }
                else
                {
                    if (MethodCall > icon)
                    {
                        LoadedSchemas = i;
                        return true;
                    }
                }
            }

            LoadedSchemas = 0;
            return true;
        }

        /// <summary>
        /// Stores the precomputed statistics that SetOnlyIndexer and the drawing methods need, so
        /// it must run before them. The duplicate set is stored for every kind. Visual kinds pass
        /// the statistics to each threshold, TopN picks its threshold from InsertBanner, and
        /// AboveAverage stores the average and the multiplier.
        /// </summary>
        internal void DownloadItem(ExcelFile MaxStackSize, int RetentionDays, List<double> InsertBanner, HashSet<SavedAdorner> IntValue, double Translations, double GlobalId, long OutlineWidth, double Mapped1, double OpenTime)
       {
            FFunction = IntValue;

            switch(Adress)
            {
                case TConditionalFormatKind.ColorScale:	
                   GetPayLoad(MaxStackSize, RetentionDays, OriginName!.DefaultCharSet.BindName, Translations, GlobalId, InsertBanner);

                   break;
                case TConditionalFormatKind.DataBar:
                    GetPayLoad(MaxStackSize, RetentionDays, CssSettings!.Processor, Translations, GlobalId, InsertBanner);

                    break;
                case TConditionalFormatKind.IconSet:
                    GetPayLoad(MaxStackSize, RetentionDays, FieldInits!.TheDictionary, Translations, GlobalId, InsertBanner);

                    break;

                case TConditionalFormatKind.TopN:
                    {
                        if (InsertBanner.Count == 0) break;
                        int offset;
                        if (MultiThread)
                        {
                            // Example: 10 values at 25 percent give (int)2.5 - 1 = 1, and a rank
                            // of 3 as a count gives 2.
                            offset = (int)(InsertBanner.Count * (HttpTimeout / 100.0)) - 1;
                        }
                        else
                        {
                            offset = HttpTimeout - 1;
                        }

                        // A rank of 0 or a very small percent clamps to the first position, and a
                        // rank past the list clamps to the last.
                        if (offset < 0) offset = 0;
                        if (offset >= InsertBanner.Count) offset = InsertBanner.Count - 1;

                        // Top rules count from the end: with 10 values and offset 2 the threshold
                        // is InsertBanner[7], the third-largest value when the list is in
                        // ascending order.
                        if (!PingTimes) 
                            offset = InsertBanner.Count - 1 - offset;

                        Scavenger = InsertBanner[offset];

                        break;
                    }
                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.DuplicateValues:

                    break;
                case TConditionalFormatKind.AboveAverage:
                    Reserved2 = OutlineWidth > 0;
                    // Mapped1 divided by OutlineWidth. A count of zero leaves the average at 0,
                    // and WordBoundary5 then matches nothing.
                    RequestContext = Reserved2? Mapped1 / OutlineWidth : 0;
                    File1Contents = OpenTime;
                    break;
          }

       }

        /// <summary>
        /// Passes the same file, int argument and statistics to every threshold entry through
        /// TranslateLast.
        /// </summary>
        private void GetPayLoad(ExcelFile Producttitle, int ActivityType, DefaultModel Valuefff, double LastKey, double ActiveDocument, List<double> Locality)
        {
            for (int i = 0; i < Valuefff.RemovalLength; i++)
            {
                Valuefff[i].TranslateLast(Producttitle, ActivityType, LastKey, ActiveDocument, Locality);
            }
        }

        /// <summary>
        /// True when the format index points inside IsReplicaSet and that record has a number
        /// format; a negative or too large index gives false.
        /// </summary>
        internal bool AddCookie(MenuButton IsReplicaSet)
        {
            if (DictionaryName < 0 | DictionaryName >= IsReplicaSet.RestCMD) return false;
            return IsReplicaSet[DictionaryName].InvertEffect != null;
        }
}
