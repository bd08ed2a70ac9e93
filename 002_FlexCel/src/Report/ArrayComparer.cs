/*
 * Compiles a text filter into a LINQ Where over IQueryable<T> by recursive descent. TransformName
 * primes the first token, then parsing descends through AND/OR, NOT, comparison, + and -, * and /,
 * unary signs, parentheses and atoms, with each binary level running through ParseBinary. The
 * shared cursor pos and the lookahead nextToken are advanced by NextToken and by raw readers for
 * quotes and brackets. Atoms become constants or properties of the single parameter x.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Data;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	#region ArrayComparer
	internal class ArrayComparer<T>
	{
		//Grammar...
		// term      := primary | primary binop term
		// primary   := atom | '(' term ')'
		// atom      := identifier | functionident parameters | constant | unop primary
		// functionprimary := [Function](Parameter, Parameter)
		// Where Function = [isnull|year|month|day|strequals]
		// unop      := + | -
		// constant  := stringconstant | number
		// stringconstant := '.' .* '.'
		// datetimeconstant := {type .* type} Where type = [D|T|TS]
		// identifier := [a-z]([a-z]|[.]|[0-9])*
		// any      := (any unicode char)
		// number   := [0-9]+[.][0-9]+

		string formula = null;
		/// <summary>
		/// Index of the next unread character. Only the constructor sets it to 0, so a second
		/// TransformName call starts at the end of the formula.
		/// </summary>
		int pos = 0;
		TLinqFieldDefinitions<T> fields;
		string tableName;
		/// <summary>
		/// Lambda parameter created in TransformName; every column reference becomes a property of
		/// it.
		/// </summary>
		ParameterExpression param;
		/// <summary>
		/// One-token lookahead; null once the formula is used up.
		/// </summary>
		string nextToken = null;

		public ArrayComparer(string aFormula, TLinqFieldDefinitions<T> aFields, string aTableName)
		{
			formula = aFormula;
			pos = 0; 
			fields = aFields;
			tableName = aTableName;
		}
		

		/// <summary>
		/// Skips whitespace, then takes either a run of letters, digits, '_' and '.' (so 1.5 and
		/// Table.Col are single tokens) or one other character.
		/// </summary>
		private void NextToken()
		{
			while (!EndOfFormula() && Char.IsWhiteSpace(formula[pos])) 
				pos++;

			if (EndOfFormula())
			{
				nextToken = null;
				return;
			}


			StringBuilder nextTokenBuilder = new StringBuilder();

			nextTokenBuilder.Append(formula[pos]);

			if (IsIDChar(formula[pos]))
			{
				pos++;

				while (!EndOfFormula() && IsIDChar(formula[pos]))
				{
					nextTokenBuilder.Append(formula[pos]);
					pos++;
				}
			}
			else
				pos++;

			string s = nextTokenBuilder.ToString();

			//Join >=, <= and <> as one token.
			char c = GetCurrentChar();
			// Only '<' followed by '=' or '>', and '>' followed by '=', are joined; '=<' stays two
			// tokens.
			if ( (s == "<" && (c == '=' || c == '>')) || (s == ">" && (c == '=')))
			{
				s = s + c;
				pos++;
			}

			nextToken = s;
		}

		private bool IsIDChar(char c)
		{
			return Char.IsLetterOrDigit(c) || c == '_' || c == '.';
		}

		private bool EndOfFormula()
		{
			return pos >= formula.Length;
		}

		private void NextPosition()
		{
			if (!EndOfFormula())
				pos++;
		}

		private char GetCurrentChar()
		{
			if (EndOfFormula()) return '\0';
			return formula[pos];
		}

		/// <summary>
		/// The lambda stays an Expression, so Where binds to Queryable.Where and the query provider
		/// receives the tree rather than compiled code.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> TransformName()
		{
			param = Expression.Parameter(typeof(T), "x");
			NextToken();

			TFilterExpression body = ParseExpression();
			// Leftover tokens, such as the second '<' in 'a < b < c', are reported as
			// ErrUnexpectedId.
			if (nextToken != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, nextToken, formula);
			if (!EndOfFormula()) FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, formula);

			var lambda = Expression.Lambda<Func<T, bool>>(body.Expr, param);

			var result = (Func<IQueryable<T>, IQueryable<T>>)(source => source.Where(lambda));
			return result;
		}

		private TFilterExpression ParseExpression()
		{
			return ParseLogical();
		}

		/// <summary>
		/// Parses operand (op operand)*, matching operators case-insensitively and folding left, so
		/// 'a - b - c' becomes (a - b) - c. With repeat false, the loop makes a single pass over
		/// the operator list. The result keeps the left side's IsConvertible flag.
		/// </summary>
		private TFilterExpression ParseBinary(Func<TFilterExpression> parseOperand, MouseHandler[] operators, bool repeat)
		{
			TFilterExpression left = parseOperand();

			if (nextToken == null) return left;

			while (true)
			{
				bool ok = false;
				foreach (MouseHandler op in operators)
				{
					if (String.Equals(nextToken, op.Hashtag, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						TFilterExpression right = parseOperand();
						if (left.Expr.Type != right.Expr.Type)
						{
							//Convert types.
							ConvertTypes(ref left, ref right);
						}

						left = new TFilterExpression(op.SearchFor(left.Expr, right.Expr), left.IsConvertible);
						ok = true;
					}
				}

				if (!ok || !repeat) break;
			}

			return left;
		}

		/// <summary>
		/// Casts the convertible side to the other side's type, and casts the left side when the
		/// right is not convertible. Example: in [Price] &gt; 5 with a decimal Price, the int
		/// constant 5 is cast to decimal.
		/// </summary>
		private void ConvertTypes(ref TFilterExpression left, ref TFilterExpression right)
		{
			if (right.IsConvertible)
			{
				right.Expr = Expression.Convert(right.Expr, left.Expr.Type);
				right.IsConvertible = left.IsConvertible;
			}
			else
			{
				left.Expr = Expression.Convert(left.Expr, right.Expr.Type);
				left.IsConvertible = right.IsConvertible;
			}
		}

		private TFilterExpression ParseLogical()
		{
			return ParseBinary(ParseNot, LogicalOperators, true);
		}

		/// <summary>
		/// NOT applies to one comparison only: 'NOT a = 1 AND b = 2' is (NOT (a = 1)) AND (b = 2).
		/// </summary>
		private TFilterExpression ParseNot()
		{
			TFilterExpression result;
			if (String.Equals(nextToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				result = ParseComparison();
				result.Expr = Expression.Not(result.Expr);
			}
			else
				result = ParseComparison();
			return result;
		}

		private TFilterExpression ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOperators, false);
		}

		private TFilterExpression ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOperators, true);
		}

		private TFilterExpression ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOperators, true);
		}

		/// <summary>
		/// A sign counts as unary only when the next character is not whitespace, so '-5' negates
		/// 5. '- 5' is not negated here, and ParseAtom then gets '-' as its token. The sign covers
		/// one primary, so '-a * b' is (-a) * b.
		/// </summary>
		private TFilterExpression ParseUnary()
		{
			if (nextToken == "+" || nextToken == "-")
			{
				bool minus = nextToken == "-";
				if (!Char.IsWhiteSpace(GetCurrentChar()))
				{
					NextToken();
					TFilterExpression ret = ParsePrimary();
					if (minus) ret.Expr = Expression.Negate(ret.Expr);
					return ret;
				}
			}

			return ParsePrimary();
		}

		/// <summary>
		/// Callers have already consumed the '('. This parses a full expression, then requires and
		/// consumes ')'.
		/// </summary>
		private TFilterExpression ParseUntilClosingParen()
		{
			TFilterExpression inner = ParseExpression();
			if (nextToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, formula);

			NextToken();
			return inner;
		}

		private TFilterExpression ParsePrimary()
		{
			if (nextToken == "(")
			{
				NextToken();
				return ParseUntilClosingParen();
			}

			return ParseAtom();
		}

		/// <summary>
		/// Tries, in order: a quoted string, a [bracketed column], a function call, a typed date
		/// literal, an escaped {d '...'} date, a bare column name, then int, long, double, bool and
		/// null literals. A column named true therefore wins over the boolean.
		/// </summary>
		private TFilterExpression ParseAtom()
		{
			if (nextToken == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, formula);


			string token = nextToken;

			if (token == "'")
			{ // string constant
				return new TFilterExpression(Expression.Constant(ReadString('\'')), false);
			}

			if (token == "[") //Replace the symbol with the corresponding column. We always are reading the column from the variable X.
			{
				// Reads raw characters up to ']', so names may contain spaces: '[Unit Price]'
				// gives Unit Price.
				string name = ReadUntil(']');
				if (!fields.ContainsColumn(name)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, name, tableName);
				return new TFilterExpression(Expression.Property(param, name), false);
			}

			// After this step the following token decides between a function call, a date literal
			// and a plain name.
			NextToken();

			if (nextToken == "(")
				if (TryParseFunction(token, out TFilterExpression functionResult)) return functionResult;

			if (nextToken == "'")
				if (TryParseDateTime(token, false, out TFilterExpression dateResult))
					return dateResult;

			if (token == "{")
				if (TryParseEscapedDateTime(token, out TFilterExpression escapedDateResult))
					return escapedDateResult;

			if (fields.ContainsColumn(token))
				return new TFilterExpression(Expression.Property(param, token), false);

			// Literals parse with the invariant culture, narrowest type first: '7' is int,
			// '3000000000' overflows int and becomes long, and '2.5' becomes double. All of them
			// are marked convertible.
			if (Int32.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out int intValue))
				return new TFilterExpression(Expression.Constant(intValue), true);
			if (long.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out long longValue))
				return new TFilterExpression(Expression.Constant(longValue), true);
			if (Double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue))
				return new TFilterExpression(Expression.Constant(doubleValue), true);
			if (bool.TryParse(token, out bool boolValue))
				return new TFilterExpression(Expression.Constant(boolValue), true);
			// The null constant has type object and is not convertible, so in '[Name] = null' the
			// column is cast to object.
			if (String.Equals(token, "null", StringComparison.OrdinalIgnoreCase))
				return new TFilterExpression(Expression.Constant(null), false);

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, formula);
			return default;
		}

		/// <summary>
		/// Called when nextToken is '('. Recognizes ISNULL, YEAR, MONTH, DAY and STREQUALS
		/// case-insensitively, and returns false for any other name without consuming input.
		/// </summary>
		private bool TryParseFunction(string functionName, out TFilterExpression result)
		{
			switch (functionName.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					TFilterExpression isnullExp = ParseUntilClosingParen();
					result = new TFilterExpression(Expression.Equal(isnullExp.Expr, Expression.Constant(null)), false);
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
					//strequals(fieldname, "string", colcompareword)
					NextToken();
					TFilterExpression str1 = ParseParameter();
					TFilterExpression str2 = ParseParameter();
					StringComparison comparison;
					// The third argument is a bare word, IGNORECASE or SAMECASE; both use
					// current-culture rules.
					switch (nextToken.ToUpperInvariant())
					{
						case "IGNORECASE":
							comparison = StringComparison.CurrentCultureIgnoreCase;
							break;
						case "SAMECASE":
							comparison = StringComparison.CurrentCulture;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, nextToken, formula);
							comparison = StringComparison.OrdinalIgnoreCase;
							break;
					}
					NextToken();
					if (nextToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, formula);
					var equalsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
					var str1IsNull = Expression.Equal(str1.Expr, Expression.Constant(null));
					var str2IsNull = Expression.Equal(str2.Expr, Expression.Constant(null));
					var equalsCall = Expression.Call(str1.Expr, equalsMethod, str2.Expr, Expression.Constant(comparison));
					// Null-aware equality: two nulls give true, a single null gives false, and
					// otherwise string.Equals runs with the chosen comparison.
					var condition = Expression.Condition(str1IsNull, str2IsNull, equalsCall);
					result = new TFilterExpression(condition, false);
					NextToken();
					return true;
			}
			result = default;
			return false;
		}

		/// <summary>
		/// Reads the argument in parentheses and calls the DateTime property getter on it. A
		/// Nullable&lt;DateTime&gt; that is null yields -1 instead. The result is marked
		/// convertible.
		/// </summary>
		private TFilterExpression ParseDatePart(string propertyName)
		{
			NextToken();
			TFilterExpression result;
			TFilterExpression date = ParseUntilClosingParen();
			var getter = typeof(DateTime).GetProperty(propertyName).GetGetMethod();

			Type dateType = date.Expr.Type;
			if (IsNullable(dateType))
				result = new TFilterExpression(Expression.Condition(Expression.Equal(date.Expr, Expression.Constant(null)),
					Expression.Constant(-1),
					Expression.Call(Expression.Convert(date.Expr, typeof(DateTime)), getter)), true);
			else
				result = new TFilterExpression(Expression.Call(date.Expr, getter), true);
			return result;
		}

		/// <summary>
		/// The &amp;&amp; means GetGenericTypeDefinition runs only when MvxException.EnterCallback
		/// accepts the type.
		/// </summary>
		private bool IsNullable(Type type)
		{
			return MvxException.EnterCallback(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Each parameter must be followed by a comma, which is consumed; the last STREQUALS
		/// argument is read separately.
		/// </summary>
		private TFilterExpression ParseParameter()
		{
			TFilterExpression result = ParseExpression();
			if (nextToken != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, nextToken, pos, formula);
			NextToken();
			return result;
		}

		/// <summary>
		/// Reads raw characters from pos up to endChar, consumes endChar and primes the next token.
		/// A missing endChar is reported as ErrMissingParen.
		/// </summary>
		private string ReadUntil(char endChar)
		{
			StringBuilder name = new StringBuilder();
			while (!EndOfFormula() && GetCurrentChar() != endChar)
			{
				name.Append(GetCurrentChar());
				NextPosition();
			}
			if (GetCurrentChar() != endChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, formula);
			NextPosition();
			NextToken();

			return name.ToString();
		}


		/// <summary>
		/// Handles {d '...'}, {t '...'} and {ts '...'}: nextToken holds the type word, and the
		/// closing '}' is required and consumed.
		/// </summary>
		private bool TryParseEscapedDateTime(string token, out TFilterExpression result)
		{
			string type = nextToken;
			NextToken();
			if (!TryParseDateTime(type, true, out result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, type, formula);

			if (nextToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, formula);
			NextToken();
			return true;
		}

		/// <summary>
		/// Reads the quoted text before mapping the type word to a format. An unknown word restores
		/// pos and returns false. A known word whose text does not match its exact invariant format
		/// is reported as ErrInvalidFilterDateTime.
		/// </summary>
		private bool TryParseDateTime(string typeName, bool isEscaped, out TFilterExpression result)
		{
			int savedPos = pos;
			string dateString = ReadString('\'');
			int formatIndex = isEscaped ? GetEscapedTypeIndex(typeName) : GetTypeIndex(typeName);
			if (formatIndex < 0)
			{
				result = default;
				pos = savedPos;
				return false;
			}

			string[] formats = { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			string format = formats[formatIndex];

			// NoCurrentDateDefault puts a TIME value on DateTime's minimum date instead of the
			// current date.
			if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime dateValue))
			{
				result = new TFilterExpression(Expression.Constant(dateValue), true);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, dateString, formula, format);
			result = default;
			return false;
		}

		private int GetTypeIndex(string typeName)
		{
			switch (typeName.ToUpperInvariant())
			{
				case "DATE": return 0;
				case "TIME": return 1;
				case "TIMESTAMP": return 2;
				default: return -1;
			}
		}

		private int GetEscapedTypeIndex(string typeName)
		{
			switch (typeName.ToUpperInvariant())
			{
				case "D": return 0;
				case "T": return 1;
				case "TS": return 2;
				default: return -1;
			}
		}

		/// <summary>
		/// Expects pos just past an opening quote. Reads to the closing quote and primes the next
		/// token, or reports ErrUnterminatedString if the formula ends first.
		/// </summary>
		private string ReadString(char quote)
		{
			StringBuilder literal = new StringBuilder();
			bool closeQuote = ReadQuoted(literal, quote);

			if (!closeQuote) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, formula);
			NextToken();

			return literal.ToString();
		}

		/// <summary>
		/// A doubled quote stands for one quote character, so 'it''s' reads as it's. Returns false
		/// if the formula ends before a closing quote.
		/// </summary>
		private bool ReadQuoted(StringBuilder literal, char quote)
		{
			while (!EndOfFormula())
			{
				if (GetCurrentChar() == quote)
				{
					NextPosition();
					if (GetCurrentChar() != quote) return true;
				}
				literal.Append(GetCurrentChar());
				NextPosition();
			}

			return false;
		}

		/// <summary>
		/// Each entry pairs the operator text matched against nextToken with an Expression factory
		/// applied through SearchFor; AndAlso and OrElse short-circuit.
		/// </summary>
		static MouseHandler[] LogicalOperators = new MouseHandler[] 
			{
				new MouseHandler("AND", Expression.AndAlso),
				new MouseHandler("OR", Expression.OrElse)
			};

		static MouseHandler[] ComparisonOperators = new MouseHandler[] 
			{
				new MouseHandler("<", Expression.LessThan),
				new MouseHandler("<=", Expression.LessThanOrEqual),
				new MouseHandler(">", Expression.GreaterThan),
				new MouseHandler(">=", Expression.GreaterThanOrEqual),
				new MouseHandler("<>", Expression.NotEqual),
				new MouseHandler("=", Expression.Equal)
			};

		static MouseHandler[] AdditiveOperators = new MouseHandler[] 
			{
				new MouseHandler("+", Expression.Add),
				new MouseHandler("-", Expression.Subtract)
			};

		/// <summary>
		/// Expression.Divide on two ints divides as integers, so 7 / 2 gives 3.
		/// </summary>
		static MouseHandler[] MultiplicativeOperators = new MouseHandler[] 
			{
				new MouseHandler("*", Expression.Multiply),
				new MouseHandler("/", Expression.Divide)
			};


	}
	
	#endregion

	#region TFilterExpression

	/// <summary>
	/// One parsed node. IsConvertible is true for numeric, boolean and date constants and for date
	/// parts, and it tells ConvertTypes which side to cast.
	/// </summary>
	internal struct TFilterExpression
	{
		internal Expression Expr;
		internal bool IsConvertible;
		internal TFilterExpression(Expression aExpr, bool aIsConvertible)
		{
			Expr = aExpr;
			IsConvertible = aIsConvertible;
		}
	}

	#endregion
}
