/*
 * Builds the evaluators behind dataset-caption, aggregate, join, table-lookup, array and
 * conditional report tags. All of them derive from IntegralSet and compute their value in an
 * override of HttpGetAsync, which writes into a GoogleConsumer: the value goes in CalendarCache
 * and the value kind in SwitchType. Most are built by a static factory that splits the tag text
 * into argument slots with SeatCreated, resolves the dataset band and compiles formula text into
 * MappingEngine objects. QueryConstants is instead built directly by NullableMapper.Absolute. The
 * aggregate and join evaluators share HistoryPad, which reads a column or value formula per row
 * and applies an optional filter formula while they walk the dataset's rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Yields column captions of a whole dataset; NullableMapper.Absolute creates it when the field
    /// part of a tag matches ReportTag.StrFullDsCaptions.
    /// </summary>
    sealed class QueryConstants:IntegralSet
    {
        /// <summary>
        /// Owned here and released in Dispose, unlike the borrowed bands of the other evaluators.
        /// </summary>
        private readonly BuiltinTypes Table;

        internal QueryConstants(string Description, TOneCellValue FmtValue, string DataSetName, int BaseIndex, FlexCelReport FlxReport):
			base(Description, TValueType.FullDataSetCaptions, BaseIndex)
        {
            // The dataset is looked up by name only, without the current band, so captions come
            // from the dataset as registered with the report.
            StateMachine sm = FlxReport.GetTreeHeight(DataSetName);

            // A missing dataset, or one whose store is not a VirtualDataTable, raises
            // ErrDataSetNotFoundInExpression with an empty expression text.
            if (sm == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DataSetName, string.Empty);
            VirtualDataTable vdt = sm.PurgingStore as VirtualDataTable;
            if (vdt == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DataSetName, string.Empty);

            this.Table = new BuiltinTypes(DataSetName, vdt, FlxReport.IteratorClass, FlxReport.Network, null, string.Empty, FlxReport);
        }

        protected override void HttpGetAsync(int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {
            // The base runs first so its fields in Result are set; CalendarCache and InferredTypes
            // are then overwritten below.
            base.HttpGetAsync(RowOfs, ColOfs, CurrentRow, CurrentCol, Result);
            if (this.Table.BucketColumn > 0)
            {
                // The header comes from the column that CreateBindings maps Result.RepeatCount to,
                // so the repeat count of the cell selects which caption is written.
                Result.CalendarCache = this.Table.HeaderExpose(this.Table.CreateBindings(Result.RepeatCount));
            }
            else
            {
                // A table with no columns gives a null value rather than an error.
                Result.CalendarCache = null;
            }
            // InferredTypes receives the column count in both branches.
            Result.InferredTypes = Table.BucketColumn;
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base disposal still runs if disposing the table throws.
            try
            {
                if (disposing && this.Table != null) this.Table.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }

    /// <summary>
    /// For all those evaluations that have expression parameters.
    /// </summary>
    abstract class HistoryPad : IntegralSet
    {

        /// <summary>
        /// Column index into the band's table, or -1 when a value formula takes the place of a
        /// column.
        /// </summary>
        protected int Reservation;

        /// <summary>
        /// A dataset
        /// </summary>
        [Borrower]
        protected Subscribe AppId;
        /// <summary>
        /// Optional value formula; when present it replaces the column read for every row.
        /// </summary>
        protected MappingEngine HttpListener;

        /// <summary>
        /// Optional filter formula; a row is left out when it evaluates to false.
        /// </summary>
        protected MappingEngine FlagOff;

        /// <summary>
        /// Text passed to the filter error message; both factories here supply the value-formula
        /// argument text.
        /// </summary>
        protected string SecondEvent;

        protected HistoryPad(string Description, TOneCellValue FmtValue, Subscribe Band, int ColumnIndex, MappingEngine ValueFormula, MappingEngine FilterFormula, string FormulaText, TValueType ValueType)
            : base(Description, ValueType, - 1)
        {
            this.Reservation = ColumnIndex;
            this.AppId = Band;
            this.HttpListener = ValueFormula;
            this.FlagOff = FilterFormula;
            this.SecondEvent = FormulaText;
        }

        /// <summary>
        /// Returns the current row's value: the value formula's result when there is one, otherwise
        /// the cell at the column given by IsInsert.
        /// </summary>
        protected object SetRequisition(BuiltinTypes Table, int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {
            if (this.HttpListener != null) return this.HttpListener.FromHexString(RowOfs, ColOfs, CurrentRow, CurrentCol, Result.Postfix, Result.RepeatCount);

            int ac = this.IsInsert(Result);
            return Table.ParseExternal(ac);
        }

        /// <summary>
        /// Shifts a real column by the repeat count, so Reservation 2 with RepeatCount 3 reads
        /// column 5; a negative Reservation is returned unchanged.
        /// </summary>
        protected int IsInsert(GoogleConsumer Result)
        {
            if (Reservation >= 0) return Reservation + Result.RepeatCount;
            return this.Reservation;
        }

        /// <summary>
        /// Returns true when the current row must be skipped; without a filter no row is skipped.
        /// </summary>
        protected bool UseHostBuilder(BuiltinTypes Table, int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {
            if (this.FlagOff == null) return false;
            bool value;

            // The filter result must convert to a boolean through PdbLines.LogExtension; any other
            // result raises ErrAggFilterMustReturnABooleanValue.
            if (!PdbLines.LogExtension(this.FlagOff.FromHexString(RowOfs, ColOfs, CurrentRow, CurrentCol, Result.Postfix, Result.RepeatCount), out value))
            {
                FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, this.SecondEvent);
                return false;
            }
            // Negated because the filter says which rows to keep, while the caller wants to know
            // which to skip.
            return !value;
        }
    }

    /// <summary>
    /// Computes Sum, Average, Max, Min or Count over the rows of a band's table, optionally through
    /// value and filter formulas.
    /// </summary>
    class BuilderKey: HistoryPad
    {
        private readonly TAggregateType AggType;
        private object CachedValue;
        private bool HasCachedValue;


        /// <summary>
        /// Taken from the workbook so date values convert to the same serial numbers the file uses.
        /// </summary>
        private readonly bool Dates1904;


        private BuilderKey(string Description, TOneCellValue FmtValue, Subscribe Band, int ColumnIndex, MappingEngine ValueFormula, MappingEngine FilterFormula,  string FormulaText, TAggregateType AggregateType, TValueType ValueType, bool UseDates1904)
            : base(Description, FmtValue, Band, ColumnIndex, ValueFormula, FilterFormula, FormulaText, ValueType)
        {
            this.AggType = AggregateType;
            this.Dates1904 = UseDates1904;
        }

        #region internal Methods
        /// <summary>
        /// The argument slots are the aggregate name, the dataset.field reference, the value
        /// formula and the filter formula; slots not given stay null.
        /// </summary>
        internal static IntegralSet FakeUsers(ExcelFile Xls, DoublePoint CellPos, int Pos, TOneCellValue FmtValue, TRichString TagText, TRichString ParamsText, Subscribe Band, FlexCelReport FlxReport)
        {
            TRichString[] rsExp= new TRichString[4];
            SeatCreated.CommuteRoot(TagText, ParamsText, rsExp, true);

            TAggregateType aggType = GetAggType(InPlaceControl.TestPlugins(rsExp[0]));

        	string dsName;
            string fieldName;
            TRichString args;

            // A field name may be omitted only when a value formula slot exists, since that
            // formula then supplies the values.
            NullableMapper.MediaMixin1(rsExp[1], out dsName, out fieldName, out args, rsExp[2] != null);

            // The dataset part may be an alias that OnRealized resolves against the band chain.
            Subscribe FAlias = FlxReport.OnRealized(Band, dsName, (string)TagText); //allow to use a matching alias like in [order items.Name]

            MappingEngine valueFormula = null;
            // Blank or whitespace-only formula text counts as absent, leaving the formula null.
            if (rsExp[2] != null && rsExp[2].ToString().Trim().Length > 0) valueFormula = new MappingEngine(rsExp[2].ToString(), Xls, FAlias, FlxReport, CellPos);

            MappingEngine filterFormula = null;
            if (rsExp[3] != null && rsExp[3].ToString().Trim().Length > 0) filterFormula = new MappingEngine(rsExp[3].ToString(), Xls, FAlias, FlxReport, CellPos);

            int column = -1;
            // A column is bound only without a value formula; otherwise it stays -1 and
            // SetRequisition never reads it.
            if (valueFormula == null) column = FAlias.FirstChild.BindDouble(fieldName);
        	
            return new BuilderKey(Convert.ToString((string)TagText, CultureInfo.CurrentCulture), FmtValue, FAlias, column, valueFormula, filterFormula, InPlaceControl.TestPlugins(rsExp[2]), aggType, TValueType.Aggregate, Xls.OptionsDates1904);
        }

        /// <summary>
        /// Matches the aggregate name case-insensitively against the five ReportTag names; any
        /// other name raises ErrInvalidAggParameter.
        /// </summary>
        static TAggregateType GetAggType(string AggName)
        {
            if (string.Equals(AggName, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
            if (string.Equals(AggName, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
            if (string.Equals(AggName, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
            if (string.Equals(AggName, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
            if (string.Equals(AggName, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Count;

            FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, InPlaceControl.TestPlugins(AggName));
            return TAggregateType.Sum;
        }


        protected override void HttpGetAsync(int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {
            Result.SwitchType = this.WriteName;
            if (this.UseCachedValue())
            {
                Result.CalendarCache = this.CachedValue;
                return;
            }
            BuiltinTypes table = this.AppId.FirstChild;
            object v;
            // With a plain column and no filter, the table may answer the aggregate itself through
            // GetCaretPoint; the row walk below runs only when it reports false.
            if (this.HttpListener == null && this.FlagOff == null && table.GetCaretPoint(this.AggType, this.IsInsert(Result), out v))
            {
                Result.CalendarCache = v;
                this.SetCachedValue(Result.CalendarCache);
                return;
            }

            double hs = 0;
            // The table is set up for a fresh walk from its first row before the loop tests its
            // end condition.
            table.InitOngoing();
            table.BindThenBy();

            int RepCount = 0;
            bool First = true;

            while (!table.TestMethod())
            {

                try
                {
                    // The finally block below also runs when a row is left through continue, so
                    // the per-row call there happens for skipped rows too.
                    if (this.UseHostBuilder(table, RowOfs, ColOfs, CurrentRow, CurrentCol, Result))
                    {
                        continue;
                    }
                    double res = 0;
                    // Count never evaluates the value, so every row passing the filter counts even
                    // when its value is empty.
                    if (this.AggType != TAggregateType.Count)
                    {
                        object valr = this.SetRequisition(table, RowOfs, ColOfs, CurrentRow, CurrentCol, Result);
                        // Values that OAuthStrings.AllSettings1 accepts are skipped and do not add
                        // to RepCount.
                        if (FlexCel.Core.OAuthStrings.AllSettings1(valr))
                        {
                            continue;
                        }
                        // A value that cannot be read as a number ends the whole aggregate with
                        // #NUM!, without averaging or caching.
                        if (!PdbLines.CharRight(valr, out res, this.Dates1904))
                        {
                            Result.CalendarCache = (TFlxFormulaErrorValue.ErrNum);
                            return;
                        }
                    }

                    // RepCount counts rows that passed the filter and whose value was accepted, so
                    // for Average a row whose value is skipped does not add to the divisor.
                    RepCount++;

                    switch (this.AggType)
                    {
                        case TAggregateType.Count:
                            hs = hs + 1;
                            break;
                        case TAggregateType.Sum:
                        case TAggregateType.Average:
                            {
                                hs = hs + res;
                            }
                            break;
                        case TAggregateType.Min:
                            {
                                // First seeds the running value from the first accepted row, so
                                // Min over 3, 1, 4 gives 3, then 1, then keeps 1 instead of
                                // starting from 0.
                                if (First)
                                {
                                    hs = res;
                                    First = false;
                                }
                                if (res < hs) 
                                	hs = res;
                            }
                            break;
                        case TAggregateType.Max:
                            {
                                if (First)
                                {
                                    hs = res;
                                    First = false;
                                }
                                if (res > hs)
                                    hs = res;
                            }
                            break;
                    }
                }
                finally
                {
                    table.GetSizeInBytes();
                }
            }
            // Average divides the running sum by the accepted rows: sum 10 over 4 rows gives 2.5.
            if (this.AggType == TAggregateType.Average)
            {
                // No accepted rows give #DIV/0! for Average, while Sum, Count, Min and Max with no
                // rows leave hs at 0.
                if (RepCount <= 0)
                {
                    Result.CalendarCache = (TFlxFormulaErrorValue.ErrDiv0);
                    this.SetCachedValue(Result.CalendarCache);
                    return;
                }
                hs /= RepCount;
            }
            Result.CalendarCache = hs;
            this.SetCachedValue(Result.CalendarCache);
        }
        private bool UseCachedValue()
        {
            return false;
        }
        private void SetCachedValue(object Value)
        {
            this.CachedValue = Value;
            this.HasCachedValue = true;
        }




        #endregion

    }

    /// <summary>
    /// Joins the values of a band's rows into one string, with optional value and filter formulas
    /// and a separator.
    /// </summary>
    sealed class SudoOption: HistoryPad
    {

        /// <summary>
        /// Written between consecutive values; when null, values are joined with nothing between
        /// them.
        /// </summary>
        private readonly string Separator;
        private SudoOption(string Description, TOneCellValue FmtValue, Subscribe Band, int ColumnIndex, MappingEngine ValueFormula, MappingEngine FilterFormula, string FormulaText, string aSeparator, TValueType ValueType)
            : base(Description, FmtValue, Band, ColumnIndex, ValueFormula, FilterFormula, FormulaText, ValueType)
        {
            this.Separator = aSeparator;
        }

        #region internal Methods
        internal static IntegralSet GetChars(ExcelFile Xls, DoublePoint CellPos, int Pos, TOneCellValue FmtValue, TRichString TagText, TRichString ParamsText, Subscribe Band, FlexCelReport FlxReport)
        {
            TRichString[] rsExp = new TRichString[4];
            SeatCreated.CommuteRoot(TagText, ParamsText, rsExp, true);

			string dsName;
			string fieldName;
			TRichString args;

            // Here the first slot is the dataset.field reference, the second the separator, then
            // the value and filter formulas.
            NullableMapper.MediaMixin1(rsExp[0], out dsName, out fieldName, out args, rsExp[2] != null);

			string Sep;
			// Without a separator argument a single space is used.
			if (rsExp[1] == null) 
				Sep = " ";
			else
				Sep = Convert.ToString((string)SeatCreated.DeployConsole(rsExp[1]), CultureInfo.InvariantCulture);

			Subscribe FAlias = FlxReport.OnRealized(Band, dsName, (string)TagText); //allow to use a matching alias like in [order items.Name]

            MappingEngine valueFormula = null;
            if (rsExp[2] != null && rsExp[2].ToString().Trim().Length > 0) valueFormula = new MappingEngine(rsExp[2].ToString(), Xls, FAlias, FlxReport, CellPos);

            MappingEngine filterFormula = null;
            if (rsExp[3] != null && rsExp[3].ToString().Trim().Length > 0) filterFormula = new MappingEngine(rsExp[3].ToString(), Xls, FAlias, FlxReport, CellPos);

            int column = -1;
            if (valueFormula == null) column = FAlias.FirstChild.BindDouble(fieldName);

            return new SudoOption(Convert.ToString((string)TagText, CultureInfo.CurrentCulture), FmtValue, FAlias, column, valueFormula, filterFormula, InPlaceControl.TestPlugins(rsExp[2]), Sep, TValueType.Aggregate);
        }

        /// <summary>
        /// Walks every row of the table like the aggregate does, with the same filter and value
        /// rules.
        /// </summary>
        protected override void HttpGetAsync(int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {
            Result.SwitchType = this.WriteName;

            BuiltinTypes table = this.AppId.FirstChild;
            table.InitOngoing();
            table.BindThenBy();
            StringBuilder sb = new StringBuilder();
            bool First = true;
            while (!table.TestMethod())
            {
                try
                {
                    if (this.UseHostBuilder(table, RowOfs, ColOfs, CurrentRow, CurrentCol, Result))
                    {
                        continue;
                    }
                    object val = this.SetRequisition(table, RowOfs, ColOfs, CurrentRow, CurrentCol, Result);
                    // Null values and values that AllSettings1 accepts are skipped, so they add
                    // neither text nor a separator.
                    if (FlexCel.Core.OAuthStrings.AllSettings1(val) || val == null)
                    {
                        continue;
                    }
                    // The separator goes before every value except the first: "a", "b", "c" with
                    // ", " give "a, b, c".
                    if (!First && Separator != null) sb.Append(Separator);
                    sb.Append(val.ToString());
                    First = false;
                }
                finally
                {
                    table.GetSizeInBytes();
                }
            }

			// With no accepted rows the result is an empty string.
			Result.CalendarCache = sb.ToString();
        }
        #endregion
    }


	/// <summary>
	/// Reads one cell of a band's table at a row and column computed from formulas, with an
	/// optional fallback value.
	/// </summary>
	class MemoryTarget: IntegralSet
	{
        /// <summary>
        /// A dataset
        /// </summary>
        [Borrower]
        protected Subscribe HtmlFeedCodec;
		/// <summary>
		/// Column formula, which may yield a column number or a column name.
		/// </summary>
		protected MappingEngine ColonRole;
		/// <summary>
		/// Row formula; when null the table's ScopeOption is used as the row.
		/// </summary>
		protected MappingEngine SourceLevel;

        /// <summary>
        /// Fourth tag argument, returned when the row or column falls outside the table.
        /// </summary>
        private readonly TRichString DefaultValue;



		protected MemoryTarget(string Description, TOneCellValue FmtValue, Subscribe Band, MappingEngine RowFormula, MappingEngine ColFormula, TRichString aDefaultValue, TValueType ValueType ): base(Description, ValueType, -1)
		{
			this.HtmlFeedCodec = Band;
			this.ColonRole = ColFormula;
			this.SourceLevel = RowFormula;
            this.DefaultValue = aDefaultValue;
		}

        #region internal Methods
        internal static IntegralSet RShiftInteger(ExcelFile Xls, DoublePoint CellPos, int Pos, TOneCellValue FmtValue, TRichString TagText, TRichString ParamsText, Subscribe Band, FlexCelReport FlxReport)
        {
            TRichString[] rsExp= new TRichString[4];
            SeatCreated.CommuteRoot(TagText, ParamsText, rsExp, true);

            // Dataset, row and column arguments must all exist; the row text alone may be blank
            // after trimming.
            if (rsExp[0] == null || rsExp[1] == null || rsExp[2] == null)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());

            string dsName = rsExp[0].ToString().Trim();
            string rowText = rsExp[1].ToString().Trim();
            string colText = rsExp[2].ToString().Trim();

            if (dsName.Length == 0 || colText.Length == 0)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());

            // Looks for the dataset name up the band chain through AssertMessage, comparing names
            // case-insensitively in the current culture.
            Subscribe FAlias = Band;
            for (; FAlias != null && !string.Equals(FAlias.IsMissing, dsName, StringComparison.CurrentCultureIgnoreCase); FAlias = FAlias.AssertMessage)
            {
            }

            // Falls back to OnRealized when the chain has no match or the match has no table.
            if (FAlias == null || FAlias.FirstChild == null)
                FAlias = FlxReport.OnRealized(Band, dsName, (string)TagText);

            // Both formulas are compiled against the current band, not against the resolved
            // dataset band.
            MappingEngine rowFormula = (rowText.Length == 0)? null: new MappingEngine(rowText, Xls, Band, FlxReport, CellPos);
            MappingEngine colFormula = new MappingEngine(colText, Xls, Band, FlxReport, CellPos);
            
                return new MemoryTarget(Convert.ToString((string)TagText, CultureInfo.CurrentCulture), FmtValue, FAlias, rowFormula, colFormula, rsExp[3], TValueType.Aggregate);
            }


        protected override void HttpGetAsync(int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {
            Result.SwitchType = WriteName;
            BuiltinTypes table = HtmlFeedCodec.FirstChild;
            object r = (SourceLevel == null) ? (object)(double)HtmlFeedCodec.FirstChild.ScopeOption : SourceLevel.FromHexString(RowOfs, ColOfs, CurrentRow, CurrentCol, Result.Postfix, Result.RepeatCount);


            // The row value must be a double; anything else raises ErrInvalidRow.
            if (!(r is double))
                FlxMessages.ThrowException(FlxErr.ErrInvalidRow, InPlaceControl.TestPlugins(r));
			// Convert.ToInt32 rounds half to even, so row 2.5 becomes 2 and 3.5 becomes 4.
			int x = Convert.ToInt32(r, CultureInfo.CurrentCulture);


            int y = -1;
            object c = ColonRole.FromHexString(RowOfs, ColOfs, CurrentRow, CurrentCol, Result.Postfix, Result.RepeatCount);
            // A numeric column result is used as an index; any other result is looked up as a
            // column name with BindDouble.
            if (c is double)
                y = Convert.ToInt32(c, CultureInfo.CurrentCulture);
            else
            {
                y = table.BindDouble(InPlaceControl.TestPlugins(c));
            }

            // Valid rows lie in 0 up to IsConnected minus 1 and valid columns in 0 up to
            // WaitQueueSize minus 1.
            if (x <0 || x >=table.IsConnected || y<0 || y>= table.WaitQueueSize)
            {
                if (DefaultValue != null)
                {
                    Result.CalendarCache = DefaultValue;
                    return;
                }
            }
            // Without a default value, out-of-range indices still go on to MoveToElement
            // unchanged.
            Result.CalendarCache = table.MoveToElement(x, y);
            
        }
        #endregion
    }

	/// <summary>
	/// Evaluates a list of tag arguments and returns their values as one object array.
	/// </summary>
	class Country: IntegralSet
	{
        /// <summary>
        /// One parsed element per argument, in argument order.
        /// </summary>
        internal TOneCellValue[] Stopwatch;
		internal Country(string Description, TOneCellValue FmtValue, TOneCellValue[] Values):
			base(Description, TValueType.Array, -1)
		{
			this.Stopwatch = Values;
		}

        #region internal Methods
        internal static Country ReplaceImpl(ExcelFile Xls, DoublePoint CellPos, Subscribe Band, FlexCelReport FlxReport, TOneCellValue FmtValue, TRichString TagText, TRichString ParamsText)
        {
            List<TRichString> rsExp= new List<TRichString>();
            // A single position variable is passed by reference to every parse, so each parse
            // starts from where the previous one left it.
            int pos = -1;
            SeatCreated.LogsForBottle(TagText, ParamsText, rsExp);

            TOneCellValue[] values = new TOneCellValue[rsExp.Count];

            for (int i = 0; i < values.Length; i++)
            {
                values[i] = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(Xls, rsExp[i], ref pos), Xls, CellPos, pos, Band, FlxReport);
            }
            

            return new Country(TagText.ToString(), FmtValue, values);
        }

        protected override void HttpGetAsync(int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {

            object[] arr= new object[Stopwatch.Length];
            // One consumer is reused for all elements; its result is copied out before the next
            // element overwrites it.
            GoogleConsumer nr = new GoogleConsumer();

            for (int i = 0; i < arr.Length; i++)
            {
                // Reset before each element so a field set by one element cannot carry into the
                // next.
                nr.ParseVersion();
                // Elements see the same Postfix values as the outer result.
                nr.Postfix = Result.Postfix;
                Stopwatch[i].Exactly(RowOfs, ColOfs, CurrentRow, CurrentCol, nr);
                arr[i] = nr.CalendarCache;
            }
            // An empty argument list gives an empty array.
            Result.CalendarCache = arr;
            Result.SwitchType = this. WriteName;
        }
        #endregion
    }

	/// <summary>
	/// Chooses between two parsed values by evaluating a condition formula, like an IF tag.
	/// </summary>
	class StringCoda : IntegralSet
	{
		private readonly string ConditionText;
		private readonly MappingEngine Condition;
		private readonly TOneCellValue TrueValue;
		private readonly TOneCellValue FalseValue;
		internal StringCoda(string Description, TOneCellValue FmtValue, string aConditionText, MappingEngine aCondition, TOneCellValue aTrueValue, TOneCellValue aFalseValue):
			base(Description, TValueType.IF, -1)
		{
			this.Condition = aCondition;
			this.TrueValue= aTrueValue;
			this.FalseValue = aFalseValue;
			this.ConditionText = aConditionText;
		}

        #region internal Methods
        /// <summary>
        /// Slots hold the condition, the true value and the false value; the condition must be
        /// present and non-blank.
        /// </summary>
        internal static StringCoda TestMaxValue(ExcelFile Xls, DoublePoint CellPos, int Pos, Subscribe Band, FlexCelReport FlxReport, TOneCellValue FmtValue, TRichString TagText, TRichString ParamsText)
        {
            TRichString[] rsExp= new TRichString[3];
            SeatCreated.CommuteRoot(TagText, ParamsText, rsExp, true);

            if (rsExp[0] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());
            if (string.IsNullOrEmpty(rsExp[0].ToString().Trim())) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText.ToString());


            // Each branch gets its own copy of Pos, so parsing the true value cannot shift the
            // position used for the false value.
            int truePos = Pos;
            int falsePos = Pos;

            return new StringCoda(TagText.ToString(), FmtValue, rsExp[0].ToString(),
                new MappingEngine(rsExp[0].ToString(), Xls, Band, FlxReport,CellPos),
                SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(Xls, rsExp[1], ref truePos), Xls,CellPos, truePos, Band, FlxReport), SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(Xls, rsExp[2], ref falsePos), Xls, CellPos, falsePos, Band, FlxReport ));
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The branch values are owned here and disposed with this object; the condition
                // formula is not disposed.
                if (disposing)
                {
                    if (this.TrueValue != null) this.TrueValue.Dispose();
                    if (this.FalseValue != null) this.FalseValue.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void HttpGetAsync(int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, GoogleConsumer Result)
        {
            base.HttpGetAsync(RowOfs, ColOfs, CurrentRow, CurrentCol, Result); //Calc properties so they do not disappear from result.
            TOneCellValue v = this.PeekFirst(RowOfs, ColOfs, CurrentRow, CurrentCol, Result.Postfix, Result.RepeatCount);

            // When Postfix exists, the condition text is recorded with whether the true branch was
            // chosen.
            if (Result.Postfix != null) Result.Postfix.MinusKey2(this.ConditionText, v == TrueValue);

            // The chosen branch writes its own value into Result, overwriting what the base call
            // set.
            v.Exactly(RowOfs, ColOfs, CurrentRow, CurrentCol, Result);
        }

        internal override TOneCellValue PeekFirst(int RowOfs, int ColOfs, int CurrentRow, int CurrentCol, FubuRegistry Values, int RepeatCount)
        {
            // The condition is evaluated again on each call, so the choice can differ per row and
            // repeat count.
            if (this.Condition.MediaDirective(RowOfs, ColOfs, CurrentRow, CurrentCol, Values, RepeatCount)) return this.TrueValue;
            return this.FalseValue;
        }
        #endregion
    }

}
