/*
 * Compiles a text filter into a LINQ predicate over T and returns a function that applies it with
 * Where. TLinqFilterParser is a recursive-descent parser. FromAll loads the first token and starts
 * at the lowest precedence level, and each level calls the next higher one: AND/OR, then NOT,
 * comparisons, + and -, * and /, unary signs, and finally parentheses and single factors. All
 * levels share the cursor FPos and the lookahead FToken. Each level expects FToken to hold its
 * first token on entry and leaves it on the token that follows. Column names resolve through
 * TLinqFieldDefinitions into member accesses on the single lambda parameter. Operands of different
 * types are converted to a common type before each binary node is built.
 */
namespace FlexCel.Report
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using FlexCel.Core;

    internal class TLinqFilterParser<T>
    {
        private readonly string FElement;
        /// <summary>
        /// Index of the next unread character. FToken is the current lookahead, and it is null at
        /// the end of the input.
        /// </summary>
        private int FPos;
        private string FToken;
        private readonly TLinqFieldDefinitions<T> FDefs;
        /// <summary>
        /// Created by FromAll. Every column reference built in TFactor uses this parameter, so
        /// FromAll must run before any parsing.
        /// </summary>
        private ParameterExpression FDataTablex;
        private readonly string FVarName;

        public TLinqFilterParser(string aFilter, TLinqFieldDefinitions<T> aDefs, string varName)
        {
            FElement = aFilter;
            FPos = 0;
            FDefs = aDefs;
            FVarName = varName;
        }

        /// <summary>
        /// Each entry pairs the operator text, matched case-insensitively through Library, with the
        /// Expression factory that Layout applies to the two operands.
        /// </summary>
        private static readonly XshdReference[] TOperators =
        {
            new XshdReference("<", Expression.LessThan),
            new XshdReference("<=", Expression.LessThanOrEqual),
            new XshdReference(">", Expression.GreaterThan),
            new XshdReference(">=", Expression.GreaterThanOrEqual),
            new XshdReference("<>", Expression.NotEqual),
            new XshdReference("=", Expression.Equal),
        };

        private static readonly XshdReference[] TBinaryOperators =
        {
            new XshdReference("+", Expression.Add),
            new XshdReference("-", Expression.Subtract),
        };

        private static readonly XshdReference[] TMultiplyOperators =
        {
            new XshdReference("*", Expression.Multiply),
            new XshdReference("/", Expression.Divide),
        };

        /// <summary>
        /// AND and OR share one table, so they have equal precedence and group left to right: a OR
        /// b AND c is (a OR b) AND c.
        /// </summary>
        private static readonly XshdReference[] TBooleanOperators =
        {
            new XshdReference("AND", Expression.AndAlso),
            new XshdReference("OR", Expression.OrElse),

        };


        /// <summary>
        /// A token is either a run of letters, digits, '_' and '.', or a single other character. So
        /// 1.5 and Table.Field each come back as one token. A quote or bracket comes back alone,
        /// with FPos just after it, for the raw readers GetString and GetBracketed.
        /// </summary>
        private void NextToken()
        {
            while (!IsEof() && char.IsWhiteSpace(FElement[FPos]))
                FPos++;

            if (IsEof())
            {
                FToken = null;
                return;
            }

            var tok = new StringBuilder();
            tok.Append(FElement[FPos]);

            if (IsIdChar(FElement[FPos]))
            {
                FPos++;
                while (!IsEof() && IsIdChar(FElement[FPos]))
                {
                    tok.Append(FElement[FPos]);
                    FPos++;
                }
            }
            else
            {
                FPos++;
            }

            var result = tok.ToString();
			
			// Builds the two-character operators: "<" followed by '=' or '>', and ">" followed by
			// '=', become "<=", "<>" and ">=".
			var nextChar = NextChar();
			if ((result == "<" && (nextChar == '=' || nextChar == '>')) ||
			    (result == ">" && nextChar == '='))
			{
				result += nextChar;
                FPos++;
			}

            FToken = result;
        }

        private bool IsIdChar(char c)
        {
            if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
            return false;
        }

        private bool IsEof()
        {
            return FPos >= FElement.Length;
        }

        private void Advance()
        {
            if (!IsEof()) FPos++;
        }

        private char NextChar()
        {
            if (IsEof()) return (char)0;
            return FElement[FPos];
        }

        /// <summary>
        /// Example: "Price &gt; 10 AND NOT Name = 'x'" becomes a lambda over x testing the Price
        /// member against 10 and-also the negation of Name equal to "x". The 10 is converted to
        /// Price's type when the two types differ.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> FromAll()
        {
            FDataTablex = Expression.Parameter(typeof(T), "x");

            NextToken();
            var body = TopSimple();
            // A token left over, such as a stray ")", means the text was not fully consumed.
            if (FToken != null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, FToken, FElement);
            if (!IsEof())
                FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FElement, string.Empty);
            var filter = Expression.Lambda<Func<T, bool>>(body.Expr, FDataTablex);
            return l => l.Where(filter);
        }

        private TExpression TopSimple()
        {
            TExpression ret = RecursivePart(TBooleanOperators, NotExpr);
            return ret;
        }

        /// <summary>
        /// Parses one operand with baseComparer. While the current token matches an operator in
        /// opers, it consumes the operator, parses the right operand and builds a node on top of
        /// the result so far. This gives left-to-right grouping: 10 - 3 - 2 is (10 - 3) - 2 = 5.
        /// With repeat false the table is scanned only once.
        /// </summary>
        private TExpression RecursivePart(XshdReference[] opers, Func<TExpression> baseComparer, bool repeat = true)
        {
            TExpression leftOperand = baseComparer();

            if (FToken == null) return leftOperand;

            bool flag;
            do
            {
                flag = false;
                foreach (var comp in opers)
                {
                    if (string.Equals(FToken, comp.Library, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        var rightOperand = baseComparer();
                        // The Expression comparison and arithmetic factories reject operands of
                        // differing types, so one side is converted first.
                        if (leftOperand.Expr.Type != rightOperand.Expr.Type)
                            Transform(ref leftOperand, ref rightOperand);

                        leftOperand = new TExpression(comp.Layout(leftOperand.Expr, rightOperand.Expr));
                        flag = true;
                    }
                }
            } while (flag && repeat);

            return leftOperand;
        }

        /// <summary>
        /// The operand whose type has the lower TypePriority value sets the type, and on a tie the
        /// right side is converted. Example: for a double column compared with 5 (int), the
        /// priorities are 0 and 30, so 5 is converted to double.
        /// </summary>
        private void Transform(ref TExpression left, ref TExpression right)
        {
            int typeL = TypePriority(left.Expr.Type);
            int typeR = TypePriority(right.Expr.Type);

            if (typeL <= typeR)
                right.Expr = Expression.Convert(right.Expr, left.Expr.Type);
            else
                left.Expr = Expression.Convert(left.Expr, right.Expr.Type);
        }

        private int TypePriority(Type aType)
        {
            if (aType == typeof(double)) return 0;
            if (aType == typeof(string)) return 5;
            if (aType == typeof(Int64)) return 10;
            if (aType == typeof(UInt64)) return 20;
            if (aType == typeof(int)) return 30;
            if (aType == typeof(uint)) return 40;
            if (aType == typeof(short)) return 50;
            if (aType == typeof(ushort)) return 60;
            if (aType == typeof(sbyte)) return 70;
            if (aType == typeof(byte)) return 80;
            if (aType == typeof(DateTime)) return 90;
            
            // Unlisted types, including nullable ones, get -1 and so always set the type.
            // Comparing a DateTime? column with a DateTime literal therefore converts the literal
            // to DateTime?.
            return -1;
        }

        /// <summary>
        /// NOT applies to a single comparison: NOT a = 1 AND b = 2 negates only a = 1.
        /// </summary>
        private TExpression NotExpr()
        {
            TExpression ret;
            if (string.Equals(FToken, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                ret = ComparisonExpr();
                ret.Expr = Expression.Not(ret.Expr);
            }
            else
            {
                ret = ComparisonExpr();
            }

            return ret;
        }

        private TExpression ComparisonExpr()
        {
            return RecursivePart(TOperators, AdditiveExpr, false);
        }

        private TExpression AdditiveExpr()
        {
            return RecursivePart(TBinaryOperators, MultiplicativeExpr);
        }

        private TExpression MultiplicativeExpr()
        {
            return RecursivePart(TMultiplyOperators, UnaryExpr);
        }

        private TExpression UnaryExpr()
        {
        	// A sign counts as unary only when the character right after it is not whitespace. So
        	// "-5" is negated, but in "- 5" the sign is passed to ParenOrFactor as an ordinary
        	// token.
        	if (FToken == "+" || FToken == "-")
            {
                bool negate = FToken == "-";
                if (!char.IsWhiteSpace(NextChar()))
                {
                    NextToken();
                    var y = ParenOrFactor();
                    if (negate)
                        y.Expr = Expression.Negate(y.Expr);
                    return y;
                }
            }

            return ParenOrFactor();
        }

        /// <summary>
        /// Called with the opening parenthesis already consumed. Parses a full boolean expression,
        /// then requires and consumes the closing parenthesis.
        /// </summary>
        private TExpression Primary()
        {
            var subExpr = TopSimple();

			if (FToken != ")") 
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FElement);

            NextToken();
            return subExpr;
        }

        private TExpression ParenOrFactor()
        {
            if (FToken == "(")
            {
                NextToken();
                return Primary();
            }
            
            return TFactor();
        }

        /// <summary>
        /// The order of checks matters. Quoted strings and bracketed names are read raw first.
        /// Otherwise the token is consumed, and the token after it decides between a function call,
        /// a typed string literal or an ODBC-style literal in braces. Only then are column names,
        /// numbers, booleans and null tried.
        /// </summary>
        private TExpression TFactor()
        {
            if (FToken == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FElement);
            var tok = FToken;
            if (tok.StartsWith("'", StringComparison.Ordinal))
            {
                return new TExpression(Expression.Constant(GetString('\'')));
            }
            if (tok == "[")
            {
            	// Bracketed names are read as raw text up to ']', so they may contain spaces or
            	// operator characters.
            	var cName = GetBracketed(']');
				if (!FDefs.ContainsColumn(cName))	FlxMessages.ThrowException(FlxErr.ErrColumNotFound, cName, FVarName);
                return new TExpression(TFieldExpressions<T>.GetNestedPropExpression<object>(FDefs.GetProperties(cName, FVarName), FDataTablex));
            }

            NextToken();
            
            TExpression ret;
            // An unknown name followed by "(" falls through to the later checks, with "(" as the
            // current token.
            if (FToken == "(" && DoFunction(tok, out ret))
                return ret;
            if (FToken == "'" && DoStringsDt(tok, false, out ret))
                return ret;
            if (tok == "{" && DoDateLiteral(tok, out ret))
            	return ret;

            // Column names are checked before literals, so a column whose name looks like a number
            // or like true takes precedence.
            if (FDefs.ContainsColumn(tok))
                return new TExpression(TFieldExpressions<T>.GetNestedPropExpression<object>(FDefs.GetProperties(tok, FVarName), FDataTablex));

            int intValue;
            // int is tried before long and double, so 5 becomes Int32, 3000000000 becomes Int64
            // and 1.5 becomes Double. The invariant culture makes '.' the decimal separator.
            if (int.TryParse(tok, NumberStyles.Any, CultureInfo.InvariantCulture, out intValue))
                return new TExpression(Expression.Constant(intValue));

            long longvalue;
            if (long.TryParse(tok, NumberStyles.Any, CultureInfo.InvariantCulture, out longvalue))
                return new TExpression(Expression.Constant(longvalue));

            double doubleValue;
            if (double.TryParse(tok, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                return new TExpression(Expression.Constant(doubleValue));

            bool boolValue;
            if (bool.TryParse(tok, out boolValue))
                return new TExpression(Expression.Constant(boolValue));

            if (string.Equals(tok, "null", StringComparison.OrdinalIgnoreCase))
                return new TExpression(Expression.Constant(null));

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, tok, FElement);
            return default(TExpression);
        }

        private bool DoFunction(string tok, out TExpression ret)
        {
            // The function name is matched case-insensitively; on entry FToken is the "(" that
            // follows it.
            switch (tok.ToUpperInvariant())
            {
                case "ISNULL":
                    NextToken();
                    // ISNULL(x) becomes x == null.
                    var subExpr = Primary();
                    ret = new TExpression(Expression.Equal(subExpr.Expr, Expression.Constant(null)));
                    return true;

                case "YEAR":
                    ret = ExtractDatePart("Year");
                    return true;

                case "MONTH":
                    ret = ExtractDatePart("Month");
                    return true;

                case "DAY":
                    ret = ExtractDatePart("Day");
                    return true;

                // The syntax is STREQUALS(a, b, IGNORECASE) or STREQUALS(a, b, SAMECASE). The mode
                // word is required, and any other word throws.
                case "STREQUALS":
                    NextToken();
                    var left = FunctionArgument();
                    var right = FunctionArgument();
                    var comparer = StringComparison.OrdinalIgnoreCase;
                    switch (FToken.ToUpperInvariant())
                    {
                        case "IGNORECASE":
                            comparer = StringComparison.OrdinalIgnoreCase;
                            break;
                        case "SAMECASE":
                            comparer = StringComparison.Ordinal;
                            break;
                        default:
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, FToken, FElement);
                            break;
                    }
                    NextToken();
                    
                    if (FToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FElement);

                    var methodInfo = typeof(string).GetMethod("Equals", new[] {typeof(string), typeof(StringComparison)});

                    var c1 = Expression.Equal(left.Expr, Expression.Constant(null));
                    var c2 = Expression.Equal(right.Expr, Expression.Constant(null));
                    var callMethod = Expression.Call(left.Expr, methodInfo, right.Expr, Expression.Constant(comparer));

                    // Null-safe: if a is null, the result is whether b is also null. Otherwise a's
                    // Equals is called with b and the chosen comparison, which gives false when b
                    // is null.
                    var conditionalEx = Expression.Condition(c1, c2, callMethod);
                    
                    ret = new TExpression(conditionalEx);
                    
                    // Consumes the closing parenthesis checked above.
                    NextToken();
                    
                    return true;

                default:

                    ret = default(TExpression);
                    return false;
            }
        }

        private TExpression ExtractDatePart(string part)
        {
            NextToken();
            var subExpr = Primary();
            MethodInfo dtDay = typeof(DateTime).GetProperty(part).GetGetMethod();
            Expression ret;
            // A nullable date that is null yields -1 instead of throwing; otherwise the part is
            // read from the converted value. Example: YEAR(BirthDate) gives -1 for rows with no
            // date.
            if (IsNullable(subExpr.Expr.Type))
                ret = Expression.Condition(Expression.Equal(subExpr.Expr, Expression.Constant(null)),
                    Expression.Constant(-1), Expression.Call(Expression.Convert(subExpr.Expr, typeof(DateTime)), dtDay));
            else
                ret = Expression.Call(subExpr.Expr, dtDay);

            return new TExpression(ret);
        }
        
        private bool IsNullable(Type type)
        {
        	// && short-circuits, so GetGenericTypeDefinition runs only when
        	// Candidate.ComputeOffsets is true for the type.
        	return Candidate.ComputeOffsets(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Each argument must be followed by a comma, which is consumed. The last thing in
        /// STREQUALS is the mode word, which the caller reads itself.
        /// </summary>
        private TExpression FunctionArgument()
        {
            var arg = TopSimple();
            if (FToken != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, FToken, FPos, FElement);

            NextToken();
            return arg;
        }

        /// <summary>
        /// Reads raw characters from FPos up to delim, consumes the delimiter and loads the next
        /// token. There is no escape for the delimiter inside the name.
        /// </summary>
        private string GetBracketed(char delim)
        {
            StringBuilder ret = new StringBuilder();
            while (!IsEof() && NextChar() != delim)
            {
                ret.Append(NextChar());
                Advance();
            }

            if (NextChar() != delim)
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, FElement);

            Advance();
            NextToken();

            return ret.ToString();
        }

        /// <summary>
        /// Handles {d '2020-01-31'}, {t '13:45:00'} and {ts '2020-01-31 13:45:00'}. On entry tok is
        /// "{" and FToken is the prefix letter, and a closing "}" is required.
        /// </summary>
        private bool DoDateLiteral(string tok, out TExpression ret)
        {
            var prefix = FToken;
            NextToken();
            if (!DoStringsDt(prefix, true, out ret))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, prefix, FElement);

            if (FToken != "}")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, FElement);

            NextToken();
            return true;
        }

        /// <summary>
        /// With a recognised prefix, the string must match the exact format or an error is thrown.
        /// With an unrecognised prefix, FPos is reset to where it was before the quoted text was
        /// read, and false is returned.
        /// </summary>
        private bool DoStringsDt(string prefix, bool isDate, out TExpression ret)
        {
        	int ini = FPos;
            var str = GetString('\''); 

            var dtFormat = DateTimeFormat(prefix, isDate);
            if (dtFormat >= 0)
            {
                string[] dfs = {"yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"};
                DateTime val;
                // NoCurrentDateDefault makes a time-only value fall on 0001-01-01 instead of
                // today's date.
                if (DateTime.TryParseExact(str, dfs[dtFormat], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out val))
                {
                    ret = new TExpression(Expression.Constant(val));
                    return true;
                }
                FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, str, FElement, dfs[dtFormat]);
            }

        	FPos = ini;
        	ret = default(TExpression);
        	return false;
        }

        /// <summary>
        /// Returns an index into the format list in DoStringsDt: 0 for date, 1 for time, 2 for
        /// both, and -1 for anything else. isDate selects the brace prefixes D/T/TS; otherwise
        /// DATE/TIME/TIMESTAMP are used.
        /// </summary>
        private int DateTimeFormat(string prefix, bool isDate)
        {
            if (isDate)
            {
                switch (prefix.ToUpperInvariant())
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

            switch (prefix.ToUpperInvariant())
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

        private string GetString(char delim)
        {
            StringBuilder ret = new StringBuilder();
            if (!IsInsideBrack(ret, delim))
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FElement);

            NextToken();

            return ret.ToString();
        }

        /// <summary>
        /// A doubled delimiter stands for one literal delimiter, so 'it''s' reads as it's. Returns
        /// false if the input ends before a closing delimiter.
        /// </summary>
        private bool IsInsideBrack(StringBuilder st, char delim)
        {
            while (!IsEof())
            {
                if (FElement[FPos] == delim)
                {
                    Advance();
                    if (NextChar() != delim) return true;
                }
                st.Append(FElement[FPos]);
                Advance();
            }

            return false;
        }
    }

    /// <summary>
    /// Mutable wrapper, so parsing steps can replace Expr in place, as Transform does through ref.
    /// </summary>
    internal struct TExpression
    {
        internal Expression Expr;

        internal TExpression(Expression aExpr)
        {
            Expr = aExpr;
        }
    }
}
