/*
 * Parses a textual filter into a LINQ predicate over T and returns a function that applies it to
 * an IQueryable<T> with Where. BeginAsync creates the lambda parameter, reads the first token and
 * starts a recursive-descent parser. The levels, from loosest to tightest, are AND/OR, optional
 * NOT, one comparison, + and -, * and /, unary sign, and then parentheses and primary factors. All
 * levels share one cursor (data, currentPosition) and a one-token lookahead in token: each level
 * expects token to already hold its first token and leaves it on the first token it did not
 * consume. Column references are checked against columns and become property accesses on the
 * parameter x, while literals become constants flagged so that PrepareConversions can convert them
 * to the other operand's type.
 */
using System;

using FlexCel.Core;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;
#pragma warning restore SA1649 // SA1649FileNameMustMatchTypeName

namespace FlexCel.Report
{
    internal class BadJob2<T>
    {
        private string data;
        /// <summary>
        /// Index of the next unread character, advanced both by GetToken and by the raw readers
        /// ReadQuoted and ReadUntil.
        /// </summary>
        private int currentPosition;

        /// <summary>
        /// Lookahead token; it is null once the input is exhausted.
        /// </summary>
        private string token;
        /// <summary>
        /// Columns the filter may reference; a bracketed name not in this set raises
        /// ErrColumNotFound, and an unbracketed one is tried as a literal instead.
        /// </summary>
        private readonly TLinqFieldDefinitions<T> columns;
        /// <summary>
        /// Lambda parameter created by BeginAsync; it must exist before parsing starts because
        /// column factors build property accesses on it.
        /// </summary>
        private ParameterExpression x;
        private readonly string instructionName;
        public BadJob2(string data, TLinqFieldDefinitions<T> columns, string instructionName)
        {
            this.data = data;
            this.currentPosition = 0;
            this.columns = columns;
            this.instructionName = instructionName;
        }

        /// <summary>
        /// Skips whitespace, then takes either a run of identifier characters or a single other
        /// character, and finally joins '&lt;' with '=' or '&gt;', and '&gt;' with '=', into one
        /// token. For example, "Price&gt;=10.5 AND x" yields "Price", "&gt;=", "10.5", "AND", "x";
        /// because '.' counts as an identifier character, decimals and dotted names stay whole.
        /// </summary>
        private void GetToken()
        {
            while (!IsEnd() && char.IsWhiteSpace(data[currentPosition])) currentPosition++;
            if (IsEnd()) { this.token = null; return; }

            StringBuilder st = new StringBuilder();
            st.Append(data[currentPosition]);
            if (IsIdentifierChar(data[currentPosition]))
            {
                currentPosition++;
                while (!IsEnd() && IsIdentifierChar(data[currentPosition]))
                {
                    st.Append(data[currentPosition]);
                    currentPosition++;
                }
            }
            else currentPosition++; //read one more char

            string t = st.ToString();
            char c = CurrentChar();
            if ((t == "<" && (c == '=' || c == '>')) || (t == ">" && c == '='))
            {
                t = t + c.ToString();
                currentPosition++;
            }

            this.token = t;
        }

        private bool IsIdentifierChar(char c)
        {
            if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
            return false;
        }

        private bool IsEnd()
        {
            return currentPosition >= data.Length;
        }

        private void ReadChar()
        {
            if (!IsEnd()) currentPosition++;
        }

        private char CurrentChar()
        {
            if (IsEnd()) return '\0';
            return data[currentPosition];
        }

        public Func<IQueryable<T>, IQueryable<T>> BeginAsync()
        {
            // The parameter must be set first, since Factor uses x while parsing.
            this.x = Expression.Parameter(typeof(T), "x");
            GetToken();
            TLinqExpression exp = Relational();
            // A leftover token means parsing stopped early. For "a = 1)" the parse ends at ")",
            // which no level accepts, so ErrUnexpectedId is raised.
            if (token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, data);
            if (!IsEnd()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, data, "");
            Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(exp.Expression, x);

            // The expression tree is built once and reused on every call of the returned function.
            return q => q.Where(filter);
        }

        /// <summary>
        /// Top of the grammar; Parenthesis and Parameter re-enter here for nested expressions.
        /// </summary>
        private TLinqExpression Relational()
        {
            return Conditional();
        }

        /// <summary>
        /// Parses a left-associative chain: reads one operand from nextLevel, and while token
        /// matches an operator (ignoring case) consumes it, reads the right operand and folds both
        /// into exp1. With repeat false, only one pass is made over the operator list. The result
        /// keeps the left operand's constant flag.
        /// </summary>
        private TLinqExpression BinaryOp(Func<TLinqExpression> nextLevel, TLinqOperator[] operators, bool repeat)
        {
            TLinqExpression exp1 = nextLevel();
            if (token == null) return exp1;
            bool again;
            do
            {
                again = false;
                foreach (TLinqOperator p in operators)
                {
                    if (string.Equals(token, p.CompareFunction, StringComparison.OrdinalIgnoreCase))
                    {
                        GetToken();
                        TLinqExpression exp2 = nextLevel();
                        // Operands of different types are reconciled before the operator node is
                        // built.
                        if (exp1.Expression.Type !=  exp2.Expression.Type) PrepareConversions(ref exp1, ref exp2);
                        exp1 = new TLinqExpression(p.Operation(exp1.Expression, exp2.Expression), exp1.IsConstant);
                        again = true;
                    }
                }
            } while (again && repeat);
            return exp1;
        }

        /// <summary>
        /// The flagged constant side is converted to the other side's type. For example, an int?
        /// column compared with the literal 5 converts 5 to int?. If the right side is not
        /// constant, the left side is converted regardless of its own flag, and the converted side
        /// takes the other side's flag. Both parameters are passed by ref because TLinqExpression
        /// is a struct.
        /// </summary>
        private void PrepareConversions(ref TLinqExpression exp1, ref TLinqExpression exp2)
        {
            //The constant side is converted to the type of the other side.
            if (exp2.IsConstant)
            {
                exp2.Expression = Expression.Convert(exp2.Expression, exp1.Expression.Type);
                exp2.IsConstant = exp1.IsConstant;
            }
            else
            {
                exp1.Expression = Expression.Convert(exp1.Expression, exp2.Expression.Type);
                exp1.IsConstant = exp2.IsConstant;
            }
        }

        #pragma warning disable 169

        private static TLinqOperator[] ConditionalOperation = new TLinqOperator[]
        {
            new TLinqOperator("AND", Expression.AndAlso),
            new TLinqOperator("OR", Expression.OrElse)
        };

        #pragma warning restore 169

        /// <summary>
        /// AND and OR share one level, so they bind left to right with equal precedence: "a OR b
        /// AND c" becomes "(a OR b) AND c".
        /// </summary>
        private TLinqExpression Conditional()
        {
            return BinaryOp(Factor3, ConditionalOperation, true);
        }

        #pragma warning disable 169

        private static TLinqOperator[] RelationalOperation = new TLinqOperator[]
        {
            new TLinqOperator("<", Expression.LessThan),
            new TLinqOperator("<=", Expression.LessThanOrEqual),
            new TLinqOperator(">", Expression.GreaterThan),
            new TLinqOperator(">=", Expression.GreaterThanOrEqual),
            new TLinqOperator("<>", Expression.NotEqual),
            new TLinqOperator("=", Expression.Equal)
        };

        #pragma warning restore 169

        /// <summary>
        /// A single comparison; repeat is false, so comparisons are not chained in further passes.
        /// </summary>
        private TLinqExpression Relational2()
        {
            return BinaryOp(Arithmetic, RelationalOperation, false);
        }

        #pragma warning disable 169

        private static TLinqOperator[] BinArithmeticOperation = new TLinqOperator[]
        {
            new TLinqOperator("+", Expression.Add),
            new TLinqOperator("-", Expression.Subtract)
        };

        #pragma warning restore 169

        private TLinqExpression Arithmetic()
        {
            return BinaryOp(Term, BinArithmeticOperation, true);
        }

        #pragma warning disable 169

        private static TLinqOperator[] TermOperation = new TLinqOperator[]
        {
            new TLinqOperator("*", Expression.Multiply),
            new TLinqOperator("/", Expression.Divide)
        };

        #pragma warning restore 169

        private TLinqExpression Term()
        {
            return BinaryOp(Factor2, TermOperation, true);
        }

        /// <summary>
        /// NOT applies to one comparison, not to a whole AND/OR chain: in "NOT a = 1 AND b = 2"
        /// only "a = 1" is negated.
        /// </summary>
        private TLinqExpression Factor3()
        {
            if (string.Equals(token, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                GetToken();
                TLinqExpression factor = Relational2();
                return new TLinqExpression(Expression.Not(factor.Expression), factor.IsConstant);
            }
            return Relational2();
        }

        /// <summary>
        /// A leading + or - is a sign only when the character right after it is not whitespace;
        /// currentPosition is already just past the one-character token. A "-" wraps the operand in
        /// Negate and keeps its constant flag, while a "+" is dropped.
        /// </summary>
        private TLinqExpression Factor2()
        {
            bool minus = token == "+" || token == "-";
            if (minus && !char.IsWhiteSpace(this.CurrentChar())) //if not it is a relation plus, like in 1 + 3
            {
                bool isNegative = token == "-";
                GetToken();
                TLinqExpression factor = Factor1();
                if (isNegative) factor.Expression = Expression.Negate(factor.Expression);
                return factor;
            }
            return Factor1();
        }

        /// <summary>
        /// Called after "(" has been consumed. It parses a full expression, requires ")" and steps
        /// past it.
        /// </summary>
        private TLinqExpression Parenthesis()
        {
            TLinqExpression exp = Relational();
            if (token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, data);
            GetToken();
            return exp;
        }


        private TLinqExpression Factor1()
        {
            if (token == "(")
            {
                GetToken();
                return Parenthesis();
            }
            return Factor();
        }

        /// <summary>
        /// Handles YEAR, MONTH and DAY by calling the matching DateTime property getter on the
        /// parenthesised argument. For a nullable argument, a null value yields -1; otherwise the
        /// value is converted to DateTime first. For example, YEAR([Due]) with Due null gives -1.
        /// The result is flagged constant, so when it is the right operand of a mixed-type
        /// operation it is the side that gets converted.
        /// </summary>
        private TLinqExpression DateMethods(string methodName)
        {
            GetToken();
            TLinqExpression paramater = Parenthesis();
            PropertyInfo pi = typeof(DateTime).GetProperty(methodName);
            MethodInfo getMethod = pi.GetGetMethod();
            Type pType = paramater.Expression.Type;
            TLinqExpression result;
            if (IsNullableType(pType))
            {
                result = new TLinqExpression(Expression.Condition
                    (
                        Expression.Equal(paramater.Expression, Expression.Constant(null)),
                        Expression.Constant(-1),
                        Expression.Call(Expression.Convert(paramater.Expression, typeof(DateTime)), getMethod)),
                    true);
            }
            else result = new TLinqExpression(Expression.Call(paramater.Expression, getMethod), true);

            return result;
        }

        private bool IsNullableType(Type type)
        {
            return FrameData.EnterMode(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Syntax is STREQUALS(a, b, IGNORECASE|SAMECASE). Each Parameter call consumes one
        /// argument and its comma, the mode word selects a current-culture comparison, and any
        /// other word raises ErrUnexpectedId. The built test returns whether b is null when a is
        /// null, and otherwise a.Equals(b, mode), so Equals is never called on a null a.
        /// </summary>
        private TLinqExpression StrEqualsMethod()
        {
            GetToken();
            TLinqExpression param1 = Parameter();
            TLinqExpression param2 = Parameter();
            StringComparison sc = StringComparison.OrdinalIgnoreCase;
            switch (token.ToUpperInvariant())
            {
                case "IGNORECASE":
                    sc = StringComparison.CurrentCultureIgnoreCase;
                    break;
                case "SAMECASE":
                    sc = StringComparison.CurrentCulture;
                    break;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, data);
                    break;
            }
            GetToken();
            if (token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, data);
            MethodInfo mi = typeof(string).GetMethod("Equals", new Type[]{typeof(string), typeof(StringComparison)});

            Expression pi1Null = Expression.Equal(param1.Expression, Expression.Constant(null));
            Expression pi2Null = Expression.Equal(param2.Expression, Expression.Constant(null));

            Expression c = Expression.Call(param1.Expression, mi, param2.Expression, Expression.Constant(sc));
            Expression cond = Expression.Condition(pi1Null, pi2Null, c);
            TLinqExpression result = new TLinqExpression(cond, false);
            // Steps past the closing parenthesis checked above.
            GetToken();
            return result;
        }

        /// <summary>
        /// Reads one argument that must be followed by a comma, and consumes the comma.
        /// </summary>
        private TLinqExpression Parameter()
        {
            TLinqExpression param1 = Relational();
            if (token != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, token, currentPosition, data);
            GetToken();

            return param1;
        }

        /// <summary>
        /// On entry, token is the first token of the factor; each successful branch returns with
        /// token already past the factor.
        /// </summary>
        private TLinqExpression Factor()
        {
            if (this.token == null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, data);
            string currentToken = token;
            switch (currentToken)
            {
                    #region string literal

                // GetToken has already consumed the opening quote, so ReadString reads raw
                // characters from the current position.
                case "'":
                    return new TLinqExpression(Expression.Constant(ReadString('\'')), false);
                #endregion
                // Bracketed names are read raw up to ']', so they may contain spaces or symbols
                // that GetToken would split.
                case "[":
                    {
                        string column = ReadUntil(']');
                        if (!columns.ContainsColumn(column)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, column, this.instructionName);
                        return new TLinqExpression(Expression.Property(x, column), false);
                    }
                #region function call
                default:
                    // Looks one token ahead to tell function calls, date literals and the brace
                    // form apart from plain names and numbers.
                    GetToken();
                    TLinqExpression result;
                    // For an unknown name followed by "(", IsFunctionCall returns false and the
                    // checks below continue.
                    if (token == "(" &&
                        IsFunctionCall(currentToken, out result)) return result;
                    if (token == "'" && TryReadDateLiteral(currentToken, false, out result)) return result;
                    if (currentToken == "{" && IsBinaryString(currentToken, out result)) return result;
                    if (columns.ContainsColumn(currentToken)) return new TLinqExpression(Expression.Property(x, currentToken), false);
                    int i;
                    // Numbers are tried from narrowest to widest: "5" becomes int, "3000000000"
                    // overflows int and becomes long, and "1.5" becomes double; all of them are
                    // flagged constant.
                    if (int.TryParse(currentToken, NumberStyles.Any, CultureInfo.InvariantCulture, out i)) return new TLinqExpression(Expression.Constant(i), true);
                    long l;
                    if (long.TryParse(currentToken, NumberStyles.Any, CultureInfo.InvariantCulture, out l)) return new TLinqExpression(Expression.Constant(l), true);
                    double d;
                    if (double.TryParse(currentToken, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return new TLinqExpression(Expression.Constant(d), true);
                    bool b;
                    if (bool.TryParse(currentToken, out b)) return new TLinqExpression(Expression.Constant(b), true);
                    if (string.Equals(currentToken, "null", StringComparison.OrdinalIgnoreCase)) return new TLinqExpression(Expression.Constant(null), false);
                    break;
                #endregion
            }
            // Reached for any token that no branch accepted.
            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, currentToken, this.data);
            return default(TLinqExpression); //avoid warning, won't execute.

        }

        /// <summary>
        /// Names are matched ignoring case. On entry token is "(", and each branch consumes the
        /// call through its closing parenthesis; ISNULL builds an equality test against null.
        /// </summary>
        private bool IsFunctionCall(string functionName, out TLinqExpression result)
        {
            switch (functionName.ToUpperInvariant())
            {
                case "ISNULL":
                    {
                        GetToken();
                        TLinqExpression param = Parenthesis();
                        result = new TLinqExpression(Expression.Equal(param.Expression, Expression.Constant(null)), false);
                        return true;
                    }
                case "YEAR":
                    result = DateMethods("Year");
                    return true;
                case "MONTH":
                    result = DateMethods("Month");
                    return true;
                case "DAY":
                    result = DateMethods("Day");
                    return true;
                case "STREQUALS":
                    result = StrEqualsMethod();
                    return true;
            }

            result = default(TLinqExpression);
            return false;

        }

        /// <summary>
        /// Maps the brace-form specifier (d, t, ts) to an index into the format table in
        /// TryReadDateLiteral; -1 means the text is not a date specifier.
        /// </summary>
        private int ShortFormatIndex(string standardCase)
        {
            switch (standardCase.ToUpperInvariant())
            {
                case "D":
                    return 0;
                case "T":
                    return 1;
                case "TS":
                    return 2;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// The same mapping for the keyword form: DATE, TIME and TIMESTAMP.
        /// </summary>
        private int LongFormatIndex(string customization)
        {
            switch (customization.ToUpperInvariant())
            {
                case "DATE":
                    return 0;
                case "TIME":
                    return 1;
                case "TIMESTAMP":
                    return 2;
                default:
                    return -1;
            }


        }

        /// <summary>
        /// Reads up to the closing delimiter and then loads the next token; an unterminated literal
        /// raises ErrUnterminatedString.
        /// </summary>
        private string ReadString(char fillUntil)
        {
            StringBuilder st = new StringBuilder();
            if (!ReadQuoted(st, fillUntil)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, this.data);
            GetToken();
            return st.ToString();

        }

        /// <summary>
        /// A doubled delimiter stands for one literal delimiter. For the input a''b' the first
        /// quote is followed by another, so one quote is appended and reading continues. The last
        /// quote is followed by end of input ('\0'), so the method returns true with a'b in st.
        /// </summary>
        private bool ReadQuoted(StringBuilder st, char end)
        {

            while (!IsEnd())
            {
                if (CurrentChar() == end)
                {
                    ReadChar();
                    if (CurrentChar() != end) return true;
                }

                st.Append(CurrentChar());
                ReadChar();
            }
            return false;
        }

        /// <summary>
        /// If c is never found, ErrMissingParen is raised; otherwise the method steps past c and
        /// loads the next token.
        /// </summary>
        private string ReadUntil(char c)
        {
            StringBuilder st = new StringBuilder();
            while (!IsEnd() && CurrentChar() != c)
            {
                st.Append(CurrentChar());
                ReadChar();
            }
            if (CurrentChar() != c) FlxMessages.ThrowException(FlxErr.ErrMissingParen, data);
            ReadChar();
            GetToken();
            return st.ToString();
        }

        /// <summary>
        /// Handles the brace form {d 'yyyy-MM-dd'}. On entry token is the specifier, the next token
        /// must be the opening quote, and a closing "}" is required. An unknown specifier raises
        /// ErrUnexpectedId rather than returning false.
        /// </summary>
        private bool IsBinaryString(string binVarNameOrFalse, out TLinqExpression result)
        {
            string binVarName = this.token;
            GetToken();
            if (!TryReadDateLiteral(binVarName, true, out result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, binVarName, this.data);
            if (this.token != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, data);
            GetToken();
            return true;
        }

        /// <summary>
        /// On entry the opening quote has been consumed, and the quoted text is read first. If the
        /// specifier is not a known date keyword, currentPosition is rewound to just after the
        /// quote and false is returned so that Factor can try other readings. A known specifier
        /// whose text does not match its pattern raises ErrInvalidFilterDateTime.
        /// </summary>
        private bool TryReadDateLiteral(string formatspecifier, bool isBinaryString, out TLinqExpression constValue)
        {
            int oldPosition = currentPosition;
            string value = ReadString('\'');
            int formatType = (isBinaryString) ? ShortFormatIndex(formatspecifier) : LongFormatIndex(formatspecifier);

            if (formatType < 0)
            {
                constValue = default(TLinqExpression);
                currentPosition = oldPosition;
                return false;
            }

            string[] format = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
            DateTime date;
            // With NoCurrentDateDefault, a TIME literal such as '13:45:00' falls on the minimum
            // date instead of today.
            if (DateTime.TryParseExact(value, format[formatType], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out date))
            {
                constValue = new TLinqExpression(Expression.Constant(date), true);
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, value, data, format[formatType]);
            constValue = default(TLinqExpression);
            return false;
        }
    }
}
