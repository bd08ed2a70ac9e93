/*
 * Compiles a text filter into a function that applies a LINQ Where to an IQueryable<T>. HashSmall
 * creates the lambda parameter, loads the first token and starts a recursive descent with one
 * method per precedence level: AND/OR, NOT, comparisons, + and -, * and /, unary signs, then
 * parentheses and atoms. Every parse method leaves the first token it did not use in CurrentToken
 * for its caller. Atoms become constants, column accesses built from the field definitions, date
 * literals, or calls to ISNULL, YEAR, MONTH, DAY and STREQUALS. When a binary operator joins
 * operands of different types, one side is converted to the other side's type.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Globalization;
using  FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A recursive descent parser for SQL filter Expressions.
    /// </summary>
    internal class PoolFiber<T>
    {
        /// <summary>
        /// The raw filter text. Position indexes into it.
        /// </summary>
        private readonly string Filter;
        /// <summary>
        /// AND and OR share a single precedence level and are applied left to right. For example,
        /// "a OR b AND c" parses as (a OR b) AND c. AndAlso and OrElse short-circuit.
        /// </summary>
        private readonly static TOperatorDef[] LogicalOps = new TOperatorDef[]
        {
            new TOperatorDef("AND", Expression.AndAlso), new TOperatorDef("OR", Expression.OrElse)
        };

        /// <summary>
        /// Index of the next unread character in Filter. NextToken, Advance and the quoted-string
        /// readers move it forward.
        /// </summary>
        private int Position;
        /// <summary>
        /// One-token lookahead. It is null once the text is used up, and parse methods test it to
        /// decide which rule applies.
        /// </summary>
        private string CurrentToken;
        private readonly TLinqFieldDefinitions<T> FieldDefs;
        /// <summary>
        /// Created by HashSmall before parsing starts. Every column access is built against it, so
        /// it must exist before any atom is parsed.
        /// </summary>
        private ParameterExpression Param;

        /// <summary>
        /// Two-character operators match here because NextToken merges "&lt;=", "&lt;&gt;" and
        /// "&gt;=" into single tokens.
        /// </summary>
        private readonly static TOperatorDef[] ComparisonOps = new TOperatorDef[]
        {
            new TOperatorDef("<", Expression.LessThan),
            new TOperatorDef("<=", Expression.LessThanOrEqual),
            new TOperatorDef(">", Expression.GreaterThan),
            new TOperatorDef(">=", Expression.GreaterThanOrEqual),
            new TOperatorDef("<>", Expression.NotEqual),
            new TOperatorDef("=", Expression.Equal)
        };
        /// <summary>
        /// Used only to name the table in column-not-found errors and when looking up column
        /// properties.
        /// </summary>
        private readonly string TableName;

        private readonly static TOperatorDef[] AdditiveOps = new TOperatorDef[]
        {
            new TOperatorDef("+", Expression.Add), new TOperatorDef("-", Expression.Subtract)
        };

        private readonly static TOperatorDef[] MultiplicativeOps = new TOperatorDef[]
        {
            new TOperatorDef("*", Expression.Multiply), new TOperatorDef("/", Expression.Divide)
        };

        public Func<IQueryable<T>, IQueryable<T>> HashSmall()
        {
            // Must be set before parsing, because ParseAtom references Param when it builds column
            // expressions.
            Param = Expression.Parameter(typeof(T), "x");
            NextToken();
            TParsedExpr Result = ParseExpression();
            // A token that is still left after a complete expression means trailing input, such as
            // an extra ")", and is reported as unexpected.
            if (CurrentToken != null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, Filter);

            if (!Eof())
                FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, Filter, "");

            // Expression.Lambda throws unless the parsed body has type bool. A filter such as "1 +
            // 2" therefore fails here.
            Expression<Func<T, bool>> FilterLambda = Expression.Lambda<Func<T, bool>>(Result.Expr, Param);
            // The lambda is built once and captured, so each call only adds the same Where to the
            // source it is given.
            return (Source) => Source.Where(FilterLambda);
        }

        public PoolFiber(string aFilter, TLinqFieldDefinitions<T> aFieldDefs, string aTableName)
        {
            Filter = aFilter;
            Position = 0;
            FieldDefs = aFieldDefs;
            TableName = aTableName;
        }

        private void NextToken()
        {
            // Whitespace only separates tokens. It is never part of a token, except inside quoted
            // strings and bracketed names, which are read character by character.
            while (!Eof() && Char.IsWhiteSpace(Filter[Position]))
                Position++;

            if (Eof())
            {
                CurrentToken = null;
                return;
            }

            StringBuilder Token = new StringBuilder();
            Token.Append(Filter[Position]);

            // Letters, digits, '_' and '.' form one token. So "12.5", "Order.Total" and "AND" are
            // each a single token, while any other character is a token by itself.
            if (IsIdChar(Filter[Position]))
            {
                Position++;
                while (!Eof() && IsIdChar(Filter[Position]))
                {
                    Token.Append(Filter[Position]);
                    Position++;
                }
            }
            else
                Position++;

            String TokenStr = Token.ToString();
            Char NextChar = PeekChar();
            // Merges a one-character comparison with the following character. For example, "<"
            // followed by ">" becomes "<>". PeekChar returns '\0' at the end, so nothing is merged
            // there.
            if (TokenStr == "<" && (NextChar == '=' || NextChar == '>') || TokenStr == ">" && NextChar == '=')
            {
                TokenStr += NextChar;
                Position++;
            }

            CurrentToken = TokenStr;
        }

        private bool IsIdChar(char c)
        {
            if (Char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
            return false;
        }

        private bool Eof()
        {
            return Position >= Filter.Length;
        }

        private void Advance()
        {
            if (!Eof()) Position++;
        }

        private char PeekChar()
        {
            if (Eof()) return '\0';
            return Filter[Position];
        }

        private TParsedExpr ParseExpression()
        {
            return ParseOr();
        }

        /// <summary>
        /// Shared by every binary level. With Repeat false, only one pass over the operator list is
        /// made, so a level such as comparisons does not chain.
        /// </summary>
        private TParsedExpr ParseBinary(Func<TParsedExpr> ParseOperand, TOperatorDef[] Operators, bool Repeat)
        {
            TParsedExpr Left = ParseOperand();
            // With no tokens left, no operator can follow, so the lone operand is returned.
            if (CurrentToken == null) return Left;

            bool Found;
            do
            {
                Found = false;
                foreach (TOperatorDef op in Operators)
                {
                    if (String.Equals(CurrentToken, op.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        TParsedExpr Right = ParseOperand();
                        // Expression factories need matching operand types, so one side is
                        // converted before the node is built.
                        if (Left.Expr.Type != Right.Expr.Type) ConvertTypes(ref Left, ref Right);

                        Left = new TParsedExpr(op.Builder(Left.Expr, Right.Expr));
                        Found = true;
                    }
                }
            } while (Found & Repeat);

            return Left;
        }

        private void ConvertTypes(ref TParsedExpr Left, ref TParsedExpr Right)
        {
            // The lower priority number wins, and the other side is converted to its type.
            // Example: int (30) on the left and double (0) on the right gives a=30 and b=0, so the
            // left side becomes double. Types not in the list get -1 and so always become the
            // target. On a tie, the right side is converted.
            int a = TypePriority(Left.Expr.Type);
            int b = TypePriority(Right.Expr.Type);
            if (a <= b)
            {
                // Both sides are passed by ref because TParsedExpr is a struct. Without ref, these
                // assignments would change only local copies.
                Right.Expr = Expression.Convert(Right.Expr, Left.Expr.Type);
                return;
            }
            Left.Expr = Expression.Convert(Left.Expr, Right.Expr.Type);
        }

        private int TypePriority(Type aType)
        {
            if (aType == typeof(double)) return 0;
            if (aType == typeof(string)) return 5;
            if (aType == typeof(long)) return 10;
            if (aType == typeof(ulong)) return 20;
            if (aType == typeof(int)) return 30;
            if (aType == typeof(uint)) return 40;
            if (aType == typeof(short)) return 50;
            if (aType == typeof(ushort)) return 60;
            if (aType == typeof(sbyte)) return 70;
            if (aType == typeof(byte)) return 80;
            if (aType == typeof(DateTime)) return 90;
            return -1;
        }

        private TParsedExpr ParseOr()
        {
            return ParseBinary(ParseNot, LogicalOps, true);
        }

        private TParsedExpr ParseNot()
        {
            TParsedExpr Result;
            // NOT applies to a single comparison, so "NOT a = 1 AND b = 2" negates only "a = 1".
            if (String.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                Result = ParseComparison();
                Result.Expr = Expression.Not(Result.Expr);
            }
            else
                Result = ParseComparison();
            return Result;
        }

        private TParsedExpr ParseComparison()
        {
            return ParseBinary(ParseAdditive, ComparisonOps, false);
        }

        private TParsedExpr ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, AdditiveOps, true);
        }

        private TParsedExpr ParseMultiplicative()
        {
            return ParseBinary(ParseUnary, MultiplicativeOps, true);
        }

        private TParsedExpr ParseUnary()
        {
            // A sign counts as unary only when the next character touches it. "-5" becomes
            // Negate(5), but "- 5" falls through to ParsePrimary, where "-" is not a valid atom.
            if (CurrentToken == "+" || CurrentToken == "-")
            {
                bool negate = CurrentToken == "-";
                // PeekChar sees the character right after the sign, because NextToken leaves
                // Position just past the current token.
                if (!Char.IsWhiteSpace(PeekChar()))
                {
                    NextToken();
                    TParsedExpr Result = ParsePrimary();
                    if (negate)
                        Result.Expr = Expression.Negate(Result.Expr);
                    return Result;
                }
            }
            return ParsePrimary();
        }

        /// <summary>
        /// Expects the opening "(" to be consumed already. It consumes the matching ")" so that the
        /// caller sees the token after it.
        /// </summary>
        private TParsedExpr ParseParenExpression()
        {
            TParsedExpr Result = ParseExpression();
            if (CurrentToken != ")")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);

            NextToken();
            return Result;
        }

        private TParsedExpr ParsePrimary()
        {
            if (CurrentToken == "(")
            {
                NextToken();
                return ParseParenExpression();
            }
            return ParseAtom();
        }

        private TParsedExpr ParseAtom()
        {
            if (CurrentToken == null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Filter);

            // Token is saved because the default branch advances before it decides what Token
            // means. Function calls and date literals depend on the token that follows.
            string Token = CurrentToken;

            switch (Token)
            {
                case "'":
                {
                    // Position is just past the opening quote, so ReadString reads the literal
                    // directly from the raw text.
                    return new TParsedExpr(Expression.Constant(ReadString('\'')));
                }
                    
                case "[":
                {
                    // Bracketed names are read raw up to the first ']'. They can contain spaces or
                    // operator characters that plain tokens cannot.
                    string ColumnName = ReadUntil(']');
                    if (!FieldDefs.ContainsColumn(ColumnName))
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumnName, TableName);

                    return new TParsedExpr(TFieldExpressions<T>.GetNestedPropExpression<object>(FieldDefs.GetProperties(ColumnName, TableName), Param));
                }
                    
                default:
                {
                    TParsedExpr Parsed;
                    NextToken();
                    if (CurrentToken == "(" && TryParseFunction(Token, out Parsed)) return Parsed;
                    if (CurrentToken == "'" && TryParseDateLiteral(Token, false, out Parsed)) return Parsed;
                    // Escaped dates have the form {d '...'}, {t '...'} or {ts '...'}. After the
                    // advance, CurrentToken holds the kind letter.
                    if (Token == "{" && TryParseEscapedDate(Token, out Parsed)) return Parsed;

                    // Column names are checked before number parsing, so a column whose name looks
                    // like a number takes precedence over the number.
                    if (FieldDefs.ContainsColumn(Token))
                        return new TParsedExpr(TFieldExpressions<T>.GetNestedPropExpression<object>(FieldDefs.GetProperties(Token, TableName), Param));

                    int IntValue;
                    // The narrowest type that parses wins. "42" becomes int, "3000000000" becomes
                    // long because it overflows int, and "1.5" becomes double.
                    if (Int32.TryParse(Token, NumberStyles.Any, CultureInfo.InvariantCulture, out IntValue))
                        return new TParsedExpr(Expression.Constant(IntValue));

                    long LongValue;
                    if (Int64.TryParse(Token, NumberStyles.Any, CultureInfo.InvariantCulture, out LongValue))
                        return new TParsedExpr(Expression.Constant(LongValue));

                    double DoubleValue;
                    if (Double.TryParse(Token, NumberStyles.Any, CultureInfo.InvariantCulture, out DoubleValue))
                        return new TParsedExpr(Expression.Constant(DoubleValue));

                    bool BoolValue;
                    if (Boolean.TryParse(Token, out BoolValue))
                        return new TParsedExpr(Expression.Constant(BoolValue));

                    if (String.Equals(Token, "null", StringComparison.OrdinalIgnoreCase))
                        return new TParsedExpr(Expression.Constant(null));
                        
                    FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Filter);
                    return default(TParsedExpr); //make compiler happy
                }
            }

        }

        /// <summary>
        /// Called with CurrentToken on "(". It returns false without consuming anything when the
        /// name is not a known function.
        /// </summary>
        private bool TryParseFunction(string FunctionName, out TParsedExpr Result)
        {
            string fn = FunctionName.ToUpperInvariant();
            switch (fn)
            {
                case "ISNULL":
                {
                    NextToken();
                    TParsedExpr Arg = ParseParenExpression();
                    // ISNULL(x) becomes x == null and consumes the closing parenthesis through
                    // ParseParenExpression.
                    Result = new TParsedExpr(Expression.Equal(Arg.Expr, Expression.Constant(null)));
                    return true;
                }
                case "YEAR":
                {
                    Result = ParseDatePart("Year");
                    return true;
                }
                case "MONTH":
                {
                    Result = ParseDatePart("Month");
                    return true;
                }
                case "DAY":
                {
                    Result = ParseDatePart("Day");
                    return true;
                }
                // The expected form is STREQUALS(a, b, IGNORECASE) or STREQUALS(a, b, SAMECASE).
                // The third argument is a bare keyword, not an expression.
                case "STREQUALS":
                {
                    NextToken();
                    TParsedExpr Arg1 = ParseArgument();
                    TParsedExpr Arg2 = ParseArgument();
                    StringComparison Comparison = StringComparison.OrdinalIgnoreCase;
                    switch (CurrentToken.ToUpperInvariant())
                    {
                        case "IGNORECASE":
                            Comparison = StringComparison.OrdinalIgnoreCase;
                            break;

                        case "SAMECASE":
                            Comparison = StringComparison.Ordinal;
                            break;

                        default:
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, Filter);
                            break;
                    }
                    NextToken();
                    if (CurrentToken != ")")
                        FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);

                    var EqualsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
                    Expression Arg1IsNull = Expression.Equal(Arg1.Expr, Expression.Constant(null)); //Arg1 == null
                    Expression Arg2IsNull = Expression.Equal(Arg2.Expr, Expression.Constant(null)); //Arg2 == null
                    Expression AreEqual = Expression.Call(Arg1.Expr, EqualsMethod, Arg2.Expr, Expression.Constant(Comparison)); //Arg1.Equals(Arg2, Comparison)
                    // If the first argument is null, the result is whether the second is also
                    // null. Otherwise string.Equals is called with the chosen comparison, so
                    // Equals is never invoked on a null instance.
                    Expression Condition = Expression.Condition(Arg1IsNull, Arg2IsNull, AreEqual);

                    Result = new TParsedExpr(Condition);

                    // Consumes the ")" that was checked above.
                    NextToken();
                    return true;
                }

                default:
                    Result = default(TParsedExpr);
                    return false;
            }
        }

        private TParsedExpr ParseDatePart(string PropertyName)
        {
            NextToken();
            TParsedExpr convertExpression;
            TParsedExpr Arg = ParseParenExpression();

            var Getter = typeof(DateTime).GetProperty(PropertyName).GetGetMethod();
            var argType = Arg.Expr.Type;
            // For a nullable argument, a null value yields -1 instead of a date part. Other values
            // are converted to DateTime before the getter is called. A non-nullable argument is
            // passed straight to the getter, so it must already be a DateTime.
            if (IsNullable(argType))
                convertExpression = new TParsedExpr(Expression.Condition(Expression.Equal(Arg.Expr, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(Arg.Expr, typeof(DateTime)), Getter)));
            else
                convertExpression = new TParsedExpr(Expression.Call(Arg.Expr, Getter));
            return convertExpression;
        }

        private bool IsNullable(Type aType)
        {
            // GetGenericTypeDefinition is reached only when StoreResponses.TextMessage returns
            // true for the type.
            return StoreResponses.TextMessage(aType) && aType.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Reads one argument that must be followed by a comma and consumes the comma. STREQUALS
        /// uses it for its first two arguments.
        /// </summary>
        private TParsedExpr ParseArgument()
        {
            TParsedExpr Result = ParseExpression();
            if (CurrentToken != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, Filter);

            NextToken();
            return Result;
        }

        private string ReadUntil(char EndChar)
        {
            StringBuilder Result = new StringBuilder();
            while (!Eof() && PeekChar() != EndChar)
            {
                Result.Append(PeekChar());
                Advance();
            }

            // Reaching the end without EndChar means the bracket was never closed.
            if (PeekChar() != EndChar)
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);

            // Skips EndChar, then loads the token that follows it.
            Advance();
            NextToken();
            return Result.ToString();
        }

        private bool TryParseEscapedDate(string Token, out TParsedExpr Result)
        {
            string Kind = CurrentToken;
            NextToken();
            if (!TryParseDateLiteral(Kind, true, out Result))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Kind, Filter);

            if (CurrentToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
            NextToken();
            return true;
        }

        private bool TryParseDateLiteral(string Kind, bool Escaped, out TParsedExpr Result)
        {
            // Position is just past the opening quote at this point.
            int index = Position;
            string DateTimeString = ReadString('\'');

            int format = Escaped ? GetEscapeFormatIndex(Kind) : GetDateFormatIndex(Kind);
            if (format < 0)
            {
                Result = default(TParsedExpr);
                Position = index;
                return false;
            }

            // The index from the Get...FormatIndex methods selects the exact format: 0 for date
            // only, 1 for time only, 2 for both.
            string formatString = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" }[format];

            DateTime DateTimeValue;
            // NoCurrentDateDefault makes a time-only value keep the default date instead of
            // today's date.
            if (DateTime.TryParseExact(DateTimeString, formatString, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out DateTimeValue))
            {
                Result = new TParsedExpr(Expression.Constant(DateTimeValue));
                return true;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, DateTimeString, Filter, formatString);
            Result = default(TParsedExpr); //make the compiler happy
            return false;
        }

        private int GetDateFormatIndex(string Kind)
        {
            switch (Kind.ToUpperInvariant())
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

        private int GetEscapeFormatIndex(string Kind)
        {
            switch (Kind.ToUpperInvariant())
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
        /// Expects Position to be just past the opening quote. It leaves CurrentToken on the token
        /// after the closing quote.
        /// </summary>
        private string ReadString(char Quote)
        {
            StringBuilder Result = new StringBuilder();
            if (!ReadQuoted(Result, Quote))
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Filter);

            NextToken();
            return Result.ToString();
        }

        private bool ReadQuoted(StringBuilder Result, char Quote)
        {
            while (!Eof())
            {
                // A doubled quote stands for one literal quote. For example, 'it''s' reads as
                // it's. A single quote ends the string, and that quote is consumed.
                if (PeekChar() == Quote)
                {
                    Advance();
                    if (PeekChar() != Quote)
                        return true;
                }
                Result.Append(PeekChar());
                Advance();
            }

            // Reached only when the text ends before a closing quote.
            return false;
        }
    }

    /// <summary>
    /// Passed around by value. Code that changes Expr on a copy must pass it by ref or return it,
    /// as ConvertTypes and the parse methods do.
    /// </summary>
    internal struct TParsedExpr
    {
        internal Expression Expr;
        internal TParsedExpr(Expression aExpr)
        {
            Expr = aExpr;
        }
    }

    /// <summary>
    /// Name is matched case-insensitively against the current token. Builder is the Expression
    /// factory that combines the left and right operands.
    /// </summary>
    internal struct TOperatorDef
    {
        internal string Name;
        internal Func<Expression, Expression, Expression> Builder;

        internal TOperatorDef(string aName, Func<Expression, Expression, Expression> aBuilder)
        {
            Name = aName;
            Builder = aBuilder;
        }
    }

}
