/*
 * Keeps a set of conditional format rules together with the ranges they apply to, and caches the
 * rectangle that encloses all those ranges in BoolPrimitiveN. Each sheet edit (insert, move,
 * delete, copy) is passed to the range collection in WrappedMap and to the rules, and then
 * DelayNRequests recomputes the enclosing rectangle from the ranges. InStates first scans the
 * rules to work out which statistics over the range cells are needed, collects them once from the
 * ExcelFile, and gives the same results to every rule. Alongside are conversions to and from
 * TConditionalFormat, cloning, and small helper types: icon set and color scale data, a range
 * carrying a rule array, and an int-to-int map.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds a list of conditional formatting rules in a specified range in the sheet.
    /// </summary>
    internal class BsonSymbol
    {
        /// <summary>
        /// Passed as the first argument to GoogleConsumer.LeftJoin when MapWithRemap4 builds the
        /// ranges from a TConditionalFormat.
        /// </summary>
        internal const int TheValues = 513;

        private IconBarManager[] FormatConditionList;
        private bool Pivot;
        private GoogleConsumer SqlReader;

        /// <summary>
        /// Stays null unless InStates finds a UniqueValues or DuplicateValues rule; it is then
        /// filled by xls.SetSortOrder and passed to every rule.
        /// </summary>
        internal HashSet<BsonException> JoinSelector;

        /// <summary>
        /// Enclosing rectangle of all ranges: SegmentMatch is the top row, Track the bottom row,
        /// Locked the left column and LeasedValue the right column, as the min/max updates in
        /// DelayNRequests and the overlap tests show.
        /// </summary>
        internal TIndexedRange BoolPrimitiveN;

        /// <summary>
        /// Chains with null bounds and then computes them from the ranges, so ranges must not be
        /// null here.
        /// </summary>
        internal BsonSymbol(bool diagnosing, IconBarManager[] rules, GoogleConsumer ranges)
            : this(diagnosing, rules, ranges, null)
        {
            DelayNRequests();
        }

        /// <summary>
        /// Creates a new BsonSymbol with the specified rules and range.
        /// </summary>
        public BsonSymbol(bool diagnosing, IconBarManager[] rules, GoogleConsumer ranges , TIndexedRange enclosingRange)
        {
            Pivot = diagnosing;
            FormatConditionList = rules;
            SqlReader = ranges;
            BoolPrimitiveN = enclosingRange;
        }

        /// <summary>
        /// Array of rules that are present in the range.
        /// </summary>
        public IconBarManager[] TryEnd
        {
            get { return  FormatConditionList;}
            set { FormatConditionList = value; }
        }

        public bool MyList
        {
            get { return Pivot; }
            set { Pivot = value; }
        }

        /// <summary>
        /// The range where this rules apply.
        /// </summary>
        public GoogleConsumer WrappedMap
        {
            get { return SqlReader; }
            set { SqlReader = value; }
        }

        /// <summary>
        /// Forwards the stats object to BitCount on each rule; an empty rule array does nothing.
        /// </summary>
        internal void ClearNextWrite(GcStats stats)
        {
            for (int i = 0; i < TryEnd.Length; i++)
            {
                TryEnd[i].BitCount(stats);
            }
        }

        /// <summary>
        /// Recomputes the bounds as the min/max over all ranges. Example: ranges at rows 1-2, cols
        /// 1-2 and rows 5-6, cols 4-5 give top 1, bottom 6, left 1, right 5.
        /// </summary>
        internal void DelayNRequests()
        {
            //Get the bounds.
            if (SqlReader.MisfireTime <= 0)
            {
                // With no ranges left, the bounds fall back to a default TIndexedRange.
                BoolPrimitiveN = new TIndexedRange();
                return;
            }
            // Starts from the first range's RedirectTo result, then widens it with every range.
            BoolPrimitiveN = (TIndexedRange)SqlReader[0].RedirectTo();
            for (int i = SqlReader.MisfireTime - 1; i >= 0; i--)
            {
                TIndexedRange rc = SqlReader[i];
                if (rc.Locked < BoolPrimitiveN.Locked) BoolPrimitiveN.Locked = rc.Locked;
                if (rc.LeasedValue > BoolPrimitiveN.LeasedValue) BoolPrimitiveN.LeasedValue = rc.LeasedValue;
                if (rc.SegmentMatch < BoolPrimitiveN.SegmentMatch) BoolPrimitiveN.SegmentMatch = rc.SegmentMatch;
                if (rc.Track > BoolPrimitiveN.Track) BoolPrimitiveN.Track = rc.Track;
            }
        }

        /// <summary>
        /// Shifts the ranges by dRow/dCol inside destinationRange, then lets each rule adjust
        /// itself.
        /// </summary>
        internal void Tokenise(TXlsCellRange destinationRange, int dRow, int dCol, MvxImageCache ConversionCache)
        {
            WrappedMap.VisitOrderBy(destinationRange, dRow, dCol, ConversionCache);

            for (int i = 0; i < TryEnd.Length; i++)
            {
                // Rules receive the top row and left column of the bounds from before the shift,
                // because the bounds are refreshed only after this loop.
                TryEnd[i].TestFalseFalse(destinationRange, BoolPrimitiveN.SegmentMatch, BoolPrimitiveN.Locked, dRow, dCol, ConversionCache);
            }
            DelayNRequests();
        }

        /// <summary>
        /// Handles an insert followed by an optional copy of cells into the new space.
        /// </summary>
        internal void EndSession(TXlsCellRange addressToMove, int Row, int Col, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, MvxImageCache droppingToken)
        {
            // Overlap is tested against the bounds as they were before the insert shift below
            // changes them.
            bool intersects =
                BoolPrimitiveN.SegmentMatch <= addressToMove.Bottom && BoolPrimitiveN.Track >= addressToMove.Top &&
                BoolPrimitiveN.Locked <= addressToMove.Right && BoolPrimitiveN.LeasedValue >= addressToMove.Left;

            // The NoneDown and NoneRight modes skip shifting; otherwise the ranges and rules are
            // moved by rowCount/colCount from the cell returned by ReadFileRecord.
            if (insertMode != TFlxInsertMode.NoneDown && insertMode != TFlxInsertMode.NoneRight)
            {
                Tokenise(addressToMove.ReadFileRecord(Row, Col, insertMode), rowCount, colCount, droppingToken);
            }

            // Only when the old bounds touched the copied block, and copying is enabled, can the
            // ranges be extended. The bounds are handed over by ref and are not recomputed
            // afterwards.
            if (intersects && copyMode != TRangeCopyMode.None)
            {
                WrappedMap.TestBeginArray(addressToMove, Row, Col, rowCount, colCount, ref BoolPrimitiveN.SegmentMatch, ref BoolPrimitiveN.Track, ref BoolPrimitiveN.Locked, ref BoolPrimitiveN.LeasedValue);
            }
        }

        /// <summary>
        /// The bounds are passed by ref to the range update and then recomputed from the ranges
        /// anyway.
        /// </summary>
        internal void DispatchByType(TXlsCellRange address, int rowCount, int colCount, int dRow, int dCol)
        {
            WrappedMap.NotOutputJson1(address, rowCount, colCount, dRow, dCol, ref BoolPrimitiveN.SegmentMatch, ref BoolPrimitiveN.Track, ref BoolPrimitiveN.Locked, ref BoolPrimitiveN.LeasedValue);
            DelayNRequests();
        }

        internal void OtherFlags(TXlsCellRange address1, int rowCount, int colCount, MvxImageCache dependentTokens, out bool entireSheet)
        {
            // Reuses the shift logic with negated counts. For example, removing 3 rows shifts by
            // -3.
            Tokenise(address1, -rowCount, -colCount, dependentTokens);
            entireSheet = WrappedMap.MisfireTime == 0; //If all ranges were moved out, there is no longer a range in the sheet, so we need to delete the rule.
        }

        /// <summary>
        /// Same order as Tokenise: ranges first, then each rule with the old top row and left
        /// column, then recompute the bounds.
        /// </summary>
        internal void ToXmlString(TXlsCellRange address, int rowCount, int colCount, MvxImageCache employee)
        {
            WrappedMap.TestOneE(address, rowCount, colCount, employee);
            
            for (int i = 0; i < FormatConditionList.Length; i++)
            {
                FormatConditionList[i].GetCORVersion(address, BoolPrimitiveN.SegmentMatch, BoolPrimitiveN.Locked, rowCount, colCount, employee);
            }

            DelayNRequests();
        }

        /// <summary>
        /// Delegates unchanged to ToXmlString.
        /// </summary>
        internal void GroupBy(TXlsCellRange address, int rowCount, int colCount, MvxImageCache options)
        {
            ToXmlString(address, rowCount, colCount, options);
        }

        /// <summary>
        /// Builds a duplicate holder for another context.
        /// </summary>
        internal BsonSymbol TDivEx(MvxImageCache employee)
        {
            // The new collection is built with the current collection's settings and then filled
            // from it by PutBlobImpl.
            GoogleConsumer newRanges = new GoogleConsumer(SqlReader.Matchers, SqlReader.OnKeywordRole, SqlReader.WithSuffix, SqlReader.NotEqual, SqlReader.NewOffset);
            newRanges.PutBlobImpl(SqlReader);

            IconBarManager[] newRules = new IconBarManager[this.FormatConditionList.Length];
            for (int i = 0; i < newRules.Length; i++)
            {
                newRules[i] = this.FormatConditionList[i].InjectIntoCss(employee);
            }

            // Uses the public constructor so the duplicate gets the RedirectTo result of the
            // current bounds instead of recomputing them.
            return new BsonSymbol(this.Pivot, newRules, newRanges, (TIndexedRange)this.BoolPrimitiveN.RedirectTo());
        }

        /// <summary>
        /// Converts to the public TConditionalFormat: RunQuery(true) supplies the ranges,
        /// DummySchema converts each rule, and the pivot flag is carried over.
        /// </summary>
        internal TConditionalFormat MakePrimitive(TChartFontIndexRecord mapReduceCount)
        {
            TXlsCellRange[] resultRange = SqlReader.RunQuery(true);
            
            TConditionalFormatRule[] ruleList = new TConditionalFormatRule[this.FormatConditionList.Length];
            for (int i = 0; i < ruleList.Length; i++)
            {
                ruleList[i] = FormatConditionList[i].DummySchema(mapReduceCount);
            }

            return new TConditionalFormat(resultRange, ruleList, Pivot);
        }

        /// <summary>
        /// Builds the internal form from a TConditionalFormat. A null or invalid format throws
        /// before anything is built, and the chaining constructor computes the bounds from the new
        /// ranges.
        /// </summary>
        internal static BsonSymbol MapWithRemap4(ExcelFile xls, IsNotPartial compileSassValues, TConditionalFormat cf)
        {
            if (cf == null) FlxMessages.ThrowException(FlxErr.ErrFormatConditionCantBeNull);
            CondFmtError e = cf.CheckIsValid();
            if (e != CondFmtError.NoError) FlxMessages.ThrowException(e);

            GoogleConsumer ranges = GoogleConsumer.LeftJoin(
                BsonSymbol.TheValues,
                true, true, false, true, cf.Ranges, true);

            IconBarManager[] newRules = new IconBarManager[cf.Rules.Length];

            for (int i = 0; i < newRules.Length; i++)
            {
                newRules[i] = IconBarManager.TestIsString(cf.Rules[i], xls, compileSassValues);
            }

            return new BsonSymbol(cf.IsPivot, newRules, ranges);
        }

        /// <summary>
        /// Returns true as soon as any rule's AsReadCommand is true; false for an empty rule array.
        /// </summary>
        internal bool RShiftSByte()
        {
            for (int i = 0; i < TryEnd.Length; i++)
            {
                if (TryEnd[i].AsReadCommand()) return true;
            }
            return false;
        }

        /// <summary>
        /// Inclusive rectangle overlap. Example: bounds at rows 1-6, cols 1-5 and dataRange at rows
        /// 6-10, cols 5-8 overlap because they share row 6 and column 5.
        /// </summary>
        internal bool ForMessage(TXlsCellRange dataRange)
        {
            return BoolPrimitiveN.SegmentMatch <= dataRange.Bottom && BoolPrimitiveN.Track >= dataRange.Top &&
                BoolPrimitiveN.Locked <= dataRange.Right && BoolPrimitiveN.LeasedValue >= dataRange.Left;
        }

        /// <summary>
        /// Gathers, in one pass over the range cells, the statistics the rules need, then hands
        /// them to all rules.
        /// </summary>
        internal void InStates(ExcelFile xls, int customerId)
        {
            JoinSelector = null;
            bool needsValues = false;
            bool needsUniques = false;

            bool needsDoubleValue = false;
            double minValue = 0, maxValue = 0;
            long count = 0;
            double sum = 0;
            double StdDev = 0;

            // anyValues means at least min, max, count and sum are needed. needsValues means the
            // full sorted list is needed, for TopN or percentile thresholds.
            bool anyValues = false;

            for (int i = 0; i < TryEnd.Length; i++)
            {
                // Once the sorted values, the unique set and the deviation are all needed, later
                // rules cannot add anything more, so the scan stops early.
                if (needsUniques && needsValues && needsDoubleValue) break; //we already have everything. No need to keep looking.

                switch (TryEnd[i].HttpContext)
                {
                    case TConditionalFormatKind.ColorScale:
                        // InvokeObject's first flag is filled into anyValues (Percent, Min, Max,
                        // AutoMin and AutoMax thresholds) and its second into needsValues
                        // (Percentile).
                        InvokeObject(TryEnd[i].InsertUtilRaw.DefaultPooled.Queue, ref anyValues, ref needsValues);
                        break;
                    case TConditionalFormatKind.DataBar:
                        InvokeObject(TryEnd[i].ShowAllMembers.OriginalDest, ref anyValues, ref needsValues);
                        break;
                    case TConditionalFormatKind.IconSet:
                        InvokeObject(TryEnd[i].StartTimeout.NumberOfJobs, ref anyValues, ref needsValues);
                        break;
                    case TConditionalFormatKind.TopN:
                        needsValues = true;
                        anyValues = true;
                        break;
                    case TConditionalFormatKind.AboveAverage:
                        anyValues = true;
                        // This is an OR, so when several AboveAverage rules are present any one
                        // that uses a deviation makes it be computed.
                        needsDoubleValue |= TryEnd[i].RESERVERD != 0;
                        break;
                    case TConditionalFormatKind.UniqueValues:
                    case TConditionalFormatKind.DuplicateValues:
                        needsUniques = true;
                        break;
                    default:
                        break;
                }
            }

            // Stays null unless the full value list is collected, so rules must accept a null
            // list.
            List<double> values = null;

            if (needsValues || needsUniques || needsDoubleValue)
            {
                // When only uniques are needed, no list is built and only JoinSelector is filled.
                if (needsValues || anyValues)
                {
                    values = new List<double>();
                }

                if (needsUniques)
                {
                    JoinSelector = new HashSet<BsonException>();
                }

                xls.SetSortOrder(WrappedMap.RunQuery(true), values, JoinSelector, out sum);
                if (values != null)
                {
                    // Sorting puts the minimum first and the maximum last, so both are read by
                    // index.
                    values.Sort();
                    if (values.Count > 0)
                    {
                        minValue = values[0];
                        maxValue = values[values.Count - 1];
                        count = values.Count;
                        // needsDoubleValue also sets anyValues, so the list exists here; the mean
                        // passed in is sum divided by count.
                        if (needsDoubleValue)
                        {
                            StdDev = AddLabel(values, sum / count);
                        }
                    }
                }
            }
            else if (anyValues)
            {
                // Only summary figures are needed, so they are read without building a value list.
                xls.VisitChildren(WrappedMap.RunQuery(true), out minValue, out maxValue, out count, out sum);
            }

            for (int i = 0; i < TryEnd.Length; i++)
            {
                // Statistics that were not computed stay at 0, and values or JoinSelector may be
                // null.
                TryEnd[i].ShowViewModel(xls, customerId, values, JoinSelector, minValue, maxValue, count, sum, StdDev);
            }
        }

        /// <summary>
        /// Population standard deviation: divides by Count, not Count - 1. Example: 2,4,4,4,5,5,7,9
        /// with mean 5 give squared deviations summing to 32; 32/8 = 4, and the result is 2. An
        /// empty list returns 0.
        /// </summary>
        private double AddLabel(List<double> values, double average)
        {
            if (values.Count == 0) return 0;
            double sdev = 0;

            for (int i = 0; i < values.Count; i++)
            {
                double value = values[i] - average;
                sdev += value * value;
            }
            return Math.Sqrt(sdev / values.Count);
        }

        /// <summary>
        /// Only ever sets flags to true, so calls across several rules accumulate their needs.
        /// </summary>
        private void InvokeObject(Performer performer, ref bool needsMinMax, ref bool needsPercentiles)
        {
            for (int i = 0; i < performer.RequestLimit; i++)
            {
                switch (performer[i].NodesPool)
                {
                    case TCfvoType.Percent:
                    case TCfvoType.Max:
                    case TCfvoType.Min:
                        needsMinMax = true;
                        break;
                    case TCfvoType.Percentile:
                        needsPercentiles = true;
                        break;
                    case TCfvoType.AutoMin:
                    case TCfvoType.AutoMax:
                        needsMinMax = true;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Icon set settings for one rule: a threshold list, the icon set kind, optional custom icons
    /// and two flags.
    /// </summary>
    internal class BaseDomain
    {
        public Performer NumberOfJobs;
        public TCondFmtIconSet RoSources;
        public TConditionalFormatCustomIconDef[] JsonTemplate;
        public bool TrsutedAuth; //Reverse
        public bool Detailed; //ShowValues;

        public BaseDomain()
        {
            NumberOfJobs = new Performer();
        }

        /// <summary>
        /// True only for a non-null, non-empty custom icon array.
        /// </summary>
        public bool TokenId {
            get { return JsonTemplate != null && JsonTemplate.Length > 0; }
        }

        /// <summary>
        /// A MemberwiseClone would share the threshold list and the icon array, so both are
        /// replaced: the list through Positive and the array by a fresh copy.
        /// </summary>
        public BaseDomain GetTest(MvxImageCache ShellVersion)
        {
            BaseDomain result = (BaseDomain)MemberwiseClone();
            result.NumberOfJobs = NumberOfJobs.Positive(ShellVersion);
            if (JsonTemplate != null)
            {
                result.JsonTemplate = new TConditionalFormatCustomIconDef[JsonTemplate.Length];
                Array.Copy(JsonTemplate, result.JsonTemplate, JsonTemplate.Length);
            }
            return result;
        }

        /// <summary>
        /// Custom icons are not compared, so settings differing only in JsonTemplate are equal;
        /// GetHashCode leaves them out too, which keeps the two consistent.
        /// </summary>
        public override bool Equals(object other)
        {
            BaseDomain o2 = other as BaseDomain;
            if (o2 == null) return false;
            if (!o2.NumberOfJobs.Equals(NumberOfJobs)) return false;
            if (o2.RoSources != RoSources) return false;
            if (o2.TrsutedAuth != TrsutedAuth) return false;
            if (o2.Detailed != Detailed) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int reverse = TrsutedAuth ? 1 : 0;
            int showValues = Detailed ? 1 : 0;
            return AudienceScope.StatusMessage3(NumberOfJobs.GetHashCode(), (int)RoSources, reverse, showValues);
        }

        /// <summary>
        /// True if any threshold entry has CachedChunk set.
        /// </summary>
        internal bool ValidateMinute()
        {
            for (int i = 0; i < NumberOfJobs.RequestLimit; i++)
            {
                if (NumberOfJobs[i].CachedChunk) return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the settings into the rule's FormatDef and returns the same rule object; the
        /// custom icons go into a new array.
        /// </summary>
        internal TConditionalIconSetRule ListIterations(TChartFontIndexRecord mapReduceCount, TConditionalIconSetRule rule)
        {
            TConditionalFormatDefIconSet cfv = rule.FormatDef;
            
            if (this.NumberOfJobs != null)
            {
                this.NumberOfJobs.FindWord3(mapReduceCount, cfv.Values, 1);
            }
            cfv.IconSet = this.RoSources;
            if (this.JsonTemplate != null)
            {
                cfv.CustomIcons = new TConditionalFormatCustomIconDef[this.JsonTemplate.Length];
                Array.Copy(this.JsonTemplate, cfv.CustomIcons, this.JsonTemplate.Length);
            }
            cfv.Reverse = this.TrsutedAuth;
            cfv.ShowValues = this.Detailed;

            return rule;
        }

        /// <summary>
        /// A definition that is not an icon set yields default settings with an empty threshold
        /// list.
        /// </summary>
        internal static BaseDomain Action1(ExcelFile xls, TConditionalFormatDef fc)
        {
            BaseDomain v = new BaseDomain();
            
            TConditionalFormatDefIconSet cfv = fc as TConditionalFormatDefIconSet;
            if (cfv == null) return v;

            // A Percent entry built from MethodEntry(0) is given to TestTimestamp before the
            // definition's values are read in.
            v.NumberOfJobs.TestTimestamp(new BigIntOps(true, TCfvoType.Percent, new FlexCel.Core.ChangePassword(new NotFound[] { new MethodEntry(0) }), false));
            v.NumberOfJobs.GetCompileUnit(xls, cfv.Values, false);

            v.RoSources = cfv.IconSet;
            if (cfv.CustomIcons != null)
            {
                v.JsonTemplate = new TConditionalFormatCustomIconDef[cfv.CustomIcons.Length];
                Array.Copy(cfv.CustomIcons, v.JsonTemplate, cfv.CustomIcons.Length);
            }
            v.TrsutedAuth = cfv.Reverse;
            v.Detailed = cfv.ShowValues;

            return v;
        }

        /// <summary>
        /// Passes each threshold's RealTrace that is not null to CompileSass.RoundUp; a null list
        /// is skipped.
        /// </summary>
        internal void InPlaceDivRem(GcStats DetailKey)
        {
            if (NumberOfJobs == null) return;
            for (int i = 0; i < NumberOfJobs.RequestLimit; i++)
            {
                if (NumberOfJobs[i].RealTrace != null) CompileSass.RoundUp(NumberOfJobs[i].RealTrace, DetailKey);
            }
        }
    }

    /// <summary>
    /// Color scale data: a threshold list and its colors.
    /// </summary>
    internal class SecurityHooks
    {
        public Performer Queue = new Performer(); //for colorscale
        public TConditionalFormatColorList LockOnInsert = new TConditionalFormatColorList();

        /// <summary>
        /// Copies the object, then gives the copy its own threshold list and color list so that
        /// changes to the copy do not reach the original.
        /// </summary>
        public SecurityHooks RebuildTree(MvxImageCache OnlyInC)
        {
            SecurityHooks result = (SecurityHooks)this.MemberwiseClone();
            result.Queue = this.Queue.Positive(OnlyInC);
            result.LockOnInsert = this.LockOnInsert.Clone();
            return result;
        }

        /// <summary>
        /// Equal when both the thresholds and the colors are equal by object.Equals; the hash
        /// combines the same two parts.
        /// </summary>
        public override bool Equals(object BTreeLocations)
        {
            SecurityHooks cp = BTreeLocations as SecurityHooks;
            if (cp == null) return false;
            return (object.Equals(Queue, cp.Queue)) && (object.Equals(LockOnInsert, cp.LockOnInsert));
        }

        public override int GetHashCode()
        {
            return AudienceScope.AsGetAsync(Queue.GetHashCode(), LockOnInsert.GetHashCode());
        }
    }

    /// <summary>
    /// A TIndexedRange built from four ints that also carries an array of rules.
    /// </summary>
    internal class BaseWrapper : TIndexedRange
    {
        public IconBarManager[] AllValidators;

        public BaseWrapper(int Reason, int DeviceProtection, int jobTitle, int Contacts, IconBarManager[] allValidators)
            : base(Reason, DeviceProtection, jobTitle, Contacts)
        {
            AllValidators = allValidators;
        }
    }

    /// <summary>
    /// Map from int keys to int values.
    /// </summary>
    internal class ASomethingDoer
    {
        readonly Dictionary<int, int> ResultIndexed;

        internal ASomethingDoer()
            : base()
        {
            ResultIndexed = new Dictionary<int, int>();
        }

        internal void GoSomewhere(int EmailHash, int LastWarning)
        {
            // Dictionary.Add throws on a duplicate key; use the indexer setter to overwrite.
            ResultIndexed.Add(EmailHash, LastWarning);
        }

        internal int this[int ButtonToolTip]
        {
            get
            {
                int LastComment;
                // A missing key is reported as ErrExcelInvalid rather than KeyNotFoundException.
                if (!ResultIndexed.TryGetValue(ButtonToolTip, out LastComment)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                return LastComment;
            }

            set
            {
                // Adds the key or overwrites its value.
                ResultIndexed[ButtonToolTip] = value;
            }
        }

        internal Dictionary<int, int>.KeyCollection IsSharedKey
        {
            get { return this.ResultIndexed.Keys; }
        }

        /// <summary>
        /// Decrements every value greater than MapValue, as after removing the entry at that
        /// position. Example: {1:3, 2:5, 4:2} with MapValue 2 becomes {1:2, 2:4, 4:2}.
        /// </summary>
        internal void OnActionRedone(int MapValue)
        {
            // Keys are copied first because assigning to the dictionary while enumerating its Keys
            // would invalidate the enumerator.
            List<int> keys = new List<int>(ResultIndexed.Keys);
            foreach (int k in keys)
            {
                if (ResultIndexed[k] > MapValue) ResultIndexed[k] = ResultIndexed[k] - 1;
            }
        }
    }
}
