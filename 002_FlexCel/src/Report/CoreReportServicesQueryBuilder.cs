/*
 * Turns a text filter into a LINQ Where over IQueryable<T> by recursive descent. NewImageDialog
 * tokenizes the filter as it goes, each Parse method handles one precedence level and returns an
 * IsMasterResult, and GetFile wraps the final bool expression in a lambda. Pos and Token are
 * shared mutable state: every parse step expects Token to already hold its first token and leaves
 * the following one loaded. IndexInfo separately splits a comma-separated column list with
 * optional ASC or DESC suffixes.
 */
namespace FlexCel.Report
{
	using System;
    using System.Linq;
    using System.Text;
	using System.Globalization;
	using System.Reflection;
	using FlexCel.Core;

    using System.Linq.Expressions;
	#region Auxiliary Classes
    /// <summary>
    /// One entry of a parsed column list: DECIMAL is the column name with any ASC or DESC suffix
    /// removed, and QueryParam is true only for DESC.
    /// </summary>
    internal struct IndexInfo
    {
        internal string DECIMAL;

        internal bool QueryParam;

		/// <summary>
		/// Returns null for a null list. A suffix is looked for only when at least two characters
		/// follow the last space. "Name DESC" gives "Name" and true, "Name asc" gives "Name" and
		/// false, and "Name X" stays whole.
		/// </summary>
		public static IndexInfo[] ListSections(string indexList)
		{
		    if (indexList == null) return null;

			string[] indicesNames = indexList.Split(',');
			IndexInfo[] indexInfos = new IndexInfo[indicesNames.Length];
			for (int i = 0; i < indexInfos.Length; i++)
			{
				indexInfos[i] = new IndexInfo();
				string ind = indicesNames[i].Trim();
				int lastSpace = ind.LastIndexOf(' ');

				indexInfos[i].DECIMAL = ind;

				if (lastSpace > 0 && lastSpace < ind.Length - 2)
				{
					string preLastWord = ind.Substring(lastSpace + 1).Trim();
					if (string.Equals(preLastWord, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						indexInfos[i].QueryParam = true;
						indexInfos[i].DECIMAL = ind.Substring(0, lastSpace).Trim();
					}
					else if (string.Equals(preLastWord, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						indexInfos[i].DECIMAL = ind.Substring(0, lastSpace).Trim();
					}
				}
			}
			return indexInfos;
		}
    }


    /// <summary>
    /// Pos and Token only move forward and are never reset, so a second GetFile call on the same
    /// instance finds the filter already consumed.
    /// </summary>
    internal class NewImageDialog<T>
	{
		string Filter;
		int Pos;
		string Token;

        TLinqFieldDefinitions<T> Fields;
        ParameterExpression Param;

        string TableName;

		public NewImageDialog(string filter, TLinqFieldDefinitions<T> fields, string tableName)
		{
			this.Filter = filter;
			this.Pos = 0;
            this.Fields = fields;
            this.TableName = tableName;
		}

		/// <summary>
		/// Loads the next token into Token, or null at the end. Letters, digits, '_' and '.' join
		/// into one token, so "Order.Total" and "2.5" each come out whole. Any other character is a
		/// token on its own, except that "&lt;=", "&lt;&gt;" and "&gt;=" are joined. The contents
		/// of quotes and brackets are read raw from Pos by ReadString and ReadUntil.
		/// </summary>
		private void NextToken()
		{
			while (!Eof() && Char.IsWhiteSpace(Filter[Pos]))
			{
				Pos++;
			}

			if (Eof())
			{
				Token = null;
				return;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(Filter[Pos]);

			if (IsIdChar(Filter[Pos]))
			{
				Pos++;
				while (!Eof() && IsIdChar(Filter[Pos]))
				{
					sb.Append(Filter[Pos]);
					Pos++;
				}
			}
			else Pos++;

			string operatorText = sb.ToString();

			char nextChar = Peek();
			if ((operatorText == "<" && (nextChar == '=' || nextChar == '>')) || (operatorText == ">" && nextChar == '=')) 
			{
				operatorText += nextChar;
				Pos++;
			}

			Token = operatorText;
		}

		private bool IsIdChar(char c)
		{
			if (Char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
			return false;
		}

		private bool Eof()
		{
			return Pos >= Filter.Length;
		}

		private void Advance()
		{
			if (!Eof()) Pos++;
		}

		private char Peek()
		{ 
			if (Eof()) return '\0';
			return Filter[Pos];
		}

        /// <summary>
        /// Creates the row parameter, primes the first token, parses, and rejects leftover tokens.
        /// The parsed expression must be bool, or building the Func&lt;T, bool&gt; lambda throws; a
        /// filter such as "[Qty] + 1" therefore fails here.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> GetFile()
        {
            Param = Expression.Parameter(typeof(T), "x");
			NextToken();
			IsMasterResult m = ParseExpression();
			if (Token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Filter);
			if (!Eof()) FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, Filter);

            Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(m.Expr, Param);
            return q => q.Where(filter);
        }

		private IsMasterResult ParseExpression()
		{
            return ParseOr();
		}

        /// <summary>
        /// Parses a left operand, then, each time Token names one of the operators
        /// (case-insensitively), parses a right operand and folds the two left to right. With
        /// repeat false only one pass over the operator list is made, so comparisons don't chain
        /// the way additions do. The result keeps the left operand's literal flag.
        /// </summary>
        private IsMasterResult ParseBinary(Func<IsMasterResult> parseOperand, NancyFxSection[] operators, bool repeat)
        {
            IsMasterResult m = parseOperand();
            if (Token == null) return m;

            bool changed;
            do //a>b and c=d
            {
                changed = false;
                foreach (NancyFxSection uo in operators)
                {
                    if (string.Equals(Token, uo.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        IsMasterResult right = parseOperand();

                        // Expression factories such as Equal and Add throw on mismatched operand
                        // types like int and decimal, so the types are matched first.
                        if (m.Expr.Type != right.Expr.Type)
                        {
                            UnifyTypes(ref m, ref right);
                        }

                        m = new IsMasterResult(uo.Build(m.Expr, right.Expr), m.IsLiteral);
                        changed = true;
                    }
                }
            } while (changed && repeat);
            return m;
        }


        /// <summary>
        /// Converts the literal side to the other side's type: in "[Price] &gt; 10" with a decimal
        /// column, the int 10 becomes decimal. Otherwise the left side is converted. A null
        /// constant is flagged non-literal, so in "[Name] = null" the string column is converted to
        /// object and compared by reference.
        /// </summary>
        private void UnifyTypes(ref IsMasterResult left, ref IsMasterResult right)
        {
            if (right.IsLiteral)
            {
                right.Expr = Expression.Convert(right.Expr, left.Expr.Type);
                right.IsLiteral = left.IsLiteral;
            }
            else
            {
                left.Expr = Expression.Convert(left.Expr, right.Expr.Type);
                left.IsLiteral = right.IsLiteral;
            }

        }

        /// <summary>
        /// AND and OR share this lowest level and fold left to right, so "a OR b AND c" means (a OR
        /// b) AND c.
        /// </summary>
        private IsMasterResult ParseOr()
        {
            return ParseBinary(ParseNot, LogicalOps, true);
        }

        /// <summary>
        /// NOT takes a single comparison, so "NOT a = 1 AND b = 2" negates only a = 1.
        /// </summary>
        private IsMasterResult ParseNot()
        {
            IsMasterResult m;

            if (string.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                m = ParseComparison();
                m.Expr = Expression.Not(m.Expr);
            }
            else m = ParseComparison();

            return m;
        }

        private IsMasterResult ParseComparison()
        {
            return ParseBinary(ParseAdditive, ComparisonOps, false);
        }

		private IsMasterResult ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOps, true);
		}

		private IsMasterResult ParseMultiplicative()
		{
        	return ParseBinary(ParseUnary, MultiplicativeOps, true);
		}

		/// <summary>
		/// A leading sign applies only to the next primary, so "-a * b" is (-a) * b. The sign
		/// counts only when no whitespace follows it; in "- 2" the sign stays in Token and is
		/// parsed as a term.
		/// </summary>
		private IsMasterResult ParseUnary()
		{
			if (Token == "+"  || Token == "-")
			{
				bool negate = Token == "-";

                if ( !Char.IsWhiteSpace(Peek()))
				{//this is to prevent taking subtraction as a sign (a - 2)
					NextToken();
					IsMasterResult m = ParsePrimary();
					if (negate) m.Expr = Expression.Negate(m.Expr);

					return m;
				}
			}
			return ParsePrimary();
		}

		private IsMasterResult ParseParenthesis()
		{
			IsMasterResult m = ParseExpression();
			if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextToken();

			return m;
		}

		private IsMasterResult ParsePrimary()
		{
			if (Token == "(")
			{
				NextToken();
				return ParseParenthesis();
			}

			return ParseTerm();
		}

		/// <summary>
		/// Quoted text becomes a string constant, and "[...]" a column whose name may contain
		/// spaces. Otherwise the token is consumed and the next one decides: "(" tries a function,
		/// a quote tries a DATE, TIME or TIMESTAMP literal, and "{" tries an escaped date. After
		/// that come a column, then int, long, double and bool constants in that order, so
		/// "3000000000" becomes long and "2.5" becomes double. "null" gives an object-typed null,
		/// and anything else throws.
		/// </summary>
		private IsMasterResult ParseTerm()
		{
			if (Token == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Filter);

			string testString = Token;

			if (testString == "'")
			{
				return new IsMasterResult(Expression.Constant(ReadString('\'')), false);
			}
			else if (testString == "[")
			{
				string columnName = ReadUntil(']');
                if (!Fields.ContainsColumn(columnName)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, TableName);
                return new IsMasterResult(Expression.Property(Param, columnName), false);

			}

			NextToken();

			IsMasterResult m;
			if (Token == "(" && TryParseFunction(testString, out m)) return m;
			if (Token == "'" && TryParseDateLiteral(testString, false, out m)) return m;
			if (testString == "{" && TryParseEscapedDate(testString, out m)) return m;
            if (Fields.ContainsColumn(testString)) return new IsMasterResult(Expression.Property(Param, testString), false);

			int ti;
            if (int.TryParse(testString, NumberStyles.Any, CultureInfo.InvariantCulture, out ti)) return new IsMasterResult(Expression.Constant(ti), true);

			long tl;
            if (long.TryParse(testString, NumberStyles.Any, CultureInfo.InvariantCulture, out tl)) return new IsMasterResult(Expression.Constant(tl), true);

			double td;
            if (double.TryParse(testString, NumberStyles.Any, CultureInfo.InvariantCulture, out td)) return new IsMasterResult(Expression.Constant(td), true);

			bool tb;
            if (bool.TryParse(testString, out tb)) return new IsMasterResult(Expression.Constant(tb), true);

			if (string.Equals(testString, "null", StringComparison.OrdinalIgnoreCase)) return new IsMasterResult(Expression.Constant(null), false);

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, testString, Filter);
			return new IsMasterResult();
		}

		/// <summary>
		/// Entered with Token on "(". Unknown names return false, so ParseTerm goes on to treat the
		/// name as a column or constant.
		/// </summary>
		private bool TryParseFunction(string functionName, out IsMasterResult result)
		{
			switch (functionName.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					IsMasterResult m = ParseParenthesis();
                    result = new IsMasterResult(Expression.Equal(m.Expr, Expression.Constant(null)), false);
					return true;

				case "YEAR":
					result = DatePart("Year");
					return true;

				case "MONTH":
					result = DatePart("Month");
					return true;

				case "DAY":
					result = DatePart("Day");
					return true;

				// STREQUALS(a, b, IGNORECASE or SAMECASE): the mode is a bare word, and both modes
				// compare with the current culture. The expression is "a is null ? b is null :
				// a.Equals(b, mode)", so two nulls are equal and Equals is never called on a null
				// a.
				case "STREQUALS":
					NextToken();
					IsMasterResult m1 = ParseArgument();
					IsMasterResult m2 = ParseArgument();

					StringComparison sc = StringComparison.OrdinalIgnoreCase;

					switch (Token.ToUpperInvariant())
					{ 
						case "IGNORECASE":
							sc = StringComparison.CurrentCultureIgnoreCase;
							break;
						case "SAMECASE":
							sc = StringComparison.CurrentCulture;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Filter);
							break;
					}

					NextToken();
					if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);

                    MethodInfo equalsMethod = typeof(string).GetMethod("Equals", new[] { typeof(string),  typeof(StringComparison) });

                    Expression aIsNull = Expression.Equal(m1.Expr, Expression.Constant(null));
                    Expression bIsNull = Expression.Equal(m2.Expr, Expression.Constant(null));
                    Expression strComparisson = Expression.Call(m1.Expr, equalsMethod, m2.Expr, Expression.Constant(sc));
                    Expression condAorcompB = Expression.Condition(aIsNull, bIsNull, strComparisson);

					result = new IsMasterResult(condAorcompB, false);
					NextToken();

					return true;
				default:
	                break;
			}

			result = new IsMasterResult();
			return false;
		}


		/// <summary>
		/// Calls the DateTime property getter on the argument. For a nullable argument a null value
		/// gives -1, so "YEAR([Shipped]) &gt; 0" drops rows with no value. The result is flagged
		/// literal.
		/// </summary>
		private IsMasterResult DatePart(string propertyName)
		{
			NextToken();
			IsMasterResult m = ParseParenthesis();

            MemberInfo member = typeof(DateTime).GetProperty(propertyName).GetGetMethod();
            Type type = m.Expr.Type;


            if (IsNullable(type)) return new IsMasterResult(Expression.Condition(Expression.Equal(m.Expr, Expression.Constant(null, type)), Expression.Constant(-1), Expression.Call(Expression.Convert(m.Expr, typeof(DateTime)), (MethodInfo)member)), true);

            return new IsMasterResult(Expression.Call(m.Expr, (MethodInfo)member), true);

		}

        private bool IsNullable(Type type) 
        { 
            return type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }


		private IsMasterResult ParseArgument()
		{
			IsMasterResult m = ParseExpression();
			if (Token != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, Pos, Filter);

			NextToken();
			return m;
		}

		/// <summary>
		/// Copies raw characters, whitespace included, up to endChar. Throws ErrMissingParen if the
		/// filter ends first, then skips endChar and loads the next token.
		/// </summary>
		private string ReadUntil(char endChar)
		{
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

			while (!Eof() && Peek() != endChar) 
			{
				sb.Append(Peek());
				Advance();
			}

			if (Peek() != endChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			Advance();

			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// Handles "{d '...'}", "{t '...'}" and "{ts '...'}": Token holds the kind and the quoted
		/// value follows it. An unknown kind throws, so this never returns false.
		/// </summary>
		private bool TryParseEscapedDate(string openToken, out IsMasterResult result)
		{
			string date = Token;
			NextToken();

			if (!TryParseDateLiteral(date, true, out result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, date, Filter);

			if (Token != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextToken();

			return true;
		}

		/// <summary>
		/// Reads the quoted text first, then maps the kind to a format. An unknown kind rewinds Pos
		/// and returns false so other readings can be tried. A known kind whose text doesn't match
		/// its exact format throws ErrInvalidFilterDateTime.
		/// </summary>
		private bool TryParseDateLiteral(string kind, bool escaped, out IsMasterResult result)
		{
			int i = Pos;
			string tval = ReadString('\'');

			int dt = escaped ? GetEscapedDateKind(kind) : GetDateKind(kind);

			if (dt < 0)
			{
				result = default(IsMasterResult);
				Pos = i;
				return false;
			}

            // Indexes 0, 1 and 2 match the kinds returned by GetDateKind and GetEscapedDateKind.
            // NoCurrentDateDefault gives a time-only value the minimum DateTime date rather than
            // today's date.
            string[] formats = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			string inputDateTimeFormat = formats[dt];

            DateTime dateTime;
            if (DateTime.TryParseExact(tval, inputDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out dateTime))
            {
                result = new IsMasterResult(Expression.Constant(dateTime), true);
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, tval, Filter, inputDateTimeFormat);
			result = default(IsMasterResult);
			return false;
		}

		private int GetDateKind(string kind)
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

		private int GetEscapedDateKind(string kind)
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

        private string ReadString(char quote)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool found = ReadQuoted(sb, quote);

            if (!found) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Filter);

            NextToken();

            return sb.ToString();
        }

        /// <summary>
        /// Starts just after the opening quote. A doubled quote adds one quote to the text, so
        /// 'it''s' reads as it's. A single quote ends the string and returns true; reaching the end
        /// first returns false.
        /// </summary>
        private bool ReadQuoted(StringBuilder sb, char quote)
        {
            while (!Eof())
            {
                if (Peek() == quote)
                {
                    Advance();
                    if (Peek() != quote) return true;
                }
                sb.Append(Peek());
                Advance();
            }
            return false;
        }
        
        /// <summary>
        /// Names are compared with whole tokens; the two-character comparisons only arrive as
        /// single tokens because NextToken joins them.
        /// </summary>
        private static readonly NancyFxSection[] LogicalOps = new[] { new NancyFxSection("AND", Expression.AndAlso), new NancyFxSection("OR", Expression.OrElse), };
        private static readonly NancyFxSection[] ComparisonOps = new[] { new NancyFxSection("<", Expression.LessThan), new NancyFxSection("<=", Expression.LessThanOrEqual), new NancyFxSection(">", Expression.GreaterThan), new NancyFxSection(">=", Expression.GreaterThanOrEqual), new NancyFxSection("<>", Expression.NotEqual), new NancyFxSection("=", Expression.Equal), };
        private static readonly NancyFxSection[] AdditiveOps = new[] { new NancyFxSection("+", Expression.Add), new NancyFxSection("-", Expression.Subtract), };
        private static readonly NancyFxSection[] MultiplicativeOps = new[] { new NancyFxSection("*", Expression.Multiply), new NancyFxSection("/", Expression.Divide), };

	}

    /// <summary>
    /// IsLiteral marks results such as number, bool and date constants and date parts, which
    /// UnifyTypes may convert to the other operand's type.
    /// </summary>
    internal struct IsMasterResult
    {
        internal Expression Expr;

        internal bool IsLiteral;

        internal IsMasterResult(Expression expr, bool isLiteral)
        {
            Expr = expr;
            IsLiteral = isLiteral;
        }
    }

    /// <summary>
    /// Pairs an operator's text with the Expression factory that builds it, such as "+" with
    /// Expression.Add.
    /// </summary>
    internal struct NancyFxSection
    {
        internal string Name;

        internal Func<Expression, Expression, Expression> Build;

        internal NancyFxSection(String name, Func<Expression, Expression, Expression> build)
        {
            Name = name;
            Build = build;
        }
    }
	#endregion
}
