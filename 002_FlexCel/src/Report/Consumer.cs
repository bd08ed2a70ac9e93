/*
 * Turns a SQL-like filter text into a LINQ predicate over T. NextToken splits the text into
 * tokens, and LookAhead holds one token at a time. Recursive-descent methods from ParseLogical
 * down to ParseValue consume the tokens by precedence: AND/OR, then NOT, then one comparison, then
 * + and -, then * and /, then unary signs, parentheses and values. Column references become
 * property accesses on the shared parameter Item, and literals become constants. GetTaskAsync runs
 * the parse and returns a function that applies the result with Where.
 */
using System;
using System.Reflection;
using System.Linq;
using FlexCel.Core;
using System.Globalization;
using System.Linq.Expressions;
using System.Text;

namespace FlexCel.Report
{
    #region TLinqDataTableToken
    internal class Consumer<T>
    {
        #region Variables
        /// <summary>
        /// The filter text. Pos is the index of the next unread character in it.
        /// </summary>
        readonly string S;
        int Pos;
        /// <summary>
        /// The current token, already consumed from S. It is null once only whitespace or nothing
        /// remains.
        /// </summary>
        private string LookAhead;
        private readonly TLinqFieldDefinitions<T> Fields;

        /// <summary>
        /// The lambda parameter that every column access is built on. GetTaskAsync sets it before
        /// parsing begins.
        /// </summary>
        private ParameterExpression Item;
        /// <summary>
        /// Used only to name the expression in the column-not-found error.
        /// </summary>
        private readonly string ExpressionName;

        #endregion
        public Consumer(string formula, TLinqFieldDefinitions<T> fields, string expressionName)
        {
            //"6 > 3 and (3+2>8 OR (8 > 1 and 4 < 5)) and x = '2'"
            //"TRUE OR (TRUE OR FALSE)"
            S = formula;
            Pos = 0;
            Fields = fields;
            ExpressionName = expressionName;
        }


        /// <summary>
        /// Skips whitespace and reads one token. A token is either a run of letters, digits,
        /// underscores and dots, or a single other character. A dot counts as an identifier
        /// character, so 2.5 stays one token. For example, "a&gt;=3" yields a, &gt;= and 3.
        /// </summary>
        private void NextToken()
        {
            while (!EndOfString() && char.IsWhiteSpace(S[Pos]))
                Pos++;

            if (EndOfString())
            {
                LookAhead = null;
                return;
            }

            StringBuilder t = new StringBuilder();
            t.Append(S[Pos]);
            if (IsIdChar(S[Pos]))
            {
                Pos++;
                while (!EndOfString() && IsIdChar(S[Pos]))
                {
                    t.Append(S[Pos]);
                    Pos++;
                }
            }
            else
                Pos++;

            string s = t.ToString();
            // Two-character operators are joined here because the operator tables match whole
            // tokens. Without this step, <= would arrive as < followed by =.
            char c = NextChar();
            if (s == "<" && (c == '=' || c == '>') ||
                s == ">" && c == '=')
            {
                s = s + c;
                Pos++;
            }

            LookAhead = s;
        }

        private bool IsIdChar(char c)
        {
            return char.IsLetterOrDigit(c) || c=='_' || c=='.';
        }

        private bool EndOfString()
        {
            return Pos >= S.Length;
        }

        /// <summary>
        /// Advances one character and does nothing at the end, so callers need not check first.
        /// </summary>
        private void Match()
        {
            if (!EndOfString())
                Pos++;
        }

        /// <summary>
        /// Peeks at the next character without consuming it. It returns '\0' at the end so
        /// comparisons stay in range.
        /// </summary>
        private char NextChar()
        {
            if (EndOfString())
                return '\0';

            return S[Pos];
        }

        /// <summary>
        /// Gets the parsed expression for the filter.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> GetTaskAsync() 
        {
            // Item must exist before parsing because column references are built on it.
            Item = Expression.Parameter(typeof (T), "x");
            // Primes LookAhead with the first token, since every Parse method expects the current
            // token to be loaded already.
            NextToken();
            ParserLocation exp = ParseExpression();
            // A leftover token, such as the extra ) in "a = 1)", means the text did not form a
            // single expression.
            if (LookAhead != null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, LookAhead, S);

            if (!EndOfString())
                FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, S, "");

            Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(exp.TemplateFunc, Item); //this is where the expression is finally assigned.
            // The filter stays an expression tree, so an IQueryable provider can translate the
            // Where call.
            return delegate(IQueryable<T> sequence)
                {
                    return sequence.Where(filter);
                };

        }

        private ParserLocation ParseExpression()
        {
            return ParseLogical();
        }

        /// <summary>
        /// Parses one operand with next. While LookAhead matches an operator of this level
        /// (case-insensitive), it parses the right operand and folds both sides into a
        /// left-associative node, so "1 - 2 - 3" becomes (1 - 2) - 3. When recursive is false, the
        /// outer loop does not repeat.
        /// </summary>
        private ParserLocation ParseBinary(Func<ParserLocation> next, EqualityUnit[] types, bool recursive)
        {
            ParserLocation t = next();
            if (LookAhead == null) return t;
            bool found;
            do
            {
                found = false;
                foreach (EqualityUnit type in types)
                {
                    if (String.Equals(LookAhead, type.Locations, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        ParserLocation e = next();
                        // Expression factories require both operands to have equal types. For
                        // example, an int 3 compared with a long column must be reconciled here
                        // first.
                        if (t.TemplateFunc.Type  != e.TemplateFunc.Type)
                        {
                            ConvertTypes(ref t, ref e);
                        }
                        // The new node keeps the left operand's StateWaiting flag.
                        t = new ParserLocation(type.DynInitHelper(t.TemplateFunc, e.TemplateFunc), t.StateWaiting);
                        found = true;
                    }
                }
            } while (found && recursive);

            return t;
        }

        //In T SQL we can compare any numeric types, but in c# they have to be the same, so we need to convert them.
        private void ConvertTypes(ref ParserLocation left, ref ParserLocation right)
        {
            // StateWaiting marks values parsed as literals, such as numbers, booleans, dates and
            // date parts. If the right side has it, the right side is converted to the left side's
            // type; otherwise the left side is converted to the right side's type. For example, in
            // [Price] > 3 with a double Price, 3 is converted to double.
            if (right.StateWaiting) 
            {
                //Convert the constant side to the type of the other side.
                right.TemplateFunc = Expression.Convert(right.TemplateFunc, left.TemplateFunc.Type);
                right.StateWaiting = left.StateWaiting;
            }
            else
            {
                left.TemplateFunc = Expression.Convert(left.TemplateFunc, right.TemplateFunc.Type);
                left.StateWaiting = right.StateWaiting;
            }
        }

        //The AND / OR case
        private ParserLocation ParseLogical()
        {
            return ParseBinary(ParseNot, LogicalOps, true); 
        }

        /// <summary>
        /// AND and OR share one level and apply left to right, so "a OR b AND c" parses as (a OR b)
        /// AND c.
        /// </summary>
        private static EqualityUnit[] LogicalOps = new[]
                               {
                                   new EqualityUnit("AND", Expression.AndAlso), 
                                   new EqualityUnit("OR", Expression.OrElse)
                               };

        /// <summary>
        /// NOT negates only the next comparison, not an AND/OR chain: "NOT a = 1 AND b = 2" negates
        /// only a = 1.
        /// </summary>
        private ParserLocation ParseNot()
        {
            ParserLocation t;
            if (String.Equals("NOT", LookAhead, StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                t = ParseComparison();
                t.TemplateFunc = Expression.Not(t.TemplateFunc);
            }
            else t = ParseComparison();

            return t;
        }


        /// <summary>
        /// Uses a non-recursive ParseBinary, so the outer loop makes at most one pass over
        /// ComparisonOps.
        /// </summary>
        private ParserLocation ParseComparison()
        {
            return ParseBinary(ParseAdditive, ComparisonOps, false);
        }

        /// <summary>
        /// Entries are matched against whole tokens, so "&lt;=" never matches the "&lt;" entry.
        /// </summary>
        private static EqualityUnit[] ComparisonOps = new[]
                               {
                                   new EqualityUnit("<", Expression.LessThan), 
                                   new EqualityUnit("<=", Expression.LessThanOrEqual), 
                                   new EqualityUnit(">", Expression.GreaterThan), 
                                   new EqualityUnit(">=", Expression.GreaterThanOrEqual), 
                                   new EqualityUnit("<>", Expression.NotEqual), 
                                   new EqualityUnit("=", Expression.Equal)
                               };

        private ParserLocation ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, AdditiveOps, true);
        }

        private static EqualityUnit[] AdditiveOps = new[]
                               {
                                   new EqualityUnit("+", Expression.Add), 
                                   new EqualityUnit("-", Expression.Subtract)
                               };

        private ParserLocation ParseMultiplicative()
        {
            return ParseBinary(ParseSign, MultiplicativeOps, true);
        }

        private static EqualityUnit[] MultiplicativeOps = new[]
                               {
                                   new EqualityUnit("*", Expression.Multiply), 
                                   new EqualityUnit("/", Expression.Divide)
                               };

        /// <summary>
        /// A + or - is a unary sign only when the character right after it is not whitespace. So
        /// "-3" is negated, while "- 3" goes to ParseFactor with the sign still as the token. A
        /// leading + is consumed and has no effect.
        /// </summary>
        private ParserLocation ParseSign()
        {
            if (LookAhead == "+" || LookAhead == "-")
            {
                bool negate = LookAhead == "-";
                if (!char.IsWhiteSpace(NextChar()))
                {
                    NextToken();
                    ParserLocation t = ParseFactor();
                    if (negate)
                        t.TemplateFunc = Expression.Negate(t.TemplateFunc);

                    return t;
                }
            }
            return ParseFactor();
        }

        /// <summary>
        /// Called after the ( has been consumed. It parses a full expression, requires ) as the
        /// current token, and then consumes it.
        /// </summary>
        private ParserLocation ParseInParens()
        {
            ParserLocation t = ParseExpression();
            if (LookAhead != ")")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, S);

            NextToken();
            return t; 
        }

        private ParserLocation ParseFactor()
        {
            if (LookAhead == "(")
            {
                NextToken();
                return ParseInParens();
            }

            return ParseValue();
        }

        /// <summary>
        /// Decides what the current token is, in this order: quoted string, bracketed column,
        /// function call, typed date, escaped date, bare column name, int, long, double, boolean,
        /// null. Because column names are checked before numbers, a column name wins over a numeric
        /// reading.
        /// </summary>
        private ParserLocation ParseValue()
        {
            if (LookAhead == null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, S);

            string s = LookAhead;

            // The opening quote was consumed as its own token, so ReadString starts at the first
            // character of the text. String constants are not flagged as literals.
            if (s == "'")
            {
                return new ParserLocation(Expression.Constant(ReadString('\'')), false);
            }

            // Bracketed names are read raw up to the ], so they may contain characters that
            // NextToken would split on, as in [Unit Price].
            if (s== "[")
            {
                string column = ReadUntil(']');
                if (!Fields.ContainsColumn(column))
                {
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, column, ExpressionName);
                }

                return new ParserLocation(Expression.Property(Item, column), false);
            }

            // Consumes the identifier so LookAhead shows what follows it. That next token chooses
            // between a call, a typed date and a plain value.
            NextToken();

            ParserLocation res;

            if (LookAhead == "(")
            {
                if (TryParseFunction(s, out res))
                    return res;
            }

            // A keyword followed by a quote, as in DATE 'yyyy-MM-dd', is a typed date. Other
            // keywords fall through to the later checks.
            if (LookAhead == "'")
            {
                if (TryParseDate(s, false, out res))
                    return res;
            }

            // Handles the {d '...'}, {t '...'} and {ts '...'} forms. At this point LookAhead holds
            // the d, t or ts.
            if (s == "{")
            {
                if (ParseEscapedDate(s, out res))
                    return res;
            }

            if (Fields.ContainsColumn(s))
                return new ParserLocation(Expression.Property(Item, s), false);


            int theint;
            // Tries the narrowest type first: 3 becomes int, 3000000000 overflows int and becomes
            // long, and 2.5 becomes double. All three are flagged as literals so ConvertTypes
            // brings them to the other operand's type.
            if (int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out theint))
                return new ParserLocation(Expression.Constant(theint), true);

            long thelong;
            if (long.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out thelong))
                return new ParserLocation(Expression.Constant(thelong), true);

            double num;
            if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out num))
                return new ParserLocation(Expression.Constant(num), true);

            bool theBool;
            // bool.TryParse accepts true and false in any casing.
            if (bool.TryParse(s, out theBool))
                return new ParserLocation(Expression.Constant(theBool), true);

            // This constant has type object and is not flagged as a literal.
            if (String.Equals(s, "null", StringComparison.OrdinalIgnoreCase))
                return new ParserLocation(Expression.Constant(null), false);

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, s, S);
            return default(ParserLocation);
        }

        /// <summary>
        /// Handles the known function names when the identifier is followed by (, which is still in
        /// LookAhead on entry. An unknown name returns false, so ParseValue tries other readings of
        /// the identifier.
        /// </summary>
        private bool TryParseFunction(string identifier, out ParserLocation res)
        {
            string s = identifier.ToUpperInvariant();

            switch (s)
            {
                case "ISNULL":
                    // Consumes the ( so ParseInParens sees the argument.
                    NextToken();
                    ParserLocation nullp = ParseInParens();
                    // ISNULL(x) becomes x == null.
                    res = new ParserLocation(Expression.Equal(nullp.TemplateFunc, Expression.Constant(null)), false);
                    return true;

                case "YEAR":
                    res = ParseDatePart("Year");
                    return true;

                case "MONTH":
                    res = ParseDatePart("Month");
                    return true;

                case "DAY":
                    res = ParseDatePart("Day");
                    return true;

                // STREQUALS(a, b, IGNORECASE or SAMECASE). Both values must end with a comma, and
                // the mode keyword is read straight from LookAhead.
                case "STREQUALS":
                    NextToken();
                    ParserLocation value = ParseArgument();
                    ParserLocation comp = ParseArgument();

                    StringComparison comparison = StringComparison.OrdinalIgnoreCase;

                    // IGNORECASE selects culture-aware, case-insensitive comparison and SAMECASE
                    // selects culture-aware, case-sensitive comparison. Any other word raises an
                    // error.
                    switch (LookAhead.ToUpperInvariant())
                    {
                        case "IGNORECASE":
                            comparison = StringComparison.CurrentCultureIgnoreCase;
                            break;
                        case "SAMECASE":
                            comparison = StringComparison.CurrentCulture;
                            break;
                        default:
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, LookAhead, S);
                            break;
                    }

                    NextToken();

                    if (LookAhead != ")")
                        FlxMessages.ThrowException(FlxErr.ErrMissingParen, S);

                    // Resolves the instance overload string.Equals(string, StringComparison).
                    MethodInfo method = typeof(string).GetMethod("Equals", new[]
                    {
                        typeof (string), typeof(StringComparison)
                    });

                    // isComparisonNull tests the first argument and isValueNull tests the second.
                    // If the first is null, the result is whether the second is null too;
                    // otherwise it is first.Equals(second, mode). Testing the first side keeps
                    // Equals from being called on a null instance.
                    var isComparisonNull = Expression.Equal(value.TemplateFunc, Expression.Constant(null));
                    var isValueNull = Expression.Equal(comp.TemplateFunc, Expression.Constant(null));
                    var comparisonCall = Expression.Call(value.TemplateFunc, method, comp.TemplateFunc, Expression.Constant(comparison));

                    var funcExpression = (Expression)Expression.Condition(isComparisonNull, isValueNull, comparisonCall);

                    res = new ParserLocation(funcExpression, false);
                    // Consumes the closing ), which was only checked above.
                    NextToken();
                    return true;
            }


            res = default(ParserLocation);
            return false;
        }

        /// <summary>
        /// Parses (expr) and reads its Year, Month or Day through the DateTime property getter. For
        /// a nullable DateTime the result is -1 when the value is null, so YEAR([Shipped]) = -1
        /// matches rows with no date. A plain DateTime calls the getter directly. The result is
        /// flagged as a literal.
        /// </summary>
        private ParserLocation ParseDatePart(string lookAhead)
        {
            NextToken();
            ParserLocation res;
            ParserLocation nullp = ParseInParens();
            MethodInfo getType = typeof(DateTime).GetProperty(lookAhead).GetGetMethod();

            Type t = nullp.TemplateFunc.Type;
            bool isNullableType = IsNullableType(t);
            if (isNullableType)
            {
                res = new ParserLocation(
                Expression.Condition(Expression.Equal(nullp.TemplateFunc, Expression.Constant(null, t)),
                Expression.Constant(-1),
                Expression.Call(Expression.Convert(nullp.TemplateFunc, typeof(DateTime)), getType)), true);
            }
            else
                res = new ParserLocation(Expression.Call(nullp.TemplateFunc, getType), true);

            return res;
        }

        private bool IsNullableType(Type type)
        {
            return type.IsGenericType &&
             type.GetGenericTypeDefinition().Equals
              (typeof(Nullable<>));
        }

        /// <summary>
        /// Parses one argument, requires a comma after it, and consumes the comma. STREQUALS uses
        /// this for both values because the mode keyword comes after them.
        /// </summary>
        private ParserLocation ParseArgument()
        {
            ParserLocation t = ParseExpression();
            if (LookAhead != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, LookAhead, Pos, S);

            NextToken();
            return t;
        }

        /// <summary>
        /// Reads raw characters from Pos up to c without tokenizing, then consumes c and loads the
        /// next token. Reaching the end first is reported as a missing bracket.
        /// </summary>
        private string ReadUntil(char c)
        {
            StringBuilder sb = new StringBuilder();
            while (!EndOfString() && NextChar() != c)
            {
                sb.Append(NextChar());
                Match();
            }

            if (NextChar() != c)
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, S);

            Match();
            NextToken();

            return sb.ToString();
        }

        /// <summary>
        /// Entered after the { is consumed. It takes the d, t or ts token, reads the quoted value,
        /// and requires a closing }. An unknown letter is an error here rather than a false return.
        /// </summary>
        private bool ParseEscapedDate(string tokStrExp, out ParserLocation res)
        {
            string tokenType = LookAhead;
            NextToken();
            if (!TryParseDate(tokenType, true, out res))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, tokenType, S);

            if (LookAhead != "}")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, S);

            NextToken();

            return true;
        }

        /// <summary>
        /// Reads the quoted text first, then maps the keyword to a format: 0 is yyyy-MM-dd, 1 is
        /// HH:mm:ss, 2 is both. includeOffset chooses the escape letters (d, t, ts) instead of the
        /// keywords DATE, TIME and TIMESTAMP.
        /// </summary>
        private bool TryParseDate(string lookAhead, bool includeOffset, out ParserLocation res)
        {
            int oldPos = Pos;

            string val = ReadString('\'');
            int format = includeOffset ? FormatFromID(lookAhead): FormatFromDataType(lookAhead);
            if (format < 0)
            {
                res = default(ParserLocation);
                // For an unknown keyword, Pos is rewound to just after the opening quote.
                Pos = oldPos;
                return false;
            }

            string parseex = new[]
            {
                "yyyy-MM-dd",
                "HH:mm:ss",
                "yyyy-MM-dd HH:mm:ss"
            }[format];

            DateTime t;
            // NoCurrentDateDefault puts a time-only value on the default date instead of today, so
            // TIME constants do not change from day to day.
            if (DateTime.TryParseExact(val, parseex, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out t))
            {
                // Dates are flagged as literals, so they are converted to the compared column's
                // type, such as DateTime?.
                res = new ParserLocation(Expression.Constant(t), true);
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, val, S, parseex);
            res = default(ParserLocation);
            return false;
        }

        private int FormatFromDataType(string lookAhead)
        {
            switch (lookAhead.ToUpperInvariant())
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

        private int FormatFromID(string lookAhead)
        {
            switch (lookAhead.ToUpperInvariant())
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
        /// Reads a quoted literal whose opening quote was already consumed, then loads the token
        /// after the closing quote.
        /// </summary>
        private string ReadString(char c)
        {
            StringBuilder s = new StringBuilder();

            if (!ReadQuoted(s, c))
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, S);

            NextToken();
            return s.ToString();
        }

        /// <summary>
        /// Copies characters until it reaches a single target character; a doubled target stands
        /// for one, so 'it''s' yields it's. Returns false if the text ends first.
        /// </summary>
        private bool ReadQuoted(StringBuilder s, char target)
        {
            while (!EndOfString())
            {
                if (NextChar() == target)
                {
                    Match();
                    if (NextChar() != target)
                        return true;
                }
                s.Append(NextChar());
                Match();
            }
            return false;
        }
        #endregion
    }
}
