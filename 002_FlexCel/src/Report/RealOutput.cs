/*
 * Turns a textual filter into an expression-tree predicate over T and returns a function that
 * applies it with Where to an IQueryable. A hand-written tokenizer over Filter feeds a
 * recursive-descent parser. Its levels, from loosest to tightest, are AND/OR (one shared level),
 * NOT, a single comparison, addition/subtraction, multiplication/division, unary sign, and then
 * parentheses or primaries. All methods share the tokenizer state: each parse method expects Token
 * to hold its first token on entry and leaves the next unconsumed token there. Readers for string
 * literals, bracketed field names and dates read raw characters from Position and then refill
 * Token.
 */
using System;
using FlexCel.Core;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;
using System.Text;
using FlexCel.Report;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Parses a filter string into a LINQ predicate over the rows of a table.
	/// </summary>
	internal class RealOutput<T>
	{
		#region Tokens

		/// <summary>
		/// Current token text, or null once the input is exhausted.
		/// </summary>
		string Token;
		/// <summary>
		/// Index in Filter of the next character the tokenizer has not consumed.
		/// </summary>
		int Position;

		#endregion

		string Filter;
		TLinqFieldDefinitions<T> Lookup;
		/// <summary>
		/// The single lambda parameter that every field reference becomes a property access on; it
		/// is created in RaiseEvents before parsing starts.
		/// </summary>
		ParameterExpression Param;

		#region Grammar
		/// <summary>
		/// Each operator table pairs the token text with the Expression factory that builds the
		/// node; BinaryOp matches the text case-insensitively and exactly, so the order of the
		/// entries does not decide between "&lt;" and "&lt;=".
		/// </summary>
		static SimpleNames[] LogicalOps = new SimpleNames[]
		{
			new SimpleNames("AND", Expression.AndAlso), 
			new SimpleNames("OR", Expression.OrElse), 
		};

		static SimpleNames[] CompareOps = new SimpleNames[]
		{
			new SimpleNames("<", Expression.LessThan),
			new SimpleNames("<=", Expression.LessThanOrEqual),
			new SimpleNames(">", Expression.GreaterThan),
			new SimpleNames(">=", Expression.GreaterThanOrEqual), 
			new SimpleNames("<>", Expression.NotEqual),
			new SimpleNames("=", Expression.Equal), 
		};

		static SimpleNames[] AddOps = new SimpleNames[]
		{
			new SimpleNames("+", Expression.Add), 
			new SimpleNames("-", Expression.Subtract), 			 
		};

		static SimpleNames[] MulOps = new SimpleNames[]
		{
			new SimpleNames("*", Expression.Multiply), 
			new SimpleNames("/", Expression.Divide), 			 
		};

		/// <summary>
		/// Indexed by GetDateFormatIndex and GetOdbcFormatIndex: 0 is date only, 1 is time only, 2
		/// is date and time.
		/// </summary>
		static readonly string[] DateFormats = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
 
		#endregion

		string TableName;

		#region Constructors
		public RealOutput(string filter, TLinqFieldDefinitions<T> lookup, string tableName)
		{
			Filter = filter;
			Position = 0;
			
			Lookup = lookup;
			TableName = tableName;
		}

		#endregion
	
		#region RecursiveDescent
		/// <summary>
		/// Skips whitespace, then reads either a run of identifier characters or a single other
		/// character. Because '.' and digits are identifier characters, "3.5" and "a.b" each come
		/// back as one token. "&lt;" or "&gt;" is merged with a following '=' or '&gt;' into
		/// "&lt;=", "&lt;&gt;" or "&gt;=", but "&gt;&gt;" stays a lone "&gt;" followed by another
		/// "&gt;".
		/// </summary>
		private void NextToken()
		{
			while (!Eof() && char.IsWhiteSpace(Filter[Position]))
			{
				Position++;
			}

			if (Eof()) 
			{
				Token = null;
				return;
			}
			
			StringBuilder sb = new StringBuilder();
			sb.Append(Filter[Position]);            
			if (IsIdChar(Filter[Position]))
			{
                Position++;
				while(!Eof() && IsIdChar(Filter[Position]))
				{
					sb.Append(Filter[Position]);             
					Position++;
				}
			}
			else 
			{
				Position++;
			}

			string s = sb.ToString();

			char next = PeekChar();
            if ((s == "<" && (next == '=' || next == '>')) || (s == ">" && next == '=')) 
            {
                s += next;
                Position++;
            }
			
			Token = s;
		}

		private bool IsIdChar(char c)
		{
			if (char.IsLetterOrDigit(c) || c == '_' ||  c == '.') return true;
			return false;
		}

		private bool Eof()
		{
			return Position >= Filter.Length;
		}

		private void NextChar()
		{
			if (!Eof()) Position++;
		}
		private char PeekChar()
		{
			if (Eof()) return '\0';
			return Filter[Position];
		}
        
        /// <summary>
        /// The caller receives a reusable function; the predicate is compiled into an expression
        /// once, here, and each call just wraps the given query in Where.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> RaiseEvents() 
		{
			Param = Expression.Parameter(typeof(T), "x");
	 
			// scan first token
			NextToken();

			//parse using rules
			FragmentEffect b = Line();
            // After Line returns, Token must be null, meaning every token was consumed; a leftover
            // token such as an unmatched ")" is reported here.
            if (Token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Filter);
            if (!Eof()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, Filter, "");

			Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(b.Intersect, Param);

			return (list) => list.Where(filter);
		}

		private FragmentEffect Line()
		{// line = logical_expr 
			return LogicalExpr();
		}

		/// <summary>
		/// Parses operand (op operand)* for the given table, folding left-associatively so "a - b -
		/// c" becomes (a - b) - c. With repeat false, at most one pass happens, so the comparison
		/// level accepts one comparison and "a &lt; b &lt; c" leaves the second "&lt;" unconsumed.
		/// Mismatched operand types are reconciled by ConvertTypes before the node is built.
		/// </summary>
		private FragmentEffect BinaryOp(Func<FragmentEffect> operand, SimpleNames[] ops, bool repeat)
		{
			FragmentEffect e = operand();
			if (Token == null) return e;
			bool found;
			do
			{
				found = false;
				for (int i = 0; i < ops.Length; i++)
				{
					if (string.Equals(Token, ops[i].MyOpenId, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						FragmentEffect t = operand();
						if (e.Intersect.Type != t.Intersect.Type) ConvertTypes(ref e, ref t);

						var l = ops[i].NameLabel; //we need the copy to know what instance to use, but make sure to add the instance AFTER we have used e as left side.
						// The result keeps the left side's Styles flag, so a chain starting with a
						// field stays non-literal even if later operands are literals.
						e = new FragmentEffect(l(e.Intersect, t.Intersect), e.Styles);
						found = true;
					}
				}

			} while (found && repeat);

			return e;
		}

		/// <summary>
		/// Converts whichever side has Styles set to the type of the other side. For example,
		/// [Amount] &gt; 5 with a decimal Amount converts the int constant 5 to decimal, never the
		/// field to int. If neither side has Styles, the left side is converted to the right side's
		/// type.
		/// </summary>
		private void ConvertTypes(ref FragmentEffect left, ref FragmentEffect right)
		{
			if (right.Styles) 
			{
				right.Intersect = Expression.Convert(right.Intersect, left.Intersect.Type);
				right.Styles = left.Styles;
				return;
			}

			left.Intersect = Expression.Convert(left.Intersect, right.Intersect.Type);
			left.Styles = right.Styles;
		}

		private FragmentEffect LogicalExpr()
		{ // logical_expr = not_expr (("AND"|"OR") not_expr)* 
			return BinaryOp(new Func<FragmentEffect>(NotExpr), LogicalOps, true);
		}

		/// <summary>
		/// NOT binds to the comparison that follows it, not to a whole AND/OR chain, so "NOT a = 1
		/// AND b = 2" negates only a = 1.
		/// </summary>
		private FragmentEffect NotExpr()
		{
			FragmentEffect ret;
			if (string.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				ret = CompareExpr();
				ret.Intersect = Expression.Not(ret.Intersect);
			}
			else
			{
				ret = CompareExpr();
			}
			return ret;
		}

		private FragmentEffect CompareExpr()
		{
			return BinaryOp(new Func<FragmentEffect>(AddExpr), CompareOps, false);
		}

		private FragmentEffect AddExpr()
		{ //expr = mexpr (("+"|"-") mexpr)* 
			return BinaryOp(new Func<FragmentEffect>(MulExpr), AddOps, true);
		}

		private FragmentEffect MulExpr()
		{// term = factor (("*"|"/") factor)* 
			return BinaryOp(new Func<FragmentEffect>(UnaryExpr), MulOps, true);
		}

		/// <summary>
		/// A sign directly followed by a non-space character is a unary sign. For "- 5", the sign
		/// is left in Token and Factor handles it.
		/// </summary>
		private FragmentEffect UnaryExpr()
		{
			if (Token == "+" || Token == "-") 
			{
				bool neg = Token == "-";
				if (!char.IsWhiteSpace(PeekChar()))//This is to remove ambiguity between minus and negation.
				{
					NextToken();
                    FragmentEffect ret = Factor();
                    if (neg) ret.Intersect = Expression.Negate(ret.Intersect);
                    return ret;
                }
            }
            return Factor();
		}

		private FragmentEffect Factor()
		{
			if (Token == "(") //Subexpression
			{
				NextToken();
				return SubExpr();
			}

			return Primary();
		}

		/// <summary>
		/// Called with the opening parenthesis already consumed; parses a full expression and then
		/// requires and consumes ")".
		/// </summary>
		private FragmentEffect SubExpr()
		{
			FragmentEffect ret = Line();
			if (!(Token == ")")) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextToken();
			return ret;
		}
		
		/// <summary>
		/// On entry, Token is the first token of the primary. For the "'" and "[" cases, Position
		/// already sits just past that character, which is why the raw readers can start
		/// immediately.
		/// </summary>
		private FragmentEffect Primary()
		{
			if (Token == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Filter);

			string id = Token;
			switch (id)
			{
				case "'": //Literal string
					return new FragmentEffect(Expression.Constant(ReadString('\'')), false);

				case "[": //Field name
					string fieldName = ReadUntil(']');
					if (!Lookup.ContainsColumn(fieldName)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldName, TableName);
					return new FragmentEffect(Expression.Property(Param, fieldName), false);

				default: //Function Name
					// The token after the identifier decides its meaning: "(" means a function
					// call and "'" means a typed date literal. Otherwise the identifier is tried
					// in order as a column, int, long, double, bool and null. For example,
					// "3000000000" overflows Int32 and becomes a long constant.
					NextToken();

					FragmentEffect ex;
					if (Token == "(")
					{
						if (TryFunction(id, out ex)) return ex;
					}

					if (Token == "'")
					{
						if (TryDateLiteral(id, false, out ex)) return ex;
					}

					if (id == "{")
					{
						if (TryOdbcDate(id, out ex)) return ex;
					}                    

					if (Lookup.ContainsColumn(id))
					{
						return new FragmentEffect(Expression.Property(Param, id), false);
					}

					int intvalue;
					if (Int32.TryParse(id, NumberStyles.Any, CultureInfo.InvariantCulture, out intvalue)) return new FragmentEffect(Expression.Constant(intvalue, typeof(int)), true);

                    long longvalue;
					if (Int64.TryParse(id, NumberStyles.Any, CultureInfo.InvariantCulture, out longvalue)) return new FragmentEffect(Expression.Constant(longvalue, typeof(long)), true); 

					double floatvalue;
					if (Double.TryParse(id, NumberStyles.Any, CultureInfo.InvariantCulture, out floatvalue)) return new FragmentEffect(Expression.Constant(floatvalue, typeof(double)), true);

					bool boolvalue;
					if (Boolean.TryParse(id, out boolvalue)) return new FragmentEffect(Expression.Constant(boolvalue, typeof(bool)), true);

					if (string.Equals(id, "null", StringComparison.OrdinalIgnoreCase)) return new FragmentEffect(Expression.Constant(null, typeof(object)), false);

					FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, id, Filter);
					break;
			}

			return default(FragmentEffect);
		}

		/// <summary>
		/// Called with Token at "(" and the function name not yet uppercased; a name not listed
		/// here returns false, and Primary keeps trying other meanings.
		/// </summary>
		private bool TryFunction(string funcName, out FragmentEffect result) 
		{			
			string upper = funcName.ToUpperInvariant();
			switch (upper)
			{
				case "ISNULL":
					NextToken();
					FragmentEffect hexp = SubExpr();
					result = new FragmentEffect(Expression.Equal(hexp.Intersect, Expression.Constant(null)), false);
					return true;

				case "YEAR": //We need to allow for nulls. (year(null) => -1)
					result = DatePart("Year"); return true;

				case "MONTH":
					result = DatePart("Month"); return true;

				case "DAY":
					result = DatePart("Day"); return true;

				// Syntax is STREQUALS(a, b, IGNORECASE|SAMECASE). If a is null, the result is
				// whether b is also null; otherwise string.Equals is called with the chosen
				// current-culture comparison.
				case "STREQUALS":
					NextToken();
					FragmentEffect first = GetArgument();
					FragmentEffect second = GetArgument();

					StringComparison caseComp = StringComparison.OrdinalIgnoreCase;
					string cmpMethod = Token.ToUpperInvariant();
					switch (cmpMethod)
					{
						case "IGNORECASE":
							caseComp = StringComparison.CurrentCultureIgnoreCase;
							break;

						case "SAMECASE":
							caseComp = StringComparison.CurrentCulture;
							break;

						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, Filter);
							break;
					}

					NextToken();
					if (!(Token == ")")) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);

					MethodInfo strEquals = typeof(String).GetMethod("Equals", new Type[] {typeof(string), typeof(StringComparison)});

					Expression ifNull = Expression.Equal(first.Intersect, Expression.Constant(null));
					Expression ifNotNull = Expression.Equal(second.Intersect, Expression.Constant(null));
					Expression ifNotNull1 = Expression.Call(first.Intersect, strEquals, second.Intersect, Expression.Constant(caseComp));
					Expression r = Expression.Condition(ifNull, ifNotNull, ifNotNull1);

					result = new FragmentEffect(r, false);
					NextToken();
					return true;
			}

			result = default(FragmentEffect);
			return false;
		}

		/// <summary>
		/// Parses "(expr)" and reads the named DateTime property from it; the result is flagged
		/// through Styles so it converts toward the other operand's type in a comparison.
		/// </summary>
		private FragmentEffect DatePart(string propName)
		{
			NextToken();
			FragmentEffect hexp = SubExpr();

			MethodInfo getter = typeof(DateTime).GetProperty(propName).GetGetMethod();
			Type tout = hexp.Intersect.Type;
			FragmentEffect ret;
			if (IsNullable(tout))
			{
				ret = new FragmentEffect(Expression.Condition(Expression.Equal(hexp.Intersect, Expression.Constant(null)),
					Expression.Constant(-1), 
					Expression.Call(Expression.Convert(hexp.Intersect, typeof(DateTime)), getter)), true);
			}
			else
			{
				ret = new FragmentEffect(Expression.Call(hexp.Intersect, getter), true);
			}
			return ret;
		}

		private bool IsNullable(Type t)
		{
			// True only when ApplyStatic accepts the type and its generic definition is
			// Nullable<>; the second call would throw for a non-generic type, so the first check
			// must pass first.
			return PlainStylizer.ApplyStatic(t) && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Parses one argument and requires the comma after it, leaving Token on the next argument.
		/// </summary>
		private FragmentEffect GetArgument()
		{
			FragmentEffect arg1 = Line();
			if (!(Token == ",")) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, Position, Filter);
			NextToken();
			return arg1;
		}

		/// <summary>
		/// Reads raw characters up to endchar, consumes endchar, and then refills Token. For "[Unit
		/// Price]", the field name keeps its inner space because the tokenizer is bypassed.
		/// </summary>
		private string ReadUntil(char endchar)
		{
			StringBuilder sb = new StringBuilder();
			while (!Eof() && PeekChar() != endchar)
			{
				sb.Append(PeekChar());
				NextChar();
			}
			if (PeekChar() != endchar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextChar();
			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// Handles "{d '...'}", "{t '...'}" and "{ts '...'}": Token holds the letter code on entry,
		/// and the closing brace is required after the literal.
		/// </summary>
		private bool TryOdbcDate(string s, out FragmentEffect result) 
		{
			string cmp = Token;
			NextToken();
			if (!TryDateLiteral(cmp, true, out result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, cmp, Filter);
			if (Token != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextToken();
			return true;
		}
		private bool TryDateLiteral(string s, bool odbc, out FragmentEffect result)
		{
			int startPos = Position;

			string val = ReadString('\'');
			int fmt = odbc ? GetOdbcFormatIndex(s) : GetDateFormatIndex(s);
			// When the name is not a date keyword, Position is set back to just after the opening
			// quote and false is returned, so Primary goes on to its other cases.
			if (fmt < 0) {result = default(FragmentEffect); Position = startPos; return false;}
			string format = DateFormats[fmt];

			DateTime r;
			// The text must match the chosen format exactly, with the invariant culture; a known
			// keyword with badly formed text raises an error instead of falling through.
			if (DateTime.TryParseExact(val, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out r)) 
			{
				result = new FragmentEffect(Expression.Constant(r), true);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, val, Filter, format);
			result = default(FragmentEffect);			
			return false;
		}

		private int GetDateFormatIndex(string name)
		{
			switch (name.ToUpperInvariant())
			{
				case "DATE": return 0;
				case "TIME": return 1;
				case "TIMESTAMP": return 2;
				default: return -1;
			}
		}

		private int GetOdbcFormatIndex(string name)
		{
			switch (name.ToUpperInvariant())
			{
				case "D": return 0;
    			case "T": return 1;
				case "TS": return 2;
				default: return -1;
			}
		}
        
		private string ReadString(char endChar)
		{
			StringBuilder sb = new StringBuilder();
			if (!ReadStringChars(sb, endChar))
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Filter);

			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// Reads raw characters until a lone endChar. A doubled endChar is an escape for one
		/// literal copy: the first quote is skipped, and the second is appended as text. The result
		/// is false only when the input ends before a closing quote.
		/// </summary>
		private bool ReadStringChars(StringBuilder sb, char endChar)
		{
			while (!Eof())
			{
				if(PeekChar() == endChar)
				{
					NextChar();
					if (PeekChar() != endChar) //two ' is an escape, otherwise it means end of literal.
					{
						return true;
					}
				}
				sb.Append(PeekChar());
				NextChar();
			}

			return false;
		}
		#endregion		
	}
}
