/*
 * Turns a textual filter such as [Price] > 5 AND NOT ISNULL([Name]) into a LINQ expression tree
 * over T, and returns a function that applies it as a Where clause to an IQueryable<T>. A
 * hand-written tokenizer keeps a cursor into the filter text and one current token. A
 * recursive-descent parser climbs precedence levels from AND/OR down through NOT, comparisons,
 * addition, multiplication, unary signs and primary values. Column references become property
 * accesses on one shared lambda parameter and are checked against the supplied field definitions.
 * Literals, dates and a few functions become constants or calls, and errors are raised through
 * FlxMessages.ThrowException.
 */
using System;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Single-pass parser whose state is the filter text, a cursor and the current token; Parse
	/// drives the whole process.
	/// </summary>
	internal class TypePair<T>
	{
		/// <summary>
		/// Filter text being parsed; it is also passed into every error message.
		/// </summary>
		private string s;
		/// <summary>
		/// Cursor into s pointing at the next unread character, so it is always one step past the
		/// current token.
		/// </summary>
		private int _pos;
		/// <summary>
		/// Current lookahead token, or null once the text is exhausted.
		/// </summary>
		private string _Token;
		private TLinqFieldDefinitions<T> _TransferTable;
		/// <summary>
		/// Lambda parameter created by Parse; every column reference becomes a property access on
		/// it, so it must exist before any value is parsed.
		/// </summary>
		private ParameterExpression x;
		/// <summary>
		/// Used only to name the table when a bracketed column is not found.
		/// </summary>
		private string tableName;

		/// <summary>
		/// Only stores the inputs and puts the cursor at the start; nothing is parsed until Parse
		/// is called.
		/// </summary>
		public TypePair(string s, TLinqFieldDefinitions<T> dataTable, string TableName)
		{
			this.s = s;
			_pos = 0;
			_TransferTable = dataTable;
			tableName = TableName;
		}

		#region Parser
		/// <summary>
		/// Reads the next token into _Token: a run of identifier characters, or a single other
		/// character, with "&lt;=", "&lt;&gt;" and "&gt;=" merged into one token.
		/// </summary>
		private void _NextToken()
		{
			while (!Eof() && char.IsWhiteSpace(s[_pos]))
				_pos++;

			if (Eof())
			{
				_Token = null;
				return;
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(s[_pos]);

			// Because '.' counts as an identifier character, "1.5" and "Customer.Name" each come
			// out as one token.
			if (IsIdChar(s[_pos]))
			{
				_pos++;
				while (!Eof() && IsIdChar(s[_pos]))
				{
					sb.Append(s[_pos]);
					_pos++;
				}
			}
			else
			{
				_pos++;
			}

			string token = sb.ToString();

			char c = _NextChar();

			// Two-character operators are joined by peeking at the character right after the
			// first, e.g. "<" followed by ">" becomes "<>".
			if ((token == "<" && (c == '=' || c == '>')) ||
				(token == ">" && c == '='))
			{
				token += c;
				_pos++;
			}
			_Token = token;
		}

		private bool IsIdChar(char c)
		{
			if (char.IsLetterOrDigit(c) || (c == '_') || (c == '.'))
				return true;

			return false;
		}

		private bool Eof()
		{
			return _pos >= s.Length;
		}

		private void _NextPos()
		{
			if (!Eof())
				_pos++;
		}

		/// <summary>
		/// Peeks without consuming; '\0' at end of text lets callers compare without checking Eof
		/// first.
		/// </summary>
		private char _NextChar()
		{
			if (Eof())
				return '\0';

			return s[_pos];
		}

		/// <summary>
		/// Primes the first token, parses the whole text as one boolean expression, and wraps it as
		/// x =&gt; expression inside a Where call.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> Parse()
		{
			x = Expression.Parameter(typeof(T), "x");
			_NextToken();
            ExpressionResult result = _ParseOr();
			// Anything left after a complete expression, e.g. a stray ")" or a second value, is
			// rejected rather than ignored.
			if (_Token != null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, _Token, this.s);

			if (!Eof())
				FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, this.s, string.Empty);

			Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(result.Expression, x);

			// The filter stays an expression tree, so an IQueryable provider can translate it
			// instead of running compiled code.
			return dataTable => dataTable.Where(filter);
		}

		private ExpressionResult _ParseOr()
		{
			return _ParseLogical();
		}

		/// <summary>
		/// Generic binary level: parses a left operand with op, then, while the current token
		/// matches one of the operators (case-insensitively), parses a right operand and folds it
		/// into Left, so "a - b - c" becomes (a - b) - c. With repeat false, the loop runs only
		/// once.
		/// </summary>
		private ExpressionResult _ParseOperatorLevel(BinOp[] operators, Func<ExpressionResult> op, bool repeat)
		{
			ExpressionResult Left = op();
			if (_Token == null)
				return Left;

			bool foundOp;
			do
			{
				foundOp = false;
				foreach (BinOp cOp in operators)
				{
					if (string.Equals(_Token, cOp.id, StringComparison.OrdinalIgnoreCase))
					{
						_NextToken();
						ExpressionResult right = op();

                        // Expression.Add, Equal and the others need both sides to share a type, so
                        // mismatches are converted first.
                        if (Left.Expression.Type != right.Expression.Type)
                        {
                            _ConvertTypes(ref Left, ref right);
                        }

                        // The combined node keeps the left side's IsConstant flag.
                        Left = new ExpressionResult(cOp.Generate(Left.Expression, right.Expression), Left.IsConstant);
						
						foundOp = true;
					}
				}
			}
			while (foundOp && repeat);

			return Left;
		}

		/// <summary>
		/// Converts the constant side to the other side's type. When the right side is not
		/// constant, the left is converted instead; e.g. [Price] (double) &gt; 5 (int) turns the 5
		/// into a double, while int [Qty] = double [Price] converts [Qty].
		/// </summary>
		private void _ConvertTypes(ref ExpressionResult Left, ref ExpressionResult right)
		{
			if (right.IsConstant)
			{
				right.Expression = Expression.Convert(right.Expression, Left.Expression.Type);
				right.IsConstant = Left.IsConstant;
			}
			else
			{
				Left.Expression = Expression.Convert(Left.Expression, right.Expression.Type);
				Left.IsConstant = right.IsConstant;
			}
		}

		/// <summary>
		/// AND and OR share one level, so they bind left to right: "a OR b AND c" is (a OR b) AND
		/// c.
		/// </summary>
		private ExpressionResult _ParseLogical()
		{
			return _ParseOperatorLevel(logicalOperators, _ParseNot, true);
		}

		/// <summary>
		/// NOT covers only the next comparison: "NOT a = 1 AND b = 2" is (NOT a = 1) AND b = 2.
		/// </summary>
		private ExpressionResult _ParseNot()
		{
            ExpressionResult result;
            if (string.Equals(_Token, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                _NextToken();
                result = _ParseRelational();
                result.Expression = Expression.Not(result.Expression);
            }
            else
            {
                result = _ParseRelational();
            }
            return result;
		}

		/// <summary>
		/// Passes repeat as false, so comparisons are not looped the way sums and products are.
		/// </summary>
		private ExpressionResult _ParseRelational()
		{
			return _ParseOperatorLevel(relOperators, _ParseAdd, false);
		}
		
		private ExpressionResult _ParseAdd()
		{
			return _ParseOperatorLevel(sumOperators, _ParseMul, true);
		}
		
		private ExpressionResult _ParseMul()
		{
			return _ParseOperatorLevel(mulOperators, _ParseUnary, true);
		}

		/// <summary>
		/// A sign counts as unary only when the next character is not whitespace: "-5" negates 5,
		/// while "- 5" goes to _ParsePrimary with "-" as the token. A leading "+" is simply
		/// dropped.
		/// </summary>
		private ExpressionResult _ParseUnary()
		{
            if (_Token == "+" || _Token == "-")
            {
                bool negate = _Token == "-";
                if (!char.IsWhiteSpace(_NextChar()))
                {
                    _NextToken();
                    ExpressionResult result = _ParsePrimary();
                    if (negate)
                        result.Expression = Expression.Negate(result.Expression);
                    return result;
                }
            }
            return _ParsePrimary();
		}

		private ExpressionResult _ParsePrimary()
		{
			if (_Token == "(")
			{
				_NextToken();
				return _ParseParen();
			}
			return _ParseValue();
		}


		/// <summary>
		/// Expects _Token to be the first token inside the parentheses, and leaves _Token on the
		/// token after ")".
		/// </summary>
		private ExpressionResult _ParseParen()
		{
			ExpressionResult result = _ParseOr();
			if (_Token != ")")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.s);
			_NextToken();
			return result;
		}

		/// <summary>
		/// Parses one operand: a bracketed column, a quoted string, a function call, a date
		/// literal, a bare column name, a number, a bool or null. The checks run in that order, so
		/// a bare token that names a column wins over reading it as a number.
		/// </summary>
		private ExpressionResult _ParseValue()
		{
			if (_Token == null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, this.s);

            switch (_Token)
            {
                case "[":
                    {

					    // Reads raw characters up to ']', so names with spaces work: "[Unit
					    // Price]" gives the column "Unit Price".
					    string id = _GetUntil(']');

					    if (!_TransferTable.ContainsColumn(id))
						    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, id, tableName);

					    return new ExpressionResult(Expression.Property(x, id), false);
                    }
                // String literals are flagged non-constant, so in a type mismatch the other side
                // gets converted.
                case "'":
                    return new ExpressionResult(Expression.Constant(_GetSimpleString('\'')), false);

            }



			// One token of lookahead past the identifier tells a function call, "(", or a date
			// keyword followed by a quote apart from a plain name.
			string token = _Token;
			_NextToken();

			if (_Token == "(")
			{
				ExpressionResult func;
				if (_ParseFunction(token, out func))
					return func;
			}

			if (_Token == "'")
			{
				ExpressionResult asDateTime;
				if (_TryAsDateTime(token, false, out asDateTime))
					return asDateTime;
			}

			// For "{", _Token is already the format letter, e.g. "d" in {d '2003-10-10'}.
			if (token == "{")
			{
				ExpressionResult asFormattedDateTime;
				if (_TryAsFormattedDateTime(token, out asFormattedDateTime))
					return asFormattedDateTime;
			}

			if (_TransferTable.ContainsColumn(token))
				return new ExpressionResult(Expression.Property(x, token), false);

			// Numbers take the narrowest type that fits: "5" is an int, "3000000000" fails int and
			// becomes a long, and "1.5" becomes a double.
			int i;
			unchecked
			{
				if (int.TryParse(token, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out i))
					return new ExpressionResult(Expression.Constant(i), true);
			}

			long l;
			unchecked
			{
				if (long.TryParse(token, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out l))
					return new ExpressionResult(Expression.Constant(l), true);
			}

			double d;
			if (double.TryParse(token, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out d))
				return new ExpressionResult(Expression.Constant(d), true);

			bool b;
			if (bool.TryParse(token, out b))
				return new ExpressionResult(Expression.Constant(b), true);

			// Null is typed as object and flagged non-constant.
			if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase))
				return new ExpressionResult(Expression.Constant(null), false);

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, this.s);
			return new ExpressionResult();
		}

		/// <summary>
		/// Entered with _Token on "(". It returns false for unknown names without consuming
		/// anything, so the caller can fall back to other readings of the identifier.
		/// </summary>
		private bool _ParseFunction(string Id, out ExpressionResult func)
		{
			switch (Id.ToUpperInvariant())
			{
				// ISNULL(expr) becomes expr == null.
				case "ISNULL":
					_NextToken();
					ExpressionResult Expr = _ParseParen();
					func = new ExpressionResult(Expression.Equal(Expr.Expression, Expression.Constant(null)), false);
					return true;
				case "YEAR":
					func = _ReadDateProp("Year");
					return true;
				case "MONTH":
					func = _ReadDateProp("Month");
					return true;
				case "DAY":
					func = _ReadDateProp("Day");
					return true;
				// STREQUALS(a, b, IGNORECASE|SAMECASE); each of the first two arguments must end
				// with a comma, and the third must be one of the two keywords.
				case "STREQUALS":
				{
					_NextToken();
					ExpressionResult left = _ParseArgument();
					ExpressionResult right = _ParseArgument();
					StringComparison comp = StringComparison.OrdinalIgnoreCase;

					switch (_Token.ToUpperInvariant())
					{
						case "IGNORECASE": comp = StringComparison.CurrentCultureIgnoreCase; break;
						case "SAMECASE": comp = StringComparison.CurrentCulture; break;
						default: FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, _Token, this.s); break;
					}

					_NextToken();
					if (_Token != ")")
						FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.s);

					MethodInfo m = typeof(String).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
                    
                    Expression condIsNull = Expression.Equal(left.Expression, Expression.Constant(null)); //left == null
				    Expression issueIsNull = Expression.Equal(right.Expression, Expression.Constant(null)); //right == null

                    Expression callEquals = Expression.Call(left.Expression, m, right.Expression, Expression.Constant(comp));

					// Guards against calling Equals on a null left side: two nulls are equal, and
					// a null left with a non-null right is not.
					Expression cond = Expression.Condition(condIsNull, issueIsNull, callEquals);//left == null ? right == null : left.Equals(Right, comparer);

					func = new ExpressionResult(cond, false);

					_NextToken();
					return true;
				}
			}

			func = new ExpressionResult();
			return false;
		}

		/// <summary>
		/// Shared by YEAR, MONTH and DAY: reads the parenthesized argument and calls the named
		/// DateTime property getter on it.
		/// </summary>
		private ExpressionResult _ReadDateProp(string Prop)
		{
			_NextToken();
            ExpressionResult p = _ParseParen();
			MethodInfo m = typeof(DateTime).GetProperty(Prop).GetGetMethod();
			Expression ret;
			Type type = p.Expression.Type;
			// For a Nullable<DateTime> argument, a null value yields -1 instead of throwing;
			// otherwise the value is unwrapped before the call.
			if (TypeSupportsNull(type))
			{
				ret = Expression.Condition(Expression.Equal(p.Expression, Expression.Constant(null)),
				Expression.Constant(-1), Expression.Call(Expression.Convert(p.Expression, typeof(DateTime)), m));
			}
			else
				ret = Expression.Call(p.Expression, m);

			// Flagged constant, so in a mixed-type comparison the date part is the side that gets
			// converted.
			return new ExpressionResult(ret, true);
		}

        /// <summary>
        /// True only for Nullable&lt;T&gt; value types.
        /// </summary>
        private bool TypeSupportsNull(Type type)
        {
            return TFlxUtils.TypeIsValueType(type) && type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

		/// <summary>
		/// Parses one function argument and consumes the comma that must follow it.
		/// </summary>
		private ExpressionResult _ParseArgument()
		{
			ExpressionResult result = _ParseOr();
			if (_Token != ",")
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, _Token, _pos, this.s);
			_NextToken();
			return result;
		}

        /// <summary>
        /// Reads raw characters, whitespace included, up to c, skips c, then loads the next token.
        /// </summary>
        private string _GetUntil(char c)
		{
			StringBuilder sb = new StringBuilder();
			while (!Eof() && _NextChar() != c)
			{
				sb.Append(_NextChar());
				_NextPos();
			}

			if (_NextChar() != c)
				 FlxMessages.ThrowException(FlxErr.ErrMissingParen, s);

			_NextPos();
			_NextToken();
			return sb.ToString();
		}

        //This is created to parse dates with a nice formatting type, like {d '2003-10-10'}, 
        //{ts '2003-10-10 10:10:10'} or {t '10:10:10'}.
		private bool _TryAsFormattedDateTime(string token, out ExpressionResult result)
		{
			// _Token holds the format letter; stepping past it leaves _Token on the quote that
			// opens the value.
			string dateType = _Token;
			_NextToken();
			if (!_TryAsDateTime(dateType, true, out result))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, dateType, this.s);

			if (_Token != "}")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.s);
			_NextToken();

			return true;
		}

		/// <summary>
		/// Reads the quoted value and chooses a format from the keyword: DATE, TIME or TIMESTAMP
		/// when plain, d, t or ts inside braces. An unknown keyword returns false with the cursor
		/// moved back to before the string.
		/// </summary>
		private bool _TryAsDateTime(string token, bool formattedDate, out ExpressionResult expr)
		{
			int curPos = _pos;
			string value = _GetSimpleString('\'');
			int format = formattedDate ? _GetIndexFormat(token) : _GetIndexFormatTime(token);
			if (format < 0)
			{
				expr = new ExpressionResult();
				_pos = curPos;
				return false;
			}
			string[] formats = new string[]{
               /* 0 */	"yyyy-MM-dd",
               /* 1 */	"HH:mm:ss",
               /* 2 */	"yyyy-MM-dd HH:mm:ss"};

			string strFormat = formats[format];

			DateTime val;
			// Exact invariant-culture parsing; with NoCurrentDateDefault, a time-only value such
			// as '10:10:10' gets the date 0001-01-01, not today.
			if (DateTime.TryParseExact(value, strFormat, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out val))
			{
				expr = new ExpressionResult(Expression.Constant(val), true);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, value, this.s, strFormat);

			expr = new ExpressionResult();
			return false;
		}

		/// <summary>
		/// Maps the plain keywords to indexes into the formats array in _TryAsDateTime; -1 means
		/// not a date keyword.
		/// </summary>
		private int _GetIndexFormatTime(string format)
		{
			switch (format.ToUpperInvariant())
			{
				case "DATE": return 0;
				case "TIME": return 1;
				case "TIMESTAMP": return 2;
				default: return -1;
			}
		}

		/// <summary>
		/// Same mapping as _GetIndexFormatTime, for the short letters used inside braces.
		/// </summary>
		private int _GetIndexFormat(string format)
		{
			switch (format.ToUpperInvariant())
			{
				case "D": return 0;
				case "T": return 1;
				case "TS": return 2;
				default: return -1;
			}
		}

        /// <summary>
        /// Reads a quoted literal starting after the opening quote, throws if it never closes, then
        /// advances to the next token.
        /// </summary>
        private string _GetSimpleString(char end)
		{
			StringBuilder sb = new StringBuilder();
			bool found = _TryGetSimpleString(sb, end);

			if (!found)
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, this.s);

			_NextToken();
			return sb.ToString();
		}

        /// <summary>
        /// A doubled delimiter stands for one literal character, so 'O''Brien' yields O'Brien; a
        /// single delimiter ends the string and is consumed.
        /// </summary>
        private bool _TryGetSimpleString(StringBuilder sb, char c)
        {
            while (!Eof())
            {
                if (_NextChar() == c)
                {
                    _NextPos();
                    if (_NextChar() != c)
                        return true;
                }
                sb.Append(_NextChar());
                _NextPos();
            }
            return false;
        }

		/// <summary>
		/// The id strings are compared with the tokenizer's output, so each must match one complete
		/// token.
		/// </summary>
		private static BinOp[] logicalOperators = new BinOp[]{
            new BinOp("AND", Expression.AndAlso),
            new BinOp("OR", Expression.OrElse)};

		/// <summary>
		/// "&lt;=", "&gt;=" and "&lt;&gt;" can match here only because _NextToken already joined
		/// them into single tokens.
		/// </summary>
		private static BinOp[] relOperators = new BinOp[]{
            new BinOp("<", Expression.LessThan),
            new BinOp("<=", Expression.LessThanOrEqual),
            new BinOp(">", Expression.GreaterThan),
            new BinOp(">=", Expression.GreaterThanOrEqual),
            new BinOp("<>", Expression.NotEqual),
            new BinOp("=", Expression.Equal)};

		private static BinOp[] sumOperators = new BinOp[]{
            new BinOp("+", Expression.Add),
            new BinOp("-", Expression.Subtract)};

		private static BinOp[] mulOperators = new BinOp[]{
            new BinOp("*", Expression.Multiply),
            new BinOp("/", Expression.Divide)};
		#endregion

	}
}
