/*
 * Turns a textual filter expression into a LINQ predicate over T and wraps it as a function that
 * applies Where to a query. A hand-written tokenizer walks FilterText with a shared Position
 * cursor and keeps one token of lookahead in CurrentToken. A recursive-descent parser descends
 * OR/AND, NOT, comparison, additive, multiplicative, unary and factor levels, building Expression
 * trees over the parameter Param. Literals, field references, date literals and a few functions
 * (ISNULL, YEAR, MONTH, DAY, STREQUALS) are turned into ModifierEntity values. Their flag decides
 * which side gets converted when two operands have different types.
 */
namespace FlexCel.Report
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Globalization;
    using System.Text;

	internal class CommonSteps<T>
	{
        #region Fields
		/// <summary>
		/// Full filter source; Position indexes into it and only moves forward, except when a date
		/// literal is not recognised.
		/// </summary>
		private string FilterText;
		private int Position;
		/// <summary>
		/// Single-token lookahead used by every parse method; null once the text is exhausted.
		/// </summary>
		private string CurrentToken;
		private TLinqFieldDefinitions<T> Fields;
        /// <summary>
        /// The lambda parameter shared by every field access; it is created in BuildMap, so parsing
        /// must start there.
        /// </summary>
        private ParameterExpression Param;
        private string TableName;
		#endregion

		#region Constructors
		public CommonSteps(string filterText, TLinqFieldDefinitions<T> fields, string tableName)
		{
			FilterText = filterText;
			Position = 0;
			Fields = fields;
            TableName = tableName;
		}
		#endregion

		#region Tokenizer
		
		/// <summary>
		/// Skips whitespace, then reads either an identifier-like run or one character. "&lt;=",
		/// "&lt;&gt;" and "&gt;=" are joined into one token, so "a&lt;=b" yields a, &lt;=, b.
		/// </summary>
		private void NextToken()
		{
			while (!AtEnd() && Char.IsWhiteSpace(FilterText[Position])) Position++;
			if (AtEnd()) {CurrentToken = null; return;}

            StringBuilder st = new StringBuilder(); 
			st.Append(FilterText[Position]);
			
			// Because '.' counts as an id char, "1.5" or "Orders.Total" come out as a single
			// token.
			if (IsIdChar(FilterText[Position]))
			{
				Position++;
				while (!AtEnd() && IsIdChar(FilterText[Position]))
				{
					st.Append(FilterText[Position]);
					Position++;
				}
			}
			else //Single char
				Position++;

			string s = st.ToString();
			
			char ch = PeekChar();

			if ((s == "<" && (ch == '=' || ch == '>')) || 
				(s == ">" && ch == '='))
			{
				s += ch;
				Position++;
			}

			CurrentToken = s;
		}

		/// <summary>
		/// Letters, digits, '_' and '.' form identifiers, numbers and dotted names alike.
		/// </summary>
		private bool IsIdChar(char ch)
		{
			return char.IsLetterOrDigit(ch) || ch == '_' || ch == '.';
		}

		private bool AtEnd()
		{
			return Position >= FilterText.Length;
		}

		private void Advance()
		{
			if (!AtEnd()) Position++;
		}

		/// <summary>
		/// Returns '\0' at the end so callers can compare without checking bounds first.
		/// </summary>
		private char PeekChar()
		{
			if (AtEnd()) return '\0';
			return FilterText[Position];			
		}

		#endregion

		#region Query Builder

        /// <summary>
        /// Primes the lookahead, parses one whole expression and fails if any token is left over.
        /// The parsed body becomes a Func&lt;T,bool&gt; lambda used in Where.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> BuildMap()
        {
            Param = Expression.Parameter(typeof(T), "x");
            
            NextToken();

            ModifierEntity con = ParseExpression();

            if (CurrentToken != null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
            if (!AtEnd()) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrFilterInvalid, FilterText, "");

            Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(con.Keyword, Param);

            return (IQueryable<T> data) => data.Where(filter);
        }

        /// <summary>
        /// Operators for each precedence level; ParseBinary matches their text against the current
        /// token ignoring case.
        /// </summary>
        private static LookupGroup[] LogicalOps = new LookupGroup[]
        {
            new LookupGroup("AND", Expression.AndAlso),
            new LookupGroup("OR", Expression.OrElse)
        };

        private static LookupGroup[] ComparisonOps = new LookupGroup[]
        {
            new LookupGroup("<", Expression.LessThan),
            new LookupGroup("<=", Expression.LessThanOrEqual),
            new LookupGroup(">", Expression.GreaterThan),
            new LookupGroup(">=", Expression.GreaterThanOrEqual),
            new LookupGroup("<>", Expression.NotEqual),
            new LookupGroup("=", Expression.Equal)
        };

        private static LookupGroup[] AdditiveOps = new LookupGroup[]
        {
            new LookupGroup("+", Expression.Add),
            new LookupGroup("-", Expression.Subtract)
        };

        private static LookupGroup[] MultiplicativeOps = new LookupGroup[]
        {
            new LookupGroup("*", Expression.Multiply),
            new LookupGroup("/", Expression.Divide)
        };
        
        /// <summary>
        /// Entry point for a full sub-expression; used at top level, inside parentheses and for
        /// function arguments.
        /// </summary>
        private ModifierEntity ParseExpression()
        {
            return ParseOr();
        }

        /// <summary>
        /// Parses a left-associative chain such as a + b - c, folding each new operand into x. When
        /// operand types differ, ConvertTypes inserts a cast first. With recurse false, as for
        /// comparisons, the operator list is scanned only once, so a = b = c is not chained at this
        /// level.
        /// </summary>
        private ModifierEntity ParseBinary(Func<ModifierEntity> parseOperand, LookupGroup[] operators, bool recurse)
        {
            ModifierEntity x = parseOperand();
            if (CurrentToken == null) return x;
            bool repeat;
            do
            {
                repeat = false;
                foreach (LookupGroup g in operators)
                {
                    if (string.Equals(CurrentToken, g.CoClass, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        ModifierEntity y = parseOperand();
                        if (x.Keyword.Type != y.Keyword.Type) ConvertTypes(ref x, ref y);

                        x = new ModifierEntity(
                            g.MarkerBrush(x.Keyword, y.Keyword), x.DelayExecution);
                        repeat = true;
                    }
                }
            }
            while (repeat && recurse); //if !recurse, we call the same method again and there is no more recursion.
            return x;
        }

        /// <summary>
        /// The side whose flag is set is cast to the other side's type, and it takes over that
        /// side's flag. For example, in [Price] &gt; 3 the Int32 constant 3 is converted to the
        /// type of Price, while the field expression stays unchanged.
        /// </summary>
        private void ConvertTypes(ref ModifierEntity left, ref ModifierEntity right)
        {
            if (right.DelayExecution)
            {
                right.Keyword = Expression.Convert(right.Keyword, left.Keyword.Type);
                right.DelayExecution = left.DelayExecution;
            }
            else
            {
                left.Keyword = Expression.Convert(left.Keyword, right.Keyword.Type);
                left.DelayExecution = right.DelayExecution;
            }
        }

        private ModifierEntity ParseOr()
        {
            return ParseBinary(ParseNot, LogicalOps, true);
        }

        /// <summary>
        /// NOT binds to a single comparison only: NOT a = b AND c negates just a = b.
        /// </summary>
        private ModifierEntity ParseNot()
        {
            ModifierEntity x;
            if (string.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                x = ParseComparison();
                x.Keyword = Expression.Not(x.Keyword);
            }
            else
                x = ParseComparison();

            return x;
        }

        private ModifierEntity ParseComparison()
        {
            return ParseBinary(ParseAdditive, ComparisonOps, false);
        }

        private ModifierEntity ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, AdditiveOps, true);
        }

        private ModifierEntity ParseMultiplicative()
        {
            return ParseBinary(ParseUnary, MultiplicativeOps, true);
        }

        /// <summary>
        /// A '+' or '-' directly followed by a non-space character is a sign: "-5" negates the
        /// factor 5. With a space after it, the token is left for ParseFactor.
        /// </summary>
        private ModifierEntity ParseUnary()
        {
            if (CurrentToken == "+" || CurrentToken == "-")
            {
                bool neg = CurrentToken == "-";
                //The next character tells us if the + or - are operators or part of a number.
                if (!Char.IsWhiteSpace(PeekChar()))
                {
                    NextToken();
                    ModifierEntity x = ParseFactor();
                    if (neg) x.Keyword = Expression.Negate(x.Keyword);
                    return x;                        
                }
            }

            return ParseFactor();
        }

        /// <summary>
        /// Parses an expression and requires a ")" after it. The caller must already have consumed
        /// the opening parenthesis or function name.
        /// </summary>
        private ModifierEntity ParseClosingParen()
        {
            ModifierEntity x = ParseExpression();

            if (CurrentToken != ")") FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingParen, FilterText);
            NextToken();
            return x;
        }
        
        private ModifierEntity ParseFactor()	
        {
            if (CurrentToken == "(") 
            {
                NextToken();
                return ParseClosingParen();
            }
            else
                return ParseAtom();
        }

        /// <summary>
        /// Recognises, in order: quoted strings, [bracketed] field names, function calls, typed
        /// date literals, {escaped} dates, bare field names, then int, long, double and bool
        /// numbers, and finally null. Numbers use the smallest type that parses, so "3000000000"
        /// becomes an Int64 constant and "1.5" a double. Anything else is reported as an unexpected
        /// identifier.
        /// </summary>
        private ModifierEntity ParseAtom()
        {
            if (CurrentToken == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnexpectedEof, FilterText);
            string q = CurrentToken;
            ModifierEntity x;
            // Position sits just after the opening quote here, so ReadString reads the raw
            // characters rather than tokens.
            if (q == "'")
            {
                return new ModifierEntity(
                    Expression.Constant(ReadString('\'')), false);
            }
            else if (q == "[")
            {
                // Brackets allow names that would not tokenize as one identifier, such as names
                // with spaces; the text is read raw up to ']'.
                string fieldName = ReadUntil(']');
                if (!Fields.ContainsColumn(fieldName))
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, fieldName, TableName);
                return new ModifierEntity(Expression.Property(Param, fieldName), false);
            }
            else
            {
                // The token after q is looked at to tell a function call or date literal from a
                // plain field or constant.
                NextToken();
                if (CurrentToken == "(" && TryParseFunction(q, out x))
                {
                    return x;
                }

                if (CurrentToken == "'" && TryParseDateLiteral(q, false, out x))
                {
                    return x;
                }

                if (q == "{" && TryParseEscapedDate(q, out x))
                {
                    return x;
                }

                if (Fields.ContainsColumn(q))
                {
                    return new ModifierEntity(Expression.Property(Param, q), false);
                }

                int i = 0;
                if (Int32.TryParse(q, NumberStyles.Any, CultureInfo.InvariantCulture, out i))
                {
                    // Constants get the flag set, so in a mixed comparison they are the side that
                    // gets cast to match the other operand.
                    return new ModifierEntity(Expression.Constant(i), true);
                }

                long l = 0;
                if (Int64.TryParse(q, NumberStyles.Any, CultureInfo.InvariantCulture, out l))
                {
                    return new ModifierEntity(Expression.Constant(l), true);
                }

                double d = 0;
                if (Double.TryParse(q, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    return new ModifierEntity(Expression.Constant(d), true);
                }

                bool b = false;
                if (Boolean.TryParse(q, out b))
                {
                    return new ModifierEntity(Expression.Constant(b), true);
                }

                if (string.Equals(q, "null", StringComparison.OrdinalIgnoreCase))
                {
                    return new ModifierEntity(Expression.Constant(null), false);
                }

                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnexpectedId, q, FilterText);
                return default(ModifierEntity);
            }
        }
        
        /// <summary>
        /// Handles the built-in functions when q is followed by "(". It returns false for any other
        /// name, and then ParseAtom keeps trying the other kinds of atom.
        /// </summary>
        private bool TryParseFunction(string functionName, out ModifierEntity result)
        {
            string colf = functionName.ToUpperInvariant();
            switch (colf)
            {
                case "ISNULL":
                    NextToken();
                    ModifierEntity ea = ParseClosingParen();
                    result = new ModifierEntity(Expression.Equal(ea.Keyword, Expression.Constant(null)), false);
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

                // Syntax is STREQUALS(a, b, IGNORECASE|SAMECASE). Each of the first two arguments
                // must be followed by a comma.
                case "STREQUALS":
                    NextToken();
                    ModifierEntity str1 = ParseArgument();
                    ModifierEntity str2 = ParseArgument();
                    StringComparison comp = StringComparison.OrdinalIgnoreCase;
                    switch (CurrentToken.ToUpperInvariant()) 
                    {
                        case "IGNORECASE":
                            comp = StringComparison.CurrentCultureIgnoreCase;
                            break;
                        case "SAMECASE":
                            comp = StringComparison.CurrentCulture;
                            break;
                        default:
                            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
                            break;
                    }

                    NextToken();
                    if (CurrentToken != ")") FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingParen, FilterText);

                    MethodInfo equalsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
                    
                    // If the first string is null, the result is whether the second is also null;
                    // otherwise string.Equals is called with the chosen comparison, which avoids a
                    // call on a null instance.
                    Expression firstIsNull = Expression.Equal(str1.Keyword, Expression.Constant(null));
                    Expression secondIsNull = Expression.Equal(str2.Keyword, Expression.Constant(null));

                    Expression stro = Expression.Call(str1.Keyword, equalsMethod, str2.Keyword, Expression.Constant(comp));
                    Expression sNe = Expression.Condition(firstIsNull, secondIsNull, stro);

                    result = new ModifierEntity(sNe, false);

                    // Steps past the ")" that was only checked above, not consumed.
                    NextToken();
                    return true;

                default:
                    result = default(ModifierEntity);
                    return false;
            }
        }

        /// <summary>
        /// Reads a parenthesised date expression and calls the DateTime getter named by
        /// propertyName. For a nullable date, null maps to -1; otherwise the value is cast to
        /// DateTime before the call.
        /// </summary>
        private ModifierEntity ParseDatePart(string propertyName)
        {
            NextToken();
            ModifierEntity x = ParseClosingParen();
            PropertyInfo pi = typeof(DateTime).GetProperty(propertyName);
            MethodInfo mi = pi.GetGetMethod();
            
            Type t = x.Keyword.Type;
            return IsNullable(t)
                ? new ModifierEntity(Expression.Condition(
                    Expression.Equal(x.Keyword, Expression.Constant(null)),
                    Expression.Constant(-1), //While not better than -1, this will not break programs comparing integers, that will do year = null -> false
                    Expression.Call(
                        Expression.Convert(x.Keyword, typeof(DateTime)), mi)), true)
                : new ModifierEntity(Expression.Call(x.Keyword, mi), true);
        }

        /// <summary>
        /// True only for closed Nullable&lt;&gt; types; GetLastLine4 has to pass before
        /// GetGenericTypeDefinition is reached.
        /// </summary>
        private bool IsNullable(Type type)
        {
            return FlexCel.Core.TokenReader.GetLastLine4(type) 
                && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        private ModifierEntity ParseArgument()
        {
            ModifierEntity z = ParseExpression();
            if (CurrentToken != ",") 
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnexpectedChar, new object[]{CurrentToken, Position, FilterText});
            NextToken();
            return z;
        }

        /// <summary>
        /// Collects raw characters up to endChar and steps past it. It fails with a missing-paren
        /// error if the text ends first. It then primes the next token.
        /// </summary>
        private string ReadUntil(char endChar)
        {
            StringBuilder sb = new StringBuilder();
            while (!AtEnd() && PeekChar() != endChar) {sb.Append(PeekChar()); Advance();}
            if (PeekChar() != endChar) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingParen, FilterText);
            Advance(); 
            NextToken();
            return sb.ToString();
        }

        /// <summary>
        /// Handles the escape form {d '...'}, {t '...'} or {ts '...'}. The letter is taken from the
        /// lookahead, and the closing "}" is required.
        /// </summary>
        private bool TryParseEscapedDate(string escapeToken, out ModifierEntity result)
        {
            string p = CurrentToken;
            NextToken();

            if (!TryParseDateLiteral(p, true, out result)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnexpectedId, p, FilterText);
            if (CurrentToken != "}") FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingParen, FilterText);
            NextToken();
            return true;
        }
        
        /// <summary>
        /// The quoted text is read before the type name is checked. An unknown name puts Position
        /// back where the text began and returns false. A known name whose text does not match the
        /// exact invariant format raises an error instead of returning false.
        /// </summary>
        private bool TryParseDateLiteral(string typeName, bool isEscape, out ModifierEntity result)
        {
            int beginPos = Position;
            string dateText = ReadString('\'');
            // Both name lookups return indexes into formats below: 0 date, 1 time, 2 timestamp,
            // and -1 when unknown.
            int formatIndex = isEscape ? GetEscapeFormatIndex(typeName) : GetDateFormatIndex(typeName);
            if (formatIndex < 0) {result = default(ModifierEntity); Position = beginPos; return false;}

            DateTime r;
            string[] formats = new string[] 
            {
                "yyyy-MM-dd", //Date
                "HH:mm:ss", //Time
                "yyyy-MM-dd HH:mm:ss" //Timestamp
            };
            
            string format = formats[formatIndex];
            // NoCurrentDateDefault means a time-only literal gets a default date rather than
            // today's.
            if (DateTime.TryParseExact(dateText, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out r))
            {
                result = new ModifierEntity(
                    Expression.Constant(r), true);
                return true;
            }

            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidFilterDateTime, dateText, FilterText, format);
            result = default(ModifierEntity);
            return false;
        }

        private int GetDateFormatIndex(string typeName)
        {
            switch (typeName.ToUpperInvariant())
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

        private int GetEscapeFormatIndex(string typeName)
        {
            switch (typeName.ToUpperInvariant())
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
        /// Reads a quoted string whose opening quote has already been passed, then primes the next
        /// token after the closing quote.
        /// </summary>
        private string ReadString(char quote)
        {
            StringBuilder bu = new StringBuilder();
            if (!ReadQuoted(bu, quote)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrUnterminatedString, FilterText);
            NextToken();
            return bu.ToString();
        }

        /// <summary>
        /// A doubled quote is kept as one literal quote: 'it''s' reads as it's. A single quote ends
        /// the string, and running out of text returns false.
        /// </summary>
        private bool ReadQuoted(StringBuilder sb, char quote)
        {
            while (!AtEnd())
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
		#endregion
	}
}
