using System;
using System.Linq;
using System.Data;
using System.Linq.Expressions;
using System.Globalization;
using System.Text;
using System.Reflection;
using FlexCel.Core;
#if (MONOTOUCH || ANDROID)
using Font = FlexCel.Render.FlxFont;
#if MONOTOUCH
using Color = MonoTouch.UIKit.UIColor;
using Brush = MonoTouch.UIKit.UIColor;
#else
using Color = System.Int32;
using Brush = System.Int32;
#endif
#else
using System.Drawing;
#endif



namespace FlexCel.Report
{
#region Private classes
	internal struct CallStackItem
	{
		internal System.Linq.Expressions.Expression Exp;
		internal CallStackItem (System.Linq.Expressions.Expression exp)
		{
			Exp = exp;
		}
	}

	internal struct ArrayType
	{
		internal string Op;
		internal Func<Expression, Expression, Expression> GenExpression;
		internal ArrayType (string op, Func<Expression, Expression, Expression> genExpression)
		{
			Op = op;
			GenExpression = genExpression;
		}
	}

	#endregion

	/// <summary>
	/// Parses a filter string and converts it into a LINQ expression that returns only the rows of an <see cref="IQueryable{T}"/> that meet the criteria.
	/// </summary>
	internal class PropertyGetter<T>
	{
		#region Privates
		private readonly string Filter;
		private int ParsePos;
		private string Token;
		private readonly TLinqFieldDefinitions<T> Columns;
		private ParameterExpression TableDef;
		private readonly string FieldName;

		static readonly ArrayType[] boolItem = {new ArrayType("AND", Expression.AndAlso),
			new ArrayType("OR", Expression.OrElse)};

		static readonly ArrayType[] ordItem = {new ArrayType("<", Expression.LessThan),
			new ArrayType("<=", Expression.LessThanOrEqual),
			new ArrayType(">", Expression.GreaterThan),
			new ArrayType(">=", Expression.GreaterThanOrEqual),
			new ArrayType("<>", Expression.NotEqual),
			new ArrayType("=", Expression.Equal)};

		static readonly ArrayType[] additiveItem = {new ArrayType("+", Expression.Add),
			new ArrayType("-", Expression.Subtract)};

		static readonly ArrayType[] multiplyItem = {new ArrayType("*", Expression.Multiply),
			new ArrayType("/", Expression.Divide)};


		public PropertyGetter(string inputFilter, TLinqFieldDefinitions<T> columns, string fieldName)
		{
			Filter = inputFilter;
			ParsePos = 0;
			Columns = columns;
			FieldName = fieldName;
		}

		/// <summary>
		/// Reads the next token from the input.
		/// </summary>
		private void NextItem()
		{
			while (!EndOfString() && char.IsWhiteSpace(Filter[ParsePos])) ParsePos += 1;
			if (EndOfString())
			{
				Token = null;
				return;
			}

			StringBuilder b = new StringBuilder();
			b.Append(Filter[ParsePos]);
			if (IsToken(Filter[ParsePos]))
			{
				ParsePos += 1;
				while (!EndOfString() && IsToken(Filter[ParsePos]))
				{
					b.Append(Filter[ParsePos]);
					ParsePos += 1;
				}
			}
			else ParsePos += 1;

			string s = b.ToString();

			char next = GetChar();
			if ((s == "<" && (next == '=' || next == '>')) || (s == ">" && next == '=') )
			{
				s += next;
				ParsePos += 1;
			}

			Token = s;
		}

		private static bool IsToken(char c)
		{
			return (char.IsLetterOrDigit(c) || c == '_' || c == '.');
		}

		/// <summary>
		/// Moves the current point to the next char.
		/// </summary>
		private void NextPos()
		{
			if (!EndOfString()) ParsePos += 1;
		}

		/// <summary>
		/// Returns the current char under the pointer.
		/// </summary>
		private char GetChar()
		{
			if (EndOfString()) return '\0';
			return Filter[ParsePos];
		}

		/// <summary>
		/// Returns true if the pointer has reached the end of the input string.
		/// </summary>
		private bool EndOfString()
		{
			return ParsePos >= Filter.Length;
		}

		#endregion

		public Func<IQueryable<T>, IQueryable<T>> Evaluate()
		{
			TableDef = Expression.Parameter(typeof(T), "x");
			NextItem();
			CallStackItem item = ParseBooleanExpression();
			if (Token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Filter);
			if (!EndOfString()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, Filter, "");

			Expression<Func<T,bool>> body = Expression.Lambda<Func<T, bool>>(item.Exp, TableDef);

			return delegate(IQueryable<T> q) { return q.Where(body); };
		}
		private CallStackItem ParseBooleanExpression()
		{
			return ParseBinaryOperators(new Func<CallStackItem>(ParseExpression), boolItem, true);
		}

		private CallStackItem ParseBinaryOperators(Func<CallStackItem> childParse, ArrayType[] opStrings, bool multipleOperators)
		{
			CallStackItem left = childParse();
			do
			{
				if (Token == null) return left;
					
				bool found = false;

				foreach (ArrayType a in opStrings)
				{
					if (String.Equals(Token, a.Op, StringComparison.OrdinalIgnoreCase))
					{
						NextItem();
						CallStackItem right = childParse();
						if (left.Exp.Type != right.Exp.Type) ConvertTypes(ref left, ref right);
						left = new CallStackItem(a.GenExpression(left.Exp, right.Exp));
						found = true;
					}
				}
				if (!found || !multipleOperators) return left;
			} while (true);
		}

		/// <summary>
		/// Converts one of the operands so both have the same type.
		/// </summary>
		private static void ConvertTypes(ref CallStackItem left, ref CallStackItem right)
		{
			int leftOrder = TypeOrder(left.Exp.Type);
			int rightOrder = TypeOrder(right.Exp.Type);
			if (leftOrder <= rightOrder)
			{
				right.Exp = Expression.Convert(right.Exp, left.Exp.Type);
				return;
			}
			left.Exp = Expression.Convert(left.Exp, right.Exp.Type);
		}

		private static int TypeOrder(Type type)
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

		private CallStackItem ParseExpression()
		{
			if (!String.IsNullOrEmpty(Token) && String.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextItem();
				CallStackItem tmp = ParseRelationalExpression();
				tmp.Exp = Expression.Not(tmp.Exp);
				return tmp;
			}
			return ParseRelationalExpression();
		}
  
		/// <summary>
		/// ordExpression := additiveExpression [ordOp additiveExpression]
		/// </summary>
		private CallStackItem ParseRelationalExpression()
		{
			return ParseBinaryOperators(new Func<CallStackItem>(ParseAdditiveExpression), ordItem, false);
		}
  
		/// <summary>
		/// additiveExpression := multiplyExpression {additiveOp multiplyExpression}
		/// </summary>
		private CallStackItem ParseAdditiveExpression()
		{
			return ParseBinaryOperators(new Func<CallStackItem>(ParseMultiplicationExpression), additiveItem, true);
		}

		/// <summary>
		/// multiplyExpression := unaryExpression {multiplyOp unaryExpression}
		/// </summary>
		private CallStackItem ParseMultiplicationExpression()
		{
			return ParseBinaryOperators(new Func<CallStackItem>(ParseUnaryExpression), multiplyItem, true);
		}

		private CallStackItem ParseUnaryExpression()
		{
			if (Token == "+" || Token == "-")
			{
				bool isNeg = Token == "-";
				if (!Char.IsWhiteSpace(GetChar()))
				{
					NextItem();
					CallStackItem e2 = ParseFactor();
					if (isNeg) e2.Exp = Expression.Negate(e2.Exp);
					return e2;
				}
			}

			return ParseFactor();
		}

		private CallStackItem ParseFactor()
		{
			if (Token == "(")
			{
				NextItem();
				return ParseParenthesizedExpression();
			}
			return ParseValue();
		}

		private CallStackItem ParseParenthesizedExpression()
		{
			CallStackItem e = ParseBooleanExpression();
			if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextItem();
			return e;
		}

		/// <summary>
		/// value := '{'ANY_VALAUE_LITERAL,SEP_STRING'}'
		/// | '['COLUMN_NAME']'
		/// |'\''SEP_STRING'\''
		/// | NUMBER
		/// | COLUMN_NAME   
		/// | BOOLEAN
		/// | METHOD '(' value ')'
		/// | 'NULL'
		/// </summary>
		private CallStackItem ParseValue()
		{
			if (Token == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Filter);

			string lToken = Token;
			switch (lToken)
			{
				case "'":
					return new CallStackItem(Expression.Constant(ReadStringLiteral('\'')));

				case "[":
					string fieldName = ReadBetween(']');

					if (!Columns.ContainsColumn(fieldName)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldName, FieldName);

					Expression exp = TFieldExpressions<T>.GetNestedPropExpression<object>(Columns.GetProperties(fieldName, FieldName), TableDef);

					return new CallStackItem(exp);

				default:
					NextItem();
					if (Token == "(")
					{
						CallStackItem converted;
						if (ParseKnownMethods(lToken, out converted)) return converted;
					}

					if (Token == "'")
					{
						CallStackItem dt;
						if (ParseDateTime(lToken, false, out dt)) return dt;
					}

					if (lToken == "{")
					{
						CallStackItem dt;
						if (ParseDateTimeFull(lToken, out dt)) return dt;
					}

					if (Columns.ContainsColumn(lToken))
					{
						Expression columnExp = TFieldExpressions<T>.GetNestedPropExpression<object>(Columns.GetProperties(lToken, FieldName), TableDef);
						return new CallStackItem(columnExp);
					}

					int i;
					if (int.TryParse(lToken, NumberStyles.Any, CultureInfo.InvariantCulture, out i)) return new CallStackItem(Expression.Constant(i));

					long l;
					if (long.TryParse(lToken, NumberStyles.Any, CultureInfo.InvariantCulture, out l)) return new CallStackItem(Expression.Constant(l));

					double d;
					if (double.TryParse(lToken, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return new CallStackItem(Expression.Constant(d));

					bool b;
					if (bool.TryParse(lToken, out b)) return new CallStackItem(Expression.Constant(b));

					if (String.Equals(lToken, "null", StringComparison.OrdinalIgnoreCase)) return new CallStackItem(Expression.Constant(null));

					FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, lToken, Filter);
					return default(CallStackItem);
			}
		}

		private bool ParseKnownMethods(string name, out CallStackItem converted)
		{
			string token = name.ToUpperInvariant();
			switch (token)
			{
				case "ISNULL":
					NextItem();
					CallStackItem item = ParseParenthesizedExpression();
					converted = new CallStackItem(Expression.Equal(item.Exp, Expression.Constant(null)));
					return true;

				case "YEAR":
					converted = ConversionPropExpression("Year");
					return true;

				case "MONTH":
					converted = ConversionPropExpression("Month");
					return true;

				case "DAY":
					converted = ConversionPropExpression("Day");
					return true;

				case "STREQUALS":
					NextItem();

					bool ignoreCase = true;
					CallStackItem item1 = ParseExpressionAsString();
					CallStackItem item2 = ParseExpressionAsString();

					switch (Token.ToUpperInvariant())
					{
						case "IGNORECASE" :
							ignoreCase = true;
							break;

						case "SAMECASE" :
							ignoreCase = false;
							break;

						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Filter);
							break;
					}

					NextItem();

					if (Token != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);

					MethodInfo eqMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) } );

					Expression nullExp1 = Expression.Equal(item1.Exp, Expression.Constant(null));
					Expression nullExp2 = Expression.Equal(item2.Exp, Expression.Constant(null));
					Expression funcExp = Expression.Call(item1.Exp, eqMethod, item2.Exp, Expression.Constant(ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));

					Expression strEqualsExp = Expression.Condition(nullExp1, nullExp2, funcExp);

					converted = new CallStackItem(strEqualsExp);

					NextItem();

					return true;

				default:
					converted = default(CallStackItem);
					return false;
			}
		}

		private CallStackItem ConversionPropExpression(string memberName)
		{
			NextItem();
			CallStackItem item = ParseParenthesizedExpression();
			MemberInfo setMember = typeof(DateTime).GetProperty(memberName).GetGetMethod();

			CallStackItem converted;
			if (IsNullable(item.Exp.Type))
			{
				converted = new CallStackItem(Expression.Condition(
					Expression.Equal(item.Exp, Expression.Constant(null)),
					Expression.Constant(-1),
					Expression.Call(Expression.Convert(item.Exp, typeof(DateTime)), (MethodInfo)setMember)));
			}
			else
			{
				converted = new CallStackItem(Expression.Call(item.Exp, (MethodInfo)setMember));
			}
			return converted;
		}

		private static bool IsNullable(Type type)
		{
			return FlexCel.Core.BsonDateTime.OnHelp(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Parses an expression that must be followed by a ",".
		/// </summary>
		private CallStackItem ParseExpressionAsString()
		{
			CallStackItem item = ParseBooleanExpression();
			if (Token != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, ParsePos, Filter);

			NextItem();
			return item;
		}

		private string ReadBetween(char endChar)
		{
			StringBuilder b = new StringBuilder();
			while (!EndOfString() && GetChar() != endChar)
			{
				b.Append(GetChar());
				NextPos();
			}

			if (GetChar() != endChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextPos();
			NextItem();

			return b.ToString();
		}

		private bool ParseDateTimeFull(string fieldName, out CallStackItem dt)
		{
			string tok = Token;

			NextItem();
			
			if (!ParseDateTime(tok, true, out dt)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, tok, Filter);

			if (Token != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			
			NextItem();
			return true;
		}

		private bool ParseDateTime(string fieldName, bool ignoreIfFailed, out CallStackItem dt)
		{
			int posToRestore = ParsePos;
			string date = ReadStringLiteral('\'');
			int formatType = ignoreIfFailed ? ParseTypeComplex(fieldName) : ParseTypeSimple(fieldName);
			if (formatType < 0)
			{
				dt = default(CallStackItem);
				ParsePos = posToRestore;
				return false;
			}
			string fmt = ((new[] {"yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"}))[formatType];

			DateTime d;
			if (DateTime.TryParseExact(date, fmt, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out d))
			{
				dt = new CallStackItem(Expression.Constant(d));
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, date, Filter, fmt);
			dt = default(CallStackItem);
			return false;
		}

		private static int ParseTypeSimple(string formatType)
		{
			switch (formatType.ToUpperInvariant())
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

		private static int ParseTypeComplex(string formatType)
		{
			switch (formatType.ToUpperInvariant())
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
		/// Expects a "'" or other quoteChar already parsed before entering this method. This method will expand any ''.
		/// </summary>
		private string ReadStringLiteral(char quoteChar)
		{
			StringBuilder b = new StringBuilder();
			if (!ReadString(b, quoteChar)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Filter);

			NextItem();
			return b.ToString();

		}

		private bool ReadString(StringBuilder b, char quoteChar)
		{
			while (!EndOfString())
			{
				if (GetChar() == quoteChar)
				{
					NextPos();
					if (GetChar() != quoteChar) return true;
				}
				b.Append(GetChar());
				NextPos();
			}
			return false;
		}
	}
}
