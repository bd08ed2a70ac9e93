/*
 * Parses a SQL-like filter text into a LINQ expression tree over T and returns a function that
 * applies it as a Where clause to an IQueryable<T>. It is a recursive-descent parser:
 * MatchLastAndBr reads the first token and descends through OR/AND, NOT, comparison, additive,
 * multiplicative, unary, primary and terminal levels, each returning an AReference that wraps the
 * expression built so far. All levels share Position and CurrentToken; NextToken leaves Position
 * just after the current token, which lets ReadString and ReadUntil read raw characters right
 * after an opening quote or bracket. Column names are resolved through FieldDefinitions against
 * the lambda parameter Param.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class BitSet<T>
	{
		#region Parse Structs
		/// <summary>
		/// AND and OR sit in one table, so they share a precedence and chain left to right: "a OR b
		/// AND c" becomes (a OR b) AND c.
		/// </summary>
		private readonly static TFChunkManager[] LogicalOperators = new TFChunkManager[]{
			new TFChunkManager("AND", Expression.AndAlso),
			new TFChunkManager("OR", Expression.OrElse)
		};

		#region Operator List
		/// <summary>
		/// Matched by exact, case-insensitive token equality; two-character forms such as "&lt;="
		/// and "&lt;&gt;" arrive already joined by NextToken.
		/// </summary>
		private readonly static TFChunkManager[] ComparisonOperators = new TFChunkManager[]{
				new TFChunkManager("<", Expression.LessThan),
				new TFChunkManager("<=", Expression.LessThanOrEqual),
				new TFChunkManager(">", Expression.GreaterThan),
				new TFChunkManager(">=", Expression.GreaterThanOrEqual),
				new TFChunkManager("<>", Expression.NotEqual),
				new TFChunkManager("=", Expression.Equal)
				};

		private readonly static TFChunkManager[] AdditiveOperators = new TFChunkManager[]{
			new TFChunkManager("+", Expression.Add),
			new TFChunkManager("-", Expression.Subtract)
			};

		private readonly static TFChunkManager[] MultiplicativeOperators = new TFChunkManager[]{
			new TFChunkManager("*", Expression.Multiply),
			new TFChunkManager("/", Expression.Divide)
			};
		#endregion

		#endregion

	    #region Privates
		private readonly string FilterText;
		private int Position; //This is the next character to be read.
		/// <summary>
		/// Current lookahead token; null once the text is exhausted.
		/// </summary>
		private string CurrentToken;
		private readonly TLinqFieldDefinitions<T> FieldDefinitions;
		/// <summary>
		/// Lambda parameter shared by every column access; set by MatchLastAndBr before any parsing
		/// starts.
		/// </summary>
		private ParameterExpression Param;
		private readonly string TableName;

		/// <summary>
		/// BinaryNull is the filter text, SelectionPath resolves column names, and UnderlyingName
		/// is passed to column lookups and error messages.
		/// </summary>
		public BitSet(string BinaryNull, TLinqFieldDefinitions<T> SelectionPath, string UnderlyingName)
		{
			FilterText = BinaryNull;
			Position = 0;
			FieldDefinitions = SelectionPath;
			TableName = UnderlyingName;
		}
        
	    /// <summary>
	    /// Skips whitespace, then reads either a run of identifier characters or a single other
	    /// character. It then joins "&lt;" or "&gt;" with a following '=' or '&gt;', so
	    /// "a&lt;&gt;b" yields the tokens a, &lt;&gt;, b. CurrentToken becomes null at the end of
	    /// the text.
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

			StringBuilder AString = new StringBuilder();
			AString.Append(FilterText[Position]);
			if (IsIdentifierChar(FilterText[Position]))
			{
				Position++;
				while (!AtEnd() && IsIdentifierChar(FilterText[Position]))
				{
					AString.Append(FilterText[Position]);
					Position++;
				}
			}
			else
			{
				Position++;
			}

			string s = AString.ToString();
			char c = PeekChar();
			if ((s == "<" && (c == '=' || c == '>')) || (s == ">" && c == '='))
			{
				s += c;
				Position++;
			}

			CurrentToken = s;
		}

		private bool IsIdentifierChar(char c)
		{
			// '.' counts as an identifier character, so "1.5" and "a.b" each arrive as one token.
			if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
				return true;

			return false;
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
			// Returns '\0' past the end, so callers can compare the result without checking
			// bounds.
			if (AtEnd())
				return '\0';
			return FilterText[Position];
		}

		#endregion

		/// <summary>
		/// Position is not reset, so a second call on the same instance starts at the end of the
		/// text. The first NextToken loads the lookahead. After parsing, a leftover token or unread
		/// text raises an error. The parsed expression must be bool for
		/// Expression.Lambda&lt;Func&lt;T,bool&gt;&gt; to accept it. The returned function reuses
		/// this one filter tree for every queryable it is given.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> MatchLastAndBr()
		{
			Param = Expression.Parameter(typeof(T), "x");
			NextToken();
			AReference ParsedFilter = ParseExpression();
			if (CurrentToken != null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
			if (!AtEnd())
				FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText, "");

			Expression<Func<T, bool>> AFilter = Expression.Lambda<Func<T, bool>>(ParsedFilter.CallFilters, Param);
			return Data => Data.Where(AFilter);
		}

		#region Filter Functions
		private AReference ParseExpression()
		{
			return ParseOr();
		}

		/// <summary>
		/// Parses one operand. While the current token matches an operator of this level, it
		/// consumes the operator, parses the right operand and folds both into a new left
		/// expression, which makes the operators left-associative. With Repeat false the operator
		/// list is scanned only once, as comparisons use. Operands of differing types go through
		/// UnifyTypes first.
		/// </summary>
		private AReference ParseBinary(Func<AReference> ParseOperand, TFChunkManager[] Operators, bool Repeat)
		{
			AReference ALeft = ParseOperand();
			if (CurrentToken == null)
				return ALeft;

			bool Found;
			do
			{
				Found = false;
				foreach (TFChunkManager C in Operators)
				{
					if (string.Equals(CurrentToken, C.OperatorAsString, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						AReference ARight = ParseOperand();
						if (ALeft.CallFilters.Type != ARight.CallFilters.Type)
							UnifyTypes(ref ALeft, ref ARight);

						ALeft = new AReference(C.MakeExpression(ALeft.CallFilters, ARight.CallFilters));
						Found = true;
					}
				}
			} while (Found && Repeat);

			return ALeft;
		}

		/// <summary>
		/// Converts the operand whose type ranks higher in TypePriority to the other operand's
		/// type; on a tie the right side is converted. Example: int (30) on the left and double (0)
		/// on the right gives 30 &gt; 0, so the left becomes double.
		/// </summary>
		private void UnifyTypes(ref AReference Left, ref AReference Right)
		{
			int a = TypePriority(Left.CallFilters.Type);
			int b = TypePriority(Right.CallFilters.Type);
			if (a <= b)
				Right.CallFilters = Expression.Convert(Right.CallFilters, Left.CallFilters.Type);
			else
				Left.CallFilters = Expression.Convert(Left.CallFilters, Right.CallFilters.Type);

		}

		/// <summary>
		/// Lower numbers are preferred conversion targets; any unlisted type gets -1 and so wins
		/// over every listed type.
		/// </summary>
		private int TypePriority(Type aType)
		{
			if (aType == typeof(double))
				return 0;

			if (aType == typeof(string))
				return 5;

			if (aType == typeof(long))
				return 10;

			if (aType == typeof(ulong))
				return 20;

			if (aType == typeof(int))
				return 30;

			if (aType == typeof(uint))
				return 40;

			if (aType == typeof(short))
				return 50;

			if (aType == typeof(ushort))
				return 60;

			if (aType == typeof(sbyte))
				return 70;

			if (aType == typeof(byte))
				return 80;

			if (aType == typeof(DateTime))
				return 90;

			return -1;
		}

		private AReference ParseOr()
		{
			return ParseBinary(ParseNot, LogicalOperators, true);
		}

		/// <summary>
		/// NOT binds to a single comparison only: "NOT a = 1 AND b = 2" negates just a = 1.
		/// </summary>
		private AReference ParseNot()
		{
			AReference A;
			if (string.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				A = ParseComparison();
				A.CallFilters = Expression.Not(A.CallFilters);
			}
			else
			{
				A = ParseComparison();
			}

			return A;
		}

		private AReference ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOperators, false);
		}

		private AReference ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOperators, true);
		}

		private AReference ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOperators, true);
		}

		/// <summary>
		/// A sign is unary only when the next raw character is not whitespace. So "-5" negates 5,
		/// while "- 5" goes on to ParsePrimary with "-" still as its token.
		/// </summary>
		private AReference ParseUnary()
		{

			if (CurrentToken == "+" || CurrentToken == "-")
			{
				bool Negative = CurrentToken == "-";
				if (!char.IsWhiteSpace(PeekChar()))
				{
					NextToken();
					AReference A = ParsePrimary();
					if (Negative)
					{
						A.CallFilters = Expression.Negate(A.CallFilters);
					}
					return A;
				}
			}

			return ParsePrimary();
		}

		/// <summary>
		/// Called with the opening parenthesis already consumed; parses the inner expression and
		/// consumes the closing one.
		/// </summary>
		private AReference ParseParenthesized()
		{
			AReference A = ParseExpression();
			if (CurrentToken != ")")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			NextToken();
			return A;
		}

		private AReference ParsePrimary()
		{
			if (CurrentToken == "(")
			{
				NextToken();
				return ParseParenthesized();
			}

			return ParseTerminal();
		}

		/// <summary>
		/// Quotes and brackets are read raw from Position. Any other token is consumed first, so
		/// that the token after it can select a function ("("), an SQL date ("'") or an escaped
		/// date. Remaining tokens are tried as a column name, then as int, long, double, bool and
		/// null. So "5" becomes an int and "3000000000" a long.
		/// </summary>
		private AReference ParseTerminal()
		{
			if (CurrentToken == null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);

			// Terminals.
			string UpToken = CurrentToken;

			switch (UpToken)
			{
				case "'":
					string value = ReadString('\'');
					var Expr = Expression.Constant(value);
					return new AReference(Expr);

				case "[":
					// Bracketed names may hold spaces and other characters: "[Unit Price]" gives
					// "Unit Price".
					string ColumName = ReadUntil(']');
					if (!FieldDefinitions.ContainsColumn(ColumName))
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumName, TableName);

					return new AReference(TFieldExpressions<T>.GetNestedPropExpression<object>(FieldDefinitions.GetProperties(ColumName, TableName), Param));
			}

			NextToken();
			AReference A;
			if (CurrentToken == "(" && TryParseFunction(UpToken, out A))
				return A;

			// A keyword followed by a quote, such as DATE 'yyyy-MM-dd'.
			if (CurrentToken == "'" && TryParseDate(UpToken, false, out A))
				return A;

			// By now NextToken has consumed "{", so CurrentToken holds the d, t or ts keyword.
			if (UpToken == "{" && TryParseEscapedDate(UpToken, out A))
				return A;

			if (FieldDefinitions.ContainsColumn(UpToken))
			{
				return new AReference(TFieldExpressions<T>.GetNestedPropExpression<object>(FieldDefinitions.GetProperties(UpToken, TableName), Param));
			}

			int i;
			if (int.TryParse(UpToken, NumberStyles.Any, CultureInfo.InvariantCulture, out i))
			{
				var Expr = Expression.Constant(i);
				return new AReference(Expr);
			}

			long l;
			if (long.TryParse(UpToken, NumberStyles.Any, CultureInfo.InvariantCulture, out l))
			{
				var Expr = Expression.Constant(l);
				return new AReference(Expr);
			}

			double d;
			if (double.TryParse(UpToken, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
			{
				var Expr = Expression.Constant(d);
				return new AReference(Expr);
			}

			bool b;
			if (bool.TryParse(UpToken, out b))
			{
				ConstantExpression Expr = Expression.Constant(b);
				return new AReference(Expr);
			}

			if (string.Equals(UpToken, "null", StringComparison.OrdinalIgnoreCase))
			{
				ConstantExpression Expr = Expression.Constant(null);
				return new AReference(Expr);
			}

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, UpToken, FilterText);
			return new AReference();
		}

		/// <summary>
		/// Called with "(" as the current token. Unknown names return false with the tokens unread,
		/// so ParseTerminal continues with its other cases.
		/// </summary>
		private bool TryParseFunction(string FunctionName, out AReference Result)
		{
			switch (FunctionName.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					AReference Pre = ParseParenthesized();
					// ISNULL(x) becomes x == null.
					Result = new AReference(Expression.Equal(Pre.CallFilters, Expression.Constant(null)));
					return true;
				case "YEAR":
					Result = ParseDatePart("Year");
					return true;
				case "MONTH":
					Result = ParseDatePart("Month");
					return true;
				case "DAY":
					Result = ParseDatePart("Day");
					return true;
				// STREQUALS(a, b, IGNORECASE|SAMECASE) compares with current-culture rules. Any
				// other mode keyword raises an error, so the ordinal default is never used.
				case "STREQUALS":
					{
						NextToken();
						AReference Left = ParseArgument();
						AReference Right = ParseArgument();
						StringComparison comparison = StringComparison.OrdinalIgnoreCase;
						switch (CurrentToken.ToUpperInvariant())
						{
							case "IGNORECASE":
								comparison = StringComparison.CurrentCultureIgnoreCase;
								break;
							case "SAMECASE":
								comparison = StringComparison.CurrentCulture;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
								break;
						}
						NextToken();

						if (CurrentToken != ")")
							FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

						MethodInfo EQuals = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
						var LeftIsNull = Expression.Equal(Left.CallFilters, Expression.Constant(null));
						var RightIsNull = Expression.Equal(Right.CallFilters, Expression.Constant(null));
						var EqualsCall = Expression.Call(Left.CallFilters, EQuals, Right.CallFilters, Expression.Constant(comparison));

						// If the left value is null, the result is whether the right value is null
						// too, which keeps Equals from being called on a null instance.
						var ReturnValue = Expression.Condition(LeftIsNull, RightIsNull, EqualsCall);
						Result = new AReference(ReturnValue);
						// Consumes the closing parenthesis checked above.
						NextToken();
						return true;
					}
				default:
					{
						Result = new AReference();
						return false;
					}
			}
		}

		/// <summary>
		/// Reads a parenthesized argument and calls the named DateTime property getter on it. For a
		/// nullable argument, null yields -1 and any other value is converted to DateTime first; a
		/// non-nullable argument is used as it is.
		/// </summary>
		private AReference ParseDatePart(string PropName)
		{
			NextToken();
			AReference A;
			AReference B = ParseParenthesized();
			MethodInfo C = typeof(DateTime).GetProperty(PropName).GetGetMethod();
			Type D = B.CallFilters.Type;
			if (IsNullable(D))
			{
				A = new AReference(Expression.Condition(Expression.Equal(B.CallFilters, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(B.CallFilters, typeof(DateTime)), C)));
			}
			else
			{
				A = new AReference(Expression.Call(B.CallFilters, C));
			}

			return A;
		}

		private bool IsNullable(Type aType)
		{
			return StringCrypto.AddHeaders(aType) && aType.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Each argument must be followed by a comma, including the second STREQUALS argument
		/// before its mode keyword.
		/// </summary>
		private AReference ParseArgument()
		{
			AReference A = ParseExpression();
			if (CurrentToken != ",")
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, FilterText);
			NextToken();
			return A;
		}

		/// <summary>
		/// Reads raw characters up to EndChar with no escaping, skips EndChar and loads the next
		/// token. Reaching the end first raises ErrMissingParen.
		/// </summary>
		private string ReadUntil(char EndChar)
		{
			StringBuilder B = new StringBuilder();
			while (!AtEnd() && PeekChar() != EndChar)
			{
				B.Append(PeekChar());
				Advance();
			}

			if (PeekChar() != EndChar)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
			Advance();
			NextToken();
			return B.ToString();
		}

		/// <summary>
		/// Handles {d '...'}, {t '...'} and {ts '...'}. A bad keyword or a missing "}" raises an
		/// error instead of returning false.
		/// </summary>
		private bool TryParseEscapedDate(string Token, out AReference Result)
		{
			string Keyword = CurrentToken;
			NextToken();
			if (!TryParseDate(Keyword, true, out Result))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Keyword, FilterText);

			if (CurrentToken != "}")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

			NextToken();
			return true;
		}

		/// <summary>
		/// Expects the opening quote as the current token, with Position just past it. Keyword
		/// selects the format: index 0 is date, 1 is time and 2 is date and time. On an unknown
		/// keyword Position is rewound and false is returned. A text that doesn't match the chosen
		/// format raises an error.
		/// </summary>
		private bool TryParseDate(string Keyword, bool IsEscape, out AReference Result)
		{
			int FirstChar = Position;
			string dt = ReadString('\'');
			int DateTimeType = IsEscape ? GetEscapeDateType(Keyword) : GetSqlDateType(Keyword);
			if (DateTimeType < 0)
			{
				Result = new AReference();
				Position = FirstChar;
				return false;
			}

			string[][] DateTimeFormats = new string[][] { new string[] { "yyyy-MM-dd" }, new string[] { "HH:mm:ss" }, new string[] { "yyyy-MM-dd HH:mm:ss" } };

			string[] Format = DateTimeFormats[DateTimeType];

			DateTime Value;
			// NoCurrentDateDefault makes a time-only value take the minimum date instead of
			// today's date.
			if (DateTime.TryParseExact(dt, Format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out Value))
			{
				ConstantExpression Expr = Expression.Constant(Value);
				Result = new AReference(Expr);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, dt, FilterText, Format[0]);
			Result = new AReference();
			return false;
		}

		private int GetSqlDateType(string Keyword)
		{
			switch(Keyword.ToUpperInvariant())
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

		private int GetEscapeDateType(string Keyword)
		{
			switch (Keyword.ToUpperInvariant())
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

		private string ReadString(char Quote)
		{
			StringBuilder A = new StringBuilder();
			if (!ReadQuoted(A, Quote))
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FilterText);
			NextToken();
			return A.ToString();
		}

		/// <summary>
		/// Reads up to the closing quote; a doubled quote stands for one quote, so 'it''s' yields
		/// it's. Because PeekChar returns '\0' at the end, a quote that ends the text still closes
		/// the string. Returns false when the text ends first.
		/// </summary>
		private bool ReadQuoted(StringBuilder Result, char Quote)
		{
			//we are anyway starting from another quote, so we can't have 2 quotes because an empty string is parsed before.
			while (!AtEnd())
			{
				if (PeekChar() == Quote)
				{
					Advance();
					if (PeekChar() != Quote) //We are already at an end of string.
						return true;
				}

				Result.Append(PeekChar());
				Advance();
			}

			return false; //no value string end reached.
		}
		#endregion
	}
}
