/*
 * Turns a filter text into a LINQ predicate over T and returns a function that applies it with
 * Where to an IQueryable<T>. A recursive-descent parser runs from OR/AND through NOT, comparison,
 * addition, multiplication and unary signs down to atoms. Atoms are literals, columns looked up in
 * Fields, the functions ISNULL, YEAR, MONTH, DAY and STREQUALS, and date literals. All parse
 * methods share the cursor state Position and Token. Operands of different types are converted to
 * a common type before each binary operator is built.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	//Structure to replace named tuple
	internal struct TExprResult
	{
		/// <summary>
		/// The expression parsed so far. Callers may replace it in place, as UnifyTypes and
		/// ParseNot do.
		/// </summary>
		internal Expression Expr;
		internal TExprResult(Expression aExpr)
		{
			Expr = aExpr;
		}
	}



	internal class TFChunk<T>
	{
		private readonly string FilterText;
		/// <summary>
		/// Index of the first character not yet read. Token already holds the text up to here.
		/// </summary>
		private int Position;
		/// <summary>
		/// The current token, or null once the text is used up. Each parse method starts with Token
		/// on its first token and returns with Token on the first token it did not use.
		/// </summary>
		private string Token;
		private readonly TLinqFieldDefinitions<T> Fields;
		/// <summary>
		/// Created in FuncForWrapper before parsing starts, because every column reference is built
		/// against it.
		/// </summary>
		private ParameterExpression Param;
		private readonly string TableName;

		private static readonly QValue[] BoolOperators = new QValue[]
		{
			new QValue("AND", Expression.AndAlso),
			new QValue("OR", Expression.OrElse)
		};

		/// <summary>
		/// Operators are matched against whole tokens, so "&lt;=", "&gt;=" and "&lt;&gt;" only
		/// match because NextToken joins them into one token.
		/// </summary>
		private static readonly QValue[] CompareOperators = new QValue[]
		{
			new QValue("<", Expression.LessThan),
			new QValue("<=", Expression.LessThanOrEqual),
			new QValue(">", Expression.GreaterThan),
			new QValue(">=", Expression.GreaterThanOrEqual),
			new QValue("<>", Expression.NotEqual),
			new QValue("=", Expression.Equal)
		};

		private static readonly QValue[] AddOperators = new QValue[]
		{
			new QValue("+", Expression.Add),
			new QValue("-", Expression.Subtract)
		};

		private static readonly QValue[] MulOperators = new QValue[]
		{
			new QValue("*", Expression.Multiply),
			new QValue("/", Expression.Divide)
		};

		public TFChunk(string aFilterText, TLinqFieldDefinitions<T> aFields, string aTableName)
		{
			FilterText = aFilterText;
			Position = 0;
			Fields = aFields;
			TableName = aTableName;
		}

		/// <summary>
		/// Skips whitespace. A run of letters, digits, '_' or '.' then forms one token, and any
		/// other character forms a one-character token. For example, "Price&gt;=1.5" gives "Price",
		/// "&gt;=", "1.5".
		/// </summary>
		private void NextToken()
		{
			while (!Eof() && char.IsWhiteSpace(FilterText[Position])) Position++;

			if (Eof())
			{
				Token = null;
				return;
			}

			var sb = new StringBuilder();
			sb.Append(FilterText[Position]);
			if (IsIdChar(FilterText[Position]))
			{
				Position++;
				while (!Eof() && IsIdChar(FilterText[Position]))
				{
					sb.Append(FilterText[Position]);
					Position++;
				}
			}
			else
				Position++;

			string s = sb.ToString();
			char c = CurrentChar();
			if ((s == "<" && (c == '=' || c == '>')) || s == ">" && c == '=')
			{
				s += c;
				Position++;
			}

			Token = s;
		}

		private bool IsIdChar(char ch)
		{
			if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '.') return true;

			return false;
		}

		private bool Eof()
		{
			return Position >= FilterText.Length;
		}

		private void Advance()
		{
			if (!Eof())
			{
				Position++;
			}
		}

		private char CurrentChar()
		{
			if (Eof()) return '\0';

			return FilterText[Position];
		}

		/// <summary>
		/// Position is never reset, so this only works on a fresh instance.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> FuncForWrapper()
		{
			Param = Expression.Parameter(typeof(T), "x");
			NextToken();
			TExprResult exp = ParseExpression();
			// A full parse must leave Token null. A leftover token, such as an extra ")", raises
			// the error.
			if (Token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, FilterText);

			if (!Eof()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText, "");

			var filter = Expression.Lambda<Func<T, bool>>(exp.Expr, Param);
			return p => p.Where(filter);
		}

		private TExprResult ParseExpression()
		{
			return ParseOr();
		}

		/// <summary>
		/// Parses a left operand with p. While Token matches an entry of ops, ignoring case so
		/// "and" also works, it reads another operand and folds left to right: "a-b-c" becomes
		/// (a-b)-c. With repeat false, as for comparisons, it makes only one pass over ops.
		/// </summary>
		private TExprResult ParseBinary(Func<TExprResult> p, QValue[] ops, bool repeat)
		{
			TExprResult t = p();
			if (Token == null) return t;

			bool found;
			do
			{
				found = false;
				foreach (var op in ops)
				{
					if (string.Equals(Token, op.WatchSlowMsg, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						TExprResult t2 = p();

						// Expression factories need both sides to have the same CLR type, so a
						// mismatch is converted first.
						if (t.Expr.Type != t2.Expr.Type)
							UnifyTypes(ref t, ref t2);

						t = new TExprResult(op.Drawing(t.Expr, t2.Expr));
						found = true;
					}
				}
			} while (found && repeat);

			return t;
		}

		/// <summary>
		/// The side with the lower priority decides the type. For int (30) against double (0), the
		/// int is converted to double. For string (5) against int (30), the int side is converted
		/// to string. On equal priorities the right side is converted. An unlisted type gets -1, so
		/// the other side is converted to it.
		/// </summary>
		private void UnifyTypes(ref TExprResult left, ref TExprResult right)
		{
			int Priority1 = TypePriority(left.Expr.Type);
			int Priority2 = TypePriority(right.Expr.Type);
			if (Priority1 <= Priority2)
				right.Expr = Expression.Convert(right.Expr, left.Expr.Type);
			else
				left.Expr = Expression.Convert(left.Expr, right.Expr.Type);
		}

		private int TypePriority(System.Type type)
		{
			if (type == typeof(double)) return 0;
			if (type == typeof(string)) return 5;
			if (type == typeof(long)) return 10;
			if (type == typeof(ulong)) return 20;
			if (type == typeof(int)) return 30;
			if (type == typeof(uint)) return 40;
			if (type == typeof(short)) return 50;
			if (type == typeof(ushort)) return 60;
			if (type == typeof(sbyte)) return 70;
			if (type == typeof(byte)) return 80;
			if (type == typeof(DateTime)) return 90;
			return -1;
		}

		private TExprResult ParseOr()
		{
			return ParseBinary(ParseNot, BoolOperators, true);
		}

		/// <summary>
		/// NOT covers a whole comparison, so "NOT a = 1" negates "a = 1". It does not reach across
		/// AND or OR.
		/// </summary>
		private TExprResult ParseNot()
		{
			TExprResult t;
			if (string.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				t = ParseComparison();
				t.Expr = Expression.Not(t.Expr);
			}
			else
				t = ParseComparison();

			return t;
		}

		private TExprResult ParseComparison()
		{
			return ParseBinary(ParseAdd, CompareOperators, false);
		}

		private TExprResult ParseAdd()
		{
			return ParseBinary(ParseMul, AddOperators, true);
		}

		private TExprResult ParseMul()
		{
			return ParseBinary(ParseUnary, MulOperators, true);
		}

		/// <summary>
		/// A sign counts as unary only when the character right after it is not whitespace.
		/// CurrentChar still points just past the sign token at this moment. The negation applies
		/// to one factor only.
		/// </summary>
		private TExprResult ParseUnary()
		{
			if (Token == "+" || Token == "-") //Unary + - operators
			{
				bool negate = Token == "-";
				if (!char.IsWhiteSpace(CurrentChar()))
				{
					NextToken();
					TExprResult t = ParseFactor();
					if (negate) t.Expr = Expression.Negate(t.Expr);
					return t;
				}
			}
			return ParseFactor();
		}

		/// <summary>
		/// Called after "(" has been consumed. It parses a full expression, requires ")" and moves
		/// past it. Function calls reuse it for their single argument.
		/// </summary>
		private TExprResult ParseParenthesis()
		{
			TExprResult t = ParseExpression();
			if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			NextToken();

			return t;
		}

		private TExprResult ParseFactor()
		{
			if (Token == "(")
			{
				NextToken();
				return ParseParenthesis();
			}
			return ParseAtom();
		}

		/// <summary>
		/// A quote or bracket token is handled at once by reading raw text from Position. Other
		/// tokens are tried in this order: function call, date literal, escaped date, column, int,
		/// long, double, bool, null. For example, "5" gives an int, "3000000000" overflows int and
		/// gives a long, and "1.5" gives a double.
		/// </summary>
		private TExprResult ParseAtom()
		{
			if (Token == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);

			string s = Token;

			switch (s)
			{
				case "'":
					return new TExprResult(Expression.Constant(ReadString('\'')));
				case "[":
					// The column name is read raw up to ']', so it may hold spaces or characters
					// that NextToken would split.
					string colID = ReadUntil(']');
					if (!Fields.ContainsColumn(colID)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, colID, TableName);
					return new TExprResult(TFieldExpressions<T>.GetNestedPropExpression<object>(Fields.GetProperties(colID, TableName), Param));
			}

			// The next token is read first, because a function call or date literal is recognised
			// by the token after the name.
			NextToken();

			TExprResult p;

			if (Token == "(" && TryParseFunction(s, out p))
				return p;

			if (Token == "'" && TryParseDate(s, false, out p))
				return p;

			if (s == "{" && TryParseEscapedDate(s, out p))
				return p;

			if (Fields.ContainsColumn(s))
				return new TExprResult(TFieldExpressions<T>.GetNestedPropExpression<object>(Fields.GetProperties(s, TableName), Param));

			int valueInt;
			if (int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out valueInt))
				return new TExprResult(Expression.Constant(valueInt));

			long valueLong;
			if (long.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out valueLong))
				return new TExprResult(Expression.Constant(valueLong));

			double valueDouble;
			if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out valueDouble))
				return new TExprResult(Expression.Constant(valueDouble));

			bool valueBool;
			if (bool.TryParse(s, out valueBool)) return new TExprResult(Expression.Constant(valueBool));

			if (string.Equals(s, "null", StringComparison.OrdinalIgnoreCase)) return new TExprResult(Expression.Constant(null));

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, s, FilterText);
			return default(TExprResult); //never reached
		}

		/// <summary>
		/// Entered with Token on "(". It returns false for an unknown name, so ParseAtom goes on to
		/// try the name as a date, column or literal.
		/// </summary>
		private bool TryParseFunction(string funcName, out TExprResult result)
		{
			switch (funcName.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					TExprResult t = ParseParenthesis();
					result = new TExprResult(Expression.Equal(t.Expr, Expression.Constant(null)));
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
				// The expected form is STREQUALS(a, b, IGNORECASE or SAMECASE). Each of the first
				// two arguments must end with a comma, and the third is a bare keyword.
				case "STREQUALS":
					NextToken();
					TExprResult a = ParseArgument();
					TExprResult b = ParseArgument();
					StringComparison comp;
					switch (Token.ToUpperInvariant())
					{
						case "IGNORECASE":
							comp = StringComparison.OrdinalIgnoreCase;
							break;
						case "SAMECASE":
							comp = StringComparison.Ordinal;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, FilterText);
							//never reached
							comp = StringComparison.OrdinalIgnoreCase;
							break;
					}
					NextToken();

					if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

					var isStringEquals = typeof(string).GetMethod("Equals", new System.Type[] { typeof(string), typeof(StringComparison) });

					Expression isAnyNull = Expression.Equal(a.Expr, Expression.Constant(null));
					Expression isBothNull = Expression.Equal(b.Expr, Expression.Constant(null));
					Expression rightValue = Expression.Call(a.Expr, isStringEquals, b.Expr, Expression.Constant(comp));
					// When a is null, the result is whether b is also null, so two nulls compare
					// equal and Equals is never called on null. Otherwise the result is
					// string.Equals(a, b, comparison).
					Expression final = Expression.Condition(isAnyNull, isBothNull, rightValue);
					result = new TExprResult(final); 

					NextToken();
					return true;
				default:
					result = default(TExprResult);
					return false;
			}
		}

		/// <summary>
		/// Reads the argument in parentheses and calls the getter of the named DateTime property.
		/// For a Nullable argument, null yields -1, and any other value is converted to DateTime
		/// first.
		/// </summary>
		private TExprResult DatePart(string propName)
		{
			NextToken();
			TExprResult param = ParseParenthesis();

			var prDay = typeof(DateTime).GetProperty(propName).GetGetMethod();

			TExprResult res;
			System.Type t = param.Expr.Type;
			if (IsNullable(t))
			{
				res = new TExprResult(Expression.Condition(Expression.Equal(param.Expr, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(param.Expr, typeof(DateTime)), prDay)));
			}
			else
			{
				res = new TExprResult(Expression.Call(param.Expr, prDay));
			}

			return res;
		}

		private bool IsNullable(System.Type type)
		{
			return NoopLogger.Issue56(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		private TExprResult ParseArgument()
		{
			TExprResult t = ParseExpression();

			if (Token != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, Position, FilterText);
			NextToken();
			return t;
		}

		/// <summary>
		/// Starts right after the opening character and copies raw characters up to endChar. It
		/// raises ErrMissingParen if the text ends first, then skips endChar and loads the next
		/// token.
		/// </summary>
		private string ReadUntil(char endChar)
		{
			StringBuilder sb = new StringBuilder();
			while (!Eof() && CurrentChar() != endChar)
			{
				sb.Append(CurrentChar());
				Advance();
			}
			if (CurrentChar() != endChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			Advance();
			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// Handles the brace form, such as {d '...'}. On entry Token holds the letter after '{'. An
		/// unknown letter is an error here rather than a fallback, and a closing "}" is required.
		/// </summary>
		private bool TryParseEscapedDate(string name, out TExprResult result)
		{
			string s = Token;
			NextToken();

			if (!TryParseDate(s, true, out result))
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, s, FilterText);
			}
			if (Token != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			NextToken();
			return true;
		}

		/// <summary>
		/// Entered with Token on the opening quote. It reads the quoted text before checking kind.
		/// If kind names no date type, Position is set back and false is returned. DATE, TIME and
		/// TIMESTAMP (or D, T and TS when escaped) select formats 0, 1 and 2. Text that does not
		/// match its format exactly raises ErrInvalidFilterDateTime.
		/// </summary>
		private bool TryParseDate(string kind, bool escaped, out TExprResult result)
		{
			int oldPos = Position;
			string t = ReadString('\'');

			int type = escaped ? EscapedDateKind(kind) : DateKind(kind);

			if (type < 0)
			{
				Position = oldPos;
				result = default(TExprResult);
				return false;
			}

			string format = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" }[type];
			DateTime d;

			// NoCurrentDateDefault leaves the date part of a time-only value at the minimum date
			// instead of today.
			if (DateTime.TryParseExact(t, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out d))
			{
				result = new TExprResult(Expression.Constant(d));
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, t, FilterText, format);
			result = default(TExprResult);
			return false;
		}


		private int DateKind(string kind)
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

		private int EscapedDateKind(string kind)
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

		/// <summary>
		/// The caller must already have consumed the opening quote. An unterminated string raises
		/// ErrUnterminatedString.
		/// </summary>
		private string ReadString(char quote)
		{
			StringBuilder sb = new StringBuilder();
			if (!ReadQuoted(sb, quote)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FilterText);

			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// A doubled quote stands for one quote character, so the text it''s' yields it's. Returns
		/// true with Position just past the closing quote, or false if the text ends first.
		/// </summary>
		private bool ReadQuoted(StringBuilder sb, char quote)
		{
			while (!Eof())
			{
				if (CurrentChar() == quote)
				{
					Advance();
					if (CurrentChar() != quote) return true;
				}

				sb.Append(CurrentChar());
				Advance();
			}
			return false;
		}
	}
}
