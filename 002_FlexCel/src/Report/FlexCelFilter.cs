/*
 * Compiles a textual filter such as "[Price] > 10 and not IsNull([Name])" into a LINQ expression
 * tree over T, and returns a function that applies it with Where to an IQueryable. RunningSearch
 * keeps the filter text, a cursor Position and the current token, which NextToken advances. A
 * recursive-descent parser runs from the lowest to the highest precedence: logical, not,
 * comparison, additive, multiplicative, unary, parenthesis and operand. Each parse method starts
 * on its first token and returns with CurrentToken on the first token it did not use. TestNull
 * must be the entry point, because it creates the lambda parameter that every column reference
 * shares.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Linq.Expressions;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Internal Classes

	/// <summary>
	/// Wraps one parsed subexpression; being a struct, changes to a copy's EXTERN do not reach the
	/// caller unless it is passed by ref, as MatchTypes does.
	/// </summary>
	internal struct IsEvent
	{
		internal Expression EXTERN;
		internal IsEvent(Expression aExpression)
		{
			EXTERN = aExpression;
		}
	}

	internal class RunningSearch<T>
	{
		private readonly string FilterText;
		/// <summary>
		/// Index of the next unread character in FilterText; CurrentToken has already been consumed
		/// from before it.
		/// </summary>
		private int Position;
		/// <summary>
		/// The token under the parser; null means the text is exhausted.
		/// </summary>
		private string CurrentToken;

		private readonly TLinqFieldDefinitions<T> Fields;
		/// <summary>
		/// Lambda parameter created in TestNull and reused by every column expression, so all of
		/// them bind to the same row.
		/// </summary>
		private ParameterExpression Param;

		private readonly string TableName;

		public RunningSearch(string aFilterText, TLinqFieldDefinitions<T> aFields, string aTableName)
		{
			FilterText = aFilterText;
			Position = 0;
			Fields = aFields;
			TableName = aTableName;
		}

		/// <summary>
		/// Skips whitespace, then reads one token: a run of letters, digits, '_' and '.' (so "1.5"
		/// and "a.b" are single tokens), or any other single character, joining "&lt;=", "&lt;&gt;"
		/// and "&gt;=" into one token.
		/// </summary>
		private void NextToken()
		{
			while (!AtEnd() && Char.IsWhiteSpace(FilterText[Position]))
				Position++;

			if (AtEnd())
			{
				CurrentToken = null;
				return;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(FilterText[Position]);

			//identifiers and numbers are read whole, any other char is a token by itself.
			if (IsIdChar(FilterText[Position]))
			{
				Position++;
				while (!AtEnd() && IsIdChar(FilterText[Position]))
				{
					sb.Append(FilterText[Position]);
					Position++;
				}
			}
			else
				Position++;

			string next = sb.ToString();
			
			char ch = PeekChar();

			//operators '<=','<>','>='
			if ((next == "<" && (ch == '=' || ch == '>')) ||
				(next == ">" && ch == '='))
			{
				next += ch;
				Position++;
			}

			CurrentToken = next;
		}

		private bool IsIdChar(char c)
		{
			if (Char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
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

		/// <summary>
		/// Parses the whole text, then requires that no token and no character remains, so "a = 1
		/// )" fails on the stray ")". The expression tree is not compiled, so the IQueryable
		/// provider receives it as is.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> TestNull()
		{
			Param = Expression.Parameter(typeof(T), "x");

			NextToken();
			IsEvent filter = ParseExpression();
			if (CurrentToken != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
			if (!AtEnd()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText, ""); //unfinished expression.

			Expression<Func<T, bool>> flt = Expression.Lambda<Func<T, bool>>(filter.EXTERN, Param);
			return delegate(IQueryable<T> query) { return query.Where(flt); };
		}

		#region Grammar
		/* Grammar
		 * E: nE'
         * E': and nE' | or nE' | ;
         * n: not c | c
         * c: mc'
         * c': < m | <= m | > m | >= m | <> m | = m | ;
         * m: om'
         * m': + om' | - om' | ;
         * o: po'
         * o': * po' | / po' | ;
         * p: +q | -q | q
         * q: (E) | 's' | [s] | {A} | date's' | time's' | timestamp's' | name | numbers | true | false | null
		 * 
		 * Functions
		 * q: Year(E)
		 * q: Month(E)
		 * q: Day(E)
         * q: IsNull(E)
         * q: StrEquals(E1, E2, IgnoreCase | SameCase)
		 * 
		 * Date Processing Function
		 * A: d's'
		 * A: t's'
		 * A: ts's'
		 **/


		private IsEvent ParseExpression()
		{
			return ParseLogical();
		}

		/// <summary>
		/// AND and OR share one precedence level and are left-associative, so "a or b and c" builds
		/// (a or b) and c.
		/// </summary>
		private static readonly MemberKind[] LogicalOps = new[] { new MemberKind("AND", Expression.AndAlso), new MemberKind("OR", Expression.OrElse) };
		/// <summary>
		/// Parses an operand and then, while the current token matches one of the operators
		/// case-insensitively, folds the next operand into a binary node. With repeat false the do
		/// loop makes a single pass. When the two sides differ in type, MatchTypes converts one of
		/// them first, because Expression factories reject mismatched operand types.
		/// </summary>
		private IsEvent ParseBinary(Func<IsEvent> parseOperand, MemberKind[] operators, bool repeat)
		{
			IsEvent result = parseOperand();

			if (CurrentToken == null) return result;

			do
			{
				bool found = false;

                foreach (MemberKind fe in operators)
                {
                    if (String.Equals(CurrentToken, fe.HseparatorMap, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        IsEvent j = parseOperand();
                        if (result.EXTERN.Type != j.EXTERN.Type) MatchTypes(ref result, ref j);
                        result = new IsEvent(fe.JobGroup(result.EXTERN, j.EXTERN));
                        found = true;
                    }
                }

                if (!found) break;
			} while (repeat);

			return result;
		}

		/// <summary>
		/// Converts the side with the higher rank to the type of the lower-ranked side. For Int32
		/// (rank 30) against double (rank 0), the Int32 side becomes double. For Int32 against
		/// Int64 (rank 10), it becomes Int64. An unlisted type ranks -1, so the other side is
		/// converted to it.
		/// </summary>
		private void MatchTypes(ref IsEvent left, ref IsEvent right)
		{
			int size = TypeRank(left.EXTERN.Type);
			int sizeOther = TypeRank(right.EXTERN.Type);

			if (size <= sizeOther)
				right.EXTERN = Expression.Convert(right.EXTERN, left.EXTERN.Type);
			else
				left.EXTERN = Expression.Convert(left.EXTERN, right.EXTERN.Type);
		}

		/// <summary>
		/// Lower numbers are the types that other operands are converted to; double is the widest
		/// target, DateTime the narrowest, and any other type gives -1.
		/// </summary>
		private int TypeRank(Type t)
		{
			return t == typeof(double) ? 0 : 
						t == typeof(String) ? 5 :
							t == typeof(Int64) ? 10 :
								t == typeof(UInt64) ? 20 :
									t == typeof(Int32) ? 30 :
										t == typeof(UInt32) ? 40 :
											t == typeof(Int16) ? 50 :
												t == typeof(UInt16) ? 60 :
													t == typeof(SByte) ? 70 :
														t == typeof(Byte) ? 80 :
															t == typeof(DateTime) ? 90 : -1;
		}


		private IsEvent ParseLogical()
		{
			return ParseBinary(ParseNot, LogicalOps, true);
		}

		private static readonly MemberKind[] ComparisonOps = new[] { new MemberKind("<", Expression.LessThan), new MemberKind("<=", Expression.LessThanOrEqual), 
																						new MemberKind(">", Expression.GreaterThan), new MemberKind(">=", Expression.GreaterThanOrEqual),
																						new MemberKind("<>", Expression.NotEqual), new MemberKind("=", Expression.Equal) };
		/// <summary>
		/// NOT binds tighter than AND/OR but looser than comparisons, so "not a = 1" negates the
		/// whole comparison a = 1.
		/// </summary>
		private IsEvent ParseNot()
		{
			if (String.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				IsEvent Request = ParseComparison();
				Request.EXTERN = Expression.Not(Request.EXTERN);
				return Request;
			}
			else
				return ParseComparison();
		}

		private IsEvent ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOps, false);
		}

		private static readonly MemberKind[] AdditiveOps = new[] { new MemberKind("+", Expression.Add), new MemberKind("-", Expression.Subtract) };
		private IsEvent ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOps, true);
		}

		private static readonly MemberKind[] MultiplicativeOps = new[] { new MemberKind("*", Expression.Multiply), new MemberKind("/", Expression.Divide) };
		private IsEvent ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOps, true);
		}

		/// <summary>
		/// A sign counts as unary only when it is followed by a non-space character: "-5" is
		/// negated, while "- 5" at the start of an operand falls through to ParseParen with "-" as
		/// the token.
		/// </summary>
		private IsEvent ParseUnary()
		{
			if ((CurrentToken == "+" || CurrentToken == "-") && !Char.IsWhiteSpace(PeekChar()))
			{
				bool Minus = CurrentToken == "-";
				NextToken();
				IsEvent result = ParseParen();
				if (Minus)
					result.EXTERN = Expression.Negate(result.EXTERN);

				return result;
			}
            return ParseParen();
		}

		/// <summary>
		/// Used after an opening "(" has been consumed; it parses a full expression and consumes
		/// the ")" that must follow.
		/// </summary>
		private IsEvent ParseClosingParen()
		{
			IsEvent expr = ParseExpression();
			if (CurrentToken != ")")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			NextToken();
			return expr;
		}

		//q: (E)
		private IsEvent ParseParen()
		{
			if (CurrentToken == "(")
			{
				NextToken();
				return ParseClosingParen();
			}
			return ParseOperand();
		}

		//q: 's'
		//q: [s]
		//q: functions
		//q: date's'
        //q: {A} 
		//q: name
		//q: numbers
		//q: true | false
		//q: null
		
		private IsEvent ParseOperand()
		{
			if (CurrentToken == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);
            switch (CurrentToken)
            {
                case "'":
                    return new IsEvent(Expression.Constant(ReadString('\'')));
                case "[":
                    string FieldName = ReadBracketed(']');
                    if (!Fields.ContainsColumn(FieldName)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, FieldName, TableName);
                    return new IsEvent(TFieldExpressions<T>.GetNestedPropExpression<object>(Fields.GetProperties(FieldName, TableName), Param));
            }
			string operand = CurrentToken;
			IsEvent result;
			
			NextToken();
			if (CurrentToken == "(") //functions.
			{
				if (ParseFunction(operand, out result)) return result;
			}

			if (CurrentToken == "'") //this is a date value here
			{
				if (ParseDate(operand, false, out result)) return result;
			}

			if (operand == "{") // date escape
			{
				if (ParseDateEscape(operand, out result)) return result;
			}

			if (Fields.ContainsColumn(operand)) 	return new IsEvent(TFieldExpressions<T>.GetNestedPropExpression<object>(Fields.GetProperties(operand, TableName), Param));

			int int32;
			if (Int32.TryParse(operand, NumberStyles.Any, CultureInfo.InvariantCulture, out int32)) return new IsEvent(Expression.Constant(int32));

			long int64;
			if (Int64.TryParse(operand, NumberStyles.Any, CultureInfo.InvariantCulture, out int64)) return new IsEvent(Expression.Constant(int64));

			double dbl;
			if (Double.TryParse(operand, NumberStyles.Any, CultureInfo.InvariantCulture, out dbl)) return new IsEvent(Expression.Constant(dbl));

			bool bool_val;
			if (Boolean.TryParse(operand, out bool_val)) return new IsEvent(Expression.Constant(bool_val));

			if (String.Equals(operand, "null", StringComparison.OrdinalIgnoreCase))
				return new IsEvent(Expression.Constant(null));

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, operand, FilterText);

			return new IsEvent();
		}

		/// <summary>
		/// Entered with CurrentToken on "(". It returns false for an unknown name, so that name is
		/// then tried as a date prefix, a column or a literal.
		/// </summary>
		private bool ParseFunction(string functionName, out IsEvent result)
		{
            switch (functionName.ToUpperInvariant())
			{
				case "ISNULL":
				{
					NextToken();
					IsEvent o = ParseClosingParen();
					// IsNull yields a comparison of the argument with a null constant.
					result = new IsEvent(Expression.Equal(o.EXTERN, Expression.Constant(null)));
					return true;
				}
				case "YEAR":
                    result = ParseDatePart("Year");
					return true;
				case "MONTH":
                    result = ParseDatePart("Month");
					return true;
				case "DAY":
                    result = ParseDatePart("Day");
					return true;
				// StrEquals(a, b, IgnoreCase) needs a comma after each of the two arguments and
				// then a mode keyword. IgnoreCase maps to CurrentCultureIgnoreCase and SameCase to
				// CurrentCulture. Any other keyword throws.
				case "STREQUALS":
				{
					NextToken();
					IsEvent op1 = ParseFunctionArgument();
					IsEvent op2 = ParseFunctionArgument();
					StringComparison sc = StringComparison.OrdinalIgnoreCase;
					switch (CurrentToken.ToUpperInvariant())
					{
						case "IGNORECASE":
							sc = StringComparison.CurrentCultureIgnoreCase;
							break;
						case "SAMECASE":
							sc = StringComparison.CurrentCulture;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
							break;
					}
					NextToken();
					if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

					MethodInfo miEquals = typeof(String).GetMethod("Equals", new[] { typeof(string), typeof(StringComparison) });

					Expression nullOp1 = Expression.Equal(op1.EXTERN, Expression.Constant(null));
					Expression nullOp2 = Expression.Equal(op2.EXTERN, Expression.Constant(null));
					Expression equalsOp =
						Expression.Call(op1.EXTERN,
						   miEquals,
						   op2.EXTERN,
						   Expression.Constant(sc));

					// When the first operand is null, the result is whether the second is also
					// null. Otherwise it is string.Equals with the chosen comparison, so the
					// instance call is never made on null.
					Expression condition = Expression.Condition(nullOp1, nullOp2, equalsOp);
					
					result = new IsEvent(condition);

					NextToken();
					return true;
				}
			}

			result = new IsEvent();
			return false;
		}

		/// <summary>
		/// Reads "(E)" and calls the DateTime property getter on the result. For a
		/// Nullable&lt;DateTime&gt; argument a null value yields -1 instead, so Year([D]) on an
		/// empty date gives -1.
		/// </summary>
		private IsEvent ParseDatePart(string propertyName)
		{
			NextToken();
			IsEvent Out;

			IsEvent o = ParseClosingParen();
			MethodInfo mi = typeof(DateTime).GetProperty(propertyName).GetGetMethod();

			Type t = o.EXTERN.Type;
			if (IsNullableType(t))
				Out = new IsEvent(
					Expression.Condition(Expression.Equal(o.EXTERN, Expression.Constant(null)),
					Expression.Constant(-1),
					Expression.Call(Expression.Convert(o.EXTERN, typeof(DateTime)), mi)));
			else
				Out = new IsEvent(Expression.Call(o.EXTERN, mi));

			return Out;
		}

		private bool IsNullableType(Type t)
		{
			return StoreStrings.DrawBackground(t) && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Each StrEquals argument, including the second, must be followed by a comma, which is
		/// consumed here.
		/// </summary>
		private IsEvent ParseFunctionArgument()
		{
			IsEvent operand = ParseExpression();
			if (CurrentToken != ",")
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, FilterText);
			}
			NextToken();
			return operand;
		}

		/// <summary>
		/// Entered with Position just past "[". Characters are copied verbatim up to the closing
		/// bracket, so column names may contain spaces or operators, for example "[Unit Price]".
		/// </summary>
		private string ReadBracketed(char closeChar)
		{
			StringBuilder FieldName = new StringBuilder();
			while (!AtEnd() && PeekChar() != closeChar)
			{
				FieldName.Append(PeekChar());
				Advance();
			}
			if (PeekChar() != closeChar)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			Advance();
			NextToken();

			return FieldName.ToString();
		}


		/// <summary>
		/// Entered with "{" consumed and CurrentToken on the kind id ("d", "t" or "ts"). The quoted
		/// value must follow, then a closing "}".
		/// </summary>
		private bool ParseDateEscape(string openToken, out IsEvent result)
		{
			string idToken = CurrentToken;
			NextToken();
			if (!ParseDate(idToken, true, out result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, idToken, FilterText);
			if (CurrentToken != "}")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			NextToken();
			return true;
		}

		/// <summary>
		/// Entered with CurrentToken on the opening quote of a value such as date'2020-01-31'. The
		/// quoted text is read first. On an unknown prefix the method returns false and puts
		/// Position back, so the caller can try the prefix as something else.
		/// </summary>
		private bool ParseDate(string prefix, bool isEscape, out IsEvent result)
		{
			int bp = Position;
			string FieldName = ReadString('\'');

			int type = isEscape ? GetEscapeDateKind(prefix) : GetDateKind(prefix);
			if (type < 0)
			{
				result = new IsEvent();
				Position = bp;
				return false;
			}

			// Indexed by the kind from GetDateKind or GetEscapeDateKind: 0 is a date, 1 is a time,
			// and 2 is a timestamp. With NoCurrentDateDefault, a time-only value gets the date
			// 0001-01-01 instead of today's date.
			string[] DateFormat = { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			DateTime DateImage;
			if (DateTime.TryParseExact(FieldName, DateFormat[type], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out DateImage))
			{
				result = new IsEvent(Expression.Constant(DateImage));
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, FieldName, FilterText, DateFormat[type]);
			
			result = new IsEvent(); //never reached.
			return false;
		}

		private int GetDateKind(string prefix)
		{
			switch (prefix.ToUpperInvariant()) 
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

		private int GetEscapeDateKind(string prefix)
		{
			switch (prefix.ToUpperInvariant())
			{
				case "D":
					return 0;
				case "T":
					return 1;
				case "TS":
					return 2;
			}
			return -1; //no date here.
		}

		/// <summary>
		/// Entered with Position just past the opening quote. It reads up to the closing quote and
		/// then loads the next token.
		/// </summary>
		private string ReadString(char quote)
		{
			StringBuilder FieldNameBfr = new StringBuilder();

			bool closed = ReadUntilQuote(FieldNameBfr, quote);
			if (!closed) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FilterText);

			NextToken();
			return FieldNameBfr.ToString();
		}

		/// <summary>
		/// Returns true once an unpaired quote is consumed. A doubled quote adds one quote
		/// character, so 'it''s' reads as it's. Returns false if the text ends first.
		/// </summary>
		private bool ReadUntilQuote(StringBuilder sb, char quote)
		{
			while (!AtEnd())
			{
				if (PeekChar() == quote)
				{
					Advance();
					if (PeekChar() != quote) return true; //Escape handling: two quotes stand for one.
				}

				sb.Append(PeekChar());
				Advance();
			}
			return false;
		}
		#endregion Grammar

    }
	#endregion
}
