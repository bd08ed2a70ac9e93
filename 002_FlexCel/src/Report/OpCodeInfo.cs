/*
 * Turns a text filter such as Age > 30 AND Name <> 'x' into a LINQ Where over IQueryable<T> by
 * recursive descent. NextToken splits the text and shares tokenstart and token with every parse
 * method: each method expects token to hold its first unread token and leaves it on the first
 * token after what it consumed, while string, bracket and date readers scan raw characters from
 * tokenstart. Precedence runs from AND and OR, on one level, through NOT, one comparison, + and -,
 * * and /, a leading sign, to parentheses and values. tokenstart is never reset, so a second
 * ArrayEnum call starts at the end.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class OpCodeInfo<T>
    {
        private string filter;

        private int tokenstart = 0;

        private string token = null;

        private TLinqFieldDefinitions<T> fields;

        private System.Linq.Expressions.ParameterExpression parameter;

        private string sourceName;


        public OpCodeInfo(string expr, TLinqFieldDefinitions<T> fieldDefinitions, string filtercolumnname)
        {
            filter = expr;
            fields = fieldDefinitions;
            sourceName = filtercolumnname;
        }

        /// <summary>
        /// Skips whitespace, then reads a run of letters, digits, '_' and '.' as one token, so 3.5
        /// and Orders.Total stay whole; any other character is a token by itself, except that
        /// &lt;=, &lt;&gt; and &gt;= join. At the end token becomes null. For a&gt;=-5 the tokens
        /// are a, &gt;=, - and 5.
        /// </summary>
        private void NextToken()
        {
            while (!AtEnd() && char.IsWhiteSpace(filter[tokenstart]))
                tokenstart++;

            if (AtEnd())
            {
                token = null;
                return;
            }

            StringBuilder builder = new StringBuilder();
            builder.Append(filter[tokenstart]);

            if (IsIdentifierChar(filter[tokenstart]))
            {
                tokenstart++;
                while (!AtEnd() && IsIdentifierChar(filter[tokenstart]))
                {
                    builder.Append(filter[tokenstart]);
                    tokenstart++;
                }
            }
            else tokenstart++;

            string t = builder.ToString();
            char nextch = PeekChar();

            if ((t == "<" && (nextch == '=' || nextch == '>'))
                || t == ">" && (nextch == '='))
            {
                t += nextch;
                tokenstart++;
            }

            token = t;
        }

        private bool IsIdentifierChar(char ch)
        {
            if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '.') return true;
            return false; 
        }

        private bool AtEnd()
        {
            return tokenstart >= filter.Length;
        }

        private void Advance()
        {
            if (!AtEnd()) tokenstart++;
        }

        private char PeekChar()
        {
            if (AtEnd()) return '\0';
            return filter[tokenstart];
        }

        /// <summary>
        /// Primes token, parses the whole filter and demands nothing is left, raising
        /// ErrUnexpectedId for a leftover token. The lambda stays an expression tree so
        /// Queryable.Where passes it to the query provider; Expression.Lambda&lt;Func&lt;T,
        /// bool&gt;&gt; needs a body of type bool.
        /// </summary>
        public Func<System.Linq.IQueryable<T>, System.Linq.IQueryable<T>> ArrayEnum()
        {
            parameter = System.Linq.Expressions.Expression.Parameter(typeof(T), "x");

            NextToken();

            GenInterface result = ParseExpression();
            if (token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, filter);
            if (!AtEnd()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid , filter, "");
            System.Linq.Expressions.Expression<Func<T, bool>> filterExpression = System.Linq.Expressions.Expression.Lambda<Func<T, bool>>(result.CustomerID, parameter);
            return source => System.Linq.Queryable.Where(source, filterExpression);
        }

        private GenInterface ParseExpression()
        {
            return ParseOr();
        }

        /// <summary>
        /// Parses one operand with desc, then, while token equals a listed operator ignoring case,
        /// consumes it, parses the next operand, aligns types and combines. Replacing e makes
        /// chains left-associative: a - b - c is (a - b) - c, and since AND and OR share a list, a
        /// OR b AND c is (a OR b) AND c. With work false the list is scanned only once.
        /// </summary>
        private GenInterface ParseBinary(System.Func<GenInterface> desc, OffOnConverter[] q_existing, bool work)
        {
            
            GenInterface e=desc();
            if (token != null)
            {
                bool found;
                do
                {
                    found = false;
                    foreach (OffOnConverter method in q_existing)
                    {

                        if (string.Equals(token, method.Packer, StringComparison.OrdinalIgnoreCase))
                        {
                            NextToken();
                            GenInterface e2 = desc();
                            // For Age > 30 with Age of type int?, the constant 30 is int, so it is
                            // converted to int? here; GreaterThan throws on mismatched operand
                            // types.
                            if (e.CustomerID.Type != e2.CustomerID.Type)
                            {
                                MatchTypes(ref e, ref e2);
                            }
                            e = new GenInterface(method.ExternKeyword(e.CustomerID, e2.CustomerID), e.TheChain);
                            found = true;
                        }
                    }
                } while (found && work);
            }
            return e;
        }

        /// <summary>
        /// The flag is true for number, boolean and date literals and YEAR, MONTH and DAY results,
        /// false for columns, strings and null, and a combined expression keeps its left operand's
        /// flag; a flagged second operand is converted to the first's type, otherwise the first is
        /// converted to the second's.
        /// </summary>
        private void MatchTypes(ref GenInterface exp1, ref GenInterface exp2)
        {
            if (exp2.TheChain)
            {
                exp2.CustomerID = System.Linq.Expressions.Expression.Convert(exp2.CustomerID, exp1.CustomerID.Type);
                exp2.TheChain = exp1.TheChain;
            }
            else
            {
                exp1.CustomerID = System.Linq.Expressions.Expression.Convert(exp1.CustomerID, exp2.CustomerID.Type);
                exp1.TheChain = exp2.TheChain;
            }
        }

        private GenInterface ParseOr()
        {

            return ParseBinary(new Func<GenInterface>(ParseNot), BooleanOperators, true);
        }

        /// <summary>
        /// NOT binds looser than a comparison, so NOT a = b negates a = b; its operand comes from
        /// ParseComparison, so in NOT NOT x the second NOT is read as a value.
        /// </summary>
        private GenInterface ParseNot()
        {
            if (string.Equals(token, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                GenInterface exp = ParseComparison();
                exp.CustomerID = System.Linq.Expressions.Expression.Not(exp.CustomerID);
                return exp;
            }
            else return ParseComparison();
        }

        private GenInterface ParseComparison()
        {
            return ParseBinary(new Func<GenInterface>(ParseAdditive), ComparisonOperators, false);
        }

        private GenInterface ParseAdditive()
        {
            return ParseBinary(new Func<GenInterface>(ParseMultiplicative), AdditiveOperators, true);
        }

        private GenInterface ParseMultiplicative()
        {
            return ParseBinary(new Func<GenInterface>(ParseUnary), MultiplicativeOperators, true);
        }

        /// <summary>
        /// A sign right before its operand, as in -5 or -(a), negates it and + leaves it; signs
        /// between operands never arrive here, as ParseAdditive consumes them as operators first.
        /// </summary>
        private GenInterface ParseUnary()
        {
            if (token != "+" && token != "-") return ParsePrimary();

            bool IsNeg = token == "-";
            if (char.IsWhiteSpace(PeekChar()))
            {//If the sign is followed by a space, it is not a sign of the number: Otherwise it is.
                return ParsePrimary();
            }

            NextToken();
            GenInterface array = ParsePrimary();

            if (IsNeg) array.CustomerID = System.Linq.Expressions.Expression.Negate(array.CustomerID);
            return array;
        }

        /// <summary>
        /// Entered with the opening parenthesis already consumed; the closing one must follow and
        /// is consumed too.
        /// </summary>
        private GenInterface ParseParenthesized()
        {
            GenInterface exp = ParseExpression();
            if (token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, filter);
            NextToken();
            return exp;
        }

        private GenInterface ParsePrimary()
        {
            if (token == "(")
            {
                NextToken();
                return ParseParenthesized();
            }
            else return ParseValue();
        }

        /// <summary>
        /// Tries in order: quoted string, bracketed column, function call when ( follows, DATE,
        /// TIME or TIMESTAMP literal when a quote follows, escaped {d '...'} date, known column,
        /// then int, long, double, true or false, and null. Columns are checked before numbers and
        /// booleans, so a column named true is read as that column.
        /// </summary>
        private GenInterface ParseValue()
        {
            if (token == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, filter);

            if (token == "'")
            {/*const*/
                return new GenInterface(System.Linq.Expressions.Expression.Constant(ReadString('\'')), false);
            }
            else if (token == "[")
            {//Name of column (sql server only)
                // Brackets let a name hold spaces or characters that would split a token; the name
                // must exist in fields.
                string colname = ReadBracketedName(']');
                if (!fields.ContainsColumn(colname))
                {
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, colname, sourceName);
                }

                return new GenInterface(System.Linq.Expressions.Expression.Property(parameter, colname), false);
            }
            else
            {
                string value = token;
                NextToken();

                GenInterface exp;

                if ((token == "(") && TestDateTime(value, out exp)) return exp;
                if ((token == "'") && TryParseDateLiteral(value, false, out exp)) return exp;
                if (value == "{" && TryParseEscapedDate(value, out exp)) return exp;
                if (fields.ContainsColumn(value))
                {
                    //Name of column
                    return new GenInterface(System.Linq.Expressions.Expression.Property(parameter, value), false);
                }

                int intvalue;
                // The narrowest type wins: 5 becomes an int constant, 3000000000 a long and 2.5 a
                // double.
                if (int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out intvalue)) return new GenInterface(System.Linq.Expressions.Expression.Constant(intvalue), true);

                long longvalue;
                if (long.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out longvalue)) return new GenInterface(System.Linq.Expressions.Expression.Constant(longvalue), true);

                double dblvalue;
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out dblvalue)) return new GenInterface(System.Linq.Expressions.Expression.Constant(dblvalue), true);

                bool boolvalue;
                if (bool.TryParse(value, out boolvalue)) return new GenInterface(System.Linq.Expressions.Expression.Constant(boolvalue), true);

                if (string.Equals(value, "null", StringComparison.OrdinalIgnoreCase)) return new GenInterface(System.Linq.Expressions.Expression.Constant(null), false);


                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, value, filter);
                return default(GenInterface);
            }
        }

        /// <summary>
        /// Entered with token on the ( after a function name; for an unknown name it returns false
        /// having consumed nothing. ISNULL(x) becomes x == null, and YEAR, MONTH and DAY go to
        /// DatePart.
        /// </summary>
        private bool TestDateTime(string functionName, out GenInterface exp)
        {
            switch (functionName.ToUpperInvariant())
            {
                case "ISNULL":

                    NextToken();
                    GenInterface isnullval01 = ParseParenthesized();
                    exp = new GenInterface(System.Linq.Expressions.Expression.Equal(isnullval01.CustomerID, System.Linq.Expressions.Expression.Constant(null)), false);
                    return true;

                case "YEAR":
                    exp = DatePart("Year");
                    return true;

                case "MONTH":
                    exp = DatePart("Month");
                    return true;

                case "DAY":
                    exp = DatePart("Day");
                    return true;

                // STREQUALS(a, b, IGNORECASE or SAMECASE): both arguments must end with a comma,
                // then the mode word and ) follow.
                case "STREQUALS":
                    {
                        NextToken();
                        GenInterface val1 = ParseArgument();
                        GenInterface val2 = ParseArgument();
                        StringComparison comparison;
                        switch (token.ToUpperInvariant())
                        {
                            case "IGNORECASE":
                                comparison = StringComparison.CurrentCultureIgnoreCase;
                                break;
                            case "SAMECASE":
                                comparison = StringComparison.CurrentCulture;
                                break;
                            default:
                                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, filter);
                                comparison = StringComparison.OrdinalIgnoreCase;
                                break;
                        }

                        NextToken();

                        if (token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, filter);

                        System.Reflection.MethodInfo miEquals = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });

                        System.Linq.Expressions.Expression comp1 = System.Linq.Expressions.Expression.Equal(val1.CustomerID, System.Linq.Expressions.Expression.Constant(null));
                        System.Linq.Expressions.Expression comp2 = System.Linq.Expressions.Expression.Equal(val2.CustomerID, System.Linq.Expressions.Expression.Constant(null));
                        System.Linq.Expressions.Expression comparison1 = System.Linq.Expressions.Expression.Call(val1.CustomerID, miEquals, val2.CustomerID, System.Linq.Expressions.Expression.Constant(comparison));
                        // True when both values are null, false when only the first is, otherwise
                        // culture-aware string.Equals, so STREQUALS('Abc', 'abc', IGNORECASE) is
                        // true.
                        System.Linq.Expressions.Expression equalsexpr = System.Linq.Expressions.Expression.Condition(comp1, comp2, comparison1);

                        exp = new GenInterface(equalsexpr, false);

                        NextToken();

                        return true;
                    }

            }
            exp = default(GenInterface);
            return false;
        }

        /// <summary>
        /// A nullable date gives -1 when null and the part otherwise, so YEAR(x) of a null x is -1;
        /// a plain DateTime calls the property directly.
        /// </summary>
        private GenInterface DatePart(string propertyname)
        {
            NextToken();

            System.Type nullableType;
            GenInterface exp1 = ParseParenthesized();

            System.Reflection.MethodInfo miProperty = typeof(DateTime).GetProperty(propertyname).GetGetMethod();

            GenInterface exp;

            nullableType = exp1.CustomerID.Type;
            if (IsNullable(nullableType))
            {
                exp = new GenInterface(
                    System.Linq.Expressions.Expression.Condition(
                        System.Linq.Expressions.Expression.Equal(exp1.CustomerID, System.Linq.Expressions.Expression.Constant(null)), /*IsNull?*/
                        System.Linq.Expressions.Expression.Constant(-1),
                        System.Linq.Expressions.Expression.Call(
                            System.Linq.Expressions.Expression.Convert(exp1.CustomerID, typeof(DateTime)), /*toDateTime*/
                            miProperty)), true);
            }
            else
            {
                exp = new GenInterface(System.Linq.Expressions.Expression.Call(exp1.CustomerID, miProperty), true);
            }

            return exp;
        }

        /// <summary>
        /// The &amp;&amp; keeps GetGenericTypeDefinition, which throws for a non-generic type, from
        /// running unless OpcodeCast.InitCompleted accepts the type first.
        /// </summary>
        private bool IsNullable(System.Type fieldType)
        {
             return OpcodeCast.InitCompleted(fieldType) && fieldType.GetGenericTypeDefinition().Equals((typeof(Nullable<>)));
        }

        private GenInterface ParseArgument()
        {
            GenInterface exp1 = ParseExpression();

            if (token != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, token, tokenstart, filter);

            NextToken();

            return exp1;
        }
        /// <summary>
        /// Copies raw characters up to the delimiter with no escape for it, so a name cannot
        /// contain ]; NextToken then loads the token after the bracket.
        /// </summary>
        private string ReadBracketedName(char endddelim)
        {
            StringBuilder sb = new StringBuilder();

            while (!AtEnd() && PeekChar() != endddelim)
            {
                sb.Append(PeekChar());
                Advance();
            }

            if (PeekChar() != endddelim) FlxMessages.ThrowException(FlxErr.ErrMissingParen, filter);
            Advance();


            NextToken();

            return sb.ToString();
        }


        /// <summary>
        /// Reads {d 'yyyy-MM-dd'}, {t 'HH:mm:ss'} or {ts '...'}: kind letter, quoted value, then
        /// the closing brace, which is consumed.
        /// </summary>
        private bool TryParseEscapedDate(string delim, out GenInterface exp)
        {
            string kind = token;
            NextToken();
            if (!TryParseDateLiteral(kind, true, out exp))
            {
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, kind, filter);
            }

            if (token != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, filter);
            NextToken();

            return true;
         }

        /// <summary>
        /// Reads the quoted text first, then picks the format by kind: DATE or d, TIME or t,
        /// TIMESTAMP or ts. An unknown kind rewinds tokenstart and returns false; text not matching
        /// a known kind's format raises ErrInvalidFilterDateTime.
        /// </summary>
        private bool TryParseDateLiteral(string kind, bool escaped, out GenInterface exp)
        {
            int start = tokenstart;

            string value = ReadString('\'');

            int formatIndex = escaped ? GetEscapedFormatIndex(kind) : GetFormatIndex(kind);
            if (formatIndex < 0)
            {
                exp = default(GenInterface);
                tokenstart = start;
                return false;
            }

            string[] format = new string[] {@"yyyy-MM-dd", 
                                            @"HH:mm:ss", 
                                            @"yyyy-MM-dd HH:mm:ss"};

            DateTime val;
            // NoCurrentDateDefault puts a time-only value on DateTime.MinValue's date rather than
            // today.
            if (DateTime.TryParseExact(value, format[formatIndex], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out val))
            {
                exp = new GenInterface(System.Linq.Expressions.Expression.Constant(val), true);
                return true;
            }


            FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, value, filter, format[formatIndex]);
            exp = default(GenInterface);
            return false;
        }

        private int GetFormatIndex(string kind)
        {

            switch (kind.ToUpperInvariant())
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

        private int GetEscapedFormatIndex(string kind)
        {
            switch (kind.ToUpperInvariant())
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

        private string ReadString(char delim)
        {
            StringBuilder sb = new StringBuilder();

            bool found = ReadUntilDelimiter(sb, delim);

            if (!found) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, filter);
            NextToken();

            return sb.ToString();
        }

        /// <summary>
        /// A doubled delimiter stands for one inside the text, so 'it''s' reads as it's; a single
        /// one ends it, leaving tokenstart just past it. Returns false when the text runs out
        /// first.
        /// </summary>
        private bool ReadUntilDelimiter(StringBuilder sb, char delim)
        {
            while (!AtEnd())
            {
                if (PeekChar() == delim)
                {
                    Advance();

                    if (PeekChar() != delim) return true; //end of token.
                }

                sb.Append(PeekChar());
                Advance();
            }

            return false; //closing delim not found.
        }


        /// <summary>
        /// Matching is by whole token, so &lt; and &lt;= never clash, as NextToken already joins
        /// &lt;=.
        /// </summary>
        static OffOnConverter[] BooleanOperators = new OffOnConverter[] {
            new OffOnConverter("AND", (exp1, exp2) => System.Linq.Expressions.Expression.AndAlso(exp1, exp2)),
            new OffOnConverter("OR", (exp1, exp2) => System.Linq.Expressions.Expression.OrElse(exp1, exp2))};

        static OffOnConverter[] ComparisonOperators = new OffOnConverter[] {
            new OffOnConverter("<", (exp1, exp2) => System.Linq.Expressions.Expression.LessThan(exp1, exp2)),
            new OffOnConverter("<=", (exp1, exp2) => System.Linq.Expressions.Expression.LessThanOrEqual(exp1, exp2)),
            new OffOnConverter(">", (exp1, exp2) => System.Linq.Expressions.Expression.GreaterThan(exp1, exp2)),
            new OffOnConverter(">=", (exp1, exp2) => System.Linq.Expressions.Expression.GreaterThanOrEqual(exp1, exp2)),
            new OffOnConverter("<>", (exp1, exp2) => System.Linq.Expressions.Expression.NotEqual(exp1, exp2)),
            new OffOnConverter("=", (exp1, exp2) => System.Linq.Expressions.Expression.Equal(exp1, exp2))
        };

        static OffOnConverter[] AdditiveOperators = new OffOnConverter[] {
            new OffOnConverter("+", (exp1, exp2) => System.Linq.Expressions.Expression.Add(exp1, exp2)),
            new OffOnConverter("-", (exp1, exp2) => System.Linq.Expressions.Expression.Subtract(exp1, exp2)),
        };

        static OffOnConverter[] MultiplicativeOperators = new OffOnConverter[] {
                        new OffOnConverter("*", (exp1, exp2) => System.Linq.Expressions.Expression.Multiply(exp1, exp2)),
                        new OffOnConverter("/", (exp1, exp2) => System.Linq.Expressions.Expression.Divide(exp1, exp2))
                };
    }
}
