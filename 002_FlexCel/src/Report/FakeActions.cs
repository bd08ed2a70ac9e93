/*
 * Compiles a textual filter into a LINQ predicate over T and returns a function that applies it
 * with Queryable.Where. A tokenizer keeps position just past currentToken. A recursive-descent
 * parser climbs from ParseOr through NOT, comparisons, additive and multiplicative operators down
 * to unary signs and terms, each level building expression nodes on the shared lambda parameter.
 * Every level returns a TimerData pairing the expression with a flag that ConvertTypes uses to
 * pick which side of a mixed-type operator is converted. Quoted strings, bracketed column names
 * and date literals are read character by character from position, bypassing the tokenizer.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class FakeActions<T>
	{
		private string filter;
		private int position;
		private string currentToken;
		private TLinqFieldDefinitions<T> fields;
		private ParameterExpression parameter;
		private string tableName;

		public FakeActions(string aFilter, TLinqFieldDefinitions<T> fieldDefinitions, string aTableName)
		{
			filter = aFilter;
			position = 0;
			fields = fieldDefinitions;
			tableName = aTableName;
		}

		#region Tokenizer
		/// <summary>
		/// Skips whitespace, then reads one token. A token is either a run of letters, digits, '_'
		/// and '.' (so 1.5 and a.b are single tokens) or one other character, with &lt;=, &lt;&gt;
		/// and &gt;= joined into two-character tokens. currentToken becomes null at the end of the
		/// input.
		/// </summary>
		private void NextToken()
		{
			while (!AtEnd() && char.IsWhiteSpace(filter[position]))
			{
				position++;
			}

			if (AtEnd())
			{
				currentToken = null;
				return;
			}

			StringBuilder token = new StringBuilder();
			token.Append(filter[position]);
			if (IsIdentifierChar(filter[position]))
			{
				position++;
				while (!AtEnd() && IsIdentifierChar(filter[position]))
				{
					token.Append(filter[position]);
					position++;
				}
			}
			else
			{
				position++;
			}

			string result = token.ToString();
			char next = CurrentChar();
			if (result == "<" && (next == '=' || next == '>') || result == ">" && next == '=')
			{
				result = result + next;
				position++;
			}
			currentToken = result;
		}

		private bool IsIdentifierChar(char c)
		{
			if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
			return false;
		}

		private bool AtEnd()
		{
			return position >= filter.Length;
		}

		private void Advance()
		{
			if (!AtEnd()) position++;
		}

		private char CurrentChar()
		{
			if (AtEnd()) return '\0';
			return filter[position];
		}
		#endregion

		#region Expression Construction
		/// <summary>
		/// The whole filter must be consumed, so any token left after the top-level expression,
		/// such as the second = in a = b = c, raises ErrUnexpectedId.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> ForAllSettings()
		{
			parameter = Expression.Parameter(typeof(T), "x");
			NextToken();
			TimerData result = ParseExpression();
			if (currentToken != null)
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, new object[] { currentToken, filter });
			}
			if (!AtEnd())
			{
				FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, new object[] { filter, "" });
			}

			Expression<Func<T, bool>> filterExpression = Expression.Lambda<Func<T, bool>>(result.LoggedInPanel, new ParameterExpression[] { parameter });
			return (IQueryable<T> source) => Queryable.Where<T>(source, filterExpression);
		}

		private TimerData ParseExpression()
		{
			return ParseOr();
		}

		/// <summary>
		/// With repeat, operators chain left to right, so 1 - 2 - 3 is (1 - 2) - 3. Comparisons
		/// pass false, so their table is scanned once and a = b = c leaves the second = unconsumed.
		/// AND and OR share one table and therefore one precedence: a OR b AND c is read as (a OR
		/// b) AND c.
		/// </summary>
		private TimerData ParseBinary(Func<TimerData> parseOperand, EventQuery[] operators, bool repeat)
		{
			TimerData left = parseOperand();
			if (currentToken == null) return left;

			bool found;
			do
			{
				found = false;
				foreach (EventQuery op in operators)
				{
					if (string.Equals(currentToken, op.Model, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						TimerData right = parseOperand();
						// Operands of different types are unified first because the Expression
						// factory methods reject mismatched operand types, such as an int literal
						// against a long column.
						if ((object)left.LoggedInPanel.Type != (object)right.LoggedInPanel.Type)
						{
							ConvertTypes(ref left, ref right);
						}
						left = new TimerData(op.Alias(left.LoggedInPanel, right.LoggedInPanel), left.CountryRow);
						found = true;
					}
				}
			} while (found && repeat);

			return left;
		}

		/// <summary>
		/// If right's flag is set, right is converted to left's type; otherwise left is converted
		/// to right's type, whatever its own flag. The converted side takes the other side's flag.
		/// </summary>
		private void ConvertTypes(ref TimerData left, ref TimerData right)
		{
			if (right.CountryRow)
			{
				right.LoggedInPanel = Expression.Convert(right.LoggedInPanel, left.LoggedInPanel.Type);
				right.CountryRow = left.CountryRow;
			}
			else
			{
				left.LoggedInPanel = Expression.Convert(left.LoggedInPanel, right.LoggedInPanel.Type);
				left.CountryRow = right.CountryRow;
			}
		}

		private TimerData ParseOr()
		{
			return ParseBinary(ParseNot, LogicalOperators, true);
		}

		private TimerData ParseNot()
		{
			TimerData result;
			// NOT applies to a single comparison, so NOT a = b negates the whole comparison but
			// NOT a AND b negates only a.
			if (string.Equals(currentToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				result = ParseComparison();
				result.LoggedInPanel = Expression.Not(result.LoggedInPanel);
			}
			else
			{
				result = ParseComparison();
			}
			return result;
		}

		private TimerData ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOperators, false);
		}

		private TimerData ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOperators, true);
		}

		private TimerData ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOperators, true);
		}

		private TimerData ParseUnary()
		{
			if (currentToken == "+" || currentToken == "-")
			{
				bool negate = currentToken == "-";
				// A sign is unary only when no whitespace follows it, so -5 negates 5. A minus
				// after a complete operand has already been taken by ParseAdditive as subtraction.
				if (!char.IsWhiteSpace(CurrentChar()))
				{
					NextToken();
					TimerData result = ParsePrimary();
					if (negate)
					{
						result.LoggedInPanel = Expression.Negate(result.LoggedInPanel);
					}
					return result;
				}
			}
			return ParsePrimary();
		}

		private TimerData ParseParenthesized()
		{
			TimerData result = ParseExpression();
			if (currentToken != ")")
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, new object[] { filter });
			}
			NextToken();
			return result;
		}

		private TimerData ParsePrimary()
		{
			if (currentToken == "(")
			{
				NextToken();
				return ParseParenthesized();
			}
			return ParseTerm();
		}

		/// <summary>
		/// Tries, in order: quoted string, bracketed column, function call or keyword date (decided
		/// by peeking at the token after the name), escaped date, bare column name, then int, long,
		/// double, bool and null literals. Numbers take the first type that parses, so 7 is Int32,
		/// 5000000000 is Int64 and 1.5 is double.
		/// </summary>
		private TimerData ParseTerm()
		{
			if (currentToken == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, new object[] { filter });
			}

			string token = currentToken;
			if (token == "'")
			{
				return new TimerData(Expression.Constant(ReadQuotedString('\'')), false);
			}

			if (token == "[")
			{
				// Brackets allow column names containing spaces or operator characters, since
				// ReadUntil copies raw characters up to the closing bracket.
				string columnName = ReadUntil(']');
				if (!fields.ContainsColumn(columnName))
				{
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, new object[] { columnName, tableName });
				}
				return new TimerData(Expression.Property(parameter, columnName), false);
			}

			NextToken();
			TimerData result;
			if (currentToken == "(" && TryParseFunction(token, out result)) return result;
			// A name followed by a quote is a keyword date such as TIMESTAMP 'yyyy-MM-dd
			// HH:mm:ss'.
			if (currentToken == "'" && TryParseDateLiteral(token, false, out result)) return result;
			if (token == "{" && ParseEscapedDate(token, out result)) return result;

			if (fields.ContainsColumn(token))
			{
				return new TimerData(Expression.Property(parameter, token), false);
			}

			int intValue;
			if (int.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out intValue))
			{
				return new TimerData(Expression.Constant(intValue), true);
			}

			long longValue;
			if (long.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out longValue))
			{
				return new TimerData(Expression.Constant(longValue), true);
			}

			double doubleValue;
			if (double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
			{
				return new TimerData(Expression.Constant(doubleValue), true);
			}

			bool boolValue;
			if (bool.TryParse(token, out boolValue))
			{
				return new TimerData(Expression.Constant(boolValue), true);
			}

			if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase))
			{
				return new TimerData(Expression.Constant(null), false);
			}

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, new object[] { token, filter });
			return default(TimerData);
		}

		/// <summary>
		/// Entered with the opening parenthesis as the current token. STREQUALS takes two
		/// comma-terminated arguments and a mode, as in STREQUALS(a, b, IGNORECASE). The generated
		/// test yields whether right is null when left is null, and otherwise calls string.Equals
		/// with the culture-aware comparison the mode selects.
		/// </summary>
		private bool TryParseFunction(string functionName, out TimerData result)
		{
			switch (functionName.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					TimerData argument = ParseParenthesized();
					result = new TimerData(Expression.Equal(argument.LoggedInPanel, Expression.Constant(null)), false);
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
					NextToken();
					TimerData left = ParseArgument();
					TimerData right = ParseArgument();
					StringComparison comparison = StringComparison.OrdinalIgnoreCase;
					switch (currentToken.ToUpperInvariant())
					{
						case "IGNORECASE":
							comparison = StringComparison.CurrentCultureIgnoreCase;
							break;
						case "SAMECASE":
							comparison = StringComparison.CurrentCulture;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, new object[] { currentToken, filter });
							break;
					}

					NextToken();
					if (currentToken != ")")
					{
						FlxMessages.ThrowException(FlxErr.ErrMissingParen, new object[] { filter });
					}

					MethodInfo equalsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
					Expression leftIsNull = Expression.Equal(left.LoggedInPanel, Expression.Constant(null));
					Expression rightIsNull = Expression.Equal(right.LoggedInPanel, Expression.Constant(null));
					Expression equalsCall = Expression.Call(left.LoggedInPanel, equalsMethod, new Expression[] { right.LoggedInPanel, Expression.Constant(comparison) });
					result = new TimerData(Expression.Condition(leftIsNull, rightIsNull, equalsCall), false);
					NextToken();
					return true;

				default:
					result = default(TimerData);
					return false;
			}
		}

		private TimerData ParseDatePart(string propertyName)
		{
			NextToken();
			TimerData result;
			TimerData argument = ParseParenthesized();
			MethodInfo getter = typeof(DateTime).GetProperty(propertyName).GetGetMethod();
			Type argumentType = argument.LoggedInPanel.Type;
			// A nullable date yields -1 when null, so YEAR(col) = -1 matches empty dates; a
			// non-nullable argument calls the property getter directly.
			if (IsNullableType(argumentType))
			{
				result = new TimerData(Expression.Condition(
					Expression.Equal(argument.LoggedInPanel, Expression.Constant(null)),
					Expression.Constant(-1),
					Expression.Call(Expression.Convert(argument.LoggedInPanel, typeof(DateTime)), getter)), true);
			}
			else
			{
				result = new TimerData(Expression.Call(argument.LoggedInPanel, getter), true);
			}
			return result;
		}

		private bool IsNullableType(Type type)
		{
			return MySmtpClient.FindImpl(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		private TimerData ParseArgument()
		{
			TimerData result = ParseExpression();
			if (currentToken != ",")
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, new object[] { currentToken, position, filter });
			}
			NextToken();
			return result;
		}

		/// <summary>
		/// Copies raw characters from just after the current token up to terminator, then skips the
		/// terminator and loads the next token. Reaching the end first raises ErrMissingParen.
		/// </summary>
		private string ReadUntil(char terminator)
		{
			StringBuilder result = new StringBuilder();
			while (!AtEnd() && CurrentChar() != terminator)
			{
				result.Append(CurrentChar());
				Advance();
			}

			if (CurrentChar() != terminator)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, new object[] { filter });
			}
			Advance();
			NextToken();
			return result.ToString();
		}

		/// <summary>
		/// Entered with the brace consumed and the kind (d, t or ts) as the current token. It
		/// requires a quoted literal followed by a closing brace, as in {ts 'yyyy-MM-dd HH:mm:ss'}.
		/// </summary>
		private bool ParseEscapedDate(string openBrace, out TimerData result)
		{
			string kind = currentToken;
			NextToken();
			if (!TryParseDateLiteral(kind, true, out result))
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, new object[] { kind, filter });
			}

			if (currentToken != "}")
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, new object[] { filter });
			}
			NextToken();
			return true;
		}

		private bool TryParseDateLiteral(string kind, bool isEscaped, out TimerData result)
		{
			int savedPosition = position;
			string text = ReadQuotedString('\'');
			int formatIndex = isEscaped ? GetEscapedDateKind(kind) : GetDateKind(kind);
			if (formatIndex < 0)
			{
				result = default(TimerData);
				position = savedPosition;
				return false;
			}

			// The kind index selects the exact format. NoCurrentDateDefault gives a time-only
			// literal DateTime's minimum date instead of today's, and text that doesn't match
			// raises ErrInvalidFilterDateTime.
			string[] formats = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			string format = formats[formatIndex];
			DateTime date;
			if (DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out date))
			{
				result = new TimerData(Expression.Constant(date), true);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, new object[] { text, filter, format });
			result = default(TimerData);
			return false;
		}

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

		private string ReadQuotedString(char quote)
		{
			StringBuilder result = new StringBuilder();
			bool terminated = TryReadQuoted(result, quote);
			if (!terminated)
			{
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, new object[] { filter });
			}
			NextToken();
			return result.ToString();
		}

		/// <summary>
		/// Reads from just after the opening quote, and a doubled quote is an escaped quote, so
		/// 'it''s' yields it's. Returns false when the input ends before a closing quote.
		/// </summary>
		private bool TryReadQuoted(StringBuilder result, char quote)
		{
			while (!AtEnd())
			{
				if (CurrentChar() == quote)
				{
					Advance();
					if (CurrentChar() != quote) return true;
				}
				result.Append(CurrentChar());
				Advance();
			}
			return false;
		}
		#endregion

		#region Filter Definitions
		/// <summary>
		/// Operators match whole tokens case-insensitively. Because the tokenizer already joins
		/// &lt;=, &lt;&gt; and &gt;=, the &lt; entry never matches the first half of &lt;=.
		/// </summary>
		private static EventQuery[] LogicalOperators = new EventQuery[]
		{
			new EventQuery("AND", Expression.AndAlso),
			new EventQuery("OR", Expression.OrElse)
		};

		private static EventQuery[] ComparisonOperators = new EventQuery[]
		{
			new EventQuery("<", Expression.LessThan),
			new EventQuery("<=", Expression.LessThanOrEqual),
			new EventQuery(">", Expression.GreaterThan),
			new EventQuery(">=", Expression.GreaterThanOrEqual),
			new EventQuery("<>", Expression.NotEqual),
			new EventQuery("=", Expression.Equal)
		};

		private static EventQuery[] AdditiveOperators = new EventQuery[]
		{
			new EventQuery("+", Expression.Add),
			new EventQuery("-", Expression.Subtract)
		};

		private static EventQuery[] MultiplicativeOperators = new EventQuery[]
		{
			new EventQuery("*", Expression.Multiply),
			new EventQuery("/", Expression.Divide)
		};
		#endregion
	}
}
