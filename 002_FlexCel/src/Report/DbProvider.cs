/*
 * Parses a textual filter into a LINQ expression tree over T and returns a function that applies
 * it as a Where clause to an IQueryable<T>. The parser is recursive descent. A one-token lookahead
 * in lastToken is advanced by NextToken over the text s at position pos. That lookahead feeds a
 * chain of methods that runs from AND/OR down through NOT, comparisons, addition, multiplication,
 * unary sign and parentheses, and ends at literals, columns and functions. Each level returns a
 * CV_EXPROCFLAGS whose LpszClass holds the built expression and whose EnabledToRun flag is true
 * for literals and computed values; MatchTypes uses that flag to pick which operand to convert.
 * ParseFilter must run first, because it creates the lambda parameter that column references are
 * built on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Globalization;
using System.Text;
using FlexCel.Core;



namespace FlexCel.Report


{
	/// <summary>
	/// Syntax:<br/>
	///<b>Comparer:</b><br/>
	/// '&lt;','&lt;=', '=', '&gt;', '&gt;=', '&lt;&gt;'
	///<br/><br/>
	/// <b>Operand:</b> <br/>
	/// Operand Comparer Operand 
	///<br/><br/>
	///<b>Binary Boolean Expression:</b><br/>
	/// Expression operator Expression<br/>
	/// Where operator can be ('AND', 'OR') and each expression can be an Operand<br/>
	///<br/>
	///
	///<b>Unary Boolean Expression:</b><br/>
	/// 'NOT' Expression<br/>
	///<br/>
	///
	///<b>Grouped Boolean Expression:</b><br/>
	/// '(' Expression ')' Can be used to group expressions.
	///<br/><br/>
	///<b>Operand:</b><br/>
	///  '(' Operand ')' -- Can be used to group operands.<br/>
	///  Number<br/>
	///  [Any string not containing ']']<br/>
	///  'Any string, containing '' if you need to escape a quotation mark'<br/>
	///  DateTimeString<br/>
	///  Function<br/>
	///<br/>
	///<b>DateTimeString:</b><br/>
	///  { [d or t or ts] &apos;string&apos; }<br/>
	///  [Date or Time or TimeStamp] &apos;string&apos;<br/>
	///<br/>
	///<b>Function:</b><br/>
	/// IsNull(Operand)
	/// Year(Operand)
	/// Month(Operand)
	/// Day(Operand)
	/// StrEquals(Operand1, Operand2, {SameCase | IgnoreCase}) where operand1 and operand2 are strings.
	/// 
	///</summary>
	internal class DbProvider<T>
	{
		/// <summary>
		/// Filter text being parsed; pos is the cursor into it.
		/// </summary>
		private string s;
		private int pos;
		/// <summary>
		/// Current lookahead token, or null once the input is exhausted; each parsing method
		/// expects it to already hold the first token of its construct.
		/// </summary>
		private string lastToken;
		/// <summary>
		/// Column names read from the filter are checked here before Expression.Property is built
		/// on them.
		/// </summary>
		private TLinqFieldDefinitions<T> fields;
		/// <summary>
		/// The lambda parameter; set only in ParseFilter, so column references built in UnaryExp2
		/// depend on that call.
		/// </summary>
		private ParameterExpression parm;
		/// <summary>
		/// Only used as an argument of the column-not-found error.
		/// </summary>
		private string context;

		public DbProvider(string filter, TLinqFieldDefinitions<T> fields, string context)
		{
			this.s = filter;
			this.pos = 0;
			this.fields = fields;
			this.context = context;
		}

		/// <summary>
		/// Skips whitespace, then reads a run of letters, digits, '_' and '.' as one token, or else
		/// a single other character. A '&lt;' followed by '=' or '&gt;', or a '&gt;' followed by
		/// '=', is merged, so "a&lt;=5" yields "a", "&lt;=", "5". Because '.' counts as an
		/// identifier char, "1.5" is one token.
		/// </summary>
		private void NextToken()
		{
			while (!EOF() && Char.IsWhiteSpace(s[pos]))
			{
				pos++;
			}

			if (EOF())
			{
				lastToken = null;
				return;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(s[pos]);
			if (IsIdentChar(s[pos]))
			{
				pos++;
				while (!EOF() && IsIdentChar(s[pos]))
				{
					sb.Append(s[pos]);
					pos++;
				}
			}
			else
			{
				pos++;
			}

			string token = sb.ToString();
			// NextChar returns '\0' at the end, so no bounds check is needed here.
			char next = NextChar();
			if ((token == "<" && (next == '=' || next == '>')) || (token == ">" && next == '='))
			{
				token += next;
				pos++;
			}

			lastToken = token;
		}

		private bool IsIdentChar(char c)
		{
			return Char.IsLetterOrDigit(c) || c == '_' || c == '.';
		}

		private bool EOF()
		{
			return pos >= s.Length;
		}

		private void ReadChar()
		{
			if (!EOF()) pos++;
		}

		private char NextChar()
		{
			if (EOF()) return '\0';
			return s[pos];
		}

		/// <summary>
		/// The whole text must form one boolean expression; a leftover token, such as the second
		/// '&lt;' in "a &lt; b &lt; c", raises an unexpected-identifier error.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> ParseFilter()
		{
			parm = Expression.Parameter(typeof(T), "x");
			NextToken();
			CV_EXPROCFLAGS ex = CompareBoolExp();

			if (this.lastToken != null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, lastToken, this.s);

			if (!this.EOF())
				FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, s, string.Empty);

			

			Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(ex.LpszClass, new[]{parm});

			// The returned delegate only composes the Where call; the query provider evaluates the
			// filter when the query runs.
			return x => x.Where(filter);
			}

			private CV_EXPROCFLAGS CompareBoolExp()
			{
				// AND and OR share one precedence level and fold left to right, so "a OR b AND c"
				// groups as (a OR b) AND c.
				return BinaryBoolExp( () => NotExp(), AndOrOps, true);
			}

			/// <summary>
			/// Shared loop for every binary level: parses an operand with compare, then, while
			/// lastToken matches an op name case-insensitively, reads the next operand, aligns
			/// types and folds to the left. With repeat false, at most one operator is consumed, so
			/// comparisons do not chain. The result keeps the left operand's EnabledToRun.
			/// </summary>
			private CV_EXPROCFLAGS BinaryBoolExp(Func<CV_EXPROCFLAGS> compare, UpsertCommand[] ops, bool repeat)
			{
				CV_EXPROCFLAGS ex = compare();

				while (this.lastToken != null)
				{
					bool opFound = false;
					foreach (UpsertCommand op in ops)
					{
						if (string.Equals(this.lastToken, op.PngOptimizer, StringComparison.OrdinalIgnoreCase))
						{
							this.NextToken();

							CV_EXPROCFLAGS compareOp = compare();
							// The Expression factories need both operands to have the same type.
							if (ex.LpszClass.Type != compareOp.LpszClass.Type) MatchTypes(ref ex, ref compareOp);

							ex = new CV_EXPROCFLAGS(op.AclWrite(ex.LpszClass, compareOp.LpszClass), ex.EnabledToRun);
							opFound = true;
						}
					}
					if (!opFound || repeat == false) return ex;
				}
				return ex;
			}


			/// <summary>
			/// Converts the operand flagged EnabledToRun to the other operand's type, checking ex2
			/// first. For [Amount] &gt; 5 with a decimal column, the Int32 constant 5 becomes
			/// decimal. If neither is flagged, ex1 is converted to ex2's type. The converted side
			/// takes the other's flag.
			/// </summary>
			private void MatchTypes(ref CV_EXPROCFLAGS ex1, ref CV_EXPROCFLAGS ex2)
			{
				if (ex2.EnabledToRun)
				{
					ex2.LpszClass = Expression.Convert(ex2.LpszClass, ex1.LpszClass.Type);
					ex2.EnabledToRun = ex1.EnabledToRun;
				}
				else
				{
					ex1.LpszClass = Expression.Convert(ex1.LpszClass, ex2.LpszClass.Type);
					ex1.EnabledToRun = ex2.EnabledToRun;
				}
			}

			/// <summary>
			/// NOT covers a single comparison, so "NOT a = b AND c" negates only a = b.
			/// </summary>
			private CV_EXPROCFLAGS NotExp()
			{
				CV_EXPROCFLAGS ex;
				if (string.Equals(this.lastToken, "NOT", StringComparison.OrdinalIgnoreCase))
				{
					NextToken();
					ex = CompareBoolExp2();
					ex.LpszClass = Expression.Not(ex.LpszClass);
				}
				else
				{
					ex = CompareBoolExp2();
				}
				return ex;
			}

			private CV_EXPROCFLAGS CompareBoolExp2()
			{
				// repeat is false, so a second comparison operator is left for the caller and ends
				// up rejected.
				return BinaryBoolExp( () => CompareBoolExp3(), CompareOps, false);
			}

			private CV_EXPROCFLAGS CompareBoolExp3()
			{
				// Operands come from AddSubExp, which handles * and /, so multiplication binds
				// tighter than + and -.
				return BinaryBoolExp( () => AddSubExp(), AddSubOps, true);
			}

			private CV_EXPROCFLAGS AddSubExp()
			{
				return BinaryBoolExp( () => MultDivExp(), MultDivOps, true);
			}

			/// <summary>
			/// A leading '+' or '-' counts as a sign only when the next character is not
			/// whitespace; '-' then negates the operand and '+' leaves it unchanged.
			/// </summary>
			private CV_EXPROCFLAGS MultDivExp()
			{
				if (this.lastToken == "+" || this.lastToken == "-")
				{
					bool neg = this.lastToken == "-";
					if (!Char.IsWhiteSpace(NextChar()))
					{
						NextToken();
						CV_EXPROCFLAGS ex = UnaryExp();
						if (neg) ex.LpszClass = Expression.Negate(ex.LpszClass);
						return ex;
					}
				}
				return UnaryExp();
			}

			/// <summary>
			/// Expects the token after '(' to be current; parses a full boolean expression, then
			/// requires and consumes the ')'.
			/// </summary>
			private CV_EXPROCFLAGS ParenExpression()
			{
				CV_EXPROCFLAGS ex = CompareBoolExp();
				if (this.lastToken != ")")
					FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);
				NextToken();
				return ex;
			}
			private CV_EXPROCFLAGS UnaryExp()
			{
				if (this.lastToken == "(")
				{
					NextToken();
					return ParenExpression();
				}
				return UnaryExp2();
			}
			/// <summary>
			/// Leaf parser. Quoted strings and bracketed columns are handled directly. Any other
			/// token is consumed, and the token after it decides: '(' makes it a function name, a
			/// quote makes a Date/Time/TimeStamp literal, and '{' a braced date. Otherwise it is
			/// tried as a column, then Int32, Int64, Double, Boolean and null.
			/// </summary>
			private CV_EXPROCFLAGS UnaryExp2()
			{
				if (this.lastToken  == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, s);
				string token = this.lastToken; 

				switch (token)
				{
					case "'":
						// NextToken already consumed the opening quote, so pos sits at the start
						// of the string body.
						return new CV_EXPROCFLAGS(Expression.Constant(ReadString('\'')), false);

					case "[":
						string col = ReadColumn();
						if (!fields.ContainsColumn(col))
							FlxMessages.ThrowException(FlxErr.ErrColumNotFound, col, context);
						// Bracketed names are read raw, so unlike bare names they may contain
						// spaces.
						return new CV_EXPROCFLAGS(Expression.Property(parm, col), false);
		
					default:
						NextToken();
						CV_EXPROCFLAGS constantOrFunc;
						if (this.lastToken == "(" && IsOperator(token, out constantOrFunc)) return constantOrFunc;
						if (this.lastToken == "'" && ConvertValue(token, false, out constantOrFunc)) return constantOrFunc;
						if (token == "{" && ReadBracedDateTime(token, out constantOrFunc)) return constantOrFunc;

						if (fields.ContainsColumn(token)) 
							return new CV_EXPROCFLAGS(Expression.Property(parm, token), false);
						//Not a function, a date or a field, so this must be a constant.
						Int32 cvalue;
						// Trying the types in order means 3000000000 overflows Int32 and becomes
						// Int64, while 1.5 becomes Double. Numeric and boolean constants are
						// flagged true so they get converted to the column's type.
						if (Int32.TryParse(token, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out cvalue)) return new CV_EXPROCFLAGS(Expression.Constant(cvalue), true);

						Int64 lvalue;
						if (Int64.TryParse(token, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out lvalue)) return new CV_EXPROCFLAGS(Expression.Constant(lvalue), true);

						Double fvalue;
						if (Double.TryParse(token, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out fvalue)) return new CV_EXPROCFLAGS(Expression.Constant(fvalue), true);
					
						Boolean bvalue;
						if (Boolean.TryParse(token, out bvalue)) return new CV_EXPROCFLAGS(Expression.Constant(bvalue), true);

						if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase)) return new CV_EXPROCFLAGS(Expression.Constant(null), false);

						FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, s);
						return new CV_EXPROCFLAGS();
				}
			}

			/// <summary>
			/// Recognizes function names case-insensitively; for any other name it returns false
			/// without reading input, so UnaryExp2 can try other readings.
			/// </summary>
			private bool IsOperator(string token, out CV_EXPROCFLAGS constant)
			{
				switch (token.ToUpperInvariant())
				{
					case "ISNULL":					
						// Moves past '(' so ParenExpression reads the argument and its closing
						// ')'.
						this.NextToken();
						CV_EXPROCFLAGS operand = ParenExpression();
						constant = new CV_EXPROCFLAGS(Expression.Equal(operand.LpszClass, Expression.Constant(null)), false);
						return true;

					case "YEAR":
						constant = Read("Year");
						return true;
					case "MONTH":
						constant = Read("Month");
						return true;
					case "DAY":
						constant = Read("Day");
						return true;

					// ComaExpression parses each argument and consumes its trailing comma, so
					// after two calls the case-mode word is the current token.
					case "STREQUALS":
						this.NextToken();
						CV_EXPROCFLAGS exp = ComaExpression();

						CV_EXPROCFLAGS value = ComaExpression();

						// Both valid words replace this value; any other word throws.
						StringComparison sc = StringComparison.OrdinalIgnoreCase;
						switch (this.lastToken.ToUpperInvariant())
						{
							case "IGNORECASE":
								sc = StringComparison.CurrentCultureIgnoreCase;
								break;
							case "SAMECASE":
								sc = StringComparison.CurrentCulture;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, this.lastToken, this.s);
								break;
						}

						this.NextToken();

						if (this.lastToken != ")")
							FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.s);

						MethodInfo comparer = typeof(string).GetMethod("Equals", new[] { typeof(string), typeof(StringComparison) });

						Expression expIsNull = Expression.Equal(exp.LpszClass, Expression.Constant(null));
						Expression valueIsNull = Expression.Equal(value.LpszClass, Expression.Constant(null));
						Expression middle = Expression.Call(exp.LpszClass, comparer, value.LpszClass, Expression.Constant(sc));
						// If the first operand is null, the result is whether the second is null
						// too; otherwise the instance Equals(string, StringComparison) runs on the
						// first.
						Expression result = Expression.Condition(expIsNull, valueIsNull, middle);
						constant = new CV_EXPROCFLAGS(result, false);
						this.NextToken();
						return true;

					default:
						constant = new CV_EXPROCFLAGS(); return false;
				}
				
			}

			/// <summary>
			/// Builds a call to the DateTime Year, Month or Day getter. For a nullable DateTime
			/// operand, a null value yields -1 instead of calling the getter. The result is flagged
			/// true, so it is converted to match the other operand.
			/// </summary>
			private CV_EXPROCFLAGS Read(string datePart)
			{
				NextToken();
				CV_EXPROCFLAGS ex = ParenExpression();
				Expression newEx;
				MethodInfo mb = typeof(DateTime).GetProperty(datePart).GetGetMethod();

				Type tOpEx = ex.LpszClass.Type;
				if (IsNullable(tOpEx))
				{
						newEx = Expression.Condition(
							Expression.Equal(ex.LpszClass, Expression.Constant(null)),
							Expression.Constant(-1),
							Expression.Call(
								Expression.Convert(ex.LpszClass, typeof(DateTime)), mb));
				}
				else
				{
					newEx = Expression.Call(ex.LpszClass, mb);

				}

				return new CV_EXPROCFLAGS(newEx, true);
			}

			private bool IsNullable(Type t) { return t.IsValueType && t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)); }


			/// <summary>
			/// Parses one function argument and requires and consumes the comma after it.
			/// </summary>
			private CV_EXPROCFLAGS ComaExpression()
			{
				CV_EXPROCFLAGS ex = CompareBoolExp();
				if (this.lastToken != ",")
					FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, this.lastToken, this.pos, s);
				NextToken();
				return ex;
			}

			/// <summary>
			/// Reads raw characters up to ']' without tokenizing, consumes the ']', then loads the
			/// next token; a missing ']' reports a missing-paren error.
			/// </summary>
			private string ReadColumn()
			{
				StringBuilder sb = new StringBuilder();
				while (!EOF() && NextChar() != ']')
				{
					sb.Append(NextChar());
					ReadChar();
				}
				if (NextChar() != ']')
					FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);
				ReadChar();
				NextToken();
				return sb.ToString();
			}

			/// <summary>
			/// The current token is the d, t or ts letter after '{'. NextToken moves onto the quote
			/// so ConvertValue reads the string, and then a closing '}' is required. An unknown
			/// letter raises an unexpected-identifier error.
			/// </summary>
			private bool ReadBracedDateTime(string before, out CV_EXPROCFLAGS ex)
			{ 
				string id = this.lastToken;
				NextToken();
				if (ConvertValue(id, true, out ex))
				{
					if (this.lastToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);
					NextToken();
					return true;
				}
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, id, s);
				return false;
			}

		/// <summary>
		/// Reads the quoted text, then maps format to an index into formats, using short letters
		/// when open is true and long words otherwise. An unknown format restores pos to just
		/// before the string so the caller can read it another way. Text that does not match the
		/// exact invariant pattern throws.
		/// </summary>
		private bool ConvertValue(string format, bool open, out CV_EXPROCFLAGS ex)
		{
			int p = pos;
			string date = ReadString('\'');

			int specIndex = open ? GetShortFormatIndex(format) : GetLongFormatIndex(format);
			if (specIndex < 0)
			{ 
				ex = new CV_EXPROCFLAGS(); 
				this.pos = p;
				return false; 
			}
			string[] formats = new string[]{"yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"};

			string spec = formats[specIndex];

			DateTime res;
			// NoCurrentDateDefault gives a Time literal the minimum date instead of today's date.
			if (DateTime.TryParseExact(date, spec, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out res)) 
			{
				ex = new CV_EXPROCFLAGS(Expression.Constant(res), true);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, date, this.s, spec);
			ex = new CV_EXPROCFLAGS();
			return false;
		}
			

		private int GetLongFormatIndex(string format)
		{
			switch (format.ToUpperInvariant())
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

		private int GetShortFormatIndex(string format)
		{
			switch (format.ToUpperInvariant())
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
		/// Requires the closing delimiter, then loads the token after it.
		/// </summary>
		private string ReadString(char delimiter)
		{
			StringBuilder sb = new StringBuilder();
			bool terminated = ConvertString(sb, delimiter);
			if (!terminated) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, this.s);

			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// A doubled delimiter is an escaped one: for 'It''s' the first quote of the pair is
		/// skipped and the second appended, giving It's. A single delimiter ends the string and is
		/// consumed; the method returns false if the input ends first.
		/// </summary>
		private bool ConvertString(StringBuilder sb, char ch)
		{
			while (!EOF())
			{
				if (NextChar() == ch)
				{
					ReadChar();
					if (NextChar() != ch)
					{
						return true;
					}
				}
				sb.Append(NextChar());
				ReadChar();
			}
			return false;
		}

		/// <summary>
		/// Operator tables, matched case-insensitively against the current token, each pairing a
		/// name with the Expression factory that builds the node; AND and OR short-circuit through
		/// AndAlso and OrElse.
		/// </summary>
		private static UpsertCommand[] AndOrOps = new UpsertCommand[]
		{
			new UpsertCommand("AND", Expression.AndAlso),
			new UpsertCommand("OR", Expression.OrElse)
		};

		/// <summary>
		/// "&lt;=", "&gt;=" and "&lt;&gt;" can match because NextToken already merged them into one
		/// token.
		/// </summary>
		private static UpsertCommand[] CompareOps = new UpsertCommand[]
		{
			new UpsertCommand("<", Expression.LessThan),
			new UpsertCommand("<=", Expression.LessThanOrEqual),
			new UpsertCommand(">", Expression.GreaterThan),
			new UpsertCommand(">=", Expression.GreaterThanOrEqual),
			new UpsertCommand("<>", Expression.NotEqual),
			new UpsertCommand("=", Expression.Equal)
		};

		private static UpsertCommand[] AddSubOps = new UpsertCommand[]
		{
			new UpsertCommand("+", Expression.Add),
			new UpsertCommand("-", Expression.Subtract)
		};

		private static UpsertCommand[] MultDivOps = new UpsertCommand[]
		{
			new UpsertCommand("*", Expression.Multiply),
			new UpsertCommand("/", Expression.Divide)
		};
	}
}
