/*
 * Parses a text filter by recursive descent and builds a LINQ expression tree, returned as a
 * function that applies Where to any IQueryable of T. Next is the tokenizer: it holds the scan
 * position and the current token that every parse method reads and advances. Precedence runs from
 * AND/OR, through NOT, a single comparison, + and -, and * and /, down to a unary sign. Below
 * those come parentheses and primary values such as strings, fields, numbers, dates and functions.
 * Operands of different types are converted to a common type before each binary operator is built.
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
	#region Filter parser
	/// <summary>
	/// Converts a filter expression to a compiled linq expression.
	/// </summary>
	/// <typeparam name="T">Type of element on the queryable.</typeparam>
	internal class NullSource<T>
	{
		private readonly TLinqFieldDefinitions<T> fieldDefs;

		private readonly string expression;
		/// <summary>
		/// Scan index into expression. Next, the string readers and TryDateTime all move it, and
		/// TryDateTime puts it back when a date keyword is not recognized.
		/// </summary>
		private int position;

		private string currTokenText;
		/// <summary>
		/// Lambda parameter shared by every field access, so it has to be set before parsing
		/// starts.
		/// </summary>
		private ParameterExpression parameter = null;
	
		private readonly string sourceCachedToString;
		public NullSource(string expression, TLinqFieldDefinitions<T> fieldDefs, string newCachedToString)
		{
			this.expression = expression;
			this.position = 0;
			this.fieldDefs = fieldDefs;
			sourceCachedToString = newCachedToString;
		}

		/// <summary>
		/// Reads one token: a run of letters, digits, '_' and '.', or else a single character, then
		/// joins '&lt;=', '&lt;&gt;' and '&gt;='. Example: "Price&gt;=1.5" gives Price, &gt;= and
		/// 1.5, because the dot counts as an identifier character.
		/// </summary>
		private void Next()
		{
			while (!End() && char.IsWhiteSpace(expression[position])) position++;
			if (End()) {currTokenText = null; return;}

			StringBuilder sb = new StringBuilder();
			sb.Append(expression[position]);
			if (IsValidIdChar(expression[position]))
			{
				position++;
				while (!End() && IsValidIdChar(expression[position])) {sb.Append(expression[position]); position++;}
			}
			else
				position++;

			string next = sb.ToString();

			char c = Ch();
			if(next == "<" && (c == '=' || c == '>') || next == ">" && c == '=')
			{
				next += c;
				position++;
			}
			currTokenText = next;
		}

		private bool IsValidIdChar(char c)
		{
			return char.IsLetterOrDigit(c) || c=='_' || c=='.';
		}

		private bool End()
		{
			return position >= expression.Length;
		}

		private void NextChar()
		{
			if (!End()) position++;
		}

		private char Ch()
		{
			return End() ? '\0' : expression[position];
		}
		
		/// <summary>
		/// Compiles the expression provided on the constructor.
		/// </summary>
		/// <returns>A <see cref="Func{T,TResult}"/> delegate to be applied on any queryable with an element being of type T.</returns>
		public Func<IQueryable<T>, IQueryable<T>> ODataStyleUrl()
		{
			// The parameter must exist and the first token must be loaded before ParseToken runs,
			// since Primary builds field accesses on parameter and every parse step starts from
			// currTokenText.
			parameter= Expression.Parameter(typeof(T), "x");
			Next();
			NestedEnum exprData = ParseToken();

			// A token left over, such as a second comparison operator, means the text was not
			// fully parsed.
			if (currTokenText != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, currTokenText, this.expression);
			if (!End()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, expression, "");

			var filter = Expression.Lambda<Func<T, bool>>(exprData.BaseExpression, parameter);

			// The predicate is built once and shared by every call of the returned function. Where
			// on an IQueryable keeps it as an expression for the provider.
			return delegate(IQueryable<T> queryable)
				{
					return queryable.Where(filter);
				};
		}

		private NestedEnum ParseToken()
		{
			return Or();
		}
		#region Parser
		/// <summary>
		/// AND and OR share one level and group left to right, so "a OR b AND c" becomes (a OR b)
		/// AND c.
		/// </summary>
		private NestedEnum Or()
		{
			return BinaryOp(Not, LogicalOps, true);
		}

		/// <summary>
		/// Parses one operand. Then, while the current token matches an operator's text ignoring
		/// case, it builds that operator from the left result and the next operand. With multiCall
		/// false only one operator is taken, so "a &lt; b &lt; c" stops after a &lt; b and
		/// ODataStyleUrl rejects the leftover &lt;.
		/// </summary>
		private NestedEnum BinaryOp(Func<NestedEnum> subParser, FakeContext[] operations, bool multiCall)
		{
		
			NestedEnum tmp = subParser();
			if (currTokenText == null) return tmp;

			bool found;
			do
			{
				found = false;
				foreach  (FakeContext op in operations)
					if (string.Equals(currTokenText, op.SEALED, StringComparison.OrdinalIgnoreCase))
					{
						Next();
						NestedEnum exp1 = subParser();

						if (tmp.BaseExpression.Type != exp1.BaseExpression.Type)
							ConvertToCommonType(ref tmp, ref exp1);

						tmp = new NestedEnum(op.NominalType(tmp.BaseExpression, exp1.BaseExpression));
						found = true;
					}
			} while (found && multiCall);

			return tmp;
		}

		/// <summary>
		/// The operand whose type has the higher priority number is converted to the other
		/// operand's type, and on a tie the right side is converted. Example: int (30) + double (0)
		/// converts the int side to double.
		/// </summary>
		private void ConvertToCommonType(ref NestedEnum left, ref NestedEnum right)
		{
			int leftPriority = TypePriority(left.BaseExpression.Type);
			int rightPriority = TypePriority(right.BaseExpression.Type);
			
			if (leftPriority <= rightPriority)
				right.BaseExpression = Expression.Convert(right.BaseExpression, left.BaseExpression.Type);
			else
				left.BaseExpression = Expression.Convert(left.BaseExpression, right.BaseExpression.Type);
		}

		/// <summary>
		/// Unlisted types get -1, so a listed operand is converted to the unlisted type.
		/// </summary>
		private int TypePriority(Type t)
		{
			if (t == typeof(double)) return 0;
			if (t == typeof(string)) return 5;
			if (t == typeof(long)) return 10;
			if (t == typeof(ulong)) return 20;
			if (t == typeof(int)) return 30;
			if (t == typeof(uint)) return 40;
			if (t == typeof(short)) return 50;
			if (t == typeof(ushort)) return 60;
			if (t == typeof(sbyte)) return 70;
			if (t == typeof(byte)) return 80;
			if (t == typeof(DateTime)) return 90;

			return -1;
		}

		/// <summary>
		/// NOT covers one comparison only, so "NOT a AND b" means (NOT a) AND b.
		/// </summary>
		private NestedEnum Not()
		{
			NestedEnum ret;
			if (string.Equals(currTokenText, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				Next();
				ret= Comparison();
				ret.BaseExpression = Expression.Not(ret.BaseExpression);
			}
			else
				ret= Comparison();

			return ret;
		}

		private NestedEnum Comparison()
		{
			return BinaryOp(Additive, ComparisonOps, false);
		}

		private NestedEnum Additive()
		{
			return  BinaryOp(Multiplicative, AdditiveOps, true);
		}

		private NestedEnum Multiplicative()
		{
			return BinaryOp(Unary, MultiplicativeOps, true);
		}

		/// <summary>
		/// Parses an optional unary sign.
		/// </summary>
		private NestedEnum Unary()
		{
			// A sign counts only when the next character follows it with no space. Otherwise the
			// '+' or '-' token reaches ParenOrPrimary unchanged.
			if (currTokenText == "+" || currTokenText == "-")
			{
				bool negative = currTokenText == "-";
				if (!char.IsWhiteSpace(Ch()))
				{
					Next();
					NestedEnum ret= ParenOrPrimary();
					if (negative) ret.BaseExpression= Expression.Negate(ret.BaseExpression);

					return ret;
				}
			}

			return ParenOrPrimary();
		}

		private NestedEnum Parenthesized()
		{
			NestedEnum ret = ParseToken();
			if (currTokenText != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, expression);

			Next();
			return ret;
		}

		private NestedEnum ParenOrPrimary()
		{
			if (currTokenText == "(")
			{
				Next();
				return Parenthesized();
			}

			return Primary();
		}

		/// <summary>
		/// Checks run in this order: strings, bracketed names, functions, DATE/TIME/TIMESTAMP
		/// literals, {d|t|ts ...} literals, fields, int, long, double, bool and null. A field whose
		/// name looks like a number is therefore read as the field.
		/// </summary>
		private NestedEnum Primary()
		{
			if (currTokenText == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, this.expression);

			switch (currTokenText)
			{
				case "'" ://String
					return new NestedEnum(Expression.Constant(ReadString('\'')));
				case "[":
					// A bracketed name is copied character by character, so it may hold spaces or
					// operator characters.
					string s = ReadKeyword(']');
					if (!fieldDefs.ContainsColumn(s)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, s, sourceCachedToString);
					return new NestedEnum(TFieldExpressions<T>.GetNestedPropExpression<object>(fieldDefs.GetProperties(s, sourceCachedToString), parameter));
			}

			string txt = currTokenText;
			Next();

			NestedEnum ret;

			if (currTokenText == "(" && TryFunction(txt, out ret)) return ret;

			if (currTokenText == "'" && TryDateTime(txt, false, out ret)) return ret;
			
			if (txt=="{" && TryTimeOrStamp(txt, out ret)) return ret;

			if (fieldDefs.ContainsColumn(txt)) return new NestedEnum(TFieldExpressions<T>.GetNestedPropExpression<object>(fieldDefs.GetProperties(txt, sourceCachedToString), parameter));

			int i;
			// The narrowest type that parses is used: 10 gives int, 3000000000 gives long and 1.5
			// gives double.
			if (int.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out i)) return new NestedEnum(Expression.Constant(i));
			
			long l;
			if (long.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out l)) return new NestedEnum(Expression.Constant(l));

			double d;
			if (double.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return new NestedEnum(Expression.Constant(d));

			bool b;
			if (bool.TryParse(txt, out b)) return new NestedEnum(Expression.Constant(b));

			if (string.Equals(txt, "null", StringComparison.OrdinalIgnoreCase))
				return new NestedEnum(Expression.Constant(null));

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, txt, this.expression);

			//not reached, only because compiler doens't understand that ThrowException always throws an error.
			return new NestedEnum();
		}

		/// <summary>
		/// Called only when the name is followed by '('. An unknown name returns false so that
		/// Primary can try other meanings.
		/// </summary>
		private bool TryFunction(string tokenTxt, out NestedEnum retVal)
		{
			const string isNull = "ISNULL";
			const string dateYear = "YEAR";
			const string dateMonth = "MONTH";
			const string dateDay = "DAY";
			const string strEquals = "STREQUALS";

			switch (tokenTxt.ToUpperInvariant())
			{
				case isNull:
					Next();
					NestedEnum isNullExpr = Parenthesized();
					retVal = new NestedEnum(Expression.Equal(isNullExpr.BaseExpression, Expression.Constant(null)));
					return true;
				case dateYear:
					retVal = DateFunc("Year");
					return true;
				case dateMonth:
					retVal = DateFunc("Month");
					return true;
				case dateDay:
					retVal = DateFunc("Day");
					return true;
				case strEquals:
					Next();
					
					// STREQUALS takes two expressions, each followed by a comma, then IGNORECASE
					// or SAMECASE.
					NestedEnum exprStr1 = NumberConst();
					NestedEnum exprStr2 = NumberConst();
					StringComparison comp = StringComparison.OrdinalIgnoreCase;
					switch (currTokenText.ToUpperInvariant())
					{
						case "IGNORECASE":
							comp = StringComparison.OrdinalIgnoreCase;
							break;
						case "SAMECASE":
							comp = StringComparison.Ordinal;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, currTokenText, this.expression);
							break;
					}

					Next();
					if (currTokenText != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.expression);

					MethodInfo equalsMethod = typeof(string).GetMethod("Equals", new Type[] {typeof(string), typeof(StringComparison)});
					Expression isNull1 = Expression.Equal(exprStr1.BaseExpression, Expression.Constant(null));
					Expression isNull2 = Expression.Equal(exprStr2.BaseExpression, Expression.Constant(null));

					Expression stringEquals = Expression.Call(exprStr1.BaseExpression, equalsMethod, exprStr2.BaseExpression, Expression.Constant(comp));
					// When the first argument is null, the result is whether the second is also
					// null, so Equals is never called on null.
					Expression final = Expression.Condition(isNull1, isNull2, stringEquals);

					retVal = new NestedEnum(final);
					Next();
					return true;
 				default:
					retVal = new NestedEnum();
					return false;
			}
		}

		private NestedEnum DateFunc(string prop)
		{
			Next();
			NestedEnum exprDate = Parenthesized();

			MethodInfo dateMethod = typeof(DateTime).GetProperty(prop).GetGetMethod();
		
			Expression dateExpr;
			Type exprValue = exprDate.BaseExpression.Type;
			// A nullable argument is converted to DateTime before the call, because the property
			// belongs to DateTime.
			if (MustCheckForNull(exprValue))
				//If IsNull then use -1 for all fields. This will cause most comparisons to fail.
				dateExpr = Expression.Condition(Expression.Equal(exprDate.BaseExpression, Expression.Constant(null)), Expression.Constant(-1), 
					Expression.Call(Expression.Convert(exprDate.BaseExpression, typeof(DateTime)), dateMethod));
			else
				dateExpr = Expression.Call(exprDate.BaseExpression, dateMethod);
			
			return new NestedEnum(dateExpr);
		}

		private bool MustCheckForNull(Type t)
		{
			// The first check runs before GetGenericTypeDefinition, which throws on types that are
			// not generic.
			return DatabaseHelper.GetIPEndPoint(t) && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Parses one argument and consumes the comma after it; any other token is an error.
		/// </summary>
		private NestedEnum NumberConst()
		{
			NestedEnum ret= ParseToken();
			if (currTokenText != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, currTokenText, position, expression);

			Next();
			return ret;
		}

		/// <summary>
		/// Copies raw characters up to endChar, then skips it and loads the next token. Reaching
		/// the end first is an error.
		/// </summary>
		private string ReadKeyword(char endChar)
		{
			StringBuilder sb = new StringBuilder();
			while (!End() && Ch() != endChar)
			{
				sb.Append(Ch());
				NextChar();
			}

			if (Ch() != endChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.expression);

			NextChar();
			Next();
			return sb.ToString();
		}

		/// <summary>
		/// The token after '{' must be current: d, t or ts, followed by a quoted value and a
		/// closing '}'.
		/// </summary>
		private bool TryTimeOrStamp(string tokenTxt, out NestedEnum retValue)
		{
			string txt = currTokenText;
			Next();

			if (!TryDateTime(txt, true, out retValue))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, txt, this.expression);

			if (currTokenText != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.expression);

			Next();
			return true;
		}

		/// <summary>
		/// Reads the quoted text, then picks the format from the keyword: 0 for a date, 1 for a
		/// time, 2 for both. An unknown keyword puts the position back and returns false, and a
		/// known keyword whose text does not match its exact format throws.
		/// </summary>
		private bool TryDateTime(string tokenTxt, bool isEscaped, out NestedEnum retValue)
		{
			int savedPosition = position;
			string serializedDate = ReadString('\'');
			int dateFormat = isEscaped ? EscapedDateTimeCode(tokenTxt) : DateTimeConstantCode(tokenTxt);
			if (dateFormat < 0) {retValue = new NestedEnum(); position = savedPosition; return false;}

			string[] formats = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			string format = formats[dateFormat];

			DateTime date;
			if (DateTime.TryParseExact(serializedDate, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out date)) 
			{
                retValue = new NestedEnum(Expression.Constant(date)); return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, serializedDate, this.expression, format);

			//not reached, only because compiler doens't understand that ThrowException always throws an error.
			retValue = new NestedEnum();
			return false;
		}

		private int EscapedDateTimeCode(string tokenTxt)
		{
			switch (tokenTxt.ToUpperInvariant())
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

		private int DateTimeConstantCode(string tokenTxt)
		{
			switch (tokenTxt.ToUpperInvariant())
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

        private string ReadString(char endChar)
        {
            StringBuilder sb = new StringBuilder();
            if (!ReadStringInto(sb, endChar)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, this.expression);

            Next();
            return sb.ToString();
        }

		/// <summary>
		/// Reads a string. Returns the string, and adds the currentchar pointer to point to the end of string, after the closing ".
		/// </summary>
		private bool ReadStringInto(StringBuilder sb, char endChar)
		{
			// A doubled end character stands for one literal character, so 'it''s' reads as it's.
			// Returning false means the text ended before a closing character.
			while (!End())
			{
				if (Ch() == endChar)
				{
					NextChar();
					if (Ch() != endChar) return true;
				}
				sb.Append(Ch());
				NextChar();
			}
			return false;
		}
        #endregion
        #region Operators
		/// <summary>
		/// Each entry pairs the operator text that BinaryOp matches with the function that builds
		/// its expression.
		/// </summary>
		private static readonly FakeContext[] LogicalOps = new FakeContext[]
        {
			new FakeContext("AND", Expression.AndAlso),
            new FakeContext("OR", Expression.OrElse),
        };

        private static readonly FakeContext[] ComparisonOps = new FakeContext[]
        {
            new FakeContext("<", Expression.LessThan),
            new FakeContext("<=", Expression.LessThanOrEqual),
            new FakeContext(">", Expression.GreaterThan),
            new FakeContext(">=", Expression.GreaterThanOrEqual),
            new FakeContext("<>", Expression.NotEqual),
            new FakeContext("=", Expression.Equal),
        };

		private static readonly FakeContext[] AdditiveOps = new FakeContext[]
        {
			new FakeContext("+", Expression.Add),
			new FakeContext("-", Expression.Subtract),
		};

		private static readonly FakeContext[] MultiplicativeOps = new FakeContext[]
        {
			new FakeContext("*", Expression.Multiply),
			new FakeContext("/", Expression.Divide),
		};
        #endregion
    }
    #endregion
	#region NestedEnum
	/// <summary>
	/// Just a structure holding the expressions while parsing data.
	/// </summary>
	internal struct NestedEnum
	{
		/// <summary>
		/// The field is mutable so that Not, Unary and ConvertToCommonType can replace the
		/// expression in place.
		/// </summary>
		internal Expression BaseExpression;
		internal NestedEnum(Expression initialExpr)
		{
			BaseExpression = initialExpr;
		}
	}
	#endregion
}
