/*
 * Supports formula evaluation and report generation with three groups of helpers. The first group
 * clamps, validates and narrows row and column indexes to the limits of the xls format, and maps a
 * few sentinel maximums to FlxConsts limits when VirtualSize is off. The add-in group parses a
 * day-count basis argument, models 30/360 dates, and implements IUserDefinedFunctionAggregator
 * classes that take values one at a time through Process and expose the accumulated result through
 * a property. The report group builds a tree of range nodes, each linked to a parent and a child
 * list. These nodes push offsets, state changes and disposal up or down the tree, and are ordered
 * by their cell ranges.
 */
namespace FlexCel.XlsAdapter
{
	#region Using Directives
	using System;
	using System.Collections;
	using System.Xml;
	using FlexCel.Core;

	#endregion Using Directives
	/// <summary>
	/// Checks and converts row and column indexes for the xls file format.
	/// </summary>
	internal static class OcticonImage
	{
		#region Helper Methods
        /// <summary>
        /// Passes any row other than 65535 through unchanged; 65535 becomes FlxConsts.Max_Rows, but
        /// only when VirtualSize is off.
        /// </summary>
        internal static int Activated(int ZipCode)
        {
            if (ZipCode == 65535 && !FlxConsts.VirtualSize) return FlxConsts.Max_Rows;
            return ZipCode;
        }

        /// <summary>
        /// Works like Activated for columns: 255 becomes FlxConsts.Max_Columns when VirtualSize is
        /// off, and every other value is returned as given.
        /// </summary>
        internal static int SkipShouldSkip(int OptionKeyword)
        {
            if (OptionKeyword == 255 && !FlxConsts.VirtualSize) return FlxConsts.Max_Columns;
            return OptionKeyword;

        }

        /// <summary>
        /// Clamps IsSized into 0..4000 and zeroes VerifyText whenever a clamp happens. Example:
        /// IsSized 4100 and VerifyText 7 become 4000 and 0, while IsSized 250 leaves both
        /// untouched. After the first branch IsSized is 0, so the second branch cannot also fire.
        /// </summary>
        internal static void CreateContract(ref int IsSized, ref int VerifyText)
        {
            if (IsSized < 0)
            {
                IsSized = 0;
                VerifyText = 0;
            }
            if (IsSized > 4000)
            {
                IsSized = 4000;
                VerifyText = 0;
            }
        }
		#endregion

        /// <summary>
        /// Accepts row indexes 0..65535 only. The error receives OldPlan + 1 as the one-based row
        /// count beside the 65536 limit, so row index 70000 is reported as 70001.
        /// </summary>
        internal static void EnsureCapacity(int OldPlan)
        {
            if (OldPlan < 0 || OldPlan > 65535)
            {
                XlsMessages.ThrowException(XlsErr.ErrTooManyRows, OldPlan + 1, 65536);
            }
        }

        /// <summary>
        /// Column counterpart of EnsureCapacity: accepts 0..255 and reports the one-based column
        /// against the 256 limit.
        /// </summary>
        internal static void GetFloatValue(int Int64Property)
        {
            if (Int64Property < 0 || Int64Property > 255)
            {
                XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, Int64Property + 1, 256);
            }
        }

        /// <summary>
        /// Accepts 0..4050 inclusive; anything outside that range is reported as ErrTooManyXFDefs,
        /// which carries no numeric arguments.
        /// </summary>
        internal static void OptionalQuery(int CssResponse)
        {
            if (CssResponse < 0 || CssResponse > 4050)
            {
                XlsMessages.ThrowException(XlsErr.ErrTooManyXFDefs);
            }
        }

        /// <summary>
        /// Maps 1048575 to 65535 when VirtualSize is off, before the range check. Any other value
        /// must already fit 0..65535. Example: 1048575 becomes 65535, while 70000 goes to
        /// EnsureCapacity.
        /// </summary>
        internal static int VisitNew(int AsNullableGuid)
        {
            if (AsNullableGuid == 1048575 && !FlxConsts.VirtualSize) return 65535;
            EnsureCapacity(AsNullableGuid);
            return AsNullableGuid;
        }

        /// <summary>
        /// Same pattern for columns: 16383 becomes 255 when VirtualSize is off, and any other value
        /// must fit 0..255.
        /// </summary>
        internal static int Ruleset(int OrderType)
        {
            if (OrderType == 16383 && !FlxConsts.VirtualSize) return 255;
            GetFloatValue(OrderType);
            return OrderType;
        }

        /// <summary>
        /// Accepts -32768..32766 and returns the low 16 bits as an unsigned value. In an unchecked
        /// context negatives wrap, so -1 becomes 65535 and 100 stays 100.
        /// </summary>
        internal static int WriteHtml(int ComboBox)
        {
            if (ComboBox >= (int)short.MaxValue || ComboBox < short.MinValue) XlsMessages.ThrowException(XlsErr.ErrTooManyRows, ComboBox, 65536);
            return (ushort)ComboBox;
        }

        /// <summary>
        /// Accepts -128..126 and returns the low 8 bits as an unsigned value, so -1 becomes 255 and
        /// 10 stays 10.
        /// </summary>
        internal static int FromExpression(int Values5)
        {
            if (Values5 >= (int)sbyte.MaxValue || Values5 < sbyte.MinValue) XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, Values5, 256);
            return (byte)Values5;
        }
	}
}

namespace FlexCel.AddinFunctions
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using FlexCel.Core;
    #endregion Using Directives

    internal static class BehaviorSearch
    {
        /// <summary>
        /// Reads the optional basis argument at index Dependency. A missing argument leaves d at 0,
        /// which selects basis 0. A present argument is floored and must lie in 0..4, so 2.7
        /// selects basis 2 and 5 yields ErrNum. A null return means success; otherwise the returned
        /// error value goes back to the caller. The out value is preset because the language
        /// requires it on every early return.
        /// </summary>
        internal static object DoPurge(ExcelFile SelectedItem, object[] ShowAsPopup, int Dependency, out TDayCountBasis KeyRemapMode)
        {
            KeyRemapMode = TDayCountBasis.UsPsa30_360;
            double d = 0;
            if (ShowAsPopup.Length > Dependency)
            {
                TFlxFormulaErrorValue err;
                if (!TUserDefinedFunction.TryGetDouble(SelectedItem, ShowAsPopup[Dependency], out d, out err)) return err;
                d = Math.Floor(d);
            }

            if (d < 0 || d > 4) return TFlxFormulaErrorValue.ErrNum;

            KeyRemapMode = (TDayCountBasis)(int)d;
            return null;
        }

    }

    /// <summary>
    /// Holds a year, month and day as plain integers so that 30/360 arithmetic can work on dates
    /// without DateTime normalisation.
    /// </summary>
    internal struct ProfilingLevel
    {
        internal int ViewCache;
        internal int Sealed;
        internal int FindArticles;

        internal ProfilingLevel(int MatcherNames, int StringValue, int Padding)
        {
            ViewCache = MatcherNames;
            Sealed = StringValue;
            FindArticles = Padding;
       }
        internal ProfilingLevel(DateTime IsPublished)
        {
            ViewCache = IsPublished.Year;
            Sealed = IsPublished.Month;
            FindArticles = IsPublished.Day;
        }

        /// <summary>
        /// The DateTime constructor rejects field combinations that are not real dates, such as day
        /// 31 in a 30-day month, so converting a value whose fields were changed by hand can fail.
        /// </summary>
        public static implicit operator DateTime(ProfilingLevel PointerAddress)
        {
            return new DateTime(PointerAddress.ViewCache, PointerAddress.Sealed, PointerAddress.FindArticles);
        }

        public static implicit operator ProfilingLevel(DateTime IsPublished)
        {
            return new ProfilingLevel(IsPublished.Year, IsPublished.Month, IsPublished.Day);
        }

        /// <summary>
        /// Gives the day difference on a 360-day year with 30-day months and applies no
        /// end-of-month adjustment. Example: (2021,3,31) minus (2021,1,15) is 0*360 + 2*30 + 16 =
        /// 76.
        /// </summary>
        public double GetTileBounds(ProfilingLevel UriToNameData)
        {
            return (ViewCache - UriToNameData.ViewCache) * 360 + (Sealed - UriToNameData.Sealed) * 30 + (FindArticles - UriToNameData.FindArticles);
        }

    }


    #region Base Classes

    /// <summary>
    /// Base for aggregators that fold integer parts of the values pairwise through IsNullableInt.
    /// The first accepted value seeds the running result, and each later one is combined with it.
    /// </summary>
    internal abstract class Point2D: IUserDefinedFunctionAggregator
    {
        /// <summary>
        /// Running combined result; it has meaning only once FileSystemRaw is true.
        /// </summary>
        private double SecurePrompt = 0;
        private bool FileSystemRaw = false;
        /// <summary>
        /// Sticky error flag: after one bad value, every later value is ignored and the result
        /// becomes ErrNum.
        /// </summary>
        private bool YDisplayOffset = false;

        /// <summary>
        /// Returns true for every input, so bad values never stop the caller; they only mark the
        /// result as an error.
        /// </summary>
        public bool Process(double Department, out TFlxFormulaErrorValue RealInput)
        {
            RealInput = TFlxFormulaErrorValue.ErrNA;
            if (Department < 0) YDisplayOffset = true;

            // Above 2^53 a double can no longer represent every integer, so floored values past
            // that point could not be combined exactly.
            if (Department < 0 || Department > Math.Pow(2, 53) )
            {
                YDisplayOffset = true;
            }

            if (YDisplayOffset) return true;

            // With no earlier value there is nothing to combine, so the first value is stored
            // directly. Combining with the 0 default would make the result depend on how
            // IsNullableInt treats zero.
            if (FileSystemRaw)
            {
                SecurePrompt = IsNullableInt(SecurePrompt, Math.Floor(Department));
            }
            else
            {
                SecurePrompt = Math.Floor(Department);
                FileSystemRaw = true;
            }

            return true;
        }

        /// <summary>
        /// Yields ErrNum when any value was out of range or no value was ever processed; otherwise
        /// it yields the folded number.
        /// </summary>
        public object DateTimeUtc
        {
            get
            {
                if (YDisplayOffset || !FileSystemRaw) return TFlxFormulaErrorValue.ErrNum;
                return SecurePrompt;
            }
        }

        /// <summary>
        /// Combines the running result with the next floored value; subclasses define the
        /// operation.
        /// </summary>
        protected abstract double IsNullableInt(double ImExplicit, double WaitingForLock);
    }

    #endregion

    internal class SymbolProvider: Point2D
    {
        protected override double IsNullableInt(double WhitelistHosts, double PrefixText)
        {
            return ReadIA64Image(WhitelistHosts, PrefixText);
        }

	    /// <summary>
	    /// Euclid's algorithm using remainders, so it stops once either operand reaches zero.
	    /// Example: (12, 18) gives 18 % 12 = 6, then 12 % 6 = 0, and returns 6. (0, 0) returns 0,
	    /// and (0, 5) returns 5.
	    /// </summary>
	    internal static double ReadIA64Image(double DateRangeType, double SubValue)
	    {
		    while (DateRangeType != 0 && SubValue != 0)
		    {
			    if (DateRangeType > SubValue) DateRangeType %= SubValue; else SubValue %= DateRangeType;
		    }
		    if (DateRangeType == 0) return SubValue;
		    return DateRangeType;
	    }

    }

    /// <summary>
    /// Folds values by least common multiple, built on the GCD from SymbolProvider.
    /// </summary>
    internal class SignInStrings: Point2D
    {
        protected override double IsNullableInt(double NotIgnored, double Placement)
        {
            double d = SymbolProvider.ReadIA64Image(NotIgnored, Placement);
            // A zero GCD happens only when both inputs are zero, and returning 0 avoids dividing
            // by it. When one input is zero the product is already 0. Example: 4 and 6 give 24 / 2
            // = 12.
            if (d == 0) return 0;
            return NotIgnored * Placement / d;
        }
    }

    /// <summary>
    /// Accumulates the sum of the integer parts and the product of ManualEncoding.PEDump of each
    /// value, then returns PEDump of the sum divided by that product.
    /// </summary>
    internal class CFlagSym : IUserDefinedFunctionAggregator
    {
        private double CatchSym = 0;
        private double ModeKindImpl = 1;
        private bool ErrorShown = false;

        /// <summary>
        /// Every value must lie in 0..170; one outside value flags the whole aggregate as ErrNum.
        /// The check runs before the cast to int, so huge inputs never reach PEDump.
        /// </summary>
        public bool Process(double Fullscreen, out TFlxFormulaErrorValue ResponseText)
        {
            ResponseText = TFlxFormulaErrorValue.ErrNA;
            if (Fullscreen < 0 || Fullscreen > 170) ErrorShown = true;
            if (ErrorShown) return true;

            double d = ManualEncoding.PEDump((int)Fullscreen);

            CatchSym += Math.Floor(Fullscreen);
            ModeKindImpl *= d;

            return true;
        }

        /// <summary>
        /// Errors are checked in order: first a flagged input, then a zero product (to avoid
        /// division by zero), then a sum above 170. Example: after values 2 and 3 the sum is 5 and
        /// the result is PEDump(5) / (PEDump(2) * PEDump(3)).
        /// </summary>
        public object OldReference
        {
            get
            {
                if (ErrorShown) return TFlxFormulaErrorValue.ErrNum;
                if (ModeKindImpl == 0) return TFlxFormulaErrorValue.ErrDiv0;
                if (CatchSym > 170) return TFlxFormulaErrorValue.ErrNum; //Reaches overflow when we get to 171!!
                return ManualEncoding.PEDump((int)CatchSym) / ModeKindImpl;
            }
        }
    }

    /// <summary>
    /// Sorts the dates fed to it into three groups relative to a start and end bound: dates outside
    /// the bounds, dates inside whose weekday is flagged in the mask, and distinct in-range dates
    /// that are not flagged.
    /// </summary>
    internal class Immortal: IUserDefinedFunctionAggregator
    {
        [Borrower]
        private readonly ExcelFile FirstChance;
        /// <summary>
        /// Distinct in-range dates whose weekday is not flagged; IsTryCast reports how many there
        /// are.
        /// </summary>
        private readonly Dictionary<DateTime, DateTime> GripSize = new Dictionary<DateTime, DateTime>();
        private readonly DateTime Tests;
        private readonly DateTime WorkerThreads;
        /// <summary>
        /// Dates that fell outside the bounds; they are keyed so that DatabaseExists can look them
        /// up.
        /// </summary>
        private readonly Dictionary<DateTime, DateTime> Targets = new Dictionary<DateTime, DateTime>();
        /// <summary>
        /// Weekday mask indexed by DayOfWeek (Sunday = 0 to Saturday = 6), so it needs at least
        /// seven entries.
        /// </summary>
        internal bool[] EmailRow;

        /// <summary>
        /// Orders the two dates so that Tests is never after WorkerThreads, whichever order the
        /// caller passes them in.
        /// </summary>
        public Immortal(ExcelFile EffectiveName, DateTime SensorId, DateTime KeyString, bool[] EscChar)
        {
            FirstChance = EffectiveName;
            if (SensorId <= KeyString)
            {
                Tests = SensorId;
                WorkerThreads = KeyString;
            }
            else
            {
                Tests = KeyString;
                WorkerThreads = SensorId;
            }
            EmailRow = EscChar;
        }

        /// <summary>
        /// Each value is a date serial under the workbook's 1900 or 1904 date system, and its
        /// fraction is dropped by the floor. A negative serial or one that cannot be converted
        /// returns false with ErrNum, unlike the other aggregators.
        /// </summary>
        public bool Process(double SecondsRunning, out TFlxFormulaErrorValue ActiveText)
        {
            ActiveText = TFlxFormulaErrorValue.ErrNA;
            if (SecondsRunning < 0 || !FlxDateTime.TryFromOADate(Math.Floor(SecondsRunning), FirstChance.OptionsDates1904, out var str))
            {
                ActiveText = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            // The indexer is used here because the same out-of-range date may arrive more than
            // once, and assigning again is harmless.
            if (str < Tests || str > WorkerThreads)
            {
                Targets[str] = str;
                return true;
            }

            // Checking first matters: Dictionary.Add would throw on a date that is already
            // present, and flagged weekdays must not be counted at all.
            if (LoadLayouts(str)) return true;

            GripSize.Add(str, str);
            return true;
        }

        /// <summary>
        /// True when the date's weekday is flagged or the date was already counted as an in-range
        /// date.
        /// </summary>
        public bool LoadLayouts(DateTime WasSuccessful)
        {
            return CheckIt(WasSuccessful) || GripSize.ContainsKey(WasSuccessful);
        }

        public bool CheckIt(DateTime Touched)
        {
            return EmailRow[(int)Touched.DayOfWeek];
        }

        public bool DatabaseExists(DateTime QueryOperators)
        {
            return Targets.ContainsKey(QueryOperators);
        }

        /// <summary>
        /// Number of distinct in-range, unflagged dates processed so far.
        /// </summary>
        public int IsTryCast
        {
            get { return GripSize.Count; }
        }
    }
    /// <summary>
    /// Sums a power series: the k-th processed value (counting from 0) is multiplied by
    /// VisualColumn raised to BadGateway + k * Login. Example: base 2, start 1, step 2 and
    /// coefficients 3 and 5 give 3*2 + 5*8 = 46.
    /// </summary>
    internal class FooBarView: IUserDefinedFunctionAggregator
    {
        private readonly double  VisualColumn;
        private readonly double  BadGateway;
        private readonly double  Login;
        private double  TypeOf = 0;
        private double  BrokenBrowsers = 0;

        public FooBarView(double TryEnd, double SetupState, double BaseDirectory)        {
            VisualColumn = TryEnd;
            BadGateway = SetupState;
            Login = BaseDirectory;
        }

        /// <summary>
        /// The exponent depends on how many values came before, so values must arrive in series
        /// order.
        /// </summary>
        public bool Process(double ShowTitleBar, out TFlxFormulaErrorValue SendQueueSize)
        {
            SendQueueSize = TFlxFormulaErrorValue.ErrNA;

            double d = ShowTitleBar * Math.Pow(VisualColumn, BadGateway + BrokenBrowsers * Login);
            // A NaN term, for example from a negative base with a fractional exponent, is counted
            // as 0, but the term still advances the exponent index.
            if (double.IsNaN(d)) d = 0;
            TypeOf += d;
            BrokenBrowsers++;

            return true;
        }

        /// <summary>
        /// Yields ErrNA until at least one coefficient has been processed.
        /// </summary>
        public object NextInChain
        {
            get
            {
                if (BrokenBrowsers == 0) return TFlxFormulaErrorValue.ErrNA;
                return TypeOf;
            }
        }
    }

    /// <summary>
    /// Collects every processed value unchanged and in arrival order, for callers that need the
    /// full list rather than a running result.
    /// </summary>
    internal class InstanceCache: IUserDefinedFunctionAggregator
    {
        private readonly List<double> CancelOrder;

        public InstanceCache()
        {
            CancelOrder = new List<double>();
        }

        /// <summary>
        /// Every value is accepted and the call returns true; the reported error code is a fixed
        /// cast value.
        /// </summary>
        public bool Process(double MethodInfos, out TFlxFormulaErrorValue ActiveRoute)
        {
            ActiveRoute = (TFlxFormulaErrorValue)255;
            CancelOrder.Add(MethodInfos);
            return true;
        }

        /// <summary>
        /// List.ToArray returns a new array, so changing the result does not alter the collected
        /// list.
        /// </summary>
        internal double []IsCLSCompliant()
        {
            return CancelOrder.ToArray();
        }
    }
}
namespace FlexCel.Report
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using FlexCel.Core;
	#endregion Using Directives

    /// <summary>
    /// Set of report range nodes. Each node adds itself here on construction and is removed when
    /// disposed through UseHostBuilder.
    /// </summary>
    internal class HueFunction: HashSet<CorpubPublish>
    {
        /// <summary>
        /// Returns null when there is no report, so callers must handle a missing set.
        /// </summary>
        internal static HueFunction TestQueryNotIn(FlexCelReport SelectKeyword)
        {
            if (SelectKeyword == null) return null;
            return SelectKeyword.PlusAssign;
        }
    }

    /// <summary>
    /// Node in a tree of report ranges, with a parent link, a second node link and a list of child
    /// nodes. It keeps an outer range that may be widened to whole rows or columns and an inner
    /// range with the bounds as given. Offsets accumulate in counters and per-node LambdaBase
    /// objects, while the Descriptor carries the node's state.
    /// </summary>
    internal class CorpubPublish: IComparable, XrdElement
    {
        [WeakRef]
        private CorpubPublish ContextEntries;
        private TailWriter ShowHelpDescr;
        internal int OpacitySlider = 0;
        [WeakRef]
        private CorpubPublish ThreadName;
        private readonly TXlsCellRange OneNote;
        private readonly TXlsCellRange Percentage;
        private string NormalSched;
        private string ParamTypes;
        private readonly bool TfEofPosition;
        private CommonSteps Evidence;
        private SettingsEvents TaskId;
        internal FooEvent GradientInput;
        internal SqlQueryPager Proxy;
        internal bool ProductFormula;
        internal int StreamId = 0;
        internal int SearchForNode = 0;
        internal int AsymmetricKey = 0;
        internal int ColorRange = 0;
        internal int AutoSelect = 0;
        internal LambdaBase PersonName;
        internal LambdaBase LastValueSent;
        internal bool Values;
        internal int ParentItem=0;
        internal bool TotalBytes;
        [WeakRef]
        internal CorpubPublish StateDisplay;
        internal bool GetHttpContext;
        internal int HasBeenSet;
        internal Update[] CodeRead;

        /// <summary>
        /// Evidence must be assigned before the widening checks below, because ReplayFrom reads it.
        /// </summary>
        internal CorpubPublish(HueFunction IsNLogPresent, SettingsEvents OptionalInt, CorpubPublish LineContent, CorpubPublish IndentXml, TXlsCellRange BTreeLocations, string ShowToDoList, CommonSteps FAILED, bool IsDefinition, string AlphaBlending, bool IsNestedPublic)
        {
            if (IsNLogPresent != null) IsNLogPresent.Add(this);
            TaskId = OptionalInt;
            ContextEntries = LineContent;
            ThreadName = IndentXml;
            ShowHelpDescr = new TailWriter();
            Evidence = FAILED;
            NormalSched = ShowToDoList;
            ParamTypes = AlphaBlending;
            TfEofPosition = IsDefinition;

            // OneNote and Percentage each hold their own Clone result, and only OneNote is widened
            // below, so Logging keeps the original bounds.
            if (BTreeLocations is not null)
            {
                OneNote = (TXlsCellRange)BTreeLocations.Clone();
                Percentage = (TXlsCellRange)BTreeLocations.Clone();
                // For the two kinds Segments and ChildNodes on a nested node, the outer range
                // spans rows 1 to Max_Rows + 1 and keeps its columns. The next check does the same
                // for columns with HotelTypeName and TaskFactory.
                if (IsNestedPublic && (ReplayFrom == CommonSteps.Segments || ReplayFrom == CommonSteps.ChildNodes))
                {
                    OneNote.Top = 1;
                    OneNote.Bottom = FlxConsts.Max_Rows + 1;
                }

                if (IsNestedPublic && (ReplayFrom == CommonSteps.HotelTypeName || ReplayFrom == CommonSteps.TaskFactory))
                {
                    OneNote.Left = 1;
                    OneNote.Right = FlxConsts.Max_Columns + 1;
                }
            }
            else
            {
                Percentage = null;
                OneNote = null;
            }
        }


        /// <summary>
        /// Convenience form that uses the same node for both the parent link and the second link.
        /// </summary>
        internal CorpubPublish(HueFunction CommandTimeout, SettingsEvents IsToken, CorpubPublish CurrentPolicy, TXlsCellRange Trigger, string Collection, CommonSteps BodyExpression, bool CallbackPath, string PictureUrl, bool SelectedItem)
            :this(CommandTimeout, IsToken, CurrentPolicy, CurrentPolicy, Trigger,Collection, BodyExpression, CallbackPath, PictureUrl, SelectedItem)
        {
        }


        internal SettingsEvents Descriptor
        {
            get
            {
                return TaskId;
            }
            set
            {
                TaskId = value;
            }
        }

        /// <summary>
        /// Returns 1 when there is no Descriptor, so nodes without one behave as a single pass.
        /// </summary>
        internal int AddAnnotations
        {
            get
            {
                if (Descriptor == null) return 1;
                return Descriptor.IsAggregate;
            }
        }

        /// <summary>
        /// Subtracts ParentItem from AddAnnotations but never goes below 1. Example: 5 - 2 = 3,
        /// while 1 - 3 gives 1.
        /// </summary>
        internal int RootElement
        {
            get
            {
                int Deep = AddAnnotations - ParentItem;
                if (Deep < 1) Deep = 1;
                return Deep;            
            }
        }

        /// <summary>
        /// Looks for a node whose Containers string equals the descriptor's PixelGrid key. Null
        /// entries are skipped, and when several nodes match, the last one's result is the one that
        /// stays in HttpEnvelope.
        /// </summary>
        internal void TestJournal(CorpubPublish[] CurrentManager)
        {
            if (Descriptor == null || Descriptor.PixelGrid == null) return;
            NancyHost vacBookLookup = Descriptor.PixelGrid;

            for (int i = 0; i < CurrentManager.Length; i++)
            {
                if (CurrentManager[i] != null && vacBookLookup.StreamNotFound == CurrentManager[i].Containers)
                {
                    vacBookLookup.HttpEnvelope = LeafReal128.IsEnum(CurrentManager[i].Descriptor.TestReverse(), vacBookLookup.ORDERBY);
                }
            }
        }

        /// <summary>
        /// The LambdaBase is created only on the first call, from the outer range's left column
        /// plus Javascript, so later offsets do not change its base.
        /// </summary>
        internal void FormatText(int BaseUrl, int MarkerColor, int ServerTimeout, int Javascript)
        {
            if (PersonName == null) PersonName = new LambdaBase(GlobalReadLock.Left + Javascript);
            PersonName.OnCopy(MarkerColor, ServerTimeout, BaseUrl);
        }

        /// <summary>
        /// Adds to this node's own counter but passes the offsets to the parent's FormatText, so
        /// the parent's PersonName records shifts caused by its children.
        /// </summary>
        internal void FindLoadInNext(int Rulers, int WriteSymbols, int ExprClassName, int RedoStack)
        {
            StreamId += Rulers;
            if (CodeColumn != null) CodeColumn.FormatText(Rulers, WriteSymbols, ExprClassName, RedoStack);
        }

        /// <summary>
        /// Row counterpart of FormatText, based on the outer range's top row.
        /// </summary>
        internal void BindTake(int AuthorSummary, int InlineElement, int IsReadonly, int JumpOrigins)
        {
            if (LastValueSent == null) LastValueSent = new LambdaBase(GlobalReadLock.Top + JumpOrigins);
            LastValueSent.OnCopy(InlineElement, IsReadonly, AuthorSummary);
        }

        /// <summary>
        /// Row counterpart of FindLoadInNext: updates SearchForNode and passes the offsets to the
        /// parent's BindTake.
        /// </summary>
        internal void CacheMidpoints(int StockCount, int ContextInfo, int HasLoadError, int TestMode)
        {
            SearchForNode += StockCount;
            if (CodeColumn != null) CodeColumn.BindTake(StockCount, ContextInfo, HasLoadError, TestMode);
        }

        /// <summary>
        /// Updates this node's descriptor and then walks the whole subtree. NoResult stops at this
        /// node. TheArguments is turned into MainWindow for the children, so descendants never
        /// receive TheArguments. Each child's descriptor gets CompareTypeTo before the child
        /// recurses.
        /// </summary>
        internal void RunInThread(ErrorDialog ReadState)
        {
            if (Descriptor != null) Descriptor.ToColor();
            if (ReadState == ErrorDialog.NoResult) return;

            ErrorDialog NextSate = ReadState;

            if (ReadState == ErrorDialog.TheArguments) NextSate = ErrorDialog.MainWindow;

            for (int i = 0; i < CacheHits.PromptText; i++)
			{
                CorpubPublish c = CacheHits[i];
                if (c.Descriptor != null) c.Descriptor.CompareTypeTo();
                CacheHits[i].RunInThread(NextSate);
            }
        }        
        
        /// <summary>
        /// Same walk as RunInThread, except that this node calls ToReading and does nothing at all
        /// without a Descriptor; the children still recurse through RunInThread.
        /// </summary>
        internal void ComputeDt(ErrorDialog AuthorizeLabel)
        {
            if (Descriptor == null) return;
            Descriptor.ToReading();
            if (AuthorizeLabel == ErrorDialog.NoResult) return;
            ErrorDialog NextSate = AuthorizeLabel;
            if (AuthorizeLabel == ErrorDialog.TheArguments) NextSate = ErrorDialog.MainWindow;

            for (int i = 0; i < CacheHits.PromptText; i++)
            {
                CorpubPublish c = CacheHits[i];
                if (c.Descriptor != null) c.Descriptor.CompareTypeTo();
                CacheHits[i].RunInThread(NextSate);
            }
        }

        /// <summary>
        /// A node without a Descriptor counts as passing.
        /// </summary>
        internal bool IsValidTests()
        {
            if (Descriptor == null) return true;
            return Descriptor.GetMachine();
        }

        /// <summary>
        /// Sets the flag on the whole subtree, visiting children from last to first.
        /// </summary>
        internal void GetColumn(bool LastIntent)
        {
            ProductFormula = LastIntent;

            if (CacheHits != null)
                for (int i = CacheHits.PromptText - 1; i >= 0; i--) 
                    CacheHits[i].GetColumn(LastIntent);
        }

        internal TXlsCellRange GlobalReadLock
        {
            get
            {
                return OneNote;
            }
        }

        internal TXlsCellRange Logging
        {
            get
            {
                return Percentage;
            }
        }

        internal CorpubPublish CodeColumn
        {
            get
            {
                return ContextEntries;
            }
            set
            {
                ContextEntries = value;
            }
        }

        internal CorpubPublish IsRejected
        {
            get
            {
                return ThreadName;
            }
            set
            {
                ThreadName = value;
            }
        }

        internal TailWriter CacheHits
        {
            get
            {
                return ShowHelpDescr;
            }
        }

        internal CommonSteps ReplayFrom
        {
            get
            {
                return Evidence;
            }
            set
            {
                Evidence = value;
            }
        }

        internal bool Superposition
        {
            get
            {
                return TfEofPosition;
            }
        }

        public string Containers
        {
            get
            {
                return ParamTypes;
            }
            set
            {
                ParamTypes = value;
            }
        }

        public string IsProbingOnly
        {
            get
            {
                return NormalSched;
            }
            set
            {
                NormalSched = value;
            }
        }

        /// <summary>
        /// Objects that are not nodes sort before this node. Nodes compare first by outer range and
        /// then by inner range.
        /// </summary>
        public int CompareTo(object Dialect)
        {
            CorpubPublish FApreCB = Dialect as CorpubPublish;
            if (FApreCB == null) return 1;
            TXlsCellRange Range2 = FApreCB.GlobalReadLock;
            int Cmp = TestIncompletePayload(OneNote, Range2);
            if (Cmp != 0) return Cmp;
            TXlsCellRange Range2b = FApreCB.Logging;
            return TestIncompletePayload(Percentage, Range2b);
        }

        /// <summary>
        /// Nulls sort first, and the same reference counts as equal. Left and Top ascend, while
        /// Right and Bottom descend, so for the same top-left corner the larger range comes first.
        /// Example: A1:C5 sorts before A1:B5.
        /// </summary>
        private static int TestIncompletePayload(TXlsCellRange Details, TXlsCellRange LastUsedAt)
        {
            if (ReferenceEquals(Details, LastUsedAt)) return 0;
            if (Details is null) return -1;
            if (LastUsedAt is null) return 1;
            if (Details.Left < LastUsedAt.Left) return -1;
            if (Details.Left > LastUsedAt.Left) return 1;
            if (Details.Top < LastUsedAt.Top) return -1;
            if (Details.Top > LastUsedAt.Top) return 1;

            if (Details.Right > LastUsedAt.Right) return -1;
            if (Details.Right < LastUsedAt.Right) return 1;
            if (Details.Bottom > LastUsedAt.Bottom) return -1;
            if (Details.Bottom < LastUsedAt.Bottom) return 1;

            return 0;
        }

        /// <summary>
        /// These four properties read the outer range, so a node built with a null range throws
        /// NullReferenceException here.
        /// </summary>
        public int MergeLayerDown
        {
            get { return GlobalReadLock.Top; }
        }

        public int FilterChain
        {
            get { return GlobalReadLock.Left; }
        }

        public int PageLocation
        {
            get { return GlobalReadLock.Bottom; }
        }

        public int LoggingRules
        {
            get { return GlobalReadLock.Right; }
        }

        /// <summary>
        /// Works as a reference count: while OpacitySlider is positive each call only decrements
        /// it. At zero the node leaves the set and disposes itself and its children, and the
        /// children go through this same counted path.
        /// </summary>
        public void UseHostBuilder(HueFunction ErrorOutput)
        {
            if (OpacitySlider > 0)
            {
                OpacitySlider--;
            }
            else
            {
                if (ErrorOutput != null && ErrorOutput.Contains(this)) ErrorOutput.Remove(this);
                ParsePath(ErrorOutput, true);
            }

        }

        /// <summary>
        /// Disposes only this node's own resources and leaves its children alone.
        /// </summary>
        public void GetPeopleAsync()
        {
            ParsePath(null, false);
        }

        /// <summary>
        /// Disposes every non-null resource the node owns. When IsMethodOwned is set it also
        /// recurses: with a set, children use the counted UseHostBuilder; without one, they are
        /// disposed outright.
        /// </summary>
        private void ParsePath(HueFunction IsArbiterOnly, bool IsMethodOwned)
        {
            if (TaskId != null) TaskId.Dispose();
            if (CodeRead != null)
                foreach (Update trs in CodeRead)
                {
                    if (trs != null) trs.Dispose();
                }
            if (GradientInput != null) GradientInput.Dispose();
            if (Proxy != null) Proxy.Dispose();

            if (IsMethodOwned)
            {
                for (int i = 0; i < CacheHits.PromptText; i++)
                {
                    CorpubPublish c = CacheHits[i];
                    if (IsArbiterOnly == null) c.GetPeopleAsync();
                    else c.UseHostBuilder(IsArbiterOnly);
                }
            }

            // Tells the runtime that no finalizer needs to run for this node, since disposal has
            // already happened here.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Looks at the children of the parent's StateDisplay node. For each flagged child whose
        /// left column is before OnLabel, it adds (HasBeenSet - 1, at least 0) times that child's
        /// column count. Example: HasBeenSet 3 with 2 columns adds 4, and HasBeenSet 0 adds
        /// nothing.
        /// </summary>
        internal int BatchInsertAPM(int OnLabel)
        {
            if (CodeColumn == null) return 0;
            if (CodeColumn.StateDisplay == null) return 0;
            int ResultColumn = 0;
            TailWriter inodes = CodeColumn.StateDisplay.CacheHits;

            for (int i = 0; i < inodes.PromptText; i++)
            {
                if (inodes[i].GetHttpContext && inodes[i].FilterChain < OnLabel)
                {
                    int d = inodes[i].HasBeenSet;
                    if (d > 0) d--;
                    ResultColumn += d * inodes[i].GlobalReadLock.ColCount;
                }
            }
            return ResultColumn;
        }

        /// <summary>
        /// Same sum as BatchInsertAPM, but taken over this node's own children.
        /// </summary>
        internal int ReadLine(int FooValueBar)
        {
            int ResultColumn = 0;
            for (int i = 0; i < CacheHits.PromptText; i++)
            {
                if (CacheHits[i].GetHttpContext && CacheHits[i].FilterChain < FooValueBar)
                {
                    int d = CacheHits[i].HasBeenSet;
                    if (d > 0) d--;
                    ResultColumn += d * CacheHits[i].GlobalReadLock.ColCount;
                }
            }
            return ResultColumn;
        }

        /// <summary>
        /// Row variant: adds the raw HasBeenSet of flagged children in the StateDisplay's child
        /// list that start above row PrimaryColor. The count is not reduced by one.
        /// </summary>
        internal int GetSlug(int PrimaryColor)
        {
            if (CodeColumn == null) return 0;
            if (CodeColumn.StateDisplay == null) return 0;

            int ResultColumn = 0;
            TailWriter inodes = CodeColumn.StateDisplay.CacheHits;
            for (int i = 0; i < inodes.PromptText; i++)
            {
                if (inodes[i].GetHttpContext && inodes[i].MergeLayerDown < PrimaryColor)
                {
                    ResultColumn += inodes[i].HasBeenSet;
                }
            }
            return ResultColumn;
        }

        /// <summary>
        /// Depth-first search that stops at the first node in this subtree, including this one,
        /// with StateDisplay set.
        /// </summary>
        internal bool RegisterLocal()
        {
            if (StateDisplay != null) return true;
            for (int i = 0; i < CacheHits.PromptText; i++)
            {
                if (CacheHits[i].RegisterLocal()) return true;
            }
            return false;
        }

        /// <summary>
        /// Walks from this node up through every parent and returns false as soon as any descriptor
        /// has FSyncTrue other than 0.
        /// </summary>
        internal bool FormatWith()
        {
            CorpubPublish chi = this;
            while (chi != null)
            {
                if (chi.Descriptor != null && chi.Descriptor.FSyncTrue != 0) return false;
                chi = chi.CodeColumn;
            }

            return true;
        }

        /// <summary>
        /// Walks from this node up through every parent, requiring each descriptor's FSyncTrue to
        /// equal that node's IsAggregate - 1.
        /// </summary>
        internal bool BeginDelete()
        {
            CorpubPublish chi = this;
            while (chi != null)
            {
                if (chi.Descriptor != null && chi.Descriptor.FSyncTrue != chi.AddAnnotations - 1) return false;
                chi = chi.CodeColumn;
            }

            return true;
        }
    }

    /// <summary>
    /// Orders elements by row and then by column, using the top and left of the outer range. Nulls
    /// sort first, and two nulls compare equal.
    /// </summary>
    class SystemHeaders: IComparer<XrdElement>
    {
        public int Compare(XrdElement ParsedFile, XrdElement Restore)
        {
            if (ParsedFile == null)
            {
                if (Restore == null) return 0;
                return -1;
            }

            if (Restore == null) return 1;

            if (ParsedFile.MergeLayerDown != Restore.MergeLayerDown)
            {
                return ParsedFile.MergeLayerDown.CompareTo(Restore.MergeLayerDown);
            }

            return ParsedFile.FilterChain.CompareTo(Restore.FilterChain);
        }
    }
}
