/*
 * Compiles a filter text such as [Amount] > 100 AND NOT ISNULL(Name) into a LINQ expression tree,
 * and returns a function that applies it to an IQueryable<T> through Where. MotionBlurData<T> is a
 * recursive-descent parser. NextToken keeps one token of lookahead in CurrentToken, with Position
 * just past it, and raw readers for quoted strings and bracketed names continue from that
 * Position. Each parse level calls the next tighter one: AND/OR, then NOT, comparisons, + and -, *
 * and /, signs, parentheses and atoms, with ParseBinary sharing the left-to-right loop for the
 * binary levels. Column names become property accesses on the one lambda parameter, and operands
 * of different types are converted to a common type before an operator node is built.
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
	/// <summary>
	/// Pairs an operator token, matched case-insensitively by ParseBinary, with the Expression
	/// factory that builds the node from its left and right operands.
	/// </summary>
	internal struct TFilterOperator
	{
		internal string Token;
		internal Func<Expression, Expression, Expression> Build;
		internal TFilterOperator(string token, Func<Expression, Expression, Expression> build)
		{
			Token = token;
			Build = build;
		}
	}

	/// <summary>
	/// Position is only set to zero in the constructor, so a second call to BrokenMethod starts
	/// with no tokens left.
	/// </summary>
	internal class MotionBlurData<T>
	{
		private readonly string FilterText;
		/// <summary>
		/// Index of the next unread character; it always sits just after CurrentToken, which lets
		/// the raw readers start right after a quote or bracket token.
		/// </summary>
		private int Position;
		/// <summary>
		/// One-token lookahead; null once the text is exhausted.
		/// </summary>
		private string CurrentToken;
		private readonly TLinqFieldDefinitions<T> FieldDefinitions;
		/// <summary>
		/// Set by BrokenMethod before parsing, so every column reference uses the same parameter
		/// object as the final lambda.
		/// </summary>
		private ParameterExpression Parameter;
		private readonly string TableName;
		public MotionBlurData(string filterText, TLinqFieldDefinitions<T> fieldDefinitions, string tableName)
		{
			FilterText = filterText;
			Position = 0;
			FieldDefinitions = fieldDefinitions;
			TableName = tableName;
		}

		/// <summary>
		/// Skips whitespace, then reads either a run of identifier characters or one other
		/// character; for "a&lt;=5" it yields "a", then "&lt;" merged with "=" into "&lt;=", then
		/// "5".
		/// </summary>
		private void NextToken()
		{
			while (!AtEnd() && char.IsWhiteSpace(FilterText[Position]))
			{
				Position++;
			}

			if (AtEnd())
			{
				CurrentToken = null;
				return;
			}

			var sbToken = new StringBuilder();
			sbToken.Append(FilterText[Position]);

			if (IsIdentChar(FilterText[Position]))
			{
				Position++;
				while (!AtEnd() && IsIdentChar(FilterText[Position]))
				{
					sbToken.Append(FilterText[Position]);
					Position++;
				}
			}
			else
			{
				Position++;
			}

			string token = sbToken.ToString();
			char next = PeekChar();
			// Only <=, <> and >= are two-character operators; any other symbol stays a
			// one-character token, so "==" becomes two "=" tokens.
			if ((token == "<" && (next == '=' || next == '>')) || (token == ">" && next == '='))
			{
				token += next;
				Position++;
			}

			CurrentToken = token;
		}

		/// <summary>
		/// Dots count as identifier characters, so "1.5" and a dotted name like Customer.Name each
		/// come out as one token.
		/// </summary>
		private bool IsIdentChar(char c)
		{
			if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
			{
				return true;
			}

			return false;
		}

		private bool AtEnd()
		{
			return Position >= FilterText.Length;
		}

		private void Advance()
		{
			if (!AtEnd())
			{
				Position++;
			}
		}

		/// <summary>
		/// Returns '\0' at the end so callers can compare the next character without a bounds
		/// check.
		/// </summary>
		private char PeekChar()
		{
			if (AtEnd())
			{
				return '\0';
			}
			else
			{
				return FilterText[Position];
			}
		}

		/// <summary>
		/// Primes the lookahead, parses the whole text and requires that no token and no character
		/// remains; the lambda is built once here and the returned function only attaches it to
		/// each query.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> BrokenMethod()
		{
			var x = Expression.Parameter(typeof(T), "x");
			Parameter = x;
			NextToken();
			var restrictions = ParseExpression();
			// A leftover token means more text followed a complete expression, as in "a = 1 b".
			if (CurrentToken != null)
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
			}

			if (!AtEnd())
			{
				FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText, "");
			}

			var filter = Expression.Lambda<Func<T, bool>>(restrictions.WhitespaceName, x);
			return
				query =>
					query.Where(filter);
		}

		private TBandData ParseExpression()
		{
			return ParseLogical();
		}

		/// <summary>
		/// Parses one operand, then, while the lookahead matches a token in the table, consumes it,
		/// parses the right operand and folds both into one node, so "a - b - c" becomes (a - b) -
		/// c; with repeat false the table is scanned in only one pass.
		/// </summary>
		private TBandData ParseBinary(Func<TBandData> parseOperand, TFilterOperator[] operators, bool repeat)
		{
			TBandData result = parseOperand();
			if (CurrentToken == null)
			{
				return result;
			}

			bool found;
			do
			{
				found = false;
				foreach (TFilterOperator op in operators)
				{
					if (string.Equals(CurrentToken, op.Token, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						TBandData other = parseOperand();
						// Expression factories such as Expression.Add reject operands of different
						// types, so mixed operands are converted to one type first.
						if (result.WhitespaceName.Type != other.WhitespaceName.Type)
						{
							UnifyTypes(ref result, ref other);
						}

						result = new TBandData(op.Build(result.WhitespaceName, other.WhitespaceName));
						found = true;
					}
				}
			} while (found && repeat);

			return result;
		}

		/// <summary>
		/// The operand with the higher level is converted to the other's type, and on equal levels
		/// the right follows the left; for int (30) on the left and double (0) on the right, 30
		/// &gt; 0, so the left becomes double.
		/// </summary>
		private void UnifyTypes(ref TBandData left, ref TBandData right)
		{
			int leftLevel = TypeLevel(left.WhitespaceName.Type);
			int rightLevel = TypeLevel(right.WhitespaceName.Type);
			if (leftLevel <= rightLevel)
			{
				right.WhitespaceName = Expression.Convert(right.WhitespaceName, left.WhitespaceName.Type);
			}
			else
			{
				left.WhitespaceName = Expression.Convert(left.WhitespaceName, right.WhitespaceName.Type);
			}
		}

		/// <summary>
		/// Lower numbers win in UnifyTypes: double over string and integers, wider integers over
		/// narrower ones; unlisted types, nullable ones included, get -1, so the other operand is
		/// converted to them.
		/// </summary>
		private int TypeLevel(Type type)
		{
			if (type == typeof(double))
			{
				return 0;
			}

			if (type == typeof(string))
			{
				return 5;
			}

			if (type == typeof(long))
			{
				return 10;
			}

			if (type == typeof(ulong))
			{
				return 20;
			}

			if (type == typeof(int))
			{
				return 30;
			}

			if (type == typeof(uint))
			{
				return 40;
			}

			if (type == typeof(short))
			{
				return 50;
			}

			if (type == typeof(ushort))
			{
				return 60;
			}

			if (type == typeof(sbyte))
			{
				return 70;
			}

			if (type == typeof(byte))
			{
				return 80;
			}

			if (type == typeof(DateTime))
			{
				return 90;
			}

			return -1;
		}

		/// <summary>
		/// AND and OR share one table, so they have equal precedence and group left to right: "a OR
		/// b AND c" parses as (a OR b) AND c.
		/// </summary>
		private TBandData ParseLogical()
		{
			return ParseBinary(ParseNot, LogicalOps, true);
		}

		/// <summary>
		/// NOT covers only the next comparison: "NOT a = 1 AND b = 2" negates only a = 1.
		/// </summary>
		private TBandData ParseNot()
		{
			TBandData result;
			if (string.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				result = ParseComparison();
				result.WhitespaceName = Expression.Not(result.WhitespaceName);
			}
			else
			{
				result = ParseComparison();
			}

			return result;
		}

		/// <summary>
		/// With repeat off, "a = b = c" stops after the first "=", and BrokenMethod rejects the
		/// second "=" as an unexpected identifier.
		/// </summary>
		private TBandData ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOps, false);
		}

		private TBandData ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOps, true);
		}

		private TBandData ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOps, true);
		}

		/// <summary>
		/// A + or - counts as a sign only when the next character is not whitespace: "-5" negates
		/// the constant 5 and a leading "+" is dropped, while "- 5" reaches ParsePrimary with the
		/// sign still current.
		/// </summary>
		private TBandData ParseUnary()
		{
			TBandData result;
			if (CurrentToken == "+" || CurrentToken == "-")
			{
				bool negate = CurrentToken == "-";
				if (!char.IsWhiteSpace(PeekChar()))
				{
					NextToken();
					result = ParsePrimary();
					if (negate)
					{
						result.WhitespaceName = Expression.Negate(result.WhitespaceName);
					}

					return result;
				}
			}

			return ParsePrimary();
		}

		/// <summary>
		/// The caller has already consumed the opening "(", so this parses a full expression and
		/// then consumes the ")" that must follow.
		/// </summary>
		private TBandData ParseClosingParen()
		{
			TBandData result = ParseExpression();
			if (CurrentToken != ")")
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			}

			NextToken();
			return result;
		}

		private TBandData ParsePrimary()
		{
			if (CurrentToken == "(")
			{
				NextToken();
				return ParseClosingParen();
			}
			else
			{
				return ParseAtom();
			}
		}

		/// <summary>
		/// Quote and bracket tokens start raw reads from Position; any other token is consumed
		/// first, so CurrentToken shows what follows it and selects a function call, date literal,
		/// escaped date, column, number, boolean or null, tried in that order.
		/// </summary>
		private TBandData ParseAtom()
		{
			TBandData result;

			if (CurrentToken == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);
			}

			string token = CurrentToken;
			switch (token)
			{
				case "\'":
					return new TBandData(Expression.Constant(ReadQuoted('\'')));
				case "[":
					// The name is read raw up to "]", so it may contain spaces, as in [Order
					// Date].
					string columnName = ReadUntil(']');
					if (!FieldDefinitions.ContainsColumn(columnName))
					{
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, TableName);
					}
					return new TBandData(TFieldExpressions<T>.GetNestedPropExpression<object>(FieldDefinitions.GetProperties(columnName, TableName), Parameter));
			}

			NextToken();
			if (CurrentToken == "(" && TryParseFunction(token, out result))
			{
				return result;
			}

			// Handles the form DATE 'yyyy-MM-dd', where the kind word is followed by a quote.
			if (CurrentToken == "\'" && TryParseDateLiteral(token, false, out result))
			{
				return result;
			}

			// In the form {d 'yyyy-MM-dd'} the token is "{" and CurrentToken already holds the
			// kind letter.
			if (token == "{" && ParseEscapeDate(token, out result))
			{
				return result;
			}

			// Columns are checked before numbers and booleans, so a column whose name parses as a
			// number or as true/false is read as the column.
			if (FieldDefinitions.ContainsColumn(token))
			{
				return new TBandData(TFieldExpressions<T>.GetNestedPropExpression<object>(FieldDefinitions.GetProperties(token, TableName), Parameter));
			}

			// Numbers take the first type that parses: "42" becomes int, "3000000000" overflows
			// int and becomes long, and "1.5" fails both and becomes double.
			if (int.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out int i))
			{
				return new TBandData(Expression.Constant(i));
			}

			if (long.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out long l))
			{
				return new TBandData(Expression.Constant(l));
			}

			if (double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture,
					out double d))
			{
				return new TBandData(Expression.Constant(d));
			}

			if (bool.TryParse(token, out bool b))
			{
				return new TBandData(Expression.Constant(b));
			}

			if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase))
			{
				return new TBandData(Expression.Constant(null));
			}

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, FilterText);
			return default;
		}

		/// <summary>
		/// Called with the lookahead on "(" after a name; unknown names return false so ParseAtom
		/// goes on trying other kinds of atom.
		/// </summary>
		private bool TryParseFunction(string name, out TBandData result)
		{
			switch (name.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					TBandData value = ParseClosingParen();
					result = new TBandData(Expression.Equal(value.WhitespaceName, Expression.Constant(null)));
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
				// Expects two comma-terminated arguments and then a mode, as in STREQUALS(a, b,
				// IGNORECASE); the mode must be IGNORECASE or SAMECASE, and both compare under the
				// current culture.
				case "STREQUALS":
					NextToken();
					TBandData left = ParseArgument();
					TBandData right = ParseArgument();
					var streq = StringComparison.OrdinalIgnoreCase;
					switch (CurrentToken.ToUpperInvariant())
					{
						case "IGNORECASE":
							streq = StringComparison.CurrentCultureIgnoreCase;
							break;
						case "SAMECASE":
							streq = StringComparison.CurrentCulture;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
							break;
					}

					NextToken();
					if (CurrentToken != ")")
					{
						FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
					}

					MethodInfo equals = typeof(string).GetMethod("Equals",
						new[] { typeof(string), typeof(StringComparison) });
					// A null left operand yields whether the right is also null, so Equals is only
					// called on a non-null left.
					var leftIsNull = Expression.Equal(left.WhitespaceName, Expression.Constant(null));
					var rightIsNull = Expression.Equal(right.WhitespaceName, Expression.Constant(null));

					var ifLeftNotNull = Expression.Call(left.WhitespaceName, equals, right.WhitespaceName,
						Expression.Constant(streq));
					var typeCond = Expression.Condition(leftIsNull, rightIsNull, ifLeftNotNull);

					result = new TBandData(typeCond);
					NextToken();
					return true;
			}

			result = default;
			return false;
		}

		/// <summary>
		/// Reads Year, Month or Day from the argument; a nullable argument is tested for null first
		/// and then gives -1.
		/// </summary>
		private TBandData DatePart(string propertyName)
		{
			NextToken();
			TBandData value = ParseClosingParen();
			var getter = typeof(DateTime).GetProperty(propertyName).GetGetMethod();
			Type type = value.WhitespaceName.Type;
			TBandData result;
			if (IsNullable(type))
			{
				result = new TBandData(Expression.Condition(Expression.Equal(value.WhitespaceName, Expression.Constant(null)),
					Expression.Constant(-1), Expression.Call(Expression.Convert(value.WhitespaceName, typeof(DateTime)),
						getter)));
			}
			else
			{
				result = new TBandData(Expression.Call(value.WhitespaceName, getter));
			}

			return result;
		}

		/// <summary>
		/// The &amp;&amp; keeps GetGenericTypeDefinition, which throws on non-generic types, from
		/// running unless TcpFlags.AddAttribute returns true for the type.
		/// </summary>
		private bool IsNullable(Type type)
		{
			return TcpFlags.AddAttribute(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Each argument must end with a comma, which is consumed; the final mode word of STREQUALS
		/// is not read here.
		/// </summary>
		private TBandData ParseArgument()
		{
			TBandData result = ParseExpression();
			if (CurrentToken != ",")
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, FilterText);
			}

			NextToken();
			return result;
		}

		/// <summary>
		/// Reads raw characters up to end without tokenizing, steps over end, then reloads the
		/// lookahead after it.
		/// </summary>
		private string ReadUntil(char end)
		{
			var sb = new StringBuilder();
			while (!AtEnd() && PeekChar() != end)
			{
				sb.Append(PeekChar());
				Advance();
			}

			if (PeekChar() != end)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			}

			Advance();
			NextToken();
			return sb.ToString();
		}

		private bool ParseEscapeDate(string token, out TBandData result)
		{
			string kind = CurrentToken;
			NextToken();
			if (!TryParseDateLiteral(kind, true, out result))
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, kind, FilterText);
			}

			if (CurrentToken != "}")
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			}

			NextToken();
			return true;
		}

		/// <summary>
		/// The kind word selects the format index: DATE, TIME and TIMESTAMP, or d, t and ts inside
		/// braces; NoCurrentDateDefault puts a TIME value on year 1, January 1 instead of the
		/// current date.
		/// </summary>
		private bool TryParseDateLiteral(string kind, bool escaped, out TBandData result)
		{
			int start = Position;
			string s = ReadQuoted('\'');
			int idx = escaped ? EscapeKindIndex(kind) : DateKindIndex(kind);
			if (idx < 0)
			{
				result = default;
				Position = start;
				return false;
			}

			string[] formats = { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			if (DateTime.TryParseExact(s, formats[idx], CultureInfo.InvariantCulture,
				    DateTimeStyles.NoCurrentDateDefault, out DateTime dt))
			{
				result = new TBandData(Expression.Constant(dt));
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, s, FilterText, formats[idx]);
			result = default;
			return false;
		}

		private int DateKindIndex(string kind)
		{
			switch (kind.ToUpperInvariant())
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

		private int EscapeKindIndex(string kind)
		{
			switch (kind.ToUpperInvariant())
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
		/// The opening quote was already consumed as a token, so reading starts at Position; the
		/// lookahead is reloaded after the closing quote.
		/// </summary>
		private string ReadQuoted(char quote)
		{
			var sb = new StringBuilder();
			if (!ReadQuotedChars(sb, quote))
			{
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FilterText);
			}

			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// A doubled quote stands for one quote character, so 'it''s' yields it's; returns false
		/// when the text ends before a closing quote.
		/// </summary>
		private bool ReadQuotedChars(StringBuilder sb, char quote)
		{
			while (!AtEnd())
			{
				if (PeekChar() == quote)
				{
					Advance();
					if (PeekChar() != quote)
					{
						return true;
					}
				}

				sb.Append(PeekChar());
				Advance();
			}

			return false;
		}

		private static readonly TFilterOperator[] LogicalOps = { new TFilterOperator("AND", Expression.AndAlso), new TFilterOperator("OR", Expression.OrElse) };

		/// <summary>
		/// "&lt;=", "&gt;=" and "&lt;&gt;" arrive already merged by NextToken, so "&lt;" never
		/// matches the first half of "&lt;=".
		/// </summary>
		private static readonly TFilterOperator[] ComparisonOps =
		{
			new TFilterOperator("<", Expression.LessThan), new TFilterOperator("<=", Expression.LessThanOrEqual),
			new TFilterOperator(">", Expression.GreaterThan), new TFilterOperator(">=", Expression.GreaterThanOrEqual),
			new TFilterOperator("<>", Expression.NotEqual), new TFilterOperator("=", Expression.Equal)
		};

		private static readonly TFilterOperator[] AdditiveOps = { new TFilterOperator("+", Expression.Add), new TFilterOperator("-", Expression.Subtract) };

		/// <summary>
		/// Multiplication is parsed below addition in the call chain, so "a + b * c" becomes a + (b
		/// * c).
		/// </summary>
		private static readonly TFilterOperator[] MultiplicativeOps = { new TFilterOperator("*", Expression.Multiply), new TFilterOperator("/", Expression.Divide) };
	}
}
