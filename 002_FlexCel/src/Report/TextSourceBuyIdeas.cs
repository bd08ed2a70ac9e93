/*
 * Compiles a filter text such as [Price] > 10 AND YEAR(Date) = 2020 into a LINQ expression tree,
 * and returns a function that applies it as a Where clause to an IQueryable<T>. The text is
 * tokenized on demand: NextToken keeps one lookahead token in CurrentToken and a cursor in
 * Position. A recursive descent parser then builds the tree from the loosest level down to the
 * tightest: AND/OR, then NOT, comparisons, + and -, * and /, unary signs and finally atoms. Each
 * level returns a SettingsObject wrapping the expression built so far, and TiltBehavior tables
 * pair operator text with the Expression factory that builds it. Column references become property
 * accesses on RowParam, which the public entry point LengthRange creates before parsing starts.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Data;
using FlexCel.Core;
using System.Globalization;
using System.Linq.Expressions;

namespace FlexCel.Report
{
	internal class TextSourceView<T>
	{
		readonly string FilterText;
		/// <summary>
		/// Index of the next unread character in FilterText, shared by the tokenizer and the raw
		/// readers for quoted strings and bracketed names.
		/// </summary>
		int Position = 0;
		/// <summary>
		/// The lookahead token, or null once the text is exhausted; parsing methods expect it to
		/// already hold their first token.
		/// </summary>
		string CurrentToken;

		readonly TLinqFieldDefinitions<T> Fields;

		/// <summary>
		/// The single lambda parameter that every column access is built on; it must be the same
		/// instance passed to Expression.Lambda, so it is only valid after LengthRange sets it.
		/// </summary>
		ParameterExpression RowParam;

		private readonly string DataSourceName;
		public TextSourceView(string Filter, TLinqFieldDefinitions<T> FieldDefinitions, string SourceName)
		{
			FilterText = Filter;
			Fields = FieldDefinitions;
			DataSourceName = SourceName;
		}

		private void NextToken()
		{
			// Skips whitespace, then reads either a run of identifier characters as one token or a
			// single other character, so "Qty>=10" yields "Qty", ">=" and "10".
			while (!AtEnd() && Char.IsWhiteSpace(FilterText[Position]))
				Position++;

			if (AtEnd())
			{
				CurrentToken = null;
				return;
			}

			StringBuilder LastError = new StringBuilder();
			LastError.Append(FilterText[Position]);

			if (IsIdentifierChar(FilterText[Position])) //It is a name or number
			{
				Position++;
				while (!AtEnd() && IsIdentifierChar(FilterText[Position]))
				{
					LastError.Append(FilterText[Position]);
					Position++;
				}
			}
			else
				Position++; //It is an operator;

			string BToken = LastError.ToString();
			char Next = PeekChar();
			// Only <=, <> and >= are joined into two-character tokens; every other symbol stays
			// one character long.
			if (BToken == "<" && (Next == '=' || Next == '>') || BToken == ">" && Next == '=') //Operator of 2 chars.
			{
				BToken += Next;
				Position++;
			}

			CurrentToken = BToken;
		}

		private bool IsIdentifierChar(char c)
		{
			// The dot is included so that nested property paths like A.B and decimals like 1.5
			// each arrive as one token.
			return Char.IsLetterOrDigit(c) || c == '_' || c == '.';
		}

		private bool AtEnd()
		{
			return Position >= FilterText.Length;
		}

		private void Advance()
		{
			if (!AtEnd())
				Position++;
		}

		private char PeekChar()
		{
			if (AtEnd()) return '\0';
			return FilterText[Position];
		}

		public Func<IQueryable<T>, IQueryable<T>> LengthRange()
		{
			// The parameter and the first token must exist before the parser runs, because Atom
			// builds column accesses on RowParam and every level reads CurrentToken.
			RowParam = Expression.Parameter(typeof(T), "x");
			NextToken();
			SettingsObject Local_body = OrExpression();

			// A token left after a full parse means trailing input the grammar could not place,
			// such as a stray ")".
			if (CurrentToken != null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId,CurrentToken, FilterText);

			if (!AtEnd())
				FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText, "");

			var Local_filter = Expression.Lambda<Func<T, bool>>(Local_body.LastAccessed, RowParam);

			// The returned function only attaches the lambda to the query; the filter text is not
			// parsed again when it runs.
			return x => x.Where<T>(Local_filter);
		}

		private SettingsObject OrExpression()
		{
			return AndExpression();
		}

		/// <summary>
		/// Parses a left operand, then, while CurrentToken matches one of Operators
		/// (case-insensitively), consumes it, parses the right operand and folds both into a new
		/// left expression. With Repeat set, a chain such as a + b - c becomes (a + b) - c;
		/// relational levels pass false.
		/// </summary>
		private SettingsObject BinaryExpression(Func<SettingsObject> Operand, TiltBehavior[] Operators, bool Repeat)
		{
			SettingsObject Local_expr = Operand();

			if (CurrentToken == null) return Local_expr;

			bool Found;
			do
			{
				Found = false;
				foreach (TiltBehavior Pos in Operators)
				{
					if (String.Equals(CurrentToken, Pos.UsingScope, StringComparison.CurrentCultureIgnoreCase))
					{
						NextToken();
						SettingsObject Local_right = Operand();

						// Operands of different types are converted to a common type first, since
						// the Expression factories reject mismatched operand types.
						if (Local_expr.LastAccessed.Type != Local_right.LastAccessed.Type)
							PromoteTypes(ref Local_expr, ref Local_right);
						Local_expr = new SettingsObject(Pos.StartWord(Local_expr.LastAccessed, Local_right.LastAccessed));
						Found = true;
					}
				}
			} while (Found && Repeat);

			return Local_expr;
		}

		/// <summary>
		/// The operand whose type has the lower weight wins and the other is converted to its type.
		/// For example, Int32 (30) against double (0) converts the Int32 side to double. Types not
		/// listed weigh -1, so they win against every listed type. SettingsObject is a struct, so
		/// ref is needed for the conversion to reach the caller.
		/// </summary>
		private void PromoteTypes(ref SettingsObject Left, ref SettingsObject Right)
		{
			Int32 LeftWeight = TypeWeight(Left.LastAccessed.Type);
			Int32 RightWeight = TypeWeight(Right.LastAccessed.Type);

			if (LeftWeight <= RightWeight)
				Right.LastAccessed = Expression.Convert(Right.LastAccessed, Left.LastAccessed.Type);
			else
				Left.LastAccessed = Expression.Convert(Left.LastAccessed, Right.LastAccessed.Type);
		}

		Int32 TypeWeight(Type aType)
		{
			if (aType == typeof(double)) return 0;
			if (aType == typeof(string)) return 5;
			if (aType == typeof(Int64)) return 10;
			if (aType == typeof(UInt64)) return 20;
			if (aType == typeof(Int32)) return 30;
			if (aType == typeof(UInt32)) return 40;
			if (aType == typeof(Int16)) return 50;
			if (aType == typeof(UInt16)) return 60;
			if (aType == typeof(SByte)) return 70;
			if (aType == typeof(byte)) return 80;
			if (aType == typeof(DateTime)) return 90;
			return -1;
		}

		/// <summary>
		/// AND and OR share one table, so they have equal precedence and combine left to right: a
		/// OR b AND c parses as (a OR b) AND c.
		/// </summary>
		static readonly TiltBehavior[] LogicalOperators = new TiltBehavior[]
			{	new TiltBehavior("AND", Expression.AndAlso),
				new TiltBehavior("OR", Expression.OrElse)
			};

		private SettingsObject AndExpression()
		{
			return BinaryExpression(NotExpression, LogicalOperators, true);
		}

		private SettingsObject NotExpression()
		{
			// NOT applies to one relational expression, which can itself be parenthesized, as in
			// NOT (a AND b).
			if (String.Equals(CurrentToken, "NOT", StringComparison.CurrentCultureIgnoreCase))
			{
				NextToken();
				SettingsObject LocalVar = RelationalExpression();
				LocalVar.LastAccessed = Expression.Not(LocalVar.LastAccessed);
				return LocalVar;
			}
			else
				return RelationalExpression();
		}

		static readonly TiltBehavior[] RelationalOperators = new TiltBehavior[]
			{ new TiltBehavior("<", Expression.LessThan),
			  new TiltBehavior("<=", Expression.LessThanOrEqual),
			  new TiltBehavior(">", Expression.GreaterThan),
			  new TiltBehavior(">=", Expression.GreaterThanOrEqual),
			  new TiltBehavior("<>", Expression.NotEqual),
			  new TiltBehavior("=", Expression.Equal)
			};

		private SettingsObject RelationalExpression()
		{
			return  BinaryExpression(AdditiveExpression, RelationalOperators, false);
		}

		static readonly TiltBehavior[] AdditiveOperators = new TiltBehavior[]
			{ new TiltBehavior("+", Expression.Add),
			  new TiltBehavior("-", Expression.Subtract)
			};


		private SettingsObject AdditiveExpression()
		{
			return BinaryExpression(MultiplicativeExpression, AdditiveOperators, true);
		}

		static readonly TiltBehavior[] MultiplicativeOperators = new TiltBehavior[]
			{ new TiltBehavior("*", Expression.Multiply),
			  new TiltBehavior("/", Expression.Divide)
			};

		private SettingsObject MultiplicativeExpression()
		{
			return BinaryExpression(UnaryExpression, MultiplicativeOperators, true);
		}

		private SettingsObject UnaryExpression()
		{
			if (CurrentToken == "+" || CurrentToken == "-")
			{
				Boolean IsNegative = CurrentToken == "-";
				// NextToken has already moved Position past the sign, so PeekChar sees the
				// character just after it: "-5" is negated, while "- 5" leaves the sign for
				// PrimaryExpression.
				if (!Char.IsWhiteSpace(PeekChar())) //If it is whitespace, it is a binary operator followed by a unary one
				{
					NextToken();
					SettingsObject Local_expr = PrimaryExpression();
					if (IsNegative)
						Local_expr.LastAccessed = Expression.Negate(Local_expr.LastAccessed);

					return Local_expr;
				}
			}
			return PrimaryExpression();
		}

		/// <summary>
		/// Called after the opening "(" has been consumed; it parses a full expression and then
		/// requires and consumes the closing ")".
		/// </summary>
		private SettingsObject ParenExpression()
		{
			SettingsObject Local_expr = OrExpression();
			if (CurrentToken != ")")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			NextToken();
			return Local_expr;
		}

		private SettingsObject PrimaryExpression()
		{
			if (CurrentToken == "(")
			{
				NextToken();

				return ParenExpression();
			}

			return Atom();
		}

		private SettingsObject Atom() //Names, Constants and Functions.
		{
			if (CurrentToken == null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);

			SettingsObject LocalVar; //Just to shorten line length. Cs_expr used in many places, Cs_expr1, Cs_expr2, etc. decreases readability.
			string Local_id = CurrentToken;

			switch (Local_id)
			{
				// NextToken consumed only the quote character, so ReadQuotedString reads the raw
				// characters that follow, keeping spaces and symbols the tokenizer would split.
				case "'":
					return new SettingsObject(Expression.Constant(ReadQuotedString('\'')));

				case "[":
					// Bracketed names are read raw up to "]", so a column name may contain spaces
					// or operator characters.
					string Local_Name = ReadBracketedName(']');
					if (!Fields.ContainsColumn(Local_Name)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Local_Name, DataSourceName);
					return new SettingsObject(TFieldExpressions<T>.GetNestedPropExpression<Object>(Fields.GetProperties(Local_Name, DataSourceName), RowParam));
			}

			// The identifier is kept in Local_id and the next token is fetched, because a
			// following "(" or "'" decides whether it is a function or a date keyword.
			NextToken();

			if (CurrentToken == "(" && TryFunction(Local_id, out LocalVar)) return LocalVar;
			if (CurrentToken == "'" && TryDateLiteral(Local_id, false, out LocalVar)) return LocalVar;
			// For {d '2020-01-31'}, Local_id is "{" and CurrentToken is now the kind letter that
			// TryEscapedDate reads.
			if (Local_id == "{" && TryEscapedDate(Local_id, out LocalVar)) return LocalVar;

			// Column names are checked before number parsing, so a column whose name looks like a
			// number takes priority.
			if (Fields.ContainsColumn(Local_id))
				return new SettingsObject(TFieldExpressions<T>.GetNestedPropExpression<Object>(Fields.GetProperties(Local_id, DataSourceName), RowParam));

			// Numbers try the narrowest type first: "42" becomes Int32, "3000000000" overflows
			// Int32 and becomes Int64, and "1.5" becomes double.
			Int32 Local_intConst; if (Int32.TryParse(Local_id, NumberStyles.Any, CultureInfo.InvariantCulture, out Local_intConst)) return new SettingsObject(Expression.Constant(Local_intConst));
			Int64 Local_longConst; if (Int64.TryParse(Local_id, NumberStyles.Any, CultureInfo.InvariantCulture, out Local_longConst)) return new SettingsObject(Expression.Constant(Local_longConst));
			Double Local_dblConst; if (Double.TryParse(Local_id, NumberStyles.Any, CultureInfo.InvariantCulture, out Local_dblConst)) return new SettingsObject(Expression.Constant(Local_dblConst));
			bool Local_bool; if (Boolean.TryParse(Local_id, out Local_bool)) return new SettingsObject(Expression.Constant(Local_bool));
			if (String.Equals(Local_id, "null", StringComparison.CurrentCultureIgnoreCase)) return new SettingsObject(Expression.Constant(null));
			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Local_id, FilterText);
			return default(SettingsObject);//never executed
		}

		private bool TryFunction(string FunctionName, out SettingsObject Result)
		{
			// Function names are matched case-insensitively; on entry CurrentToken is the "("
			// after the name.
			string Local_id = FunctionName.ToUpperInvariant();

			switch (Local_id)
			{
					case "ISNULL":
						NextToken();
						SettingsObject Local_value = ParenExpression();
						Result = new SettingsObject(Expression.Equal(Local_value.LastAccessed, Expression.Constant(null)));
						return true;
					case "YEAR":
						Result = DatePartFunction("Year");
						return true;
					case "MONTH":
						Result = DatePartFunction("Month");
						return true;
					case "DAY":
						Result = DatePartFunction("Day");
						return true;
					case "STREQUALS":
						NextToken();
						// Each ArgumentExpression requires a trailing comma, so the syntax is
						// STREQUALS(a, b, IGNORECASE) or STREQUALS(a, b, SAMECASE).
						SettingsObject Local_expr1 = ArgumentExpression();
						SettingsObject Local_expr2 = ArgumentExpression();
						StringComparison Local_compare;
						switch (CurrentToken.ToUpperInvariant())
						{
							case "IGNORECASE":
								Local_compare = StringComparison.CurrentCultureIgnoreCase;
								break;
							case "SAMECASE":
								Local_compare = StringComparison.CurrentCulture;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
								Local_compare = StringComparison.CurrentCultureIgnoreCase;
								break;
						}

						NextToken();
						if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

						var Local_equalsMethod = typeof(String).GetMethod("Equals", new Type[] { typeof(String), typeof(StringComparison) });
						var Local_expr1EqNull = Expression.Equal(Local_expr1.LastAccessed, Expression.Constant(null));
						var Local_expr2EqNull = Expression.Equal(Local_expr2.LastAccessed, Expression.Constant(null));
						var Local_expr1EqExpr2 = Expression.Call(Local_expr1.LastAccessed, Local_equalsMethod, Local_expr2.LastAccessed, Expression.Constant(Local_compare));
						// When the first operand is null the result is whether the second is also
						// null; otherwise String.Equals is called with the chosen comparison,
						// which avoids calling a method on a null string.
						var Local_nullCond = Expression.Condition(Local_expr1EqNull, Local_expr2EqNull, Local_expr1EqExpr2);
						Result = new SettingsObject(Local_nullCond);
						NextToken();
						return true;
			}

			Result = default(SettingsObject);
			return false;
		}

		private SettingsObject DatePartFunction(string PropertyName)
		{
			NextToken();
			SettingsObject Local_cexpr; SettingsObject Local_expr = ParenExpression();

			var Local_getMethod = typeof(DateTime).GetProperty(PropertyName).GetGetMethod();
			Type Local_type = Local_expr.LastAccessed.Type;

			// For a nullable operand the date part is -1 when the value is null; otherwise the
			// value is converted to DateTime before the property getter is called.
			if (IsNullableType(Local_type))//returns -1 if null
			{
				Local_cexpr = new SettingsObject(Expression.Condition(Expression.Equal(Local_expr.LastAccessed, Expression.Constant(null)),
				Expression.Constant(-1),
				 Expression.Call(Expression.Convert(Local_expr.LastAccessed, typeof(DateTime)), Local_getMethod)));
			}
			else
				Local_cexpr = new SettingsObject(Expression.Call(Local_expr.LastAccessed, Local_getMethod));
			return Local_cexpr;
		}

		private bool IsNullableType(Type aType)
		{
			return NancyContext.NotReachable(aType) && aType.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Parses one function argument and consumes the comma that must follow it.
		/// </summary>
		private SettingsObject ArgumentExpression()
		{
			SettingsObject Local_expr1 = OrExpression();
			if (CurrentToken != ",")
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, FilterText);
			NextToken();
			return Local_expr1;
		}


		private string ReadBracketedName(char EndChar)
		{
			StringBuilder Local_name = new StringBuilder();
			while (!AtEnd() && PeekChar() != EndChar)
			{
				Local_name.Append(PeekChar());
				Advance();
			}
			// Reaching the end of the text without EndChar is reported as a missing bracket.
			if (PeekChar() != EndChar)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			// Advance steps past the closing bracket and NextToken loads the token after it for
			// the caller.
			Advance(); NextToken();
			return Local_name.ToString();
		}

		private bool TryEscapedDate(string OpenToken, out SettingsObject Result)
		{
			string Local_id = CurrentToken;
			NextToken();

			if (!TryDateLiteral(Local_id, true, out Result))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Local_id, FilterText);

			if (CurrentToken != "}")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			NextToken();
			return true;
		}

		private bool TryDateLiteral(string Kind, bool IsEscaped, out SettingsObject Result)
		{
			// On an unknown kind the cursor is moved back to where the quoted text began, and
			// false is returned.
			int Local_currentPos = Position;

			string Local_val = ReadQuotedString('\'');
			int Local_type = IsEscaped ? EscapedDateKind(Kind) : DateKind(Kind);
			if (Local_type < 0)
			{
				Result = default(SettingsObject);
				Position = Local_currentPos;
				return false;
			}
			// Indexed by the result of DateKind or EscapedDateKind: 0 for date, 1 for time, 2 for
			// timestamp.
			string[] Local_inFormats = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };

			DateTime Local_date;
			// NoCurrentDateDefault makes a time-only literal land on 1 January of year 1 instead
			// of today's date.
			if (DateTime.TryParseExact(Local_val, Local_inFormats[Local_type], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out Local_date))
			{
				Result = new SettingsObject(Expression.Constant(Local_date));
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, Local_val, FilterText, Local_inFormats[Local_type]);
			Result = default(SettingsObject);
			return false;
		}


		private int DateKind(string Kind) //returns -1 if not Found.
		{
			switch (Kind.ToUpperInvariant())
			{
				case "DATE": return 0;
				case "TIME": return 1;
				case "TIMESTAMP": return 2;
				default: return -1;
			}
		}

		private int EscapedDateKind(string Kind)
		{
			switch (Kind.ToUpperInvariant())
			{
				case "D": return 0;
				case "T": return 1;
				case "TS": return 2;
				default: return -1;
			}
		}

		/// <summary>
		/// Expects Position just after the opening quote; on return, CurrentToken holds the token
		/// after the closing quote.
		/// </summary>
		private string ReadQuotedString(char Quote)
		{
			var Local_name = new StringBuilder();

			if (!ReadUntil(Local_name, Quote))
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FilterText);

			NextToken();
			return Local_name.ToString();
		}

		private bool ReadUntil(StringBuilder Text, char Quote)
		{
			while (!AtEnd())
			{
				// A doubled quote stands for one literal quote, so 'it''s' reads as it's. A quote
				// followed by any other character, or by the end of the text, closes the string.
				if (PeekChar() == Quote)
				{
					Advance();
					if (PeekChar() != Quote) return true;
				}
				Text.Append(PeekChar());
				Advance();
			}

			return false;
		}
	}

	/// <summary>
	/// Wraps the expression built so far; parsing methods replace LastAccessed to wrap it in NOT,
	/// negation or a conversion.
	/// </summary>
	internal struct SettingsObject
	{
		internal Expression LastAccessed;
		internal SettingsObject(Expression Expr)
		{
			LastAccessed = Expr;

		}
	}

	/// <summary>
	/// Pairs an operator's text with the Expression factory that builds its node from the left and
	/// right operands.
	/// </summary>
	internal struct TiltBehavior
	{
		internal string UsingScope;
		internal Func<Expression, Expression, Expression> StartWord;

		internal TiltBehavior(string OperatorText, Func<Expression, Expression, Expression> Builder)
		{
			UsingScope = OperatorText;
			StartWord = Builder;
		}
	}

}
