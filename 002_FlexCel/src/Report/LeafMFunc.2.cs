/*
 * Compiles a text filter into a LINQ Where clause over IQueryable<T>. CollectContent creates the
 * lambda parameter, primes the tokenizer and runs a recursive-descent parser. Its levels go from
 * AND/OR down through NOT, comparisons, + and -, * and /, unary signs, parentheses and single
 * values, and each level returns a MiniLexer wrapping an expression tree. All methods share the
 * Position cursor into Filter and the one-token lookahead CurrentToken: every parse method expects
 * CurrentToken to hold its first token and leaves it on the first token it did not use. Column
 * names resolve through FieldDefinitions into property chains on Parameter, and operands of
 * different types are converted to a common type before an operator node is built.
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
	/// <summary>
	/// Holds the filter text and the parse cursor; the cursor only moves forward, except when a
	/// date literal rewinds it.
	/// </summary>
	internal class LeafMFunc<T>
	{
		private readonly string Filter;
		/// <summary>
		/// Index of the next unread character. After NextToken it points just past CurrentToken,
		/// which ReadString, ReadUntil and ReadQuoted rely on to read raw text right after a quote
		/// or bracket.
		/// </summary>
		private int Position;
		/// <summary>
		/// One-token lookahead; null once only whitespace remains.
		/// </summary>
		private string CurrentToken;
		private readonly TLinqFieldDefinitions<T> FieldDefinitions;
		/// <summary>
		/// Lambda parameter created in CollectContent; column expressions are built on it, so it
		/// must be set before parsing.
		/// </summary>
		private ParameterExpression Parameter;
		/// <summary>
		/// Passed to GetProperties and used in the column-not-found message.
		/// </summary>
		private readonly string TableName;
		
		/// <summary>
		/// MethodInfos is the filter text, IsProcessing supplies the known columns and LastMember
		/// is the table name.
		/// </summary>
		public LeafMFunc(string MethodInfos, TLinqFieldDefinitions<T> IsProcessing, string LastMember)
		{
			Filter = MethodInfos;
			Position = 0;
			FieldDefinitions = IsProcessing;
			TableName = LastMember;
		}

		/*
		<expr> ::= <expr>AND<expr> |
		<expr>OR<expr> 
		<expr> ::= <expr><<expr> |
		<expr><=<expr> |
		<expr>><expr> |
		<expr>>=<expr> | 
		<expr><><expr> | 
		<expr>=<expr>
		<expr> ::= <expr>+<expr> |
				   <expr>-<expr>
		<expr> :: <expr>*<expr> |
		          <expr>/<expr>
		<expr> ::= -<expr>
		<expr> ::= (<expr>)
		<expr> ::= <val> 
		<val> ::= [ID] | 'string' | null | YEAR(<val>) | MONTH(<val>) | DAY(<val>) | IsNull(<val>)

		*/
		private void NextToken()
		{
			while (!Eof() && char.IsWhiteSpace(Filter[Position])) Position++;
			// Leading whitespace is skipped first, so a filter that is empty or all spaces gives a
			// null token at once.
			if (Eof())
			{
				CurrentToken = null;
				return;
			}

			// A token is either a run of identifier characters or one single other character; for
			// example Qty>=10 yields Qty, then >=, then 10.
			StringBuilder Sb1 = new StringBuilder();
			Sb1.Append(Filter[Position]);
			if(IsIdChar(Filter[Position]))
			{
				Position++;
				while (!Eof() && IsIdChar(Filter[Position]))
				{
					Sb1.Append(Filter[Position]);
					Position++;
				}
			}
			else
			{
				Position++;
			}

			string Ret = Sb1.ToString();

			// Two-character operators are merged only when the second character follows
			// immediately, so "< =" stays two tokens.
			char c = CurrentChar();
			if ((Ret == "<" && (c == '=' || c == '>')) ||
				 Ret == ">" && c == '=')
			{
				Ret += c;
				Position++;
			}

			
			CurrentToken = Ret;
		}


		/// <summary>
		/// The dot counts as an identifier character, so a number like 2.5 or a dotted name arrives
		/// as one token.
		/// </summary>
		private bool IsIdChar(char value)
		{
			return (char.IsLetterOrDigit(value) || value == '_' || value == '.');
		}


		private bool Eof()
		{
			return Position >= Filter.Length;
		}

		private void Advance()
		{
			if (!Eof()) Position++;
		}


		/// <summary>
		/// Returns '\0' at the end instead of throwing, so lookahead checks can run without an Eof
		/// test.
		/// </summary>
		private char CurrentChar()
		{
			return (Eof()? '\0' : Filter[Position]);
		}

		//The grammar is: expr ::= <val>[(AND|OR)<val>].

		private static readonly TextAnchorNode[] LogicalOps = new TextAnchorNode[]{new TextAnchorNode("AND", Expression.AndAlso), new TextAnchorNode("OR", Expression.OrElse) };	// <expr>
		/// <summary>
		/// Each entry matches a whole token, which works because NextToken already merged &lt;=,
		/// &gt;= and &lt;&gt; into single tokens.
		/// </summary>
		private static  readonly TextAnchorNode[] ComparisonOps = new TextAnchorNode[]{new TextAnchorNode("<", Expression.LessThan), new TextAnchorNode("<=", Expression.LessThanOrEqual), 
		new TextAnchorNode(">", Expression.GreaterThan), new TextAnchorNode(">=", Expression.GreaterThanOrEqual), new TextAnchorNode("<>", Expression.NotEqual), new TextAnchorNode("=", Expression.Equal)	};//<expr> (op) <val>

		private static readonly TextAnchorNode[] AdditiveOps = new TextAnchorNode[] { new TextAnchorNode("+", Expression.Add), new TextAnchorNode("-", Expression.Subtract) };//<expr> (op) <val>
		private static readonly TextAnchorNode[] MultiplicativeOps = new TextAnchorNode[] { new TextAnchorNode("*", Expression.Multiply), new TextAnchorNode("/", Expression.Divide) };//<expr> (op) <val>


		/// <summary>
		/// The returned function only wraps Queryable.Where around the expression tree, leaving its
		/// execution to the query provider.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> CollectContent()
		{
			// A fresh parameter per call; every column reference built during this parse points to
			// it.
			Parameter = Expression.Parameter(typeof(T), "x");

			//Prime tokenizer;
			NextToken();

			// Parsing stops at the first token no level can use, so leftovers are checked below.
			MiniLexer Mlex = ParseExpr();

			// A non-null token here means text remained that no rule accepted, e.g. the stray ')'
			// in "a = 1 )".
			if (CurrentToken != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, Filter);

			//Eof tests
			if (!Eof()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, Filter, "");
			
		    // Expression.Lambda<Func<T, bool>> accepts only a body of type bool, so a filter with
		    // no comparison, such as "Qty + 1", fails here.
		    var Local_filter = Expression.Lambda<Func<T, bool>>(Mlex.LockObj, Parameter);

			return fd => fd.Where(Local_filter);
		}


		//expr
		private MiniLexer ParseExpr()
		{
			// Entry point for any full expression, also used inside parentheses and for STREQUALS
			// arguments.
			return ParseLogical();
		}


		//<expr><(op)<expr>...
		private MiniLexer ParseBinary(Func<MiniLexer> NextLevel, TextAnchorNode[] Ops, bool Repeat)
		{
			// The first operand is parsed with the next tighter level, so operators at this level
			// bind looser than those below.
			MiniLexer Left = NextLevel();		

			if (CurrentToken == null) return Left; //common error catch eof 

			bool Found;
			do
			{
				Found = false;
				// Each pass walks the whole table. With Repeat true the loop continues while any
				// operator matched, giving left-associative chains: a-b-c is parsed as (a-b)-c.
				foreach (TextAnchorNode Op in Ops)
				{
					//t. isn't a keyword here, but will be caught somewhere else.
					if (string.Equals(CurrentToken, Op.Token, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						MiniLexer Right = NextLevel();
						
						// The Expression factories need operands of the same type, so differing
						// types are converted first.
						if (Left.LockObj.Type != Right.LockObj.Type)
						{
							CoerceTypes(ref Left, ref Right);
						}					

						Left = new MiniLexer(Op.Build(Left.LockObj, Right.LockObj));
						Found = true;
					}
				}
			} while (Found && Repeat);

			return Left;
		}


		/// <summary>
		/// The side with the higher priority number is converted to the other side's type. For 1 +
		/// 2.5, int ranks 30 and double 0, so the int is converted to double. On equal numbers the
		/// right side is converted, and types not in the list rank -1, so the other operand is
		/// converted to them.
		/// </summary>
		private void CoerceTypes(ref MiniLexer Left,ref MiniLexer Right)
		{
			int f1 = TypePriority(Left.LockObj.Type);
			int f2 = TypePriority(Right.LockObj.Type);

			if (f1 > f2)
				Left.LockObj = Expression.Convert(Left.LockObj, Right.LockObj.Type);
			else
				Right.LockObj = Expression.Convert(Right.LockObj, Left.LockObj.Type);
		}


		/// <summary>
		/// Lower numbers win in CoerceTypes; string ranks below all integer types and DateTime, so
		/// those are converted to string when compared with a string.
		/// </summary>
		private int TypePriority(Type t)
		{
			if (t == typeof(double)) return 0;
			if (t == typeof(string)) return 5; //We need to be able to compare cell references (coerced to excel types) with "" strings.
			if (t == typeof(long)) return 10;
			if (t == typeof(ulong)) return 20;
			if (t == typeof(int)) return 30;
			if (t == typeof(uint)) return 40;
			if (t == typeof(short)) return 50;
			if (t == typeof(ushort)) return 60;
			if (t == typeof(sbyte)) return 70;
			if (t == typeof(byte)) return 80;
			if (t == typeof(DateTime)) return 90; 
			return -1; //keep at end
		}


		/// <summary>
		/// AND and OR share one level and chain left to right, so "a OR b AND c" becomes (a OR b)
		/// AND c.
		/// </summary>
		private MiniLexer ParseLogical()
		{
			return ParseBinary(ParseNot, LogicalOps, true);
		}


		/// <summary>
		/// NOT applies to a single comparison, not to a whole AND/OR chain: "NOT a = 1 AND b = 2"
		/// negates only a = 1.
		/// </summary>
		private MiniLexer ParseNot()
		{
			MiniLexer Res;
			if (string.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				Res = ParseComparison();
				Res.LockObj = Expression.Not(Res.LockObj);
			}
			else
			{
				Res = ParseComparison();
			}
			return Res;
		}


		//<expr><(op)<expr>... (without and/or)
		private MiniLexer ParseComparison()
		{
			// Repeat is false, so after one pass over the table no further comparison operator is
			// taken.
			return ParseBinary(ParseAdditive, ComparisonOps, false);
		}


		private MiniLexer ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOps, true);
		}


        private MiniLexer ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOps, true);
		}


		/// <summary>
		/// A sign is consumed only when the next character is not whitespace; minus wraps the
		/// following primary in Negate and plus is dropped. The sign binds to a primary, so -a*b
		/// means (-a)*b.
		/// </summary>
		private MiniLexer ParseUnary()
		{
			if (CurrentToken == "+" || CurrentToken == "-")
			{
				bool isMinus = CurrentToken == "-";
				if (!char.IsWhiteSpace(CurrentChar()))
				{
					NextToken();	
					MiniLexer Mex = ParsePrimary();
					if (isMinus) Mex.LockObj = Expression.Negate(Mex.LockObj);
					
					return Mex;
				}
				else
				{
					return ParsePrimary();
				}
			}
			return ParsePrimary();
		}

		/// <summary>
		/// Expects the opening '(' to be already consumed, and leaves CurrentToken on the token
		/// after ')'.
		/// </summary>
		private MiniLexer ParseParenContents()
		{
			MiniLexer Mlex = ParseExpr();
			if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextToken();
			return Mlex;
		}

		

		private MiniLexer ParsePrimary()
		{
			if (CurrentToken == "(")
			{
				NextToken();
				return ParseParenContents();
			}
			else
			{
				return ParseValue();
			}
		}


		//we found identifier, date, or string or number. This bit will call the method above for parameters, and the method above to evaluate
		private MiniLexer ParseValue()
		{
			// Reaching here at the end of input, as in "a =", is an error.
			if (CurrentToken == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, Filter);

			string Res = CurrentToken;			

			// The tokenizer has consumed only the opening quote, so ReadString reads the raw text
			// from Position.
			if (Res == "\'")
			{
			    return new MiniLexer(Expression.Constant(ReadString('\'')));
			}
            else if (Res == "[")
            {
                // Bracketed names are read raw up to ']', so they may contain spaces or operator
                // characters; ReadUntil also loads the next token.
                string ColumnName = ReadUntil(']');
                if (!FieldDefinitions.ContainsColumn(ColumnName))
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumnName, TableName);
                return new MiniLexer(TFieldExpressions<T>.GetNestedPropExpression<object>(FieldDefinitions.GetProperties(ColumnName, TableName), Parameter));
            }
            else //Id, method, number, date
			{
				//do nested function call here
				NextToken();

				// The token after the value has been read ahead so that function calls and typed
				// date literals, e.g. YEAR(...) or DATE 'yyyy-MM-dd', can be recognised.
				MiniLexer Mlex;
				if (CurrentToken == "(" && TryParseFunction(Res, out Mlex)) return Mlex;
				if (CurrentToken == "\'" && TryParseDateLiteral(Res, false, out Mlex)) return Mlex;
				if (Res == "{" && TryParseEscapedDate(Res, out Mlex)) return Mlex;
				// A bare known column name wins over the numeric and boolean readings below.
				if (FieldDefinitions.ContainsColumn(Res))
				{
					PropertyInfo[] d1 = FieldDefinitions.GetProperties(Res, TableName);
					return new MiniLexer(TFieldExpressions<T>.GetNestedPropExpression<object>(d1, Parameter));
				}

				int Int32value;
				// Numbers are tried from narrowest to widest: 3000000000 overflows Int32 and
				// becomes a long constant, while 2.5 becomes a double. The invariant culture makes
				// the dot the decimal separator.
				if (Int32.TryParse(Res, NumberStyles.Any, CultureInfo.InvariantCulture, out Int32value)) return new MiniLexer(Expression.Constant(Int32value));
				
				long Int64value;
				if (Int64.TryParse(Res, NumberStyles.Any, CultureInfo.InvariantCulture, out Int64value)) return new MiniLexer(Expression.Constant(Int64value));

				double Doublevalue;
				if (Double.TryParse(Res, NumberStyles.Any, CultureInfo.InvariantCulture, out Doublevalue)) return new MiniLexer(Expression.Constant(Doublevalue));

				bool BoolValue;
				// bool.TryParse ignores case, so True and FALSE are both accepted.
				if (bool.TryParse(Res,out BoolValue)) return new MiniLexer(Expression.Constant(BoolValue));

				// null becomes an untyped constant, whose type is object.
				if (string.Equals(Res, "null", StringComparison.OrdinalIgnoreCase)) return new MiniLexer(Expression.Constant(null));

				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Res, Filter);
				return new MiniLexer();
			}
		}


		/// <summary>
		/// Entered with CurrentToken on '(', which each case consumes itself. Unknown names return
		/// false without consuming anything, so ParseValue goes on to its other readings.
		/// </summary>
		private bool TryParseFunction(string FunctionName,out MiniLexer ResultExpr)
		{
			switch (FunctionName.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					MiniLexer Arg = ParseParenContents();
					// ISNULL(x) becomes x == null.
					ResultExpr = new MiniLexer(Expression.Equal(Arg.LockObj, Expression.Constant(null)));
					return true;
				case "YEAR":
                    ResultExpr = ParseDatePart("Year"); 
					return true;
				case "MONTH":
					ResultExpr = ParseDatePart("Month");
					return true;
				case "DAY":
					ResultExpr = ParseDatePart("Day");
					return true;
				// The syntax is STREQUALS(a, b, IGNORECASE) or STREQUALS(a, b, SAMECASE); each of
				// the first two arguments must be followed by a comma.
				case "STREQUALS":
                    NextToken();
                    MiniLexer Str1 = ParseArgument();
                    MiniLexer Str2 = ParseArgument();
					// The mode word is required; any word other than the two below is rejected.
					StringComparison SC = StringComparison.OrdinalIgnoreCase;
                    switch (CurrentToken.ToUpperInvariant())
                    {
						case "IGNORECASE":
							SC = StringComparison.OrdinalIgnoreCase;
							break;
						case "SAMECASE":
							SC = StringComparison.Ordinal;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, Filter);
							break;
					}

                    NextToken();
                    if (CurrentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
                    var EqualsMethod = typeof(string).GetMethod("Equals", new Type[]{typeof(string), typeof(StringComparison)});
					Expression ExprIsnull1 = Expression.Equal(Str1.LockObj, Expression.Constant(null));
					Expression ExprIsnull2 = Expression.Equal(Str2.LockObj, Expression.Constant(null));
					Expression InnerExpr1 = Expression.Call(Str1.LockObj, EqualsMethod, Str2.LockObj, Expression.Constant(SC));
					// Builds a == null ? b == null : a.Equals(b, mode), so two nulls compare equal
					// and a null first argument never calls Equals.
					Expression InnerExpr2 = Expression.Condition(ExprIsnull1, ExprIsnull2, InnerExpr1);
					ResultExpr = new MiniLexer(InnerExpr2);
					NextToken();
					return true;
				default:
					ResultExpr = new MiniLexer();
					return false;
			}
		}


		/// <summary>
		/// Entered with CurrentToken on '('. For a Nullable&lt;DateTime&gt; argument the result is
		/// -1 when the value is null and otherwise the Year, Month or Day property; a plain
		/// DateTime calls the getter directly.
		/// </summary>
		private MiniLexer ParseDatePart(string DateProperty)
		{
	        NextToken();
            MiniLexer Mlex1 = ParseParenContents();
            MethodInfo d1 = typeof(DateTime).GetProperty(DateProperty).GetGetMethod();
			MiniLexer Expr;

            Type t = Mlex1.LockObj.Type;
            if (IsNullableType(t))
            {
                Expr = new MiniLexer(Expression.Condition(Expression.Equal(Mlex1.LockObj, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(Mlex1.LockObj, typeof(DateTime)), d1)));
            }
            else
            {
				Expr = new MiniLexer(Expression.Call(Mlex1.LockObj, d1));
            }
			return Expr;
		}

        private bool IsNullableType(Type c)
        {
            // True only when PerformChange accepts the type and its generic definition is
            // Nullable<>.
            return MsSqlDialect.PerformChange(c) && c.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

		/// <summary>
		/// Parses one full expression and requires a following comma, which it consumes.
		/// </summary>
		private MiniLexer ParseArgument()
		{
			MiniLexer Mlex1 = ParseExpr();

			if (CurrentToken != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, Filter);
			NextToken();

			return Mlex1;
		}


	
		/// <summary>
		/// Reads raw characters from Position, keeping whitespace, until EndTag; a missing EndTag
		/// is reported as a missing parenthesis. Afterwards it steps over EndTag and loads the next
		/// token.
		/// </summary>
		private string ReadUntil(char EndTag)
		{
			StringBuilder Sb1 = new StringBuilder();
			while (!Eof() && CurrentChar() != EndTag)
			{
			    Sb1.Append(CurrentChar());
				Advance();
			}

			if (CurrentChar() != EndTag) FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter); 
			Advance();
			NextToken();
			return Sb1.ToString();
		}





		/// <summary>
		/// Handles {d '...'}, {t '...'} and {ts '...'}: on entry the value token was '{' and
		/// CurrentToken holds the kind letter. The closing brace is required and consumed.
		/// </summary>
		private bool TryParseEscapedDate(string propertyName, out MiniLexer Result)
		{
			string DateKind = CurrentToken;
			NextToken();

			if (!TryParseDateLiteral(DateKind, true, out Result))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, DateKind, Filter);

			if (CurrentToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, Filter);
			NextToken();
			return true;
		}

		private bool TryParseDateLiteral(string DateKind, bool IsEscaped, out MiniLexer Result)
		{
			// The quoted text is read before the kind is checked, so an unterminated quote fails
			// even when the word is not a date keyword. On an unknown kind only Position is
			// rewound to the start of the quoted text.
			int i0 = Position;
			string value = ReadString('\'');
			
			// Both mappings give 0 for a date, 1 for a time and 2 for date plus time, indexing the
			// format table below.
			int DateFormat = IsEscaped ? EscapedDateFormat(DateKind) : SqlDateFormat(DateKind);
			if (DateFormat < 0)
			{
				Result = new MiniLexer();
				Position = i0; //We found a date that is actually a string, or viceversa
				return false;
			}

		 	string format = new[]
		    	{"yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"}[DateFormat];
			
			DateTime d;
			// Parsing is exact and culture-invariant; NoCurrentDateDefault makes a time-only value
			// fall on the minimum date instead of today.
			if (DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out d))
			{
				Result = new MiniLexer(Expression.Constant(d));
				return true;
			}
			else
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, value, Filter, format);
				Result = new MiniLexer(); //Will never be reached.
				return false;				
			}
		}

		private int SqlDateFormat(string kind)
		{
			switch (kind.ToUpperInvariant())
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


		private int EscapedDateFormat(string dateFormatText)
		{
			switch (dateFormatText.ToUpperInvariant())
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
		/// Starts right after the opening quote and ends with CurrentToken on the token after the
		/// closing quote.
		/// </summary>
		private string ReadString(char quote)
		{
			StringBuilder Content = new StringBuilder();

			if (!ReadQuoted(Content, quote))
			{
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, Filter);		
			}

			NextToken(); //eat ' so next calls point to next char.

			return Content.ToString();
		}


		/// <summary>
		/// A doubled quote inside the text stands for one quote, so it''s reads as it's. Returns
		/// true with Position just past the closing quote, or false if the input ends first.
		/// </summary>
		private bool ReadQuoted(StringBuilder sb, char value)
		{

			while (!Eof())
			{
				if (CurrentChar() == value)
				{
					// Steps past the quote to see whether a second one follows.
					Advance();
					if (CurrentChar() != value)
					{
						return true;
					}

				}
				sb.Append(CurrentChar());

				Advance();
			}
			return false;
		}
	}

	
    //Used for nodes
	internal struct TextAnchorNode
	{
		/// <summary>
		/// Token text, matched case-insensitively against CurrentToken.
		/// </summary>
		internal string Token;
		/// <summary>
		/// Builds the operator node from the left and right operands, e.g. Expression.AndAlso.
		/// </summary>
		internal Func<Expression, Expression, Expression> Build;
		
		internal TextAnchorNode(string Name, Func<Expression, Expression, Expression> Builder)
		{
			Token = Name;
		    Build = Builder;
		}
	}

}
