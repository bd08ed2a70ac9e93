/*
 * Provides row sources and a filter parser for reports. Several VirtualDataTableState types give
 * rows without a record set behind them: a fixed count, one row per color, or a count derived from
 * split data. A LINQ table subclass keeps its copies and states in the filtered type.
 * TLinqFilterParser<T> turns filter text into an IQueryable<T> Where by tokenizing on demand and
 * descending through precedence levels down to single values, checking column names against
 * TLinqFieldDefinitions<T>. The result is an expression tree, so the query provider decides how
 * the filter is evaluated.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using FlexCel.Core;
using System.Linq;
using System.Text;

namespace FlexCel.Report
{
    #region TTableInfo
    /// <summary>
    /// Holds a table name, its source name and two string arrays; the arrays are stored as passed,
    /// not copied.
    /// </summary>
    internal class TTableInfo
    {
        #region Private fields
        private string tableName;
        private string sourceName;
        private string[] fields;
        private string[] values;
        #endregion

        public TTableInfo(string tableName, string sourceName, string[] fields, string[] values)
        {
            this.tableName = tableName;
            this.sourceName = sourceName;
            this.fields = fields;
            this.values = values;
        }

        #region Properties
        public string[] Fields
        {
            get { return fields; }
        }

        public string[] Values
        {
            get { return values; }
        }

        public string TableName
        {
            get { return tableName; }
        }

        public string SourceName
        {
            get { return sourceName; }
        }
        #endregion
    }
    #endregion

    #region TSplitMasterDataTableState
    /// <summary>
    /// Row source whose row count comes from split data rather than from records; each row's only
    /// value is its 1-based index.
    /// </summary>
    internal class TSplitMasterDataTableState: VirtualDataTableState
    {
        #region Private fields
        /// <summary>
        /// Position at which rowCount was last computed; -1 forces a recount on the next RowCount
        /// read.
        /// </summary>
        private int level = -1;
        private int rowCount;
        #endregion

        public TSplitMasterDataTableState(VirtualDataTable table): base(table) { }

        #region Properties
        public override int RowCount
        {
            get
            {
                // Recounts only when Position has changed since the last read. The count is num
                // divided by SplitCount, rounded up: num 10 and SplitCount 4 give (10 - 1) / 4 + 1
                // = 3. A non-positive num or SplitCount gives 0, which also avoids dividing by
                // zero.
                if (level != Position)
                {
                    int num = SplitData.WriteRawValue();
                    int splitCount = SplitData.LineMiddle.SplitCount;
                    if (num <= 0 || splitCount <= 0) rowCount = 0;
                    else rowCount = (num - 1) / splitCount + 1;

                    level = Position;
                }

                return rowCount;
            }
        }
        #endregion

        #region Methods
        public override object GetValue(int column)
        {
            // Every column returns the 1-based row number, so Position 0 reads as 1.
            return Position + 1;
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        public override void MoveToRecord(int id)
        {
        }

        public override void MoveMasterRecord(TMasterDetailLink[] links, TSplitLink endPoints)
        {
            // A new master record may change the split data, so the cached count is invalidated
            // here.
            level = -1;
        }

        public override int FilteredRowCount(TMasterDetailLink[] links)
        {
            // Links are not applied; the filtered count equals the split-based count.
            return RowCount;
        }
        #endregion

        /// <summary>
        /// This property and the two below cast TableData to WithSym32, so a table of another type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        internal CodedIndex SplitData
        {
            get { return ((WithSym32)TableData).Capacity; }
        }

        internal string SplitText { get { return ((WithSym32)TableData).Providers; } }
        internal int SplitNumber { get { return ((WithSym32)TableData).IoDispatcher; } }
    }
    #endregion

    #region TFixedRowsDataTableState
    /// <summary>
    /// Row source that reports the fixed number of rows given at construction and holds no data:
    /// every column of every row reads as null.
    /// </summary>
    internal class TFixedRowsDataTableState: VirtualDataTableState
    {
        #region Private fields
        private int numberOfRows;
        #endregion

        public TFixedRowsDataTableState(VirtualDataTable table, int numberOfRows) : base(table) { this.numberOfRows = numberOfRows; }

        #region Properties
        public override int RowCount
        {
            get { return numberOfRows; }
        }
        #endregion

        #region Methods
        public override object GetValue(int column)
        {
            return null;
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        public override void MoveToRecord(int id)
        {
        }

        #endregion
    }
    #endregion

    #region TColorListDataTableState
    /// <summary>
    /// Row source over an array of colors, one row per element; column 0 yields the row index and
    /// column 1 that color's XamlSource.
    /// </summary>
    internal class TColorListDataTableState : VirtualDataTableState
    {
        #region Private fields
        private RgbFixture[] colors;
        #endregion

        public TColorListDataTableState(VirtualDataTable table, RgbFixture[] colors) : base(table)
        {
            this.colors = colors;
        }

        #region Properties
        public override int RowCount
        {
            get
            {
                // An empty array yields zero rows.
                return colors.Length;
            }
        }
        #endregion

        #region Methods
        public override object GetValue(int column)
        {
            switch (column)
            {
                case 0:
return Position;
                // Indexes by Position, so Position must lie in 0..colors.Length - 1.
                case 1: return colors[Position].XamlSource;
                
                default:
                    return null;
            }
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        public override void MoveToRecord(int id)
        {
        }
        #endregion
    }

    #endregion

    #region TFilteredLinqDataTable
    /// <summary>
    /// LINQ table whose derived copies and states are the filtered variants.
    /// </summary>
    internal class TFilteredLinqDataTable<T> : TLinqDataTable<T>
    {
        #region constructors
        public TFilteredLinqDataTable(string tableName, VirtualDataTable filter, IQueryable<T> table)
            :
            base(tableName, filter, table)
        {
        }

        public TFilteredLinqDataTable(string tableName, VirtualDataTable filter, IQueryable<T> table, TLinqDataTable<T> copyValues, string[] exportFields)
            :
            base(tableName, filter, table, copyValues, exportFields)
        {
        }
        #endregion

        #region internal methods
        protected override VirtualDataTable CreateNewDataTable(string tableName, VirtualDataTable filter, IQueryable<T> table, TLinqDataTable<T> copyValues, string[] exportFields)
        {
            // Overriding the factory keeps tables created from this one in the filtered type
            // instead of the base type.
            return new TFilteredLinqDataTable<T>(tableName, filter, table, copyValues, exportFields);
        }

        public override VirtualDataTableState CreateState(string filterText, TMasterDetailLink[] links, TSplitLink endPoints)
        {
            // Hands this table's Data, Fields and Filters, together with the caller's filter text
            // and links, to the filtered state.
            return new TFilteredLinqDataTableState<T>(this, Data, Fields, Filters, filterText, links, endPoints);
        }

        #endregion
    }
    #endregion

    #region TFilteredLinqDataTableState
    internal class TFilteredLinqDataTableState<T>: TLinqDataTableState<T>
    {
        public TFilteredLinqDataTableState(VirtualDataTable table, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string filterText, TMasterDetailLink[] links, TSplitLink endPoints)
            
            : base(table, data, fields, filters, filterText, links, endPoints)
        {
           
        }
       
    }
    #endregion

    #region TLinqFilterParser
    /// <summary>
    /// Recursive-descent parser for text filters. Precedence from loosest to tightest is: AND/OR,
    /// NOT, one comparison, + and -, * and /, unary sign, then a parenthesized expression or a
    /// single value. tok holds the current token and spos the read position in sp. Each parse
    /// method expects tok to be its first token on entry, and it leaves tok on the first token it
    /// did not use.
    /// </summary>
    internal class TLinqFilterParser<T>
    {
        #region Private fields
        private string sp;
        private int spos;
        private string tok;
        private TLinqFieldDefinitions<T> fieldDef;
        private ParameterExpression parameter;
        /// <summary>
        /// Filter text used only in the column-not-found message; sp is the text actually parsed.
        /// </summary>
        private string sFilter;
        /// <summary>
        /// AND and OR share one table and so one precedence level, applied left to right: a OR b
        /// AND c parses as (a OR b) AND c. AndAlso and OrElse short-circuit.
        /// </summary>
        private static TFilterOperator[] LogicalOp = new TFilterOperator[]{new TFilterOperator("AND", Expression.AndAlso),
																	new TFilterOperator("OR", Expression.OrElse)};


        /// <summary>
        /// Tokens are matched whole, so the order of &lt;, &lt;= and the rest does not matter,
        /// because GetToken has already joined the two-character operators.
        /// </summary>
        private static TFilterOperator[] CompOp = new TFilterOperator[]{new TFilterOperator("<", Expression.LessThan),
																		new TFilterOperator("<=", Expression.LessThanOrEqual),
                                                                        new TFilterOperator(">", Expression.GreaterThan),
                                                                        new TFilterOperator(">=", Expression.GreaterThanOrEqual),
                                                                        new TFilterOperator("<>", Expression.NotEqual),
                                                                        new TFilterOperator("=", Expression.Equal)};

        private static TFilterOperator[] AddOp = new TFilterOperator[]{new TFilterOperator("+", Expression.Add),
                                                                        new TFilterOperator("-", Expression.Subtract)};

        private static TFilterOperator[] MulOp = new TFilterOperator[]{new TFilterOperator("*", Expression.Multiply),
                                                                        new TFilterOperator("/", Expression.Divide)};

        #endregion

        #region Constructors
        public TLinqFilterParser(string filter, TLinqFieldDefinitions<T> fieldDef, string sFilter)
        {
            this.sp = filter;
            this.spos = 0;
            this.fieldDef = fieldDef;
            this.sFilter = sFilter;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Reads the next token into tok, or null at the end. A run of letters, digits, '_' and '.'
        /// forms one token, so 1.5 and a.b are single tokens. Any other character is a token by
        /// itself, except that &lt;=, &lt;&gt; and &gt;= are joined: x&gt;=10 yields x, then &gt;=,
        /// then 10.
        /// </summary>
        private void GetToken()
        {
            while (!eos() && char.IsWhiteSpace(sp[spos])) spos++;

            if (eos()) { tok = null; return; }

            StringBuilder sb = new StringBuilder();
            sb.Append(sp[spos]);
            if (IdChar(sp[spos]))
            {
                spos++;
                while (!eos() && IdChar(sp[spos]))
                {
                    sb.Append(sp[spos]);
                    spos++;
                }
            }
            else spos++;

            string s = sb.ToString();
            char c = SafeChar();
            if ((s == "<" && (c == '=' || c == '>')) || (s == ">" && c == '=')) { s += c; spos++; }
            tok = s;

            return;
        }

        private bool IdChar(char c)
        {
            return (char.IsLetterOrDigit(c) || c == '_' || c == '.');
        }

        private bool eos()
        {
          return spos >= sp.Length;
        }

        private void NextChar()
        {
            if (!eos()) spos++;
        }

        private char SafeChar()
        {
            if (eos()) return '\0';
            return sp[spos];
        }

        
        /// <summary>
        /// Builds x =&gt; filter and returns a function that applies it with Where. A leftover
        /// token or unread text after the expression raises an error, so trailing text is not
        /// ignored.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> Parse()
        {
            // Every column reference made while parsing reads a property of this one parameter, so
            // it must exist before parsing starts.
            parameter = Expression.Parameter(typeof(T), "x");
            GetToken();
            TFilterExpression exp = ParseExpression();
            if (tok != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, tok, sp);

            if (!eos()) FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, sp);
            var filter = Expression.Lambda<Func<T, bool>>(exp.Expr, parameter);

            return (IQueryable<T> o) => o.Where(filter); 
        }

        private TFilterExpression ParseExpression()
        {
            return ParseOr();
        }

        /// <summary>
        /// Parses operand (op operand)* for the given operators. With repeat false only one
        /// operator is taken, so a &lt; b &lt; c stops after a &lt; b and leaves &lt; for the
        /// caller. When operand types differ, MakeCompatible converts one side first, because the
        /// Expression factories reject mismatched types such as int against long.
        /// </summary>
        private TFilterExpression ParseBinary(Func<TFilterExpression> parseOperand, TFilterOperator[] operators, bool repeat)
        {
            TFilterExpression exp = parseOperand();
            if (tok == null) return exp;

            bool found;
            do
            {
                found = false;

                foreach (TFilterOperator p in operators)
                {
                    if (string.Equals(tok, p.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        GetToken();
                        TFilterExpression exp2 = parseOperand();
                        if (exp.Expr.Type != exp2.Expr.Type) MakeCompatible(ref exp, ref exp2);
                        // The combined node keeps the left operand's literal flag.
                        exp = new TFilterExpression(p.Build(exp.Expr, exp2.Expr), exp.IsLiteral);
                        found = true;
                    }
                }
            } while (found && repeat);

            return exp;
        }

        /// <summary>
        /// A literal right side is converted to the left side's type; otherwise the left side is
        /// converted to the right side's type. Example: in [Total] &gt; 5 with Total a double, the
        /// int literal 5 becomes a double. When both sides are literals, the right one follows the
        /// left.
        /// </summary>
        private void MakeCompatible(ref TFilterExpression exp1, ref TFilterExpression exp2)
        {
            if (exp2.IsLiteral)
            {
                exp2.Expr = Expression.Convert(exp2.Expr, exp1.Expr.Type);
                exp2.IsLiteral = exp1.IsLiteral;
            }
            else
            {
                exp1.Expr = Expression.Convert(exp1.Expr, exp2.Expr.Type);
                exp1.IsLiteral = exp2.IsLiteral;
            }
        }

        private TFilterExpression ParseOr()
        {
            return ParseBinary(ParseNot, LogicalOp, true);
        }

        /// <summary>
        /// NOT binds tighter than AND/OR but looser than comparisons, so NOT a = b negates the
        /// whole comparison a = b.
        /// </summary>
        private TFilterExpression ParseNot()
        {
            TFilterExpression exp;
            if (string.Equals(tok, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                GetToken();
                exp = ParseComparison();
                exp.Expr = Expression.Not(exp.Expr);
            }
            else
            {
                exp = ParseComparison();
            }
            return exp;
        }

        private TFilterExpression ParseComparison()
        {
            return ParseBinary(ParseAdditive, CompOp, false);
        }

        private TFilterExpression ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, AddOp, true);
        }

        private TFilterExpression ParseMultiplicative()
        {
            return ParseBinary(ParseUnary, MulOp, true);
        }

        /// <summary>
        /// A + or - counts as a sign only when the character right after it is not whitespace. So
        /// -5 negates 5, while in - 5 the - reaches Col as a plain token. The signed operand is
        /// read with Logical, so a second sign right after the first also reaches Col as a plain
        /// token.
        /// </summary>
        private TFilterExpression ParseUnary()
        {
            if (tok == "+" || tok == "-")
            {
                bool hasMinus = (tok == "-");
                if (!char.IsWhiteSpace(SafeChar()))
                {
                    GetToken();
                    TFilterExpression exp = Logical();

                    if (hasMinus)
                        exp.Expr = Expression.Negate(exp.Expr);

                    return exp;
                }
            }
            return Logical();
        }

        /// <summary>
        /// A ( starts a full sub-expression that must end with ); anything else is a single value.
        /// </summary>
        private TFilterExpression Logical()
        {
            if (tok == "(")
            {
                GetToken();
                return Logical2();
            }

            return Col();

        }

        private TFilterExpression Logical2()
        {
            TFilterExpression exp = ParseExpression();
            if (tok != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, sp);
            GetToken();
            return exp;

        }

        /// <summary>
        /// Reads one value. A quote starts a string constant, and [ starts a bracketed column name.
        /// Otherwise the word is consumed and the next token decides: ( makes it a function call, '
        /// a typed date such as DATE '...', and { an escaped date such as {d '...'}. Failing those,
        /// the word is tried in turn as a column, int, long, double, bool and null, so 3000000000,
        /// which overflows int, becomes a long.
        /// </summary>
        private TFilterExpression Col()
        {

            if (tok == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, sp);
            switch (tok[0])
            {
                case '\'': return new TFilterExpression(Expression.Constant(ReadQuotedString('\'')), false);
                case '[':
                    {
                        string colname = ReadString(']');
                        if (!fieldDef.ContainsColumn(colname)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, colname, sFilter);
                        // Column references are non-literal, so in a mixed comparison the literal
                        // side is converted to the column's type.
                        return new TFilterExpression(Expression.Property(parameter, colname), false);
                    }
            }

            string token = tok;
            GetToken();

            TFilterExpression res;

            if (tok == "(" && ParseFunction(token, out res)) return res;
            if (tok == "'" && ParseDate(token, false, out res)) return res;
            if (token == "{" && ParseEscapedString(token, out res)) return res;


            if (fieldDef.ContainsColumn(token)) return new TFilterExpression(Expression.Property(parameter, token), false);
            int iVal;
            if (int.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out iVal)) return new TFilterExpression(Expression.Constant(iVal), true);
            long lVal;
            if (long.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out lVal)) return new TFilterExpression(Expression.Constant(lVal), true);
            double dVal;
            if (double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out dVal)) return new TFilterExpression(Expression.Constant(dVal), true);
            bool bVal;
            if (bool.TryParse(token, out bVal)) return new TFilterExpression(Expression.Constant(bVal), true);
            // null becomes an object-typed constant and is marked non-literal.
            if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase)) return new TFilterExpression(Expression.Constant(null), false);

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, sp);
            return new TFilterExpression();
        }

        /// <summary>
        /// Handles ISNULL, YEAR, MONTH, DAY and STREQUALS, with tok on the opening ( at entry. Any
        /// other name returns false, so Col goes on to treat the word as a column or literal.
        /// </summary>
        private bool ParseFunction(string name, out TFilterExpression exp)
        {
            switch (name.ToUpperInvariant())
            {
                case "ISNULL":
                    {
                        // Skips the (; Logical2 then reads the argument and the closing ).
                        GetToken();
                        TFilterExpression val = Logical2();
                        exp = new TFilterExpression(Expression.Equal(val.Expr, Expression.Constant(null)), false);
                        return true;
                    }
                case "YEAR":
                    {
                        exp = ParseDatePart("Year");
                        return true;
                    }
                case "MONTH":
                    {
                        exp = ParseDatePart("Month");
                        return true;
                    }
                case "DAY":
                    {
                        exp = ParseDatePart("Day");
                        return true;
                    }
                case "STREQUALS":
                    {
                        // STREQUALS(a, b, mode) needs a comma after each of the first two
                        // arguments, and mode must be IGNORECASE or SAMECASE; both use the current
                        // culture.
                        GetToken();
                        TFilterExpression exp1 = ParseArgument();
                        TFilterExpression exp2 = ParseArgument();
                        StringComparison comp = StringComparison.OrdinalIgnoreCase;
                        switch (tok.ToUpperInvariant())
                        {
                            case "IGNORECASE":
                                comp = StringComparison.CurrentCultureIgnoreCase;
                                break;
                            case "SAMECASE":
                                comp = StringComparison.CurrentCulture;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, tok, sp);
                                break;
                        }

                        GetToken();
                        if (tok != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, sp);

                        MethodInfo mi = typeof(String).GetMethod("Equals", new Type[] { typeof(String), typeof(StringComparison) });

                        Expression isNull1 = Expression.Equal(exp1.Expr, Expression.Constant(null));
                        Expression isNull2 = Expression.Equal(exp2.Expr, Expression.Constant(null));
                        Expression equals = Expression.Call(exp1.Expr, mi, exp2.Expr, Expression.Constant(comp));

                        // If a is null, the result is whether b is also null, so Equals is only
                        // called when a is not null; otherwise the result is a.Equals(b, mode).
                        Expression res = Expression.Condition(isNull1, isNull2, equals);

                        exp = new TFilterExpression(res, false);
                        GetToken();
                        return true;
                    }
            }

            exp = new TFilterExpression();
            return false;
        }

        /// <summary>
        /// Reads (value) and calls the DateTime getter named by datePart on it. For a
        /// Nullable&lt;DateTime&gt; argument, null gives -1 and other values are unwrapped first.
        /// The result is flagged literal, so when it is compared with a non-literal value, the
        /// other side decides the type.
        /// </summary>
        private TFilterExpression ParseDatePart(string datePart)
        {
            GetToken();
            TFilterExpression val = Logical2();
            MethodInfo dtYear = typeof(DateTime).GetProperty(datePart).GetGetMethod();
            Type t = val.Expr.Type;
            TFilterExpression exp;

            if (IsNullable(t))
            {

                exp = new TFilterExpression(
                    Expression.Condition(
                        Expression.Equal(val.Expr, Expression.Constant(null)),
                        Expression.Constant(-1),
                        Expression.Call(Expression.Convert(val.Expr, typeof(DateTime)), dtYear)), true);

            }
            else
            {
                exp = new TFilterExpression(Expression.Call(val.Expr, dtYear), true);
            }
            return exp;

        }

        private bool IsNullable(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Parses one full expression that must be followed by a comma, then moves past the comma.
        /// </summary>
        private TFilterExpression ParseArgument()
        {
            TFilterExpression exp = ParseExpression();
            if (tok != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, tok, spos, sp);
            GetToken();
            return exp;
        }

        /// <summary>
        /// Copies raw characters up to endQuote without tokenizing, so [Unit Price] keeps its
        /// space. A missing endQuote is reported as a missing parenthesis; otherwise endQuote is
        /// skipped and the next token is loaded.
        /// </summary>
        private string ReadString(char endQuote)
        {
            StringBuilder sb = new StringBuilder();
            while (!eos() && SafeChar() != endQuote)
            {
                sb.Append(SafeChar());
                NextChar();
            }

            if (SafeChar() != endQuote) FlxMessages.ThrowException(FlxErr.ErrMissingParen, sp);
            NextChar();
            GetToken();
            return sb.ToString();
        }

        /// <summary>
        /// Handles {d '...'}, {t '...'} and {ts '...'}: tok holds the letter after {, any other
        /// letter raises an error, and the closing } is required.
        /// </summary>
        private bool ParseEscapedString(string startToken, out TFilterExpression exp)
        {
            string sFunc = tok;
            GetToken();

            if (!ParseDate(sFunc, true, out exp)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, sFunc, sp);
            
            if (tok != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, sp);
            GetToken();
            return true;
        }

        /// <summary>
        /// Reads the quoted text that follows. If dateType names a date form, the text is parsed
        /// exactly with invariant culture, and text that does not match raises an error rather than
        /// returning false.
        /// </summary>
        private bool ParseDate(string dateType, bool escaped, out TFilterExpression exp)
        {
				// Start of the quoted text, put back into spos when dateType is not a date
				// keyword.
				int rPos = spos;
            string dateText = ReadQuotedString('\'');

            int pos = escaped ? escapedDateTimeInt(dateType) : keywordDateTimeInt(dateType);

            if (pos >= 0)
            {
                // Index 0 is a date, 1 a time and 2 both; keywordDateTimeInt and
                // escapedDateTimeInt must return indexes in this order.
                string[] format = {"yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"};

                string timeFormat = format[pos];
                DateTime dt;
                // NoCurrentDateDefault gives a time-only value the date of DateTime.MinValue
                // instead of today's date, so TIME constants do not depend on when the filter
                // runs.
                if (DateTime.TryParseExact(dateText, timeFormat, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out dt))
                {
                    exp = new TFilterExpression(Expression.Constant(dt), true);
                    return true;
                }
                else
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, dateText, sp, timeFormat);
                }
            }

				spos = rPos;
				exp = new TFilterExpression();
            return false;
        }

        /// <summary>
        /// Maps DATE, TIME and TIMESTAMP, in any letter case, to the format index; -1 means the
        /// word is not a date keyword.
        /// </summary>
        private int keywordDateTimeInt(string dateType)
        {
            switch (dateType.ToUpperInvariant())
            {
                case "DATE":
                    return 0;
                case "TIME":
                    return 1;
                case "TIMESTAMP":
                    return 2;
            }

            return -1;
        }

        /// <summary>
        /// Escaped form of the same mapping: D, T and TS.
        /// </summary>
        private int escapedDateTimeInt(string dateType)
        {
            switch (dateType.ToUpperInvariant())
            {
                case "D":
                    return 0;
                case "T":
                    return 1;
                case "TS":
                    return 2;
            }

            return -1;
        }

        /// <summary>
        /// Reads from spos, just past the opening quote, up to the closing quote, raises an error
        /// on unterminated text, and then loads the token after it.
        /// </summary>
        private string ReadQuotedString(char quote)
        {
            StringBuilder sb = new StringBuilder();
            bool closed = ReadUntilQuote(sb, quote);
            if (!closed) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, sp);
            GetToken();
            return sb.ToString();
        }

        /// <summary>
        /// A doubled quote stands for one quote character: 'it''s' reads as it's. Returns true on a
        /// single closing quote, with spos just past it, and false if the text ends first.
        /// </summary>
        private bool ReadUntilQuote(StringBuilder sb, char quote)
        {
            while (!eos())
            {
                if (SafeChar() == quote)
                {
                    NextChar();
                    if (SafeChar() != quote) return true;
                }
                sb.Append(SafeChar());
                NextChar();
            }
            return false;
        }
        #endregion
    }
    #endregion

    #region TFilterExpression
    /// <summary>
    /// Pairs a built expression with the flag MakeCompatible uses to pick which operand to convert.
    /// Numbers, bools, dates and date parts set the flag; strings, columns and null do not.
    /// </summary>
    internal struct TFilterExpression
    {
        internal Expression Expr;
        internal bool IsLiteral;

        internal TFilterExpression(Expression expr, bool isLiteral)
        {
            Expr = expr;
            IsLiteral = isLiteral;
        }
    }
    #endregion

    #region TFilterOperator
    /// <summary>
    /// An operator token, matched case-insensitively so and or And also work, together with the
    /// Expression factory that joins its two operands.
    /// </summary>
    internal struct TFilterOperator
    {
        internal string Name;
        internal Func<Expression, Expression, Expression> Build;

        internal TFilterOperator(string name, Func<Expression, Expression, Expression> build)
        {
            Name = name;
            Build = build;
        }
    }
    #endregion
}
