/*
 * Parses a filter text into an Expression<Func<T, bool>> over the properties of T and returns a
 * function that applies it with Queryable.Where. The parser is recursive descent and shares a
 * cursor made of Text, Position and Token: each Parse method expects Token to hold its first token
 * and leaves the following token in Token. From loosest to tightest binding the levels are AND/OR,
 * NOT, one comparison, + and -, * and /, unary sign, then parentheses and values. Values can be
 * columns, numbers, booleans, null, quoted strings, dates and the functions ISNULL, YEAR, MONTH,
 * DAY and STREQUALS.
 */
using System;
using System.Globalization;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;
using System.Linq;

using FlexCel.Core;

namespace FlexCel.Report
{
    #region GeoNearOptions
    internal class GeoNearOptions<T>
    {
        #region Variables
        /// <summary>
        /// AND and OR share one level and are read left to right, so "a OR b AND c" builds (a OR b)
        /// AND c.
        /// </summary>
        static FilterOperator[] LogicalOperators = new FilterOperator[] { new FilterOperator("AND", Expression.AndAlso), new FilterOperator("OR", Expression.OrElse) };
        /// <summary>
        /// Comparisons are parsed with loopParsing false, so only one is taken. In "a &lt; b &lt;
        /// c" the second "&lt;" is left unread, and ExecuteAsPost then reports it as an unexpected
        /// token.
        /// </summary>
        static FilterOperator[] ComparisonOperators = new FilterOperator[] { 
            new FilterOperator("<", Expression.LessThan), 
            new FilterOperator("<=", Expression.LessThanOrEqual), 
            new FilterOperator(">", Expression.GreaterThan), 
            new FilterOperator(">=", Expression.GreaterThanOrEqual), 
            new FilterOperator("<>", Expression.NotEqual), 
            new FilterOperator("=", Expression.Equal),
                };
        static FilterOperator[] AdditiveOperators = new FilterOperator[] {
            new FilterOperator("+", Expression.Add),
            new FilterOperator("-", Expression.Subtract),
        };

        static FilterOperator[] MultiplicativeOperators = new FilterOperator[] {
            new FilterOperator("*", Expression.Multiply),
            new FilterOperator("/", Expression.Divide),
        };

        private string Text;
        /// <summary>
        /// Index of the next unread character in Text.
        /// </summary>
        private int Position;
        /// <summary>
        /// The current token; null once the text is used up.
        /// </summary>
        private string Token;
        private TLinqFieldDefinitions<T> Fields;
        /// <summary>
        /// The lambda parameter "x"; it is set in ExecuteAsPost before parsing, and column
        /// references build properties on it.
        /// </summary>
        private ParameterExpression Param;
        private string FilterName;

        #endregion

        #region Constructors
        public GeoNearOptions(string text, TLinqFieldDefinitions<T> fields, string filterName)
        {
            Text = text;
            Position = 0;
            Fields = fields;
            FilterName = filterName;
        }
        #endregion

        #region Misc
        /// <summary>
        /// Letters, digits, '_' and '.' run together into one token, and any other character is a
        /// token by itself. The exceptions are "&lt;=", "&lt;&gt;" and "&gt;=", which are joined.
        /// So "Price&gt;=1.5" gives "Price", "&gt;=", "1.5", and "-3" gives "-", "3".
        /// </summary>
        private void NextToken()
        {
            while (!AtEnd() && char.IsWhiteSpace(Text[Position])) Position++;
            if (AtEnd())
            {
                Token = null;
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(Text[Position]);
            if (IsIdentifierChar(Text[Position]))
            {
                Position++;
                while (!AtEnd() && IsIdentifierChar(Text[Position]))
                {
                    sb.Append(Text[Position]);
                    Position++;
                }
            }
            else Position++;

            string token = sb.ToString();
            // Peek now looks at the character after the token just read, which is how
            // two-character operators are detected.
            char c = Peek();
            if ((token == "<" && (c == '=' || c == '>'))
                || (token == ">" && c == '='))
            {
                token += c.ToString();
                Position++;
            }
            Token = token;
        }

        private bool IsIdentifierChar(char ch)
        {
            if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '.') return true;
            return false;
        }

        private bool AtEnd()
        {
            return Position >= Text.Length;
        }

        private void Advance()
        {
            if (AtEnd()) return;
            Position++;
        }

        private char Peek()
        {
            if (AtEnd()) return '\0';
            return Text[Position];
        }
        #endregion

        #region Parsing
        private delegate ParsedField ParseFieldDelegate();

        /// <summary>
        /// The lambda is built once here, and the returned function applies that same expression
        /// tree to every query passed to it.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> ExecuteAsPost()
        {
            Param = Expression.Parameter(typeof(T), "x");
            NextToken();
            ParsedField field = ParseExpression();
            // A token still present after a full expression, such as an unmatched ")", is
            // rejected.
            if (Token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Text);

            if (!AtEnd())
                FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, Text, "");


            // The parsed expression must have type bool for Lambda<Func<T, bool>> to accept it, so
            // a filter such as "Price + 1" fails here.
            Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(field.Expression, Param);

            return delegate(IQueryable<T> query)
            {
                return query.Where(filter);
            };

        }

        private ParsedField ParseExpression()
        {
            return ParseLogical();
        }

        /// <summary>
        /// Parses one operand with nextParseField, then, while Token names one of the operators,
        /// reads the next operand and combines the two left to right. For "a - b + c" this builds
        /// (a - b) + c. With loopParsing false, at most one pass over the operator list is made.
        /// </summary>
        private ParsedField ParseBinary(ParseFieldDelegate nextParseField, FilterOperator[] operators, bool loopParsing)
        {
            ParsedField field = nextParseField();
            if (Token == null) return field;

            bool found;
            do 
            {
                found = false;
                foreach (FilterOperator pi in operators)
                {
                    if (string.Equals(Token, pi.OperatorName, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        ParsedField rightField = nextParseField();

                        // When the types differ, one side is converted. For a decimal column Price
                        // in "Price > 10", the int constant 10 becomes a decimal. In "2 < Qty"
                        // with a long column Qty, the right side is not constant, so the left-hand
                        // 2 becomes long.
                        if (field.Expression.Type != rightField.Expression.Type)
                            MatchTypes(ref field, ref rightField);

                        // The combined node keeps the left operand's IsConstant flag.
                        field = new ParsedField(pi.Delegate(field.Expression, rightField.Expression), field.IsConstant);
                        found = true;
                    }
                }
            } while (loopParsing && found);

            return field;
         }

        private void MatchTypes(ref ParsedField LeftField, ref ParsedField RightField)
        {
            if (RightField.IsConstant)
            {
                RightField.Expression = Expression.Convert(RightField.Expression, LeftField.Expression.Type);
                RightField.IsConstant = LeftField.IsConstant;
            }
            else
            {
                LeftField.Expression = Expression.Convert(LeftField.Expression, RightField.Expression.Type);
                LeftField.IsConstant = RightField.IsConstant;
            }
        }

        private ParsedField ParseLogical()
        {
            return ParseBinary(ParseNot, GeoNearOptions<T>.LogicalOperators, true);
        }

        /// <summary>
        /// NOT covers only the comparison that follows it, so "NOT a = 1 AND b = 2" builds (NOT (a
        /// = 1)) AND (b = 2).
        /// </summary>
        private ParsedField ParseNot()
        {
            ParsedField ret;
            if (string.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                ret = ParseComparison();
                ret.Expression = Expression.Not(ret.Expression);
            }
            else
                ret = ParseComparison();

            return ret;
        }

        private ParsedField ParseComparison()
        {
            return ParseBinary(ParseAdditive, GeoNearOptions<T>.ComparisonOperators, false);
        }

        private ParsedField ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, GeoNearOptions<T>.AdditiveOperators, true);
        }

        private ParsedField ParseMultiplicative()
        {
            return ParseBinary(ParseUnary, GeoNearOptions<T>.MultiplicativeOperators, true);
        }


        /// <summary>
        /// A sign counts as unary only when it is directly followed by a non-space character, and
        /// it applies to the next primary value only. So "-x * 2" is (-x) * 2, while "- 3" falls
        /// through to ParseValue with "-" as the value.
        /// </summary>
        private ParsedField ParseUnary()
        {
            if (Token == "+" || Token == "-")
            {
                bool negate = Token == "-";
                if (!char.IsWhiteSpace(Peek()))
                {
                    NextToken();
                    ParsedField field = ParsePrimary();
                    if (negate)
                        field.Expression = Expression.Negate(field.Expression);
                    return field;
                }
            }

            return ParsePrimary();
        }

        /// <summary>
        /// The caller has already moved past "("; this reads the inner expression and consumes the
        /// closing ")".
        /// </summary>
        private ParsedField ParseParenthesized()
        {
            ParsedField field;

            field = ParseExpression();
            if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);

            NextToken();
            return field;
        }

        private ParsedField ParsePrimary()
        {
            if (Token == "(")
            {
                NextToken();
                return ParseParenthesized();
            }

            return ParseValue();
        }

        /// <summary>
        /// Decides what a value token is. A quote starts a string literal, and "[" starts a column
        /// name read raw up to "]", so names with spaces work. Otherwise one token of lookahead
        /// chooses a function call, a typed date literal or an escaped {d '...'} literal. Failing
        /// those, the token is tried as a column, int, long, double, bool and finally null.
        /// </summary>
        private ParsedField ParseValue()
        {
            if (Token == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Text);

            string inputValue = Token;
            // NextToken consumed only the quote, so Position is at the first character of the
            // string.
            if (inputValue == "'") return new ParsedField(Expression.Constant(ReadString('\'')), false);
            ParsedField value;

            if (inputValue == "[")
            {
                string tempProp = ReadUntil(']');
                if (!Fields.ContainsColumn(tempProp)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, tempProp, FilterName);
                return new ParsedField(Expression.Property(Param, tempProp), false);       
            }

            // Loads the token after the value so the checks below can look at what follows it.
            NextToken();

            if (Token == "(" && TryParseFunction(inputValue, out value)) return value;
            // Form such as DATE 'yyyy-MM-dd', where the value token names the date type.
            if (Token == "'" && TryParseDateTime(inputValue, false, out value)) return value;
            if (inputValue == "{" && ParseEscapedDateTime(inputValue, out value)) return value;

            //These are tried in this order since e.g. "2" fits as an int32, long, float, decimal or double, but we want it to be int.


            if (Fields.ContainsColumn(inputValue)) return new ParsedField(Expression.Property(Param, inputValue), false);

            int i;
            // Example: "3000000000" overflows int and becomes a long, and "1.5" becomes a double.
            if (int.TryParse(inputValue, NumberStyles.Any, CultureInfo.InvariantCulture, out i)) return new ParsedField(Expression.Constant(i), true);

            long l;
            if (long.TryParse(inputValue, NumberStyles.Any, CultureInfo.InvariantCulture, out l)) return new ParsedField(Expression.Constant(l), true);

            double dbl;
            if (double.TryParse(inputValue, NumberStyles.Any, CultureInfo.InvariantCulture, out dbl)) return new ParsedField(Expression.Constant(dbl), true);

            bool b;
            // bool.TryParse accepts "true" and "false" in any letter case.
            if (bool.TryParse(inputValue, out b)) return new ParsedField(Expression.Constant(b), true);

            // The null constant has type object and IsConstant false. In "Name = null", MatchTypes
            // therefore converts the Name property to object rather than the null.
            if (string.Equals(inputValue, "null", StringComparison.OrdinalIgnoreCase)) return new ParsedField(Expression.Constant(null), false);

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, inputValue, Text);
            return default(ParsedField);
        }

        /// <summary>
        /// Called with Token at "(". Returns false for names that are not functions, so ParseValue
        /// can try other readings.
        /// </summary>
        private bool TryParseFunction(String fieldName, out ParsedField value)
        {
            switch (fieldName.ToUpperInvariant())
            {
                case "ISNULL":
                    NextToken();
                    ParsedField param = ParseParenthesized();
                    // True when the parenthesized expression equals null.
                    value = new ParsedField(Expression.Equal(param.Expression, Expression.Constant(null)), false);

                    return true;

                case "YEAR":
                    value = ParseDatePart("Year");
                    return true;

                case "MONTH":
                    value = ParseDatePart("Month");
                    return true;

                case "DAY":
                    value = ParseDatePart("Day");
                    return true;

                // Expected form is STREQUALS(a, b, IGNORECASE) or STREQUALS(a, b, SAMECASE). Each
                // of the two arguments must be followed by a comma, which ParseArgument consumes.
                case "STREQUALS":
                    NextToken();
                    ParsedField left = ParseArgument();
                    ParsedField right = ParseArgument();

                    // Both accepted mode words replace this default, and any other word is
                    // reported as unexpected.
                    StringComparison comp = StringComparison.OrdinalIgnoreCase;
                    switch (Token.ToUpperInvariant())
                    {
                        case "IGNORECASE":
                            comp = StringComparison.CurrentCultureIgnoreCase;
                            break;

                        case "SAMECASE":
                            comp = StringComparison.CurrentCulture;
                            break;

                        default:
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Text);
                            break;
                    }

                    NextToken();
                    if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);


                    MethodInfo mi = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
                    Expression leftIsNull = Expression.Equal(left.Expression, Expression.Constant(null));
                    Expression rightIsNull = Expression.Equal(right.Expression, Expression.Constant(null));
                    Expression compareString = Expression.Call(left.Expression, mi, right.Expression, Expression.Constant(comp));

                    // When left is null, the result is whether right is also null. Otherwise
                    // string.Equals(left, right, comp) is called, so the instance call is never
                    // made on a null left value.
                    Expression equalsString = Expression.Condition(leftIsNull, rightIsNull, compareString);

                    value = new ParsedField(equalsString, false);
                    // Consumes the ")" checked above.
                    NextToken();
                    return true;
            }

            value = default(ParsedField);
            return false;
        }

        /// <summary>
        /// Reads a parenthesized DateTime expression and returns its Year, Month or Day property.
        /// For a nullable DateTime, a null value yields -1 and other values are converted to
        /// DateTime first. The result is flagged constant, so MatchTypes converts it when it stands
        /// on the right of an operator.
        /// </summary>
        private ParsedField ParseDatePart(string property)
        {
            NextToken();
            ParsedField ret;
            ParsedField param = ParseParenthesized();
            MethodInfo mi = typeof(DateTime).GetProperty(property).GetGetMethod();

            Type t = param.Expression.Type;
            if (IsNullableType(t))
                ret = new ParsedField(Expression.Condition(Expression.Equal(param.Expression, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(param.Expression, typeof(DateTime)), mi)), true);
            else
                ret = new ParsedField(Expression.Call(param.Expression, mi), true);
            return ret;
        }

        private bool IsNullableType(Type t)
        {
            // Beyond the BsonDateTime.OnHelp check, the type must be a closed form of Nullable<>.
            return FlexCel.Core.BsonDateTime.OnHelp(t) && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Parses one function argument and requires and consumes the comma after it.
        /// </summary>
        private ParsedField ParseArgument()
        {
            ParsedField argField = ParseExpression();
            if (Token != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, Position, Text);
            NextToken();
            return argField;
        }

        /// <summary>
        /// Reads raw characters, spaces included, from Position up to lastChar. Reaching the end
        /// first is reported as ErrMissingParen. The closing character is then skipped and the next
        /// token loaded.
        /// </summary>
        private string ReadUntil(char lastChar)
        {
            StringBuilder sb = new StringBuilder();
            while (!AtEnd() && Peek() != lastChar)
            {
                sb.Append(Peek());
                Advance();
            }

            if (Peek() != lastChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);
            Advance();
            NextToken();

            return sb.ToString();
        }


        /// <summary>
        /// On entry Token is the type word such as d, t or ts; the NextToken call moves onto the
        /// opening quote, and TryParseDateTime reads from just after it.
        /// </summary>
        private bool ParseEscapedDateTime(string parameterStartStr, out ParsedField retVal)
        {
            string paramName = Token;

            NextToken();

            if (!TryParseDateTime(paramName, true, out retVal))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, paramName, Text);

            // After the quoted text the literal must close with "}".
            if (Token != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);

            NextToken();
            return true;
        }

        /// <summary>
        /// The quoted text is read before the type word is checked. If the word is not a date type,
        /// Position is put back to where the quoted text started and false is returned.
        /// </summary>
        private bool TryParseDateTime(string dateTypeStr, bool dateAlso, out ParsedField value)
        {
            int oldPosition = Position;
            string dt = ReadString('\'');
				int date = dateAlso ? GetShortDateTypeIndex(dateTypeStr) : GetDateTypeIndex(dateTypeStr);

            if (date < 0)
            {
                value = default(ParsedField);
                Position = oldPosition;
                return false;
            }

            // Indexed by the type: 0 for DATE or D, 1 for TIME or T, 2 for TIMESTAMP or TS. Text
            // must match the chosen format exactly.
            string[] formats = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };

            DateTime d;
				// With NoCurrentDateDefault, a time-only value gets the date of DateTime.MinValue
				// rather than today's date.
				if (DateTime.TryParseExact(dt, formats[date], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out d))
					value = new ParsedField(Expression.Constant(d), true);
				else
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, dt, Text, formats[date]);
					value = default(ParsedField);
					return false;
				}
				return true;
        }

        private int GetDateTypeIndex(string p)
        {
            switch (p.ToUpperInvariant())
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

        private int GetShortDateTypeIndex(string p)
        {
            switch (p.ToUpperInvariant())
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
        /// Reads from just after an opening quote up to the closing one. A doubled closing
        /// character stands for one literal character, so 'it''s' reads as it's.
        /// </summary>
        private string ReadString(char CloseChar)
        {
            StringBuilder sb = new StringBuilder();
            if (!ReadQuotedChars(sb, CloseChar)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Text);
            NextToken();
            return sb.ToString();
        }

        private bool ReadQuotedChars(StringBuilder sb, char CloseChar)
        {
            while (!AtEnd())
            {
                if (Peek() == CloseChar)
                {
                    Advance();
                    if (Peek() != CloseChar)
                        return true;
                }

                sb.Append(Peek());
                Advance();
            }

            // The text ended before a closing character was found.
            return false;
        }
        #endregion

    }
    #endregion

    /// <summary>
    /// A parsed subexpression plus a flag that MatchTypes uses to decide which side of a binary
    /// operator gets converted.
    /// </summary>
    internal struct ParsedField
    {
        internal Expression Expression;
        internal bool IsConstant;

        internal ParsedField(Expression expression, bool isConstant)
        {
            Expression = expression; 
            IsConstant = isConstant;
        }
    }

    /// <summary>
    /// OperatorName is compared with the current token ignoring case, and Delegate builds the
    /// binary expression from the two operands.
    /// </summary>
    internal struct FilterOperator
    {
        internal string OperatorName;
        internal Func<Expression, Expression, Expression> Delegate;

        internal FilterOperator(string operatorName, Func<Expression, Expression, Expression> delegat)
        {
            OperatorName = operatorName;
            Delegate = delegat;
        }
     }

}
