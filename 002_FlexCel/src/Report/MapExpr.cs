/*
 * Compiles a textual filter into a LINQ predicate over the rows of type T and returns a function
 * that applies it to a query. A hand-written recursive-descent parser shares two cursors, pos into
 * the text and strToken holding the current token: each parse method expects strToken on entry to
 * hold the first token of its construct and leaves it on the first token after. Precedence from
 * loosest to tightest is AND/OR, NOT, one comparison, + and -, * and /, unary sign, then
 * parentheses and atoms. String literals, bracketed column names and date strings are read
 * character by character from pos, bypassing the tokenizer, which then resumes after them.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
#pragma warning disable 1591
    internal class MapExpr<T>
    {

        #region exprs
        /// <summary>
        /// AND and OR share one precedence level and are applied left to right, so "a OR b AND c"
        /// groups as (a OR b) AND c.
        /// </summary>
        private static JProperty[] LogicalOperators = new JProperty[] {
                new JProperty("AND", (left, right) => Expression.AndAlso(left, right)),
                new JProperty("OR", (left, right) => Expression.OrElse(left, right))};

        private static JProperty[] ComparisonOperators = new JProperty[] { 
                new JProperty("<", (left, right) => Expression.LessThan(left, right)),
                new JProperty("<=", (left, right) => Expression.LessThanOrEqual(left, right)),
                new JProperty(">", (left, right) => Expression.GreaterThan(left, right)),
                new JProperty(">=", (left, right) => Expression.GreaterThanOrEqual(left, right)),
                new JProperty("<>", (left, right) => Expression.NotEqual(left, right)),
                new JProperty("=", (left, right) => Expression.Equal(left, right))
            };

        private static JProperty[] AdditiveOperators = new JProperty[] { 
                new JProperty("+", (left, right) => Expression.Add(left, right)),
                new JProperty("-", (left, right) => Expression.Subtract(left, right))
            };

        private static JProperty[] MultiplicativeOperators = new JProperty[] { 
                new JProperty("*", (left, right) => Expression.Multiply(left, right)),
                new JProperty("/", (left, right) => Expression.Divide(left, right))
            };
        #endregion

        string expr;
        int pos;
        string strToken;
        /// <summary>
        /// The single lambda parameter, named "x", that every column reference in the tree is built
        /// on; it is created in BuildFilter, so parsing must start there.
        /// </summary>
        ParameterExpression pList;
        TLinqFieldDefinitions<T> fieldDefinitions;
        string rangeDefName;

        public MapExpr(string expr, TLinqFieldDefinitions<T> fieldDefinitions, string rangeDefName)
        {
            this.expr = expr;
            this.pos = 0;
            this.fieldDefinitions = fieldDefinitions;
            this.rangeDefName = rangeDefName;
        }

        /// <summary>
        /// Reads the next token into strToken, or null at end of text: an identifier run of
        /// letters, digits, '_' and '.', otherwise one character, with "&lt;=", "&lt;&gt;" and
        /// "&gt;=" joined into one token.
        /// </summary>
        private void GetToken()
        {
            while (!IsAtEnd() && char.IsWhiteSpace(expr[pos])) pos++;

            if (IsAtEnd())
            {
                strToken = null;
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(expr[pos]);

            // Because '.' counts as an identifier character, a number such as 1.5 arrives as one
            // token and is parsed as a double in ParseAtom.
            if (IsIdentifierChar(expr[pos]))
            {
                pos++;
                while(!IsAtEnd() && IsIdentifierChar(expr[pos]))
                {
                    sb.Append(expr[pos]);
                    pos++;
            }
            }
            else
                pos++;

            string s = sb.ToString();

            char c = GetCurrentChar();
            if ((s == "<" && (c == '=' || c == '>')) ||
                (s == ">" && c == '='))
            {
                s = s + c;
                pos++;
            }

            strToken = s;
        }

        private bool IsIdentifierChar(char c)
        {
            if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
            return false;
        }

        private bool IsAtEnd()
        {
            return pos >= expr.Length;
        }

        private void Advance()
        {
            if (!IsAtEnd()) pos++;
        }

        private char GetCurrentChar()
        {
            if (IsAtEnd()) return '\0';
            return expr[pos];
        }

        /// <summary>
        /// Any token left after the full expression, such as a stray ")", raises ErrUnexpectedId.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> BuildFilter()
        {
            pList = Expression.Parameter(typeof(T), "x");
        
            GetToken();
            OptionsBase rightExp = ParseExpression();

            if (strToken != null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, strToken, expr);

            if (!IsAtEnd())
                FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, expr, "");

            // The predicate stays an expression tree rather than a compiled delegate, so
            // Queryable.Where can hand it to the query provider.
            var predicate = Expression.Lambda<Func<T,bool>>(rightExp.ShowReturnType, pList);
            return (IQueryable<T> q) => q.Where(predicate);
        }

        private OptionsBase ParseExpression() 
        {
            return ParseLogical();
        }

        /// <summary>
        /// Parses one operand, then while the current token matches an operator (ignoring case)
        /// parses another and folds both with that operator's factory, giving left associativity;
        /// with repeat false, as for comparisons, at most one pass is made.
        /// </summary>
        private OptionsBase ParseBinary(Func<OptionsBase> parseOperand, JProperty[] operators, bool repeat)
        {
            OptionsBase e1 = parseOperand();
            if (strToken==null) return e1;

            bool found;

            do
            {
                found = false;
                foreach (var op in operators)
                    if (string.Equals(strToken, op.DoKeywordRole, StringComparison.OrdinalIgnoreCase))
                    {
                        GetToken();
                        OptionsBase e2 = parseOperand();

                        // Operands of different static types are converted to a common type first,
                        // since Expression factories reject mixed types such as int and decimal.
                        if (e1.ShowReturnType.Type != e2.ShowReturnType.Type)
                            NormalizeOperators(ref e1, ref e2);

                        e1 = new OptionsBase(op.FManaged(e1.ShowReturnType, e2.ShowReturnType), e1.Aggregates);
                        found = true;
                    }
            }
            while(found && repeat);

            return e1;
        }

        /// <summary>
        /// Converts whichever side has Aggregates set, which literals do, to the other side's type;
        /// [Price] &gt; 5 on a decimal column turns the int constant 5 into decimal; if e2 lacks
        /// the flag, e1 is converted instead.
        /// </summary>
        private void NormalizeOperators(ref OptionsBase e1, ref OptionsBase e2)
        {
            if (e2.Aggregates)
            {
                e2.ShowReturnType = Expression.Convert(e2.ShowReturnType, e1.ShowReturnType.Type);
                e2.Aggregates = e1.Aggregates;
            }
            else
            {
                e1.ShowReturnType = Expression.Convert(e1.ShowReturnType, e2.ShowReturnType.Type);
                e1.Aggregates = e2.Aggregates;
            }
        }


        private OptionsBase ParseLogical()
        {
            return ParseBinary(ParseNot, LogicalOperators, true);
        }

        /// <summary>
        /// NOT binds tighter than AND/OR and applies to a single comparison, so "NOT a = 1 AND b =
        /// 2" becomes (NOT a = 1) AND b = 2.
        /// </summary>
        private OptionsBase ParseNot()
        {
            OptionsBase e1;
            if (String.Equals(strToken, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                GetToken();
                e1 = ParseComparison();
                e1.ShowReturnType = Expression.Not(e1.ShowReturnType);
            }
            else
                e1 = ParseComparison();

            return e1;
        }

        private OptionsBase ParseComparison()
        {
            return ParseBinary(ParseAdditive, ComparisonOperators, false);
        }

        private OptionsBase ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, AdditiveOperators, true) ;
        }
               
        private OptionsBase ParseMultiplicative()
        {
            return ParseBinary(ParseUnary, MultiplicativeOperators, true) ;
        }
               
        /// <summary>
        /// GetToken has already consumed the sign, so GetCurrentChar is the character right after
        /// it; "-5" is negated, while "- 5" skips sign handling and the "-" token falls through to
        /// ParseFactor as an atom.
        /// </summary>
        private OptionsBase ParseUnary()
        {
            if (strToken == "+" || strToken == "-")
            {
                bool isNegative = strToken == "-";
                if(!char.IsWhiteSpace(GetCurrentChar()))
                { 
                    GetToken();
                    OptionsBase e = ParseFactor();
                    if (isNegative)
                        e.ShowReturnType = Expression.Negate(e.ShowReturnType);
                    return e;
                }
            }

            return ParseFactor();
        }
               
        /// <summary>
        /// Called after "(" has been consumed; parses a full expression and requires the closing
        /// ")" before moving past it.
        /// </summary>
        private OptionsBase ParseParenthesized()
        {
            OptionsBase e = ParseExpression();

            if (strToken != ")")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, expr);

            GetToken();
            return e;
        } 
               
        private OptionsBase ParseFactor()
        {
            if (strToken == "(")
            {
                GetToken();
                return ParseParenthesized();
            }

            return ParseAtom();
        } 

               
        /// <summary>
        /// Quote and bracket tokens are handled before advancing because their contents must be
        /// read raw from pos.
        /// </summary>
        private OptionsBase ParseAtom()
        {
            string t = strToken;

            if (t == null) 
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, expr);

            switch(t)
            {
                case "'":
                    return new OptionsBase(Expression.Constant(ReadSimpleString('\'')), false);
				case "[":
					// Bracketed names may contain spaces or other characters the tokenizer would
					// split on; the name must still exist in fieldDefinitions.
					string column = ReadUntil(']');
					if (!fieldDefinitions.ContainsColumn(column)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, column, rangeDefName);
					return new OptionsBase(Expression.Property(pList, column), false);
            }

             // From here t is the identifier and strToken the token after it, which decides among
             // function call, long date literal and plain value.
             GetToken();

            if (strToken == "(")
            {
                OptionsBase e;
                if (ParseFunction(t, out e)) return e;
            }
            if (strToken == "'")
            {
                OptionsBase e;
                if (TryParseDate(t, false, out e)) return e;
            }
            // Short date form: t is "{", and strToken already holds the prefix d, t or ts.
            if (t == "{")
            {
                OptionsBase e;
                if (ParseDateLiteral(t, out e)) return e;               

            }
            // Columns are tested before numbers, so a column whose name also parses as a number is
            // read as the column.
            if (fieldDefinitions.ContainsColumn(t))
                return new OptionsBase(Expression.Property(pList, t), false);


            int dummyInt;
            long dummyLong;
            double dummyDouble;
            bool dummyBool;

            // Numbers are tried as int, then long, then double using the invariant culture;
            // 3000000000 overflows int and becomes a long constant.
            if (int.TryParse(t, NumberStyles.Any, CultureInfo.InvariantCulture, out dummyInt))
                return new OptionsBase(Expression.Constant(dummyInt), true);
            else
                if (long.TryParse(t, NumberStyles.Any, CultureInfo.InvariantCulture, out dummyLong))
                    return new OptionsBase(Expression.Constant(dummyLong), true);
                else
                    if (double.TryParse(t, NumberStyles.Any, CultureInfo.InvariantCulture, out dummyDouble))
                        return new OptionsBase(Expression.Constant(dummyDouble), true);
                    else
                        if (bool.TryParse(t, out dummyBool))
                            return new OptionsBase(Expression.Constant(dummyBool), true);
                        else 
                            if (String.Equals(t, "null", StringComparison.OrdinalIgnoreCase))
                                return new OptionsBase(Expression.Constant(null), false);					

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, t, expr);
            return default(OptionsBase);
        }

        /// <summary>
        /// Called with strToken at "("; returns false for unknown names, so ParseAtom goes on to
        /// treat the identifier as a column or value.
        /// </summary>
        private bool ParseFunction(string functionName, out OptionsBase result)
        {
            OptionsBase e1;
            OptionsBase e2;

            switch (functionName.ToUpperInvariant())
            {
                case "ISNULL":
                    GetToken();
                    e1 = ParseParenthesized();
                    result = new OptionsBase(Expression.Equal(e1.ShowReturnType, Expression.Constant(null)), false);
                    return true;
                case "YEAR":
                    result = CheckBase("Year");
                    return true;
                case "MONTH":
                    result = CheckBase("Month");
                    return true;
                case "DAY":
                    result = CheckBase("Day");
                    return true;

                // Expects STREQUALS(a, b, IGNORECASE or SAMECASE); ParseArgument consumes each
                // comma, and the mode word must be followed by ")".
                case "STREQUALS":
                    GetToken();
                    e1 = ParseArgument();
                    e2 = ParseArgument();

                    var c = StringComparison.OrdinalIgnoreCase;
                    switch (strToken.ToUpperInvariant())
                    {
                        case "IGNORECASE": c = StringComparison.CurrentCultureIgnoreCase;
                            break;
                        case "SAMECASE": c = StringComparison.CurrentCulture;
                            break;
                        default:
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, strToken, expr);
                            break;
                    }

                    GetToken();
                    if (strToken != ")")
                        FlxMessages.ThrowException(FlxErr.ErrMissingParen, expr);

                    MethodInfo equalsMethod = typeof(String).GetMethod("Equals", new Type[] { typeof(String), typeof(StringComparison) });

                    // When the first argument is null the result is whether the second is also
                    // null; otherwise String.Equals is called with the chosen comparison, so null
                    // first arguments never invoke a method.
                    Expression exp1 = Expression.Equal(e1.ShowReturnType, Expression.Constant(null));
                    Expression exp2 = Expression.Equal(e2.ShowReturnType, Expression.Constant(null));
                    Expression exp3 = Expression.Call(e1.ShowReturnType, equalsMethod, new Expression[] { e2.ShowReturnType, Expression.Constant(c) });
                    Expression conditional = Expression.Condition(exp1, exp2, exp3);

                    result = new OptionsBase(conditional, false);

                    GetToken();
                    return true;
            }
            result = default(OptionsBase);
            return false;
        }


        /// <summary>
        /// Builds the YEAR, MONTH or DAY call on a DateTime argument; a Nullable&lt;DateTime&gt;
        /// argument gives -1 when null instead of failing.
        /// </summary>
        private OptionsBase CheckBase(string BaseText)
        {
            GetToken();
            OptionsBase e = ParseParenthesized();
            OptionsBase e2;
            var prop = typeof(DateTime).GetProperty(BaseText).GetGetMethod();
            var t1  = e.ShowReturnType.Type; 

            if (IsGenericNullable(t1))
            {
                e2 = new OptionsBase(Expression.Condition(Expression.Equal(e.ShowReturnType, Expression.Constant(null)),
                                                                 Expression.Constant(-1),
                                                                 Expression.Call(Expression.Convert(e.ShowReturnType, typeof(DateTime)), prop)), true);
            }
            else
                e2 = new OptionsBase(Expression.Call(e.ShowReturnType, prop), true);

            return e2;
        }

        /// <summary>
        /// True when ContentType.PauseTriggers accepts the type and its generic definition is
        /// Nullable&lt;&gt;.
        /// </summary>
        private static bool IsGenericNullable(Type t1)
        {
            return ((ContentType.PauseTriggers(t1)) && (t1.GetGenericTypeDefinition().Equals(typeof(Nullable<>))));
        }



        /// <summary>
        /// Parses one function argument and requires a trailing comma, leaving strToken on the next
        /// argument.
        /// </summary>
        private OptionsBase ParseArgument()
        {
            OptionsBase e = ParseExpression();

            if (strToken != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, strToken, pos, expr);

            GetToken();

            return e;
        }

        /// <summary>
        /// Reads raw characters up to the terminator, raises ErrMissingParen if the text ends
        /// first, then skips the terminator and loads the next token.
        /// </summary>
        private string ReadUntil(char ending)
        {
            StringBuilder sb=new StringBuilder();

            while (!IsAtEnd() && GetCurrentChar() != ending)
            {
                sb.Append(GetCurrentChar());
                Advance();
            }

            if (GetCurrentChar() != ending) FlxMessages.ThrowException(FlxErr.ErrMissingParen, expr);
            Advance();

            GetToken();

            return sb.ToString();
        }

        /// <summary>
        /// Short form {prefix 'text'}: an unknown prefix or a missing closing "}" raises an error
        /// rather than returning false.
        /// </summary>
        private bool ParseDateLiteral(string token, out OptionsBase result)
        {
            string aString = strToken;
            GetToken();
            if (!TryParseDate(aString, true, out result))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, aString, expr);

            if (strToken != "}")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, expr);

            GetToken();
            return true;
        }

        /// <summary>
        /// The date string is read before the prefix is checked; for an unknown prefix pos is
        /// restored and false returned, but malformed date text with a known prefix raises
        /// ErrInvalidFilterDateTime.
        /// </summary>
        private bool TryParseDate(string valueString, bool isShortForm, out OptionsBase result)
        {
            int sPos = pos;

            string dateStr = ReadSimpleString('\'');

            int nFormat = isShortForm? GetShortFormatIndex(valueString) : GetLongFormatIndex(valueString);

            if (nFormat < 0)
            {
                result = default(OptionsBase);
                pos = sPos;
                return false;
            }

            // Index 0 is date only, 1 time only, 2 date and time, matching both the long and the
            // short prefix lookups below.
            string[] format = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss", };

            string f = format[nFormat];

            DateTime date;

            // NoCurrentDateDefault gives time-only values the date 1/1/0001 instead of today's
            // date.
            if (DateTime.TryParseExact(dateStr, f, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out date))
            {
                result = new OptionsBase(Expression.Constant(date), true);
                return true;
            }

            else
                FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, dateStr, expr, f);

            result = default(OptionsBase);
            return false;
        }

        private int GetLongFormatIndex(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "DATE": return 0;
                case "TIME": return 1;
                case "TIMESTAMP": return 2;
            }
            return -1;
        }

        private int GetShortFormatIndex(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "D": return 0;
                case "T": return 1;
                case "TS": return 2;
            }
            return -1;
        }

        /// <summary>
        /// Expects pos just past the opening delimiter; after the closing one the next token is
        /// loaded, so callers resume normal parsing.
        /// </summary>
        private string ReadSimpleString(char delim)
        {
           StringBuilder sb=new StringBuilder();

            bool found=ReadQuoted(sb,delim);

            if (!found)
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, expr);

            GetToken();
            return sb.ToString();
        }

        /// <summary>
        /// A doubled delimiter is an escaped literal: 'it''s' yields it's; a single delimiter ends
        /// the string with pos just past it, and reaching the end returns false.
        /// </summary>
        private bool ReadQuoted(StringBuilder sb, char delim)
        {
            while (!IsAtEnd())
            {
                if (GetCurrentChar() == delim)
                {
                    Advance();
                    if (GetCurrentChar() != delim)
                    {
                        return true;
                    }
                }
                sb.Append(GetCurrentChar());
                Advance();
            }

            return false;
        }
    }



}
