/*
 * Compiles a textual row filter into a LINQ predicate over T and returns a function that applies
 * it as a Where clause to an IQueryable<T>. HtmlParser reads the text token by token through
 * NextToken, with Position and the one-token lookahead CurrentToken as shared state. A
 * recursive-descent chain (logical, NOT, comparison, additive, multiplicative, unary, primary,
 * atom) builds System.Linq.Expressions nodes wrapped in TFilterExpression. Binary operators come
 * from static TFilterOperator tables, and operands of different types are converted by rank before
 * each node is built.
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
	internal class HtmlParser<T>
	{
		/// <summary>
		/// Source text of the filter; errors quote it in full.
		/// </summary>
		private readonly string FilterText;
		/// <summary>
		/// Index of the next unread character. Only the constructor sets it to 0, so an instance
		/// can parse its text just once.
		/// </summary>
		private int Position;
		/// <summary>
		/// One-token lookahead. It is null once the text is used up, which every parse step treats
		/// as end of input.
		/// </summary>
		private string CurrentToken;
        private readonly TLinqFieldDefinitions<T> Fields;
        /// <summary>
        /// Lambda parameter that every column access is built on. SmokeTest creates it before any
        /// parsing, because field expressions refer to it.
        /// </summary>
        private ParameterExpression RowParam;
		/// <summary>
		/// Passed to property lookup and to column-not-found errors.
		/// </summary>
		private readonly string TableName;

		public HtmlParser(string aFilterText, TLinqFieldDefinitions<T> aFields, string aTableName)
		{
            FilterText = aFilterText;
            Position = 0;
            Fields = aFields;
            TableName = aTableName;
		}

		#region Parsing
		/// <summary>
		/// Skips whitespace, then takes either a run of identifier characters or a single other
		/// character. '&lt;=', '&lt;&gt;' and '&gt;=' are merged only when the second character
		/// follows with no space between.
		/// </summary>
		private void NextToken()
		{
			while (!AtEnd() && char.IsWhiteSpace(FilterText[Position])) Position++;

			if (AtEnd())
			{
				CurrentToken = null;
				return; 
			}

			StringBuilder SB = new StringBuilder();
			SB.Append(FilterText[Position]);
			if (IsIdChar(FilterText[Position]))
			{
                Position++;
				while (!AtEnd() && IsIdChar(FilterText[Position])) 
				{
					SB.Append(FilterText[Position]);
                    Position++;
				}

			}
			else Position++;

			//combine here composite tokens in a single one, for example <=
			string TempToken = SB.ToString();
			char NextCh = PeekChar();

			if (TempToken == "<" && (NextCh == '=' || NextCh == '>') ||
				TempToken == ">" && NextCh == '=')
			{
				TempToken += NextCh;
                Position++;
			}

			CurrentToken = TempToken;
		}

		/// <summary>
		/// '.' counts as an identifier character, so '3.5' or 'a.b' is read as a single token.
		/// </summary>
		private static bool IsIdChar(char ch)
		{
			if ((char.IsLetterOrDigit(ch) || ch == '_' || ch == '.')) return true;
			return false;
		}

		private bool AtEnd()
		{
			return Position >= FilterText.Length;
		}

		private void Advance()
		{
			if (!AtEnd()) Position++;
		}


		private char PeekChar()
		{
			if (AtEnd()) return '\0';
			return FilterText[Position];
		}
        #endregion

        /// <summary>
        /// Primes the first token, parses the whole text, and rejects leftover tokens or
        /// characters. The parsed expression must be of type bool, or Expression.Lambda rejects it
        /// when the predicate is built.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> SmokeTest()
        {
            RowParam = Expression.Parameter(typeof(T), "x");
            NextToken();
            TFilterExpression Filter = ParseExpression();

            if (CurrentToken != null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);

			if (!AtEnd()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText,"");
			
			Expression<Func<T, bool>> Local_filter = Expression.Lambda<Func<T, bool>>(Filter.Expr, RowParam);

			return (q) => q.Where(Local_filter);
        }

		private TFilterExpression ParseExpression()
		{
			return ParseLogical();
		}

		/// <summary>
		/// Parses a left operand, then folds each matching operator with the next operand, left to
		/// right. Because the foreach keeps going after a match, a later operator in the same array
		/// can still be consumed in the same pass even when Repeat is false. Example with the
		/// logical table: 'a OR b AND c' matches OR first and then AND on the next pass, giving (a
		/// OR b) AND c.
		/// </summary>
		private TFilterExpression ParseBinary(Func<TFilterExpression> ParseOperand, TFilterOperator[] Operators, bool Repeat)
		{
			TFilterExpression RetVal = ParseOperand();
			if (CurrentToken == null) return RetVal;

			bool result;
			do 
			{
				result = false;
				foreach (TFilterOperator oper in Operators)
					if (string.Equals(CurrentToken, oper.Name, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						var Right = ParseOperand();

						// Expression factories such as Expression.Add need both sides to have the
						// same type, so the operands are converted first.
						if (RetVal.Expr.Type != Right.Expr.Type) HtmlParser<T>.UnifyTypes(ref RetVal, ref Right);

						RetVal = new TFilterExpression(oper.Build(RetVal.Expr, Right.Expr));
						result = true;
					}
			} while (result & Repeat);
			return RetVal;
		}

		/// <summary>
		/// Converts the side with the higher rank to the type of the side with the lower rank; on a
		/// tie Right takes Left's type. Example: int (30) against double (0) converts the int side
		/// to double. A null literal is typed object (-1), so '[Name] = null' converts the string
		/// side to object. The parameters are passed by ref because TFilterExpression is a struct.
		/// </summary>
		private static void UnifyTypes(ref TFilterExpression Left, ref TFilterExpression Right)
		{
			int ltyp = TypeRank(Left.Expr.Type);
			int rtyp = TypeRank(Right.Expr.Type);

			if (ltyp <= rtyp) Right.Expr = Expression.Convert(Right.Expr, Left.Expr.Type);
			else Left.Expr = Expression.Convert(Left.Expr, Right.Expr.Type);
		}

		/// <summary>
		/// Lower numbers win in UnifyTypes. Any type not listed gets -1 and always becomes the
		/// target type.
		/// </summary>
		private static int TypeRank(Type aType)
		{
			if (aType == typeof(double)) return 0;
            if (aType == typeof(string)) return 5;

			if (aType == typeof(Int64)) return 10;
			if (aType == typeof(UInt64)) return 20;

			if (aType == typeof(int)) return 30;
			if (aType == typeof(uint)) return 40;

			if (aType == typeof(Int16)) return 50;
			if (aType == typeof(UInt16)) return 60;

			if (aType == typeof(sbyte)) return 70;
			if (aType == typeof(byte)) return 80;

			if (aType == typeof(DateTime)) return 90;

			return -1; //invalid comparison
		}

		/// <summary>
		/// AND and OR share one precedence level and group left to right.
		/// </summary>
		private TFilterExpression ParseLogical()
		{
			return ParseBinary(ParseNot, LogicalOperators, true);
		}

		/// <summary>
		/// NOT applies to a single comparison, so 'NOT a AND b' means (NOT a) AND b.
		/// </summary>
		private TFilterExpression ParseNot()
		{
			TFilterExpression A;

			if (string.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
                NextToken();
				A = ParseComparison();
				A.Expr = Expression.Not(A.Expr);
			}
			else A = ParseComparison();

			return A;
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
		/// Position already points past the sign, so PeekChar looks at the character right after
		/// it. '-5' is negated here, but with '- 5' the sign token itself goes to ParsePrimary. The
		/// sign binds to a primary only.
		/// </summary>
		private TFilterExpression ParseUnary()
		{
			if (CurrentToken == "+" || CurrentToken == "-")
			{
				bool minus = CurrentToken == "-";
				if (!char.IsWhiteSpace(PeekChar()))
				{
                    NextToken();
					TFilterExpression X = ParsePrimary();
					if (minus) X.Expr = Expression.Negate(X.Expr);
					return X;
				}
			}

			return ParsePrimary();
		}

		/// <summary>
		/// Expects the opening '(' to be consumed already, and consumes the closing ')'.
		/// </summary>
		private TFilterExpression ParseParenthesized()
		{
			TFilterExpression A = ParseExpression();
			if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
            NextToken();
			return A;
		}

        private TFilterExpression ParsePrimary()
		{
			if (CurrentToken == "(")
			{
                NextToken();
				return ParseParenthesized();
			}

			return ParseAtom();
		}

		/// <summary>
		/// Strings and bracketed names are read straight from Position, since their tokens leave
		/// Position just after the opening character. Every other atom first advances one token, so
		/// the following token decides between function call, long date literal, brace literal and
		/// plain value.
		/// </summary>
		private TFilterExpression ParseAtom()
		{
			if (CurrentToken == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);

			string Tok = CurrentToken;
			if (Tok == "'") return new TFilterExpression(Expression.Constant(ReadString('\'')));
			if (Tok == "[") 
			{
				string Id = ReadUntil(']');
				if (!Fields.ContainsColumn(Id)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Id, TableName);
				// Brackets allow column names that contain spaces or operator characters. The name
				// is taken verbatim up to ']'.
				return new TFilterExpression(TFieldExpressions<T>.GetNestedPropExpression<object>(Fields.GetProperties(Id, TableName), RowParam));
			}

            NextToken();

			if (CurrentToken == "(")
			{
				TFilterExpression pars;
				if (TryParseFunction(Tok, out pars)) return pars;
			}

			if (CurrentToken == "'")
			{
				TFilterExpression param;
				if (TryParseDateTime(Tok, false, out param)) return param;
			}

			if (Tok == "{")
			{
				TFilterExpression date;
				if (TryParseDateLiteral(Tok, out date)) return date;
			}

            if (Fields.ContainsColumn(Tok)) return new TFilterExpression(TFieldExpressions<T>.GetNestedPropExpression<object>(Fields.GetProperties(Tok, TableName), RowParam));
            
            int myInt;
			long myLong;
			double myDouble;
			bool myBool;

			// Numbers are tried from narrowest to widest: a value too large for int becomes long,
			// and a value with a decimal point becomes double.
			if (int.TryParse(Tok, NumberStyles.Any, CultureInfo.InvariantCulture, out myInt)) return new TFilterExpression(Expression.Constant(myInt));
			if (long.TryParse(Tok, NumberStyles.Any, CultureInfo.InvariantCulture, out myLong)) return new TFilterExpression(Expression.Constant(myLong));
			if (double.TryParse(Tok, NumberStyles.Any, CultureInfo.InvariantCulture, out myDouble)) return new TFilterExpression(Expression.Constant(myDouble));
			if (bool.TryParse(Tok, out myBool)) return new TFilterExpression(Expression.Constant(myBool));

			if (string.Equals(Tok, "null", StringComparison.OrdinalIgnoreCase)) return new TFilterExpression(Expression.Constant(null, typeof(object)));
			
			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Tok, FilterText);
			return new TFilterExpression();
		}

		/// <summary>
		/// Called with CurrentToken at '('. Each case consumes its own argument list and closing
		/// parenthesis. An unknown name returns false and leaves the tokens where they were.
		/// </summary>
		private bool TryParseFunction(string FunctionName, out TFilterExpression Result)
		{
			switch (FunctionName.ToUpperInvariant())
			{
				case "ISNULL":
					{
                        NextToken();
						TFilterExpression param = ParseParenthesized();
						Result = new TFilterExpression(Expression.Equal(param.Expr, Expression.Constant(null)));
						return true;
					}
				case "YEAR":
					Result = DatePart("Year");
					return true;
				case "MONTH":
					Result = DatePart("Month");
					return true;
				case "DAY":
					Result = DatePart("Day");
					return true;
				// Form is STREQUALS(a, b, IGNORECASE or SAMECASE). Each string argument must be
				// followed by a comma.
				case "STREQUALS":
					{
                        NextToken();
						TFilterExpression str1 = ParseArgument();
						TFilterExpression str2 = ParseArgument();
						StringComparison cmp = StringComparison.OrdinalIgnoreCase;
						switch (CurrentToken.ToUpperInvariant())
						{
							case "IGNORECASE":
								cmp = StringComparison.OrdinalIgnoreCase;
								break;
							case "SAMECASE":
								cmp = StringComparison.Ordinal;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
								break;
						}
                        NextToken();
						if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

						MethodInfo m3 = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
						Expression left = Expression.Equal(str1.Expr, Expression.Constant(null));
						Expression right = Expression.Equal(str2.Expr, Expression.Constant(null));
						Expression mcall = Expression.Call(str1.Expr, m3, str2.Expr, Expression.Constant(cmp));

						// If the first string is null, the result is whether the second is also
						// null. Otherwise string.Equals decides with the chosen comparison. Two
						// nulls give true, and only the first being null gives false.
						Expression ret = Expression.Condition(left, right, mcall);

						Result = new TFilterExpression(ret);
                        NextToken();
						return true;
					}
			}

			Result = new TFilterExpression();
			return false;
		}

		/// <summary>
		/// Reads the YEAR/MONTH/DAY argument and calls the matching DateTime getter on it. A
		/// Nullable argument that holds null yields -1 instead of throwing.
		/// </summary>
		private TFilterExpression DatePart(string PropertyName)
		{
            NextToken();
			TFilterExpression paramRetVal;
			TFilterExpression param = ParseParenthesized();
			MethodInfo M = typeof(DateTime).GetProperty(PropertyName).GetGetMethod();

			if (IsNullable(param.Expr.Type))
				paramRetVal =
					new TFilterExpression(Expression.Condition(Expression.Equal(param.Expr, Expression.Constant(null)),
						Expression.Constant(-1), Expression.Call(Expression.Convert(param.Expr, typeof(DateTime)), M)));
			else
				paramRetVal = new TFilterExpression(Expression.Call(param.Expr, M));

			return paramRetVal;
		}

		/// <summary>
		/// True when WhenAnyMixin.CreateStream accepts the type and its generic definition is
		/// Nullable&lt;&gt;.
		/// </summary>
		private static bool IsNullable(Type aType)
		{
            return WhenAnyMixin.CreateStream(aType) && aType.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}


		/// <summary>
		/// Parses one function argument and requires, then consumes, the comma after it.
		/// </summary>
		private TFilterExpression ParseArgument()
		{
			TFilterExpression retVal = ParseExpression();
			if (CurrentToken != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, FilterText);
            NextToken();
			return retVal;
		}

		/// <summary>
		/// Reads raw characters up to EndChar without tokenizing them. It throws if the text ends
		/// first, otherwise skips EndChar and loads the next token.
		/// </summary>
		private string ReadUntil(char EndChar)
		{
			StringBuilder SB = new StringBuilder();

			while (!AtEnd() && PeekChar() != EndChar) 
			{
				SB.Append(PeekChar());
				Advance();
			}

			if (PeekChar() != EndChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			Advance();
            NextToken();
			return SB.ToString();
		}

		/// <summary>
		/// Handles the brace form, for example {d 'yyyy-MM-dd'}, {t 'HH:mm:ss'} or {ts ...}. An
		/// unknown kind letter is an error here, and the closing '}' is required.
		/// </summary>
		private bool TryParseDateLiteral(string Token, out TFilterExpression Result)
		{
			string Tok = CurrentToken;
            NextToken();
			if (!TryParseDateTime(Tok, true, out Result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Tok, FilterText);

			if (CurrentToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
            NextToken();

			return true;
		}


		/// <summary>
		/// The kind picks the format by index: 0 date, 1 time, 2 timestamp. An unknown kind
		/// restores Position and returns false, so the caller can try other readings. A known kind
		/// with text that does not match its format throws.
		/// </summary>
		private bool TryParseDateTime(string Kind, bool ShortKind, out TFilterExpression Result)
		{
			int startpos = Position;
			string str = ReadString('\'');

			int type = 0;

			type = ShortKind ? ShortDateKind(Kind) : LongDateKind(Kind);
			if (type < 0)
			{
				Result = new TFilterExpression();
                Position = startpos;
				return false;
			}

			string fmt = new string[] {"yyyy-MM-dd", "HH:mm:ss","yyyy-MM-dd HH:mm:ss"}[type];
			DateTime myDateTime;

			// With NoCurrentDateDefault, a TIME literal gets no date part from today's date.
			if (DateTime.TryParseExact(str, fmt, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, 
				out myDateTime))
			{
                Result = new TFilterExpression(Expression.Constant(myDateTime));
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, str, FilterText, fmt);
			Result = new TFilterExpression();
			return false;
		}

		private static int LongDateKind(string Kind)
		{
			switch (Kind.ToUpperInvariant())
			{
				case "DATE": return 0;
				case "TIME": return 1;
				case "TIMESTAMP": return 2;
			}

			return -1;
		}

		private static int ShortDateKind(string Kind)
		{
			switch (Kind.ToUpperInvariant())
			{
				case "D": return 0;
				case "T": return 1;
				case "TS": return 2;
			}

			return -1;
		}

		private string ReadString(char Quote)
		{
			StringBuilder SB = new StringBuilder();
			if (!ReadQuoted(SB, Quote)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString,FilterText);
            NextToken();
			return SB.ToString();
		}

		/// <summary>
		/// Reads up to the closing quote, with a doubled quote standing for one quote character. In
		/// 'It''s', the second quote is followed by another, so one quote is appended and reading
		/// goes on, giving It's. Returns false if the text ends before a closing quote.
		/// </summary>
		private bool ReadQuoted(StringBuilder SB, char Quote)
		{
			while (!AtEnd())
			{
				if (PeekChar() == Quote)
				{
					Advance();
					if (PeekChar() != Quote) return true;
				}
				SB.Append(PeekChar());
				Advance();
			}

			return false;
		}

        /// <summary>
        /// Operator names are matched case-insensitively against whole tokens, so 'and' also works.
        /// </summary>
        static readonly TFilterOperator[] LogicalOperators = new TFilterOperator[] { new TFilterOperator("AND", Expression.AndAlso), new TFilterOperator("OR", Expression.OrElse) };
        /// <summary>
        /// Within a pass these are tried in array order; '=' maps to Expression.Equal and
        /// '&lt;&gt;' to NotEqual.
        /// </summary>
        static readonly TFilterOperator[] ComparisonOperators = new TFilterOperator[] { new TFilterOperator("<", Expression.LessThan), new TFilterOperator("<=", Expression.LessThanOrEqual), new TFilterOperator(">", Expression.GreaterThan), new TFilterOperator(">=", Expression.GreaterThanOrEqual), new TFilterOperator("<>", Expression.NotEqual), new TFilterOperator("=", Expression.Equal) };
        static readonly TFilterOperator[] AdditiveOperators = new TFilterOperator[] { new TFilterOperator("+", Expression.Add), new TFilterOperator("-", Expression.Subtract) };
        static readonly TFilterOperator[] MultiplicativeOperators = new TFilterOperator[] { new TFilterOperator("*", Expression.Multiply), new TFilterOperator("/", Expression.Divide) };
    }

	/// <summary>
	/// Value wrapper around an expression node. Copies do not share changes to Expr.
	/// </summary>
	internal struct TFilterExpression
	{
		internal Expression Expr;
		internal TFilterExpression(Expression aExpr)
		{
            Expr = aExpr;
		}
	}

	/// <summary>
	/// Pairs an operator token with the Expression factory that builds its node from the left and
	/// right operands.
	/// </summary>
	internal struct TFilterOperator
	{
		internal string Name;
		internal Func<Expression, Expression, Expression> Build;
		internal TFilterOperator(string aName, Func<Expression, Expression, Expression> aBuild)
		{
            Name = aName;
            Build = aBuild;
		}
	}
}
