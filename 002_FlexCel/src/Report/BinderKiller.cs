/*
 * Parses a textual filter into a LINQ predicate over T and returns a function that applies it with
 * Where. A character scanner keeps the current token in Token and its position in Pos, and each
 * parsing method consumes tokens from it. Recursive descent sets the precedence, from loosest to
 * tightest: AND/OR, NOT, a single comparison, + and -, * and /, unary sign, and parentheses or
 * values. Bracketed or bare names become property accesses on the lambda parameter once
 * FieldDefinitions confirms the column. The flag paired with each expression marks literal values,
 * so that mismatched operand types are converted on the literal's side.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Linq.Expressions;
using System.Globalization;
using System.Linq;

namespace FlexCel.Report
{
	internal class BinderKiller<T>
	{
		private string Text;
		private int Pos;
		private string Token;
		private TLinqFieldDefinitions<T> FieldDefinitions;

		ParameterExpression Param;
		private string QueryName;

		public BinderKiller(string binder, TLinqFieldDefinitions<T> fieldDefinitions, string currentQueryBinderPropertyName)
		{
			// Pos is set to 0 only here, so each instance parses its text once.
			Text = binder;
			Pos = 0;
			FieldDefinitions = fieldDefinitions;
			QueryName = currentQueryBinderPropertyName;
		}

		#region Scanner
		/// <summary>
		/// Skips whitespace, then reads either a run of letters, digits, '_' and '.' or a single
		/// other character. Token is null at the end. Example: "Price&gt;=1.5" gives "Price",
		/// "&gt;=", "1.5", because '.' counts as an identifier character.
		/// </summary>
		private void NextToken()
		{
			while (!AtEnd() && Char.IsWhiteSpace(Text[Pos]))
				Pos++;

			if (AtEnd())
			{
				Token = null;
			}
			else
			{
				var result = new StringBuilder();
				result.Append(Text[Pos]);
				if (IsIdentifierChar(Text[Pos]))
				{
					Pos++;
					while (!AtEnd() && IsIdentifierChar(Text[Pos]))
					{
						result.Append(Text[Pos]);
						Pos++;
					}
				}
				else Pos++;

				string token = result.ToString();
				char next = PeekChar();
				// Only <=, <> and >= are merged into two-character tokens. A '=' after any other
				// token stays separate.
				if ((token == "<" && (next == '=' || next == '>')) ||
					(token == ">" && (next == '='))
					)
				{
					token += next;
					Pos++;
				}

				Token = token;
			}
		}

		private bool IsIdentifierChar(char c)
		{
			if (char.IsLetterOrDigit(c) ||
				c == '_' ||
				c == '.'
				)
				return true;

			return false;
		}

		private bool AtEnd()
		{
			return Pos >= Text.Length;
		}

		private void Advance()
		{
			if (!AtEnd())
				Pos++;
		}

		private char PeekChar()
		{
			return !AtEnd() ? Text[Pos] : '\0';
		}
		
		public Func<IQueryable<T>, IQueryable<T>> BracesInQuotes()
		{
			Param = Expression.Parameter(typeof(T), "x");

			NextToken();
			ParentPrivate result = ParseExpr();
			// A leftover token means the text was not fully consumed by the grammar, for example
			// an unmatched ')'.
			if (Token != null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Text);
			if (!AtEnd())
				FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, Text);

			var filter = Expression.Lambda<Func<T, bool>>(result.ColorDodgeOp, Param);
			return query => query.Where(filter);
		}

		#endregion 

		#region Parser
		private ParentPrivate ParseExpr()
		{
			return ParseLogical();
		}

		/// <summary>
		/// Parses a left operand, then combines it with each following operator from the list,
		/// matched case-insensitively so 'and' works like AND. With repeat false the list is
		/// scanned only once, which limits comparisons to one per operand chain.
		/// </summary>
		private ParentPrivate ParseBinary(Func<ParentPrivate> parseOperand, TrackWrapper[] operators, bool repeat)
		{
			var result = parseOperand();
			if (Token == null)
				return result;

			bool more;
			do
			{
				more = false;
				foreach (var op in operators)
				{
					if (string.Equals(Token, op.Endpoints, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						var right = parseOperand();
						if (result.ColorDodgeOp.Type != right.ColorDodgeOp.Type)
							MatchTypes(ref result, ref right);

						// The combined node keeps the left operand's literal flag.
						result = new ParentPrivate(op.EndConstructor(result.ColorDodgeOp, right.ColorDodgeOp), result.CsDemo1);
						more = true;
					}
				}
			} while (more && repeat);
			return result;
		}

		private void MatchTypes(ref ParentPrivate left, ref ParentPrivate right)
		{
			// The literal side is converted to the other side's type. Example: [Price] of type
			// decimal > 5 converts the Int32 constant 5 to decimal. When the right side is not a
			// literal, the left side is converted instead.
			if (right.CsDemo1) //Always convert the non constant
			{
				right.ColorDodgeOp = Expression.Convert(right.ColorDodgeOp, left.ColorDodgeOp.Type);
				right.CsDemo1 = left.CsDemo1;
			}
			else
			{
				left.ColorDodgeOp = Expression.Convert(left.ColorDodgeOp, right.ColorDodgeOp.Type);
				left.CsDemo1 = right.CsDemo1;
			}
		}

		private static TrackWrapper[] LogicalOps =
			{
				new TrackWrapper("AND", Expression.AndAlso),
				new TrackWrapper("OR", Expression.OrElse),
			};

		private ParentPrivate ParseLogical()
		{
			// AND and OR share one level and group left to right, so a OR b AND c means (a OR b)
			// AND c.
			return ParseBinary(ParseNot, LogicalOps, true);
		}

		private ParentPrivate ParseNot()
		{
			ParentPrivate result;
			// NOT binds to a single comparison. NOT a = 1 AND b = 2 negates only a = 1.
			if (string.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				result = ParseComparison();
				result.ColorDodgeOp = Expression.Not(result.ColorDodgeOp);
			}
			else
				result = ParseComparison();

			return result;
		}

		private static TrackWrapper[] ComparisonOps =
			{
				new TrackWrapper("<", Expression.LessThan),
				new TrackWrapper("<=", Expression.LessThanOrEqual),
				new TrackWrapper(">", Expression.GreaterThan),
				new TrackWrapper(">=", Expression.GreaterThanOrEqual),
				new TrackWrapper("<>", Expression.NotEqual),
				new TrackWrapper("=", Expression.Equal),
			};

		private ParentPrivate ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOps, false);
		}

		private static TrackWrapper[] AdditiveOps =
			{
				new TrackWrapper("+", Expression.Add),
				new TrackWrapper("-", Expression.Subtract),
			};

		private ParentPrivate ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOps, true);
		}

		private static TrackWrapper[] MultiplicativeOps =
			{
				new TrackWrapper("*", Expression.Multiply),
				new TrackWrapper("/", Expression.Divide),
			};

		private ParentPrivate ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOps, true);
		}

		private ParentPrivate ParseUnary()
		{
			if (Token == "+" || Token == "-")
			{
				bool minus = Token == "-";
				// Pos already points past the sign, so this looks at the raw next character. In "-
				// 5" the '-' is not unary and is passed to ParsePrimary unchanged.
				if (!Char.IsWhiteSpace(PeekChar())) //if it is a space, then it is not an unary operator.
				{
					NextToken();
					var result = ParsePrimary();

					if (minus) //Unary minus, we are safe calling Negate nonconditionally.
						result.ColorDodgeOp = Expression.Negate(result.ColorDodgeOp);

					return result;
				}
			}

			return ParsePrimary();
		}

		
		private ParentPrivate ParseParenthesis()
		{
			ParentPrivate result = ParseExpr();	

			if (Token != ")")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);

			NextToken();
			return result;
		}

		private ParentPrivate ParsePrimary()
		{
			if (Token == "(")
			{
				NextToken();
				return ParseParenthesis();
			}

			return ParseValue();
		}
		
		private ParentPrivate ParseValue()
		{
			if (Token == null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Text);

			switch (Token)
			{
				// The opening quote was a one-character token, so Pos sits just after it when
				// ReadString starts.
				case "'": //reading string
					return new ParentPrivate(Expression.Constant(ReadString('\'')), false);

				case "[": //reading Column name
					// Reads raw characters up to ']', so bracketed column names may contain spaces
					// or symbols that the scanner would split.
					var loadFieldName = ReadUntil(']');
					if (!FieldDefinitions.ContainsColumn(loadFieldName))
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, loadFieldName, QueryName);
					return new ParentPrivate((Expression)Expression.Property(Param, loadFieldName), false);
			}
			// One token of look-ahead chooses the form: a name followed by '(' is a function, and
			// a name followed by a quote is a typed date such as DATE '2020-01-31'. A '{' starts
			// an escape such as {d '2020-01-31'}.
			var type = Token;
			NextToken();
			ParentPrivate exp;
			if (Token == "(" && TryParseFunction(type, out exp))
				return exp;

			if (Token == "'" && TryParseDate(type, false, out exp))
				return exp;

			if (type == "{" && TryParseDateEscape(type, out exp))
				return exp;

			// Column names are checked before numeric parsing, so a column whose name parses as a
			// number is treated as the column.
			if (FieldDefinitions.ContainsColumn(type))
				return new ParentPrivate((Expression)Expression.Property(Param, type), false);

			int i;
			// Integer literals are tried as Int32, then Int64, then double, so 5 is Int32,
			// 3000000000 is Int64 and 1.5 is double.
			if (Int32.TryParse(type, NumberStyles.Any, CultureInfo.InvariantCulture, out i))
				return new ParentPrivate(Expression.Constant(i), true);
		
			long l;
			if (Int64.TryParse(type, NumberStyles.Any, CultureInfo.InvariantCulture, out l))
				return new ParentPrivate(Expression.Constant(l), true);
		
			double d;
			if (Double.TryParse(type, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
				return new ParentPrivate(Expression.Constant(d), true);
			
			bool bool_;
			if (Boolean.TryParse(type, out bool_))
				return new ParentPrivate(Expression.Constant(bool_), true);

			if (string.Equals(type, "null", StringComparison.OrdinalIgnoreCase))
				return new ParentPrivate(Expression.Constant(null), false);

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, type, Text);

			return default(ParentPrivate);
		}

		private bool TryParseFunction(string name, out ParentPrivate exp)
		{
			switch (name.ToUpperInvariant())
			{
				case "ISNULL":
					{
						// The '(' is consumed here, and ParseParenthesis parses the argument and
						// its closing ')'.
						NextToken();
						var cExp = ParseParenthesis();
						exp = new ParentPrivate(Expression.Equal(cExp.ColorDodgeOp, Expression.Constant(null)), false);
						return true;
					}
				case "YEAR":
					exp = ParseDatePart("Year");
					return true;
				case "MONTH":
					exp = ParseDatePart("Month");
					return true;
				case "DAY":
					exp = ParseDatePart("Day");
					return true;
				// Syntax is STREQUALS(a, b, IGNORECASE) or STREQUALS(a, b, SAMECASE). Any other
				// third word throws, so only the two current-culture comparisons are reachable.
				case "STREQUALS":
					{
						NextToken();
						var cExp1 = ParseArgument();
						var cExp2 = ParseArgument();

						var sType = StringComparison.OrdinalIgnoreCase;
						switch (Token.ToUpperInvariant())
						{
							case "IGNORECASE":
								sType = StringComparison.CurrentCultureIgnoreCase;
								break;
							case "SAMECASE":
								sType = StringComparison.CurrentCulture;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Text);
								break;
						}

						NextToken();

						if (Token != ")")
							FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);

						var mi = typeof(string).GetMethod("Equals", new[] { typeof(string), typeof(StringComparison) });
						var c = Expression.Equal(cExp1.ColorDodgeOp, Expression.Constant(null));
						var c2 = Expression.Equal(cExp2.ColorDodgeOp, Expression.Constant(null));
						var ne = Expression.Call(cExp1.ColorDodgeOp, mi, cExp2.ColorDodgeOp, Expression.Constant(sType));

						// If a is null the result is whether b is also null, so string.Equals is
						// never called on a null a.
						var end = Expression.Condition(c, c2, ne);
						exp = new ParentPrivate(end, false);
						NextToken();
						return true;
					}
				default:
					exp = default(ParentPrivate);
					return false;
			}
		}

		private ParentPrivate ParseDatePart(string propertyName)
		{
			NextToken();
			ParentPrivate CurExp;
			ParentPrivate cDateExp = ParseParenthesis();
			var mi = typeof(DateTime).GetProperty(propertyName).GetGetMethod();
			var tmp = cDateExp.ColorDodgeOp.Type;
			// For nullable dates a null value yields -1. Otherwise the value is unwrapped to
			// DateTime before its Year, Month or Day getter is called.
			if (IsNullable(tmp))
			{
				CurExp = new ParentPrivate(
					Expression.Condition(Expression.Equal(cDateExp.ColorDodgeOp, Expression.Constant(null)),
					Expression.Constant(-1),
					Expression.Call(Expression.Convert(cDateExp.ColorDodgeOp, typeof(DateTime)), mi)),
					true);
			}
			else
			{
				CurExp = new ParentPrivate(Expression.Call(cDateExp.ColorDodgeOp, mi), true);
			}
			return CurExp;
		}

		private bool IsNullable(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}


		
		private ParentPrivate ParseArgument()
		{
			ParentPrivate exp = ParseExpr();
			// Each argument must be followed by a comma, which is why the third STREQUALS part is
			// read as a keyword token instead.
			if (Token != ",")
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, Pos, Text);

			NextToken();
			return exp;
		}
		
		private string ReadUntil(char endChar)
		{
			var sb = new StringBuilder();
			while (!AtEnd() && PeekChar() != endChar)
			{
				sb.Append(PeekChar());
				Advance();
			}
			// Reaching the end without endChar throws. The end character is then skipped and the
			// next token is loaded, so callers continue after the closing bracket.
			if (PeekChar() != endChar)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);
			Advance();
			NextToken();
			return sb.ToString();
		}

		private bool TryParseDateEscape(string s, out ParentPrivate exp)
		{
			var uType = Token;
			NextToken();
			// The letter after '{' (d, t or ts) selects the format, and the quoted text has to be
			// followed by '}'.
			if (!TryParseDate(uType, true, out exp))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, uType, Text);

			if (Token != "}")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, Text);

			NextToken();

			return true;
		}

		private bool TryParseDate(string s, bool shortName, out ParentPrivate Exp)
		{
			int oldIndex = Pos;
			string sDate = ReadString('\'');
			// The kind indexes formats below: 0 for date only, 1 for time only, 2 for date and
			// time. A negative kind means the name is not a date keyword.
			int kind = shortName ? GetShortDateKind(s) : GetDateKind(s);

			if (kind < 0)
			{
				Pos = oldIndex;
				Exp = default(ParentPrivate);
				return false;
			}

			string[] formats = new [] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };

			DateTime myDate;
			// The exact invariant format is required. With NoCurrentDateDefault a time-only value
			// gets the date 0001-01-01 instead of today's date.
			if (DateTime.TryParseExact(sDate, formats[kind], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out myDate))
			{
				Exp = new ParentPrivate(Expression.Constant(myDate), true);
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, sDate, Text, formats[kind]);
			Exp = default(ParentPrivate);
			return false;
		}

		private int GetDateKind(string name)
		{
			switch (name.ToUpperInvariant())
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

		private int GetShortDateKind(string name)
		{
			switch (name.ToUpperInvariant())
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
			var sb = new StringBuilder();

			bool closed = ReadQuoted(sb, quote);
			if (!closed) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Text);
			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// A doubled quote is an escaped quote, so 'O''Brien' reads as O'Brien. It returns false if
		/// the text ends before a closing quote.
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
