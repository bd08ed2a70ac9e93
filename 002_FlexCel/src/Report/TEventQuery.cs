/*
 * Compiles a textual row filter into a LINQ predicate over T. EndFile creates the row parameter,
 * primes the tokenizer and starts a recursive-descent parser whose levels run OR/AND, NOT,
 * comparison, additive, multiplicative, unary, primary and atom. Each level returns a
 * StubConnection wrapping the Expression built so far. All levels share one cursor: Position into
 * FilterText and CurrentToken, the token NextToken last read. Each parse method expects
 * CurrentToken to be its first token and leaves it on the first token it did not consume, while
 * UnifyTypes reconciles mixed operand types before an operator node is built.
 */
using System;
using System.Linq;

using System.Linq.Expressions;
using FlexCel.Core;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace FlexCel.Report
{
	/// <summary>
	/// Position is set to zero only in the constructor, so an instance parses its filter text once.
	/// </summary>
	internal class EventQuery<T>
	{

		/// <summary>
		/// Operator tables. ParseBinary matches each entry's FullSize case-insensitively against
		/// CurrentToken, and InitIntegrity builds the node from the left and right expressions. AND
		/// and OR share one table, so they have equal precedence and group left to right: 'a OR b
		/// AND c' is (a OR b) AND c.
		/// </summary>
		private static readonly CaseStatement[] LogicalOps = new CaseStatement[]
		{
			new CaseStatement("AND", Expression.AndAlso),
			new CaseStatement("OR", Expression.OrElse),
		};

		/// <summary>
		/// '=' is its own entry because NextToken merges only '&lt;=', '&lt;&gt;' and '&gt;='; a
		/// lone '=' is a one-character token.
		/// </summary>
		private static readonly CaseStatement[] ComparisonOps = new CaseStatement[]
		{
			new CaseStatement("<", Expression.LessThan),
			new CaseStatement("<=", Expression.LessThanOrEqual),
			new CaseStatement(">", Expression.GreaterThan),
			new CaseStatement(">=", Expression.GreaterThanOrEqual),
			new CaseStatement("<>", Expression.NotEqual),
			new CaseStatement("=", Expression.Equal)
		};

		private static readonly CaseStatement[] AdditiveOps = new CaseStatement[]
		{
			new CaseStatement("+", Expression.Add),
			new CaseStatement("-", Expression.Subtract),
		};

		private static readonly CaseStatement[] MultiplicativeOps = new CaseStatement[]
		{
			new CaseStatement("*", Expression.Multiply),
			new CaseStatement("/", Expression.Divide)
		};


		private readonly string FilterText;

		/// <summary>
		/// Index of the next unread character in FilterText.
		/// </summary>
		private int Position;

		/// <summary>
		/// Null once the input is exhausted; ParseAtom and EndFile test for this to detect the end
		/// of the text.
		/// </summary>
		private string CurrentToken;

		private readonly TLinqFieldDefinitions<T> Fields;

		/// <summary>
		/// Set by EndFile before parsing. Every column reference is built against it, so the final
		/// lambda must use this same parameter.
		/// </summary>
		private ParameterExpression RowParam;

		private readonly string TableName;

		/// <summary>
		/// Column1 is the filter text, ReadState the columns it may reference, and TokensList the
		/// table name passed to GetProperties and to error messages.
		/// </summary>
		public EventQuery(string Column1, TLinqFieldDefinitions<T> ReadState, string TokensList)
		{
			this.FilterText = Column1;
			this.Fields = ReadState;
			this.TableName = TokensList;
			Position = 0;
		}

		/// <summary>
		/// Skips whitespace, then reads either a run of identifier characters or one other
		/// character. So 'Price.Net', '3.14' and 'abc_1' are each one token, while '(' or a quote
		/// stands alone.
		/// </summary>
		private void NextToken()
		{
			while (!Eof() && char.IsWhiteSpace(FilterText[Position])) Position++;

			if (Eof())
			{
				CurrentToken = null;
				return ;
			}

			StringBuilder Local_sb = new StringBuilder();
			Local_sb.Append(FilterText[Position]);

			if (IsIdentChar(FilterText[Position]))
			{
				Position++;
				while (!Eof() && IsIdentChar(FilterText[Position]))
				{
					Local_sb.Append(FilterText[Position]);
					Position++;
				}
			}
			else
				Position++;

			string Local_token = Local_sb.ToString();

			// Two-character operators are merged: '<' followed by '=' or '>' gives '<=' or '<>',
			// and '>' followed by '=' gives '>='. '=<' stays two tokens.
			char Local_next = PeekChar();
			if (Local_token == "<" && (Local_next == '=' || Local_next == '>') || (Local_token == ">" && Local_next == '='))
			{
				Local_token += Local_next;
				Position++;
			}

			CurrentToken = Local_token;
		}

		private bool IsIdentChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '.';
		}

		private bool Eof()
		{
			return Position >= FilterText.Length;
		}

		private void Advance()
		{
			// Guarded so that repeated calls at the end never move past FilterText.Length.
			if (!Eof()) Position++;
		}

		private char PeekChar()
		{
			// Returns '\0' at the end so callers can compare characters without a bounds check.
			if (Eof()) return '\0';
			return FilterText[Position];
		}


		public Func<IQueryable<T>, IQueryable<T>> EndFile()
		{
			RowParam = System.Linq.Expressions.Expression.Parameter(typeof(T), "x");

			NextToken();
			StubConnection Local_expr = ParseExpression();

			// Any token left over after the top-level expression, such as an unmatched ')', is
			// rejected, so the whole filter must be consumed.
			if (CurrentToken != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
			if (!Eof()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText, "");

			Expression<Func<T, bool>> Local_filter = System.Linq.Expressions.Expression.Lambda<Func<T, bool>>(Local_expr.GreaterEqual, RowParam);
			// The predicate is an Expression rather than a delegate, so Queryable.Where hands it
			// to the query provider.
			return Source => System.Linq.Queryable.Where(Source, Local_filter);
		}


		private StubConnection ParseExpression()
		{
			return ParseOr();
		}



		/// <summary>
		/// Parses operand (op operand)*. With repeat set, 'a - b - c' folds left as ((a - b) - c).
		/// When repeat is false the do-while makes a single pass.
		/// </summary>
		private StubConnection ParseBinary(Func<StubConnection> parseOperand, CaseStatement[] operators, bool repeat)
		{
			StubConnection Left = parseOperand();

			if (CurrentToken == null) return Left;

			bool Local_found;
			do
			{
				Local_found = false;
				foreach (CaseStatement Local_n in operators)
				{
					if (string.Equals(CurrentToken, Local_n.FullSize, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						StubConnection Right = parseOperand();

						// A right operand whose type differs from the accumulated left is
						// converted by UnifyTypes before the operator node is built.
						if (Left.GreaterEqual.Type != Right.GreaterEqual.Type)
						{
							UnifyTypes(ref Left, ref Right);
						}
						Left = new StubConnection(Local_n.InitIntegrity(Left.GreaterEqual, Right.GreaterEqual));

						Local_found = true;
					}
				}
			} while (Local_found && repeat);

			return Left;
		}

		/// <summary>
		/// Converts the operand with the higher TypeRank to the other operand's type, and a tie
		/// converts the right side. Example: an int left (30) with a double right (0) gives 30 &gt;
		/// 0, so the left becomes double. An unlisted type ranks -1, so the listed side is
		/// converted to it.
		/// </summary>
		private void UnifyTypes(ref StubConnection left, ref StubConnection right)
		{
			int Local_t1 = TypeRank(left.GreaterEqual.Type);
			int Local_t2 = TypeRank(right.GreaterEqual.Type);

			if (Local_t1 <= Local_t2)
			{
				right.GreaterEqual = Expression.Convert(right.GreaterEqual, left.GreaterEqual.Type);
				return;
			}

			left.GreaterEqual = Expression.Convert(left.GreaterEqual, right.GreaterEqual.Type);
		}

		private int TypeRank(Type type)
		{
			// Double ranks lowest, so any listed numeric type mixed with a double is converted to
			// double.
			if (type == typeof(double)) return 0;
			if (type == typeof(string)) return 5;
			if (type == typeof(Int64)) return 10;
			if (type == typeof(UInt64)) return 20;
			if (type == typeof(Int32)) return 30;
			if (type == typeof(UInt32)) return 40;
			if (type == typeof(Int16)) return 50;
			if (type == typeof(UInt16)) return 60;
			if (type == typeof(sbyte)) return 70;
			if (type == typeof(byte)) return 80;
			if (type == typeof(DateTime)) return 90;
			
			return -1;
		}

		private StubConnection ParseOr()
		{
			return ParseBinary(ParseNot, LogicalOps, true);
		}

		/// <summary>
		/// NOT covers a single comparison and binds tighter than AND/OR. 'NOT a = 1 AND b = 2'
		/// parses as (NOT (a = 1)) AND (b = 2).
		/// </summary>
		private StubConnection ParseNot()
		{
			StubConnection Local_c;
			if (string.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				Local_c = ParseComparison();
				Local_c.GreaterEqual = Expression.Not(Local_c.GreaterEqual);
			}
			else
				Local_c = ParseComparison();

			return Local_c;
		}

		private StubConnection ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOps, false);
		}

		private StubConnection ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOps, true);
		}

		private StubConnection ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOps, true);
		}

		private StubConnection ParseUnary()
		{
			if (CurrentToken == "+" || CurrentToken == "-")
			{
				bool Local_neg = CurrentToken == "-";
				// NextToken has already moved Position past the sign, so this peeks at the
				// character right after it. '-5' negates 5, while '- 5' goes to ParsePrimary with
				// the sign still as CurrentToken.
				char Local_ch = PeekChar();
				if (!char.IsWhiteSpace(Local_ch))
				{
					NextToken();
					StubConnection Local_c1 = ParsePrimary();
					if (Local_neg)
					{
						Local_c1.GreaterEqual = Expression.Negate(Local_c1.GreaterEqual);
					}

					return Local_c1;
				}
			}

			return ParsePrimary();
		}

		/// <summary>
		/// Expects CurrentToken to be the first token inside the parentheses. It consumes the
		/// closing ')', so the caller sees the token after it.
		/// </summary>
		private StubConnection ReadParenExpression()
		{
			StubConnection Local_ret = ParseExpression();

			if (CurrentToken != ")")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			NextToken();
			return Local_ret;
		}

		private StubConnection ParsePrimary()
		{
			if (CurrentToken == "(")
			{
				NextToken();
				return ReadParenExpression();
			}
			return ParseAtom();
		}

		private StubConnection ParseAtom()
		{
			if (CurrentToken == null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);


			StubConnection Local_c;
			int Local_int_result;
			long Local_long_result;
			double Local_double_result;
			bool Local_bool_result;

			string Local_token = CurrentToken;
			// Quoted strings and bracketed names are decided from the first token alone, because
			// their text is read raw from Position and must not be tokenized.
			switch (Local_token)
			{
				case "'":
					return new StubConnection(Expression.Constant(ReadQuotedString('\'')));
				
				case "[":
					string Local_var = ReadBracketed(']');
					if (!Fields.ContainsColumn(Local_var))
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Local_var, TableName);
					
					return new StubConnection(TFieldExpressions<T>.GetNestedPropExpression<object>(Fields.GetProperties(Local_var, TableName), RowParam));
			}

			// For other atoms the following token decides the meaning, so it is read first. A word
			// followed by '(' is a function, one followed by a quote is a date keyword, and '{'
			// opens an escaped date.
			NextToken();

			if (CurrentToken == "(" && TryParseFunction(Local_token, out Local_c))
				return Local_c;
			
			if (CurrentToken == "'" && TryParseDateLiteral(Local_token, false, out Local_c))
				return Local_c;

			if (Local_token == "{" && ParseEscapedDate(Local_token, out Local_c))
				return Local_c;

			// A column name takes priority over a numeric or boolean reading of the same token.
			if (Fields.ContainsColumn(Local_token))
				return new StubConnection(TFieldExpressions<T>.GetNestedPropExpression<object>(Fields.GetProperties(Local_token, TableName), RowParam));

			// Numbers try the narrowest type first: '42' becomes int, '3000000000' overflows int
			// and becomes long, and '1.5' becomes double.
			if (int.TryParse(Local_token, NumberStyles.Any, CultureInfo.InvariantCulture, out Local_int_result))
				return new StubConnection(Expression.Constant(Local_int_result));

			if (long.TryParse(Local_token, NumberStyles.Any, CultureInfo.InvariantCulture, out Local_long_result))
				return new StubConnection(Expression.Constant(Local_long_result));

			if (double.TryParse(Local_token, NumberStyles.Any, CultureInfo.InvariantCulture, out Local_double_result))
				return new StubConnection(Expression.Constant(Local_double_result));

			// bool.TryParse accepts 'true' and 'false' in any letter case.
			if (bool.TryParse(Local_token, out Local_bool_result))
				return new StubConnection(Expression.Constant(Local_bool_result));

			if (string.Equals(Local_token, "null", StringComparison.OrdinalIgnoreCase))
				return new StubConnection(Expression.Constant(null));

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Local_token, FilterText);

			return default(StubConnection);
		}



		/// <summary>
		/// Entered with CurrentToken on '('. An unknown name returns false so that ParseAtom can
		/// try other readings of the token.
		/// </summary>
		private bool TryParseFunction(string functionName, out StubConnection result)
		{
			switch (functionName.ToUpperInvariant())
			{

				case "ISNULL":
					NextToken();
					StubConnection Local_arg = ReadParenExpression();
					result = new StubConnection(Expression.Equal(Local_arg.GreaterEqual, Expression.Constant(null)));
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

				// The syntax is STREQUALS(a, b, mode). ParseArgument consumes each value with its
				// trailing comma, then mode must be IGNORECASE or SAMECASE, both compared in the
				// current culture.
				case "STREQUALS":
					NextToken();
					StubConnection Local_left = ParseArgument();
					StubConnection Local_right = ParseArgument();
					StringComparison CompareType = StringComparison.OrdinalIgnoreCase;
					switch (CurrentToken.ToUpperInvariant())
					{
						case "IGNORECASE":
							CompareType = StringComparison.CurrentCultureIgnoreCase;
							break;
						
						case "SAMECASE":
							CompareType = StringComparison.CurrentCulture;
							break;
						
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
							break;
					}

					NextToken();
					if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

					MethodInfo EqualsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
					// If left is null, the result is whether right is null too. Otherwise
					// left.Equals(right, mode) is called, so a null left never reaches the
					// instance call.
					Expression IsLeft = Expression.Equal(Local_left.GreaterEqual, Expression.Constant(null));
					Expression IsRight = Expression.Equal(Local_right.GreaterEqual, Expression.Constant(null));
					Expression Equals = Expression.Call(Local_left.GreaterEqual, EqualsMethod, Local_right.GreaterEqual, Expression.Constant(CompareType));
					Expression EqualWithNulls = Expression.Condition(IsLeft, IsRight, Equals);

					result = new StubConnection(EqualWithNulls);

					// Consumes the ')' checked above.
					NextToken();
					return true;
			}

			result = default(StubConnection);
			return false;
		}

		/// <summary>
		/// Reads the parenthesized argument and calls the DateTime getter named by propertyName on
		/// it. For an argument of nullable type, a null value yields -1. Otherwise the value is
		/// converted to DateTime first, because the getter is declared on DateTime.
		/// </summary>
		private StubConnection ParseDatePart(string propertyName)
		{
			NextToken();

			StubConnection Result;
			StubConnection Arg = ReadParenExpression();
			MethodInfo Getter = typeof(DateTime).GetProperty(propertyName).GetGetMethod();
			Type ArgType = Arg.GreaterEqual.Type;

			if (IsNullableType(ArgType))
				Result = new StubConnection(Expression.Condition(Expression.Equal(Arg.GreaterEqual, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(Arg.GreaterEqual, typeof(DateTime)), Getter)));

			else
				Result = new StubConnection(Expression.Call(Arg.GreaterEqual, Getter));

			return Result;
		}

		private bool IsNullableType(Type type)
		{
			// True only when the first check passes and the type's generic definition is
			// Nullable<>.
			return OcticonImage.AbsoluteUrls(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Each argument must be followed by a comma, which is consumed, so the last STREQUALS
		/// argument is read separately.
		/// </summary>
		private StubConnection ParseArgument()
		{
			StubConnection Local_ret = ParseExpression();
			if (CurrentToken != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, FilterText);
			NextToken();
			return Local_ret;
		}

		/// <summary>
		/// Called with Position just past '[', it copies raw characters up to closingChar, so names
		/// with spaces such as [Unit Price] work. It then skips the closing character and loads the
		/// token after it.
		/// </summary>
		private string ReadBracketed(char closingChar)
		{
			StringBuilder Local_field = new StringBuilder();
			while (!Eof() && PeekChar() != closingChar)
			{
				Local_field.Append(PeekChar());
				Advance();
			}
			if (PeekChar() != closingChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			Advance();
			NextToken();
			return Local_field.ToString();
		}

		/// <summary>
		/// Handles {d '...'}, {t '...'} and {ts '...'}. CurrentToken is the keyword after '{', and
		/// the next token must be the opening quote that TryParseDateLiteral reads. The closing '}'
		/// is required and consumed.
		/// </summary>
		private bool ParseEscapedDate(string token, out StubConnection result)
		{
			string Local_t = CurrentToken;
			NextToken();
			
			if (!TryParseDateLiteral(Local_t, true, out result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Local_t, FilterText);
			if (CurrentToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			NextToken();
			return true;
		}

		private bool TryParseDateLiteral(string keyword, bool isEscape, out StubConnection result)
		{
			// Position is just past the opening quote. The string is read before the keyword is
			// checked, so an unknown keyword rewinds Position to where the quoted text began.
			int Local_save = Position;
			string Local_str = ReadQuotedString('\'');

			int Local_mode = isEscape ? DateModeFromEscape(keyword) : DateModeFromKeyword(keyword);

			if (Local_mode < 0)
			{
				result = default(StubConnection);
				Position = Local_save;
				return false;
			}

			// The mode indexes this array: DATE or d uses the first format, TIME or t the second,
			// and TIMESTAMP or ts the combined one.
			string[] Local_formats = { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"};

			DateTime Local_result;
			// NoCurrentDateDefault gives a time-only value the minimum date rather than today's,
			// so TIME literals do not depend on when the filter runs.
			if (DateTime.TryParseExact(Local_str, Local_formats[Local_mode], CultureInfo.InvariantCulture,
				DateTimeStyles.NoCurrentDateDefault, out Local_result))
			{
				result = new StubConnection(Expression.Constant(Local_result));
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, Local_str, FilterText, Local_formats[Local_mode]);
			result = default(StubConnection);
			return false;
		}

		private int DateModeFromKeyword(string keyword)
		{
			switch (keyword.ToUpperInvariant())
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

		private int DateModeFromEscape(string keyword)
		{
			switch (keyword.ToUpperInvariant())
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
		/// Expects Position just past the opening quote. After the closing quote it loads the next
		/// token.
		/// </summary>
		private string ReadQuotedString(char quote)
		{
			StringBuilder Local_str = new StringBuilder();
			if (!TryReadUntilQuote(Local_str, quote)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FilterText);

			NextToken();
			return Local_str.ToString();
		}

		/// <summary>
		/// A doubled quote is an escaped quote. For it''s, the first quote is skipped, the second
		/// is seen as no terminator and is appended, giving it's. Returns false when the text ends
		/// before a closing quote.
		/// </summary>
		private bool TryReadUntilQuote(StringBuilder sb, char quote)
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

	/// <summary>
	/// Wraps, in GreaterEqual, the Expression that each parse level returns. Because it is a
	/// struct, ParseNot and ParseUnary change their own copy before returning it, and UnifyTypes
	/// takes its operands by ref so the conversions reach ParseBinary's locals.
	/// </summary>
	internal struct StubConnection
	{
		internal Expression GreaterEqual;

		internal StubConnection(Expression expression) : this()
		{
			GreaterEqual = expression;
		}
	}
}
