/*
 * Compiles a textual filter into a function that applies a LINQ Where to an IQueryable<T>.
 * NextToken keeps one lookahead token in CurrentToken and the read position in Position. A
 * recursive-descent parser builds an expression tree over one row parameter and checks column
 * names against FieldDefinitions. Precedence runs from AND/OR at the bottom, through NOT,
 * comparisons, + and -, * and /, and unary sign, up to parentheses and atoms. Quoted strings and
 * bracketed names are read straight from the text. GetNameByType parses only once, since Position
 * is never reset.
 */
using System;
using System.Text;
using System.Linq.Expressions;
using System.Globalization;
using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
    internal class ModuleRefProps<T>
    {
        /// <summary>
        /// One operator table per precedence level. ParseBinary matches tokens against ETagKey
        /// ignoring case and builds each node through FoundMethods.
        /// </summary>
        private static FakeFile[] LogicalOperators = new FakeFile[] { new FakeFile("AND", Expression.AndAlso), new FakeFile("OR", Expression.OrElse)};
        private static FakeFile[] ComparisonOperators = new FakeFile[] { new FakeFile("<", Expression.LessThan), new FakeFile("<=", Expression.LessThanOrEqual), new FakeFile(">", Expression.GreaterThan), new FakeFile(">=", Expression.GreaterThanOrEqual), new FakeFile("<>", Expression.NotEqual), new FakeFile("=", Expression.Equal) };
        private static FakeFile[] AdditiveOperators = new FakeFile[] { new FakeFile("+", Expression.Add), new FakeFile("-", Expression.Subtract) };
        private static FakeFile[] MultiplicativeOperators = new FakeFile[] { new FakeFile("*", Expression.Multiply), new FakeFile("/", Expression.Divide) };

        private string FilterText;
        private int Position;
        private string CurrentToken;
        private TLinqFieldDefinitions<T> FieldDefinitions;
        private ParameterExpression RowParameter;
        private string TableName;

        public ModuleRefProps(string filter, TLinqFieldDefinitions<T> fieldDefinitions, string tableName)
        {
            FilterText = filter;
            Position = 0;
            FieldDefinitions = fieldDefinitions;
            TableName = tableName;
        }

        /// <summary>
        /// Skips whitespace, then reads either a run of letters, digits, '_' and '.' (so 5.5 and
        /// dotted names are one token) or a single other character. A '&lt;' followed by '=' or
        /// '&gt;', or a '&gt;' followed by '=', becomes one two-character operator. CurrentToken is
        /// null at end of text. Position ends just past the token, which the raw readers for quotes
        /// and brackets rely on.
        /// </summary>
        private void NextToken()
        {
            while (!Eof() && char.IsWhiteSpace(FilterText[Position]))
                Position++;

            if (Eof())
            {
                CurrentToken = null;
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(FilterText[Position]);

            if (IsIdentifierChar(FilterText[Position]))
            {
                Position++;
                while (!Eof() && IsIdentifierChar(FilterText[Position]))
                {
                    sb.Append(FilterText[Position]);
                    Position++;
                }
            }
            else
				Position++;

            string st = sb.ToString();
            char chNext = PeekChar();

            if (st == "<" && (chNext == '=' || chNext == '>') || st == ">" && chNext == '=')
            {
                st += chNext;
                Position++;
            }
            CurrentToken = st;
        }

        private bool IsIdentifierChar(char c)
        {
            if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
            return false;
        }

        private bool Eof()
        {
            return Position >= FilterText.Length;
        }

        private void Advance()
        {
            if (!Eof()) Position++;
        }

        private char PeekChar()
        {
            if (Eof()) return '\0';
            return FilterText[Position];
        }

        /// <summary>
        /// The row parameter must exist before parsing, because column atoms refer to it. A token
        /// left over after the parse raises ErrUnexpectedId; in 'a &lt; b &lt; c', for example, the
        /// second '&lt;' is left over.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> GetNameByType()
        {
            RowParameter = Expression.Parameter(typeof(T), "x");

            NextToken();
            InPlaceControl e = ParseExpression();
            if (CurrentToken != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, new object[] { CurrentToken, FilterText });
            if (!Eof()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, new object[] { FilterText, "" });

            Expression<Func<T, bool>> Local_filter = Expression.Lambda<Func<T, bool>>(e.MarginControl, RowParameter);
            return source => source.Where(Local_filter);
        }

        private InPlaceControl ParseExpression()
        {
            return ParseLogical();
        }

        /// <summary>
        /// Parses a left-associative chain. It reads one operand, then, for each operator in the
        /// table matching the current token, consumes it, parses the right operand and combines the
        /// two. Operands of different types pass through UnifyTypes first. When repeat is false the
        /// table is scanned only once. AND and OR share one table, so 'a OR b AND c' groups as '(a
        /// OR b) AND c'.
        /// </summary>
        private InPlaceControl ParseBinary(Func<InPlaceControl> parseOperand, FakeFile[] operators, bool repeat)
        {
            InPlaceControl a1 = parseOperand();
            if (CurrentToken == null) return a1;

            bool Local_found;
            do
            {
                Local_found = false;
                InPlaceControl a2;
                foreach (FakeFile w in operators)
                    if (string.Equals(CurrentToken, w.ETagKey, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        a2 = parseOperand();
                        if (a1.MarginControl.Type != a2.MarginControl.Type)
                            UnifyTypes(ref a1, ref a2);

                        a1 = new InPlaceControl(w.FoundMethods(a1.MarginControl, a2.MarginControl), a1.DelAndC1Table);
                        Local_found = true;
                    }
            }
            while (Local_found && repeat != false);
            return a1;
        }

        /// <summary>
        /// A right operand flagged DelAndC1Table is converted to the left operand's type; otherwise
        /// the left is converted to the right's. A double column compared with the int constant 5
        /// therefore turns the constant into a double and leaves the column alone. The converted
        /// side takes the other side's flag.
        /// </summary>
        private void UnifyTypes(ref InPlaceControl left, ref InPlaceControl right)
        {
            if (right.DelAndC1Table)
            {
                right.MarginControl = Expression.Convert(right.MarginControl, left.MarginControl.Type);
                right.DelAndC1Table = left.DelAndC1Table;
            }
            else
            {
                left.MarginControl = Expression.Convert(left.MarginControl, right.MarginControl.Type);
                left.DelAndC1Table = right.DelAndC1Table;
            }
        }

        private InPlaceControl ParseLogical()
        {
            return ParseBinary(ParseNot, LogicalOperators, true);
        }

        /// <summary>
        /// NOT applies to a single comparison, so 'NOT a = b' negates the comparison, while 'NOT a
        /// AND b' negates only a.
        /// </summary>
        private InPlaceControl ParseNot()
        {
            InPlaceControl a;
            if (string.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                a = ParseComparison();
                a.MarginControl = Expression.Not(a.MarginControl);
            }
            else a = ParseComparison();

            return a;
        }

        private InPlaceControl ParseComparison()
        {
            return ParseBinary(ParseAdditive, ComparisonOperators, false);
        }

        private InPlaceControl ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, AdditiveOperators, true);
        }

        private InPlaceControl ParseMultiplicative()
        {
            return ParseBinary(ParseUnary, MultiplicativeOperators, true);
        }

        private InPlaceControl ParseUnary()
        {
            // A sign is unary only when no whitespace follows it. '-5' negates the next primary,
            // while in '- 5' the sign is left for ParsePrimary to read as an atom.
            if (CurrentToken == "+" || CurrentToken == "-")
            {
                bool isSubtract = CurrentToken == "-";
                char chNext = PeekChar();
                bool isSpace = char.IsWhiteSpace(chNext);
                if (!isSpace)
                {
                    NextToken();
                    InPlaceControl a = ParsePrimary();
                    if (isSubtract) a.MarginControl = Expression.Negate(a.MarginControl);
                    return a;
                }
            }
            return ParsePrimary();
        }

        /// <summary>
        /// Expects the caller to have consumed '('. It parses a full expression, throws
        /// ErrMissingParen unless ')' follows, and then steps past the ')'.
        /// </summary>
        private InPlaceControl ParseParenthesized()
        {
            InPlaceControl a = ParseExpression();
            if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, new object[] {FilterText});
            NextToken();
            return a;
        }

        private InPlaceControl ParsePrimary()
        {
            if (CurrentToken == "(")
            {
                NextToken();
                return ParseParenthesized();
            }
            else return ParseAtom();
        }

        /// <summary>
        /// Order of tests matters. Function call, date literal, escaped date and column name are
        /// tried before numbers, so a column named like a number wins. Integers are tried as int,
        /// then long, then double, so "5" and "5.0" become int and "5.5" double.
        /// </summary>
        private InPlaceControl ParseAtom()
        {
            if (CurrentToken == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, new object[] {FilterText});

            switch (CurrentToken)
            {
                // Once the quote token is read, Position sits just past the quote, so the literal
                // is read raw from the text.
                case "'": return new InPlaceControl(Expression.Constant(ReadQuotedString('\'')), false);

                case "[": 
                    // Bracketed names are read raw up to ']', so they may contain spaces or
                    // operator characters, but they must still be known columns.
                    string stField = ReadUntil(']');
                    if (!FieldDefinitions.ContainsColumn(stField)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, new object[] {stField, TableName});
                    return new InPlaceControl(Expression.Property(RowParameter, stField), false);
            }

            // The identifier is consumed first, so the following token decides between a function
            // call, a typed date literal and a plain atom.
            string stId = CurrentToken;
            NextToken();

            InPlaceControl a;
            if (CurrentToken == "(" && TryParseFunction(stId, out a)) return a;
            if (CurrentToken == "'" && TryParseDateLiteral(stId, false, out a)) return a;
            // '{' opens an escaped date of the form {d 'yyyy-MM-dd'}, closed by '}'.
            if (stId == "{" && TryParseEscapedDate(stId, out a)) return a;
            if (FieldDefinitions.ContainsColumn(stId)) return new InPlaceControl(Expression.Property(RowParameter, stId), false);

            int i;
            // Numeric, boolean and date constants are flagged true, so UnifyTypes converts them
            // toward the other operand. Columns, strings and null are flagged false.
            if (int.TryParse(stId, NumberStyles.Any, CultureInfo.InvariantCulture, out i)) return new InPlaceControl(Expression.Constant(i), true);

            long l;
            if (long.TryParse(stId, NumberStyles.Any, CultureInfo.InvariantCulture, out l)) return new InPlaceControl(Expression.Constant(l), true);

            double d;
            if (double.TryParse(stId, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return new InPlaceControl(Expression.Constant(d), true);

            bool b;
            if (bool.TryParse(stId, out b)) return new InPlaceControl(Expression.Constant(b), true);

            if (string.Equals(stId, "null", StringComparison.OrdinalIgnoreCase)) return new InPlaceControl(Expression.Constant(null), false);

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, new object[] { stId, FilterText});
            return new InPlaceControl();
        }

        /// <summary>
        /// Names are matched ignoring case, and on entry CurrentToken is the '(' after the name. An
        /// unknown name returns false without consuming anything, so ParseAtom can try its other
        /// readings.
        /// </summary>
        private bool TryParseFunction(string functionName, out InPlaceControl result)
        {
            switch (functionName.ToUpperInvariant())
            {
                case "ISNULL":
                    NextToken();
                    InPlaceControl aNull = ParseParenthesized();
                    result = new InPlaceControl(Expression.Equal(aNull.MarginControl, Expression.Constant(null) ), false);
                    return true;

                case "YEAR":
                    result = ParseDatePart("Year");
                    return true;

                case "MONTH":
                    result = ParseDatePart("Month");
                    return true;

                case "DAY":
                    result = ParseDatePart("Day");
                    return true;

                case "STREQUALS":
                    // STREQUALS takes two comma-terminated arguments followed by a bare IGNORECASE
                    // or SAMECASE. Any other word throws, so the OrdinalIgnoreCase default is
                    // always replaced, and both modes compare by current culture.
                    NextToken();
                    InPlaceControl aStr1 = ParseArgument();
                    InPlaceControl aStr2 = ParseArgument();
                    StringComparison strComp = StringComparison.OrdinalIgnoreCase;
                    switch (CurrentToken.ToUpperInvariant())
                    {
                        case "IGNORECASE": strComp = StringComparison.CurrentCultureIgnoreCase; break;
                        case "SAMECASE": strComp = StringComparison.CurrentCulture; break;
                        default: FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, new object[] { CurrentToken, FilterText }); break;
                    }
                    NextToken();
                    if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, new object[] { FilterText });

                    // Builds 'a == null ? b == null : a.Equals(b, mode)'. Two nulls compare equal,
                    // a null first argument never calls Equals, and a null second argument makes
                    // Equals return false.
                    System.Reflection.MethodInfo miEquals = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
                    Expression a_nulls1 = Expression.Equal(aStr1.MarginControl, Expression.Constant(null));
                    Expression a_nulls2 = Expression.Equal(aStr2.MarginControl, Expression.Constant(null));
                    Expression a_strs = Expression.Call(aStr1.MarginControl, miEquals, aStr2.MarginControl, Expression.Constant(strComp));
                    Expression cond = Expression.Condition(a_nulls1, a_nulls2, a_strs);
                    result = new InPlaceControl(cond, false);
                    // Consumes the ')' checked above.
                    NextToken();
                    return true;
            }

            result = new InPlaceControl();
            return false;
        }

        /// <summary>
        /// Reads the Year, Month or Day of a parenthesised argument. For a Nullable argument, null
        /// yields -1 and any other value is converted to DateTime before the call. The result is
        /// flagged true, so it converts toward the other operand.
        /// </summary>
        private InPlaceControl ParseDatePart(string propertyName)
        {
            NextToken();
            InPlaceControl aArg = ParseParenthesized();
            System.Reflection.MethodInfo mi = typeof(DateTime).GetProperty(propertyName).GetGetMethod();
            Type t = aArg.MarginControl.Type;
            InPlaceControl aFunc;
            if (IsNullable(t))
            {
                aFunc = new InPlaceControl(
                    Expression.Condition(Expression.Equal(aArg.MarginControl, Expression.Constant(null)), Expression.Constant(-1),
                        Expression.Call(Expression.Convert(aArg.MarginControl, typeof(DateTime)), mi)
                    ), true);
            }
            else aFunc = new InPlaceControl(Expression.Call(aArg.MarginControl, mi), true);

            return aFunc;
        }

        private bool IsNullable(Type type)
        {
            // The && short-circuits, so GetGenericTypeDefinition runs only when
            // FieldMapper.UpdateSeats returns true.
            return FieldMapper.UpdateSeats(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Every argument must be followed by a comma, which is consumed. The error reports the
        /// offending token and the current Position.
        /// </summary>
        private InPlaceControl ParseArgument()
        {
            InPlaceControl a = ParseExpression();
            if (CurrentToken != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, new object[] { CurrentToken, Position, FilterText});

            NextToken();
            return a;
        }

        /// <summary>
        /// Copies raw characters up to endChar without tokenizing and throws ErrMissingParen if the
        /// text ends first. It then skips endChar and loads the next token.
        /// </summary>
        private string ReadUntil(char endChar)
        {
            StringBuilder st = new StringBuilder();
            while (!Eof() && PeekChar() != endChar)
            {
                st.Append(PeekChar());
                Advance();
            }

            if (PeekChar() != endChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, new object[] { FilterText });
            Advance();
            NextToken();
            return st.ToString();
        }

        /// <summary>
        /// Entered with '{' consumed and CurrentToken holding the kind. NextToken moves onto the
        /// opening quote so TryParseDateLiteral can read the string. An unknown kind or a missing
        /// '}' throws.
        /// </summary>
        private bool TryParseEscapedDate(string id, out InPlaceControl result)
        {
            string stLocalToken = CurrentToken;
            NextToken();
            bool wasDate = TryParseDateLiteral(stLocalToken, true, out result);
            if (!wasDate) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, new object[] { stLocalToken, FilterText });

            if (CurrentToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, new object[] { FilterText });
            NextToken();
            return true;
        }

        /// <summary>
        /// Reads the quoted text, then maps kind to one of three exact invariant formats. For an
        /// unknown kind it resets Position to where the quoted text began and returns false. For a
        /// known kind, text that does not match the format throws ErrInvalidFilterDateTime.
        /// NoCurrentDateDefault gives time-only literals DateTime's default date instead of
        /// today's.
        /// </summary>
        private bool TryParseDateLiteral(string kind, bool isEscaped, out InPlaceControl result)
        {
            int oldPos = Position;
            string st = ReadQuotedString('\'');
            int nKind = isEscaped ? GetEscapedDateKind(kind) : GetDateKind(kind);
            if (nKind < 0) { result = new InPlaceControl(); Position = oldPos; return false; }
            string[] f = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
            string cFormat = f[nKind];

            DateTime date;
            if (DateTime.TryParseExact(st, cFormat, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out date))
            {
                result = new InPlaceControl(Expression.Constant(date), true);
                return true;
            }
            FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, new object[] { st, FilterText, cFormat });
            result = new InPlaceControl();
            return false;
        }

        /// <summary>
        /// The index returned picks the format in TryParseDateLiteral; -1 means the identifier is
        /// not a date keyword.
        /// </summary>
        private int GetDateKind(string kind)
        {
            switch (kind.ToUpperInvariant())
            {
                case "DATE": return 0;
                case "TIME": return 1;
                case "TIMESTAMP": return 2;
            }
            return -1;
        }

        /// <summary>
        /// Short kinds used inside braces, mapped to the same indices as GetDateKind.
        /// </summary>
        private int GetEscapedDateKind(string kind)
        {
            switch (kind.ToUpperInvariant())
            {
                case "D": return 0;
                case "T": return 1;
                case "TS": return 2;
            }
            return -1;
        }

        /// <summary>
        /// Expects Position just past the opening quote. It throws ErrUnterminatedString if the
        /// text ends before the closing quote, and otherwise loads the token after it.
        /// </summary>
        private string ReadQuotedString(char quote)
        {
            StringBuilder sbLiteral = new StringBuilder();
            bool terminated = ReadQuotedChars(sbLiteral, quote);
            if (!terminated) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, new object[] {FilterText});
            NextToken();
            return sbLiteral.ToString();
        }

        /// <summary>
        /// A doubled quote stands for one quote: in it''s the first of the pair is skipped and the
        /// second appended, giving it's. A lone quote ends the literal with Position just past it.
        /// </summary>
        private bool ReadQuotedChars(StringBuilder sb, char quote)
        {
            while (!Eof())
            {
                if (PeekChar() == quote)
                {
                    Advance();
                    if (PeekChar() != quote) return true;
                }

                sb.Append(PeekChar());
                Advance();
            }
            return false;
        }
    }
}
