/*
 * Compiles a text filter into a LINQ predicate over rows of type T and returns a function that
 * applies it as a Where clause. OpCodeNames is a recursive-descent parser: NextToken keeps one
 * token of lookahead in Token while Position scans FilterText, and the Parse methods call each
 * other from the loosest binding (AND/OR) down through NOT, comparisons, + and -, * and /, signs
 * and parentheses to ParseAtom. Each step returns a SecureModule holding the built Expression and
 * a literal flag that MatchTypes uses to insert conversions between operands of different types.
 * Column references become property reads on the shared Row parameter, so IsInMemory creates Row
 * before parsing starts.
 */
using System;
using System.Text;
using System.Reflection;
using System.Linq.Expressions;
using System.Linq;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class OpCodeNames<T>
	{
		/// <summary>
		/// Index of the next unread character in FilterText; it only moves forward during a parse.
		/// </summary>
		int Position;
        string FilterText;
        /// <summary>
        /// Current lookahead token, already consumed from FilterText; null once the text is
        /// exhausted.
        /// </summary>
        string Token;
		TLinqFieldDefinitions<T> Fields;
		/// <summary>
		/// Lambda parameter standing for one row; every column reference is built as a property of
		/// it.
		/// </summary>
		ParameterExpression Row;
		/// <summary>
		/// Used only in the column-not-found error message.
		/// </summary>
		string SourcePath;

		/// <summary>
		/// Each entry pairs the operator text (EventsJson, matched case-insensitively) with the
		/// Expression factory (StateEquals) that ParseBinary applies to both operands.
		/// </summary>
		static readonly DummyTypes[] LogicalOps = new DummyTypes[] {
			new DummyTypes("AND", Expression.AndAlso),
			new DummyTypes("OR", Expression.OrElse)
		};
		static readonly DummyTypes[] ComparisonOps = new DummyTypes[] {
			new DummyTypes("<", Expression.LessThan),
			new DummyTypes("<=", Expression.LessThanOrEqual),
			new DummyTypes(">", Expression.GreaterThan),
			new DummyTypes(">=", Expression.GreaterThanOrEqual),
			new DummyTypes("<>", Expression.NotEqual),
			new DummyTypes("=", Expression.Equal)
		};
		static readonly DummyTypes[] AdditiveOps = new DummyTypes[] {
			new DummyTypes("+", Expression.Add),
			new DummyTypes("-", Expression.Subtract)
		};
		static readonly DummyTypes[] MultiplicativeOps = new DummyTypes[] {
			new DummyTypes("*", Expression.Multiply),
			new DummyTypes("/", Expression.Divide)
		};

		/// <summary>
		/// Only stores state; nothing is parsed until IsInMemory is called.
		/// </summary>
		public OpCodeNames(string filter, TLinqFieldDefinitions<T> fieldList, string sourcePath)
		{
			FilterText = filter;
			Position = 0;
			Fields = fieldList;
			SourcePath = sourcePath;
		}

		/// <summary>
		/// Skips whitespace, then reads a run of letters, digits, '_' and '.' as one token (so
		/// "1.5" or "a.b" stay whole); any other character is a one-character token. "&lt;"
		/// followed by '=' or '&gt;', and "&gt;" followed by '=', are joined into two-character
		/// operators.
		/// </summary>
		private void NextToken()
		{
			while (!AtEnd && char.IsWhiteSpace(FilterText[Position])) Position++;
			if (AtEnd)
			{
				Token = null;
				return;
			}

			StringBuilder sb = new StringBuilder();

			sb.Append(FilterText[Position]);
			if (IsIdentifierChar(FilterText[Position]))
			{
				Position++;
				while(!AtEnd && IsIdentifierChar(FilterText[Position]))
				{
					sb.Append(FilterText[Position]);
					Position++;
				}
			}
			else Position++;
			string candidate = (sb.ToString());
			if ((candidate == "<" && (CurrentChar == '=' || CurrentChar == '>')) ||
				(candidate == ">" && CurrentChar == '='))
			{
				candidate += (CurrentChar);
				Position++;
			}
			Token = (candidate);
		}

		private bool IsIdentifierChar(char c)
		{
			if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
			return false;
		}

		private bool AtEnd
		{
			get { return Position >= FilterText.Length; }
		}


		private void SkipChar()
		{
			if (!AtEnd) Position++;
		}

		private char CurrentChar
		{
			get
			{
				if (AtEnd) return '\0';
				return FilterText[Position];
			}
		}

		public Func<IQueryable<T>, IQueryable<T>> IsInMemory()
		{
			// Row must exist before parsing, because ParseAtom builds property accesses on it.
			Row = Expression.Parameter(typeof(T), "x");
			NextToken();
			SecureModule results = ParseExpression();
			// After a full expression both the token and the raw text must be exhausted, so
			// trailing input such as a stray ')' is rejected.
			if (Token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, FilterText);
			if (!AtEnd) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText, string.Empty);
			// Expression.Lambda throws if the parsed expression is not bool, so a filter like
			// "[Qty] + 1" fails here.
			Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(results.Expr, Row);
			return queryP => queryP.Where(filter);
		}

		private SecureModule ParseExpression()
		{
			return ParseLogical();
		}

		private delegate SecureModule SecureModuleDelegate();

		/// <summary>
		/// Parses parseNext, then while the current token matches an operator in ops, consumes it,
		/// parses the right operand and folds it in left-associatively: "a - b - c" becomes (a - b)
		/// - c. With repeat false only one pass is made, which is how comparisons are kept
		/// non-chaining.
		/// </summary>
		private SecureModule ParseBinary(SecureModuleDelegate parseNext, DummyTypes[] ops, bool repeat)
		{
			SecureModule results = parseNext();
			if (Token == null) return results;

			bool found;
			do
			{
				found = false;
				foreach (DummyTypes op in ops)
				{
					if (string.Equals(Token, op.EventsJson, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						SecureModule results2 = parseNext();
						// Operands of different types are reconciled first because the Expression
						// factories throw on mismatched types.
						if (results.Expr.Type != results2.Expr.Type) MatchTypes(ref results, ref results2);
                        // The combined node keeps the left operand's literal flag.
                        results = new SecureModule(op.StateEquals(results.Expr, results2.Expr), results.IsLiteral);
						found = true;
					}
				}
			} while (found && repeat);
			return results;
		}

		/// <summary>
		/// Converts the literal side to the other side's type; if the right side is not literal,
		/// the left is converted instead. For example, with a long column, "[Id] = 5" parses 5 as
		/// an Int32 literal and wraps it in a conversion to Int64.
		/// </summary>
		private void MatchTypes(ref SecureModule left, ref SecureModule right)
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

		private SecureModule ParseLogical()
		{
			return ParseBinary(ParseNot, LogicalOps, true);
		}

		/// <summary>
		/// NOT binds tighter than AND/OR but looser than comparisons, so "NOT a = 1 AND b" is (NOT
		/// (a = 1)) AND b.
		/// </summary>
		private SecureModule ParseNot()
		{
			SecureModule results;
			if (string.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				results = ParseComparison();
				results.Expr = Expression.Not(results.Expr); 
			}
			else
				results = ParseComparison();
			return results;


		}

		private SecureModule ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOps, false);

		}

		private SecureModule ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOps, true);
		}

		private SecureModule ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOps, true);
		}

		private SecureModule ParseUnary()
		{
            // Position is already past the sign, so CurrentChar is the character right after it.
            // "-5" is negated; a sign followed by whitespace is not treated as a sign and is
            // passed on to ParseParens.
            if (Token == "+" || Token == "-")
            {
                bool negate = Token == "-";
                if (!char.IsWhiteSpace(CurrentChar)) //Alone - and + operators.
                {
                    NextToken();
                    SecureModule results = ParseParens();
                    if (negate) results.Expr = Expression.Negate(results.Expr);
                    return results;
                }
            }
			return ParseParens();
		}

		/// <summary>
		/// Called after "(" has been consumed; parses a full expression and requires and consumes
		/// the closing ")".
		/// </summary>
		private SecureModule ParseParenthesized()
		{
			SecureModule results = ParseExpression();
			if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			NextToken();
			return results;
		}

		private SecureModule ParseParens()
		{
			if (Token == "(")
			{
				NextToken();
				return ParseParenthesized();
			}
			else return ParseAtom();
		}


		private SecureModule ParseAtom()
		{
			if (Token == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);

			string branch = Token;

			// The quote token leaves Position just after the opening quote, which ReadString
			// relies on.
			if (branch == "'")
				return new SecureModule(Expression.Constant(ReadString('\'')), false);

			// Bracketed names are read character by character up to ']', so they may contain
			// spaces or other non-identifier characters.
			if (branch == "[")
			{
				string inner = ReadBracketed(']');
				if (!Fields.ContainsColumn(inner)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, inner, SourcePath);
				return new SecureModule(Expression.Property(Row, inner), false);
			}

			// Advances to see what follows the identifier: "(" means a function call, a quote
			// means a typed date literal such as DATE '...'.
			NextToken();
			if (Token == "(")
			{
				SecureModule results;
				if (TryParseFunction(branch, out results)) return results;
			}
			if (Token == "'")
			{
				SecureModule results;
				if (TryParseDateLiteral(branch, false, out results)) return results;

			}

			if (branch == "{")
			{
				SecureModule results;
				if (ParseEscapedDate(branch, out results)) return results;
			}

			// Columns are checked before numbers, so a column whose name parses as a number is
			// read as the column.
			if (Fields.ContainsColumn(branch)) return new SecureModule(Expression.Property(Row, branch), false);

			int i;
			// Numbers try Int32, then Int64, then Double: "3000000000" overflows Int32 and becomes
			// a long, "2.5" becomes a double.
			if (Int32.TryParse(branch, NumberStyles.Any, CultureInfo.InvariantCulture, out i)) return new SecureModule(Expression.Constant(i), true);

			long l;
			if (Int64.TryParse(branch, NumberStyles.Any, CultureInfo.InvariantCulture, out l)) return new SecureModule(Expression.Constant(l), true);

			double d;
			if (Double.TryParse(branch, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return new SecureModule(Expression.Constant(d), true);

			bool b;
			if (Boolean.TryParse(branch, out b)) return new SecureModule(Expression.Constant(b), true);

			// The null constant is typed object and is not flagged as literal.
			if (string.Equals(branch, "null", StringComparison.OrdinalIgnoreCase)) return new SecureModule(Expression.Constant(null), false);

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, branch, FilterText);
			return default(SecureModule);
		}

		/// <summary>
		/// Entered with Token on "("; returns false for unknown names so ParseAtom can try other
		/// interpretations.
		/// </summary>
		private bool TryParseFunction(string functionName, out SecureModule results)
		{
			switch (functionName.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					SecureModule inner = ParseParenthesized();
					results = new SecureModule(Expression.Equal(inner.Expr, Expression.Constant(null)), false);
					return true;
				case "YEAR":
					results = ParseDatePart("Year");
					return true;
				case "MONTH":
					results = ParseDatePart("Month");
					return true;
				case "DAY":
					results = ParseDatePart("Day");
					return true;
				// Expects STREQUALS(a, b, IGNORECASE) or STREQUALS(a, b, SAMECASE); each of the
				// first two arguments must end with a comma.
				case "STREQUALS":
					NextToken();
					SecureModule first = ParseArgument();
					SecureModule second = ParseArgument();
					StringComparison cmp = StringComparison.OrdinalIgnoreCase;
					switch (Token.ToUpperInvariant())
					{
						case "IGNORECASE":
							cmp = StringComparison.CurrentCultureIgnoreCase;
							break;
						case "SAMECASE":
							cmp = StringComparison.CurrentCulture;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, FilterText);
							break;
					}

					NextToken();
					if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

					MethodInfo equalsInfo = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
					Expression firstIsNull = Expression.Equal(first.Expr, Expression.Constant(null));
					Expression secondIsNull = Expression.Equal(second.Expr, Expression.Constant(null));
					Expression equalsCall = Expression.Call(first.Expr, equalsInfo, second.Expr, Expression.Constant(cmp));
					// Evaluates to whether the second is null when the first is null, and calls
					// Equals only otherwise, so the instance call never runs on a null string.
					Expression mixedCondition = Expression.Condition(firstIsNull, secondIsNull, equalsCall);
					results = new SecureModule(mixedCondition, false);
					NextToken();
					return true;
				default:
					results = new SecureModule();
					return false;
			}
		}

		/// <summary>
		/// Builds a read of the DateTime property named propertyName; nullable inputs yield -1 when
		/// null. The result is flagged literal, so as the right operand of a comparison it is
		/// converted to the left operand's type.
		/// </summary>
		private SecureModule ParseDatePart(string propertyName)
		{
			NextToken();
			SecureModule inner = ParseParenthesized();
			MethodInfo dayInfo = typeof(DateTime).GetProperty(propertyName).GetGetMethod();
			Type t = inner.Expr.Type;
			SecureModule results;
			if (IsNullable(t))
				results = new SecureModule(Expression.Condition(Expression.Equal(inner.Expr, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(inner.Expr, typeof(DateTime)), dayInfo)), true);
			else
				results = new SecureModule(Expression.Call(inner.Expr, dayInfo), true);
			return results;
		}

		private bool IsNullable(Type t)
		{
			return CommandC.AddArrayToSelf(t) && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}


		private SecureModule ParseArgument()
		{
			SecureModule results = ParseExpression();
			if (Token != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, Position, FilterText);
			NextToken();
			return results;
		}

		/// <summary>
		/// Stops at closeParen, consumes it and loads the next token; running off the end raises
		/// the missing-paren error.
		/// </summary>
		private string ReadBracketed(char closeParen)
		{
			StringBuilder sb = new StringBuilder();
			while (!AtEnd && CurrentChar != closeParen)
			{
				sb.Append(CurrentChar);
				SkipChar();
			}
			if (CurrentChar != closeParen) FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			SkipChar();
			NextToken();


			string results = sb.ToString();
			return results;
		}

		/// <summary>
		/// Handles {d '...'}, {t '...'} and {ts '...'}: Token holds the letter, the next token is
		/// the quote, and a closing "}" is required after the value.
		/// </summary>
		private bool ParseEscapedDate(string bracket, out SecureModule results)
		{
			string provider = Token;
			NextToken();

			if (!TryParseDateLiteral(provider, true, out results)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, provider, FilterText);
			if (Token != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			NextToken();
			return true;
		}

		/// <summary>
		/// On an unknown type name it restores Position to just after the opening quote and returns
		/// false; an unparsable value for a known type raises an error instead.
		/// </summary>
		private bool TryParseDateLiteral(string type, bool withTime, out SecureModule results)
		{
			int currentTokenStart = Position;
			string value = ReadString('\'');

			int format = withTime ? GetEscapeFormatIndex(type) : GetDateFormatIndex(type);
			if (format < 0)
			{
				results = new SecureModule();
				Position = currentTokenStart;
				return false;
			}

			string[] fullFormat = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			string theFormat = fullFormat[format];

			DateTime dt;
            // NoCurrentDateDefault makes a time-only value keep the minimum DateTime date rather
            // than today's.
            if (DateTime.TryParseExact(value, theFormat, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out dt))
			{
				results = new SecureModule(Expression.Constant(dt), true);
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, value, FilterText, theFormat);
			results = new SecureModule();
			return false;
		}

		static private int GetDateFormatIndex(string dataType)
		{
			switch (dataType.ToUpperInvariant())
			{
				case "DATE": return 0;
				case "TIME": return 1;
				case "TIMESTAMP": return 2;
			}
			return -1;
		}

		static private int GetEscapeFormatIndex(string type)
		{
			switch (type.ToUpperInvariant())
			{
				case "D": return 0;
				case "T": return 1;
				case "TS": return 2;
			}
			return -1;
		}

		private string ReadString(char c)
		{
			StringBuilder sb = new StringBuilder();

			bool found = ReadUntilQuote(sb, c);
			if (!found) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FilterText);
			NextToken();

			string results = sb.ToString();
			return results;
		}

		/// <summary>
		/// A doubled quote is kept as one quote character: 'it''s' yields it's. Returns true with
		/// Position just past the closing quote, or false if the text ends first.
		/// </summary>
		private bool ReadUntilQuote(StringBuilder sb, char c)
		{
			while (!AtEnd)
			{
				if (CurrentChar == c)
				{
					SkipChar();
					if (CurrentChar != c)
					{
						return true;
					}
				}
				sb.Append(CurrentChar);
				SkipChar();
			}
			return false;
		}
	}

	/// <summary>
	/// Result of each parse step: the built Expression plus whether it counts as a literal, which
	/// decides which side MatchTypes converts. Being a struct, copies are independent, which is why
	/// MatchTypes takes its arguments by ref.
	/// </summary>
	struct SecureModule
	{
		internal Expression Expr;
		internal bool IsLiteral;
		internal SecureModule(Expression expr, bool isLiteral)
		{
			Expr = expr;
			IsLiteral = isLiteral;
		}
	}
        

	

}
