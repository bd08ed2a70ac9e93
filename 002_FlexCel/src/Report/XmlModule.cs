/*
 * Compiles a filter text into a LINQ Where over IQueryable<T> by recursive descent, building
 * expression trees against a single parameter x. NextToken moves fPos through fFilter and leaves
 * the current token in fToken, which each parse method inspects and consumes. The chain
 * ParseLogical, ParseNot, ParseRelational, ParseTerm, ParseFactor, ParseUnary, ParseAtom and
 * Primary sets precedence from loosest to tightest. Field names are checked against fFields,
 * literals become constants, and ParseBinary with MatchTypes converts operands so both sides of an
 * operator share a type. Errors go through FlxMessages.ThrowException with the filter text.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds one filter's parse state. ScriptEngine reads from wherever fPos stands, which is the
	/// start of the text only on a new instance.
	/// </summary>
	internal class XmlModule<T>
	{
		#region XmlModule 

		private string fFilter;
		private int fPos;
		private string fToken; //Token.
		private TLinqFieldDefinitions<T> fFields;
		private ParameterExpression fParam;
		private string fTableName;

		public XmlModule(string aFilter, TLinqFieldDefinitions<T> aFields, string aTableName)
		{
			fFilter = aFilter;
			fPos = 0;
			fFields = aFields;
			fTableName = aTableName;
		}

		/// <summary>
		/// Skips whitespace, then takes either a run of letters, digits, '_' and '.' as one token
		/// (so 1.5 or Table.Field stays whole) or a single other character. At the end of input
		/// fToken becomes null, which callers treat as the end of the filter.
		/// </summary>
		private void NextToken()
		{
			while (!EndOfFile && char.IsWhiteSpace(fFilter[fPos]))
			{
				fPos++;
			}

			if (EndOfFile)
			{
				fToken = null;
				return;
			}

			StringBuilder fTokenBld = new StringBuilder();
			fTokenBld.Append(fFilter[fPos]);

			if (TokenChar(fFilter[fPos]))
			{
				fPos++;
				while (!EndOfFile && TokenChar(fFilter[fPos]))
				{
					fTokenBld.Append(fFilter[fPos]);
					fPos++;
				}
			}
			else
			{
				fPos++;
			}

			string ftoken = fTokenBld.ToString();

            // Joins <=, <> and >= from their single characters. fPos already sits just past the
            // first character and no whitespace is skipped here, so "< =" stays two tokens.
            char fNext = NextChar();
			if ((ftoken.Equals("<") && (fNext == '=' || fNext == '>')) || (ftoken.Equals(">") && fNext == '='))
			{
				ftoken = ftoken + fNext;
				fPos++;
			}

			fToken = ftoken;
		}

		private bool TokenChar(char c)
		{
			if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;

			return false;
		}

		private bool EndOfFile
		{
			get
			{
				return fPos >= fFilter.Length;
			}
		}

		private void Advance()
		{
			if (!EndOfFile) fPos++;
		}

		private char NextChar()
		{
			if (EndOfFile) return '\0';

			return fFilter[fPos];
		}

		#endregion //XmlModule 

		#region Parse
		/// <summary>
		/// Requires the whole filter to be consumed: a token left after the top-level expression is
		/// reported as unexpected. The compiled lambda is captured once and used by every call of
		/// the returned function.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> ScriptEngine()
		{
			fParam = Expression.Parameter(typeof(T), "x");
			NextToken();
			var ftemp = ParseExpression();
			if (fToken != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, fToken, fFilter);
			if (!EndOfFile) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, fFilter, string.Empty);
			
			var expr = Expression.Lambda<Func<T, bool>>(ftemp.StartObject, new ParameterExpression[] { fParam });
			return (q) => q.Where(expr);
		}

        private TriggerType ParseExpression()
        {
            return ParseLogical();
        }

        private TriggerType ParseLogical()
        {
            // AND and OR share one level and bind left to right, so a OR b AND c becomes (a OR b)
            // AND c.
            return ParseBinary(ParseNot, fpEvalOrd, true);
        }

        private TriggerType ParseNot()
        {
            // NOT applies to one relational expression. A second NOT right after it is read by
            // Primary as an ordinary identifier.
            if (string.Equals(fToken, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                var q = ParseRelational();
                q.StartObject = Expression.Not(q.StartObject);
                return q;
            }
            else
            {
              return ParseRelational();
            }
        }

        private TriggerType ParseRelational()
        {
            // Passing false walks the relational operator list once, instead of repeating until no
            // operator matches.
            return ParseBinary(ParseTerm, fpEvalRel, false);
        }

        private TriggerType ParseTerm()
        {
            return ParseBinary(ParseFactor, fpEvalTerm, true);
        }

        private TriggerType ParseFactor()
        {
            return ParseBinary(ParseUnary, fpEvalFac, true);
        }

        private TriggerType ParseUnary()
        {
            // A sign counts only when the very next character is not whitespace: -5 is negation,
            // while "- 5" leaves the '-' to ParseAtom. The sign binds to one atom, so -a*b is
            // (-a)*b.
            if (fToken == "+" || fToken == "-")
            {
                bool isSub = fToken == "-";
                if (!char.IsWhiteSpace(NextChar()))
                {
                    NextToken();
                    var expr = ParseAtom();
                    if (isSub) expr.StartObject = Expression.Negate(expr.StartObject);
                    return expr;
                }
            }
            return ParseAtom();
        }

		private TriggerType ParseInParens() // (Expression)
		{
			TriggerType m = ParseExpression();
			// Entered with the opening parenthesis already consumed; it consumes the closing one.
			if (fToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, fFilter);
			NextToken();
			return m; 
		}

		private TriggerType ParseAtom()
		{
			if (fToken == "(") 
			{ 
				NextToken();
				return ParseInParens();
			}
			return Primary();
		}

		private TriggerType Primary()
		{
			if (fToken == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, fFilter);

			string t = fToken;

			switch (t)
			{
				// The quote token leaves fPos just after the opening quote, which is where
				// ReadString starts reading.
				case "'":
					return new TriggerType(Expression.Constant(ReadString('\'')), false);

				// Brackets allow any characters up to the first ']', spaces included, as in [Unit
				// Price]. The name must still exist in fFields.
				case "[": //Field.
					string fName = ReadUntil(']');
					if (!fFields.ContainsColumn(fName)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fName, fTableName);
					return new TriggerType(Expression.Property(fParam, fName), false);

				default:
					// Looks one token ahead. An identifier followed by '(' may be a function, one
					// followed by a quote may be a typed date literal such as DATE 'yyyy-MM-dd',
					// and '{' opens an escape such as {d '...'}.
					NextToken();

					TriggerType res;
					if (fToken == "(" && ParseFunction(t, out res)) return res;
					if (fToken == "'" && ParseDateLiteral(t, false, out res)) return res;
					if (t == "{" && ParseDateEscape(t, out res)) return res;

					// Column names are checked before literals, so a column called true hides the
					// boolean.
					if (fFields.ContainsColumn(t)) return new TriggerType(Expression.Property(fParam, t), false);

					// Numbers are tried as int, then long, then double, each in the invariant
					// culture: 7 gives an int, 3000000000 a long and 2.5 a double. These
					// constants, booleans and dates carry the true flag that MatchTypes uses to
					// pick the side to convert.
					int fVint;
					if (int.TryParse(t, NumberStyles.Any, CultureInfo.InvariantCulture, out fVint))
						return new TriggerType(Expression.Constant(fVint), true);

					Int64 fVlong;
					if (Int64.TryParse(t, NumberStyles.Any, CultureInfo.InvariantCulture, out fVlong))
						return new TriggerType(Expression.Constant(fVlong), true);

					double fVdouble;
					if (double.TryParse(t, NumberStyles.Any, CultureInfo.InvariantCulture, out fVdouble))
						return new TriggerType(Expression.Constant(fVdouble), true);

					bool fBoolean;
					if (bool.TryParse(t, out fBoolean))
						return new TriggerType(Expression.Constant(fBoolean), true);

					// null matches in any case and gives an object-typed constant without that
					// flag.
					if (string.Equals(t, "null", StringComparison.OrdinalIgnoreCase))
						return new TriggerType(Expression.Constant(null), false);

					FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, t, fFilter);
					return default(TriggerType);
			}
		}

		/// <summary>
		/// Returns false for unknown names so Primary can try its other readings. On entry fToken
		/// is the '('.
		/// </summary>
		private bool ParseFunction(string fFunctionName, out TriggerType fResult)
		{
			switch (fFunctionName.ToUpperInvariant())
			{
				// ISNULL(x) compiles to x == null.
				case "ISNULL":
					NextToken();
					var arg1 = ParseInParens();
					fResult = new TriggerType(Expression.Equal(arg1.StartObject, Expression.Constant(null)), false);
					return true;
					
				case "YEAR":
					fResult = DateTest("Year");
					return true;

				case "MONTH":
					fResult = DateTest("Month");
					return true;

				case "DAY":
					fResult = DateTest("Day");
					return true;

				// STREQUALS(a, b, IGNORECASE|SAMECASE) needs all three parts, and the mode word is
				// required. When a is null, the result is whether b is null. Otherwise
				// string.Equals is called with the chosen current-culture comparison.
				case "STREQUALS":
					NextToken();
					var arg21 = ParseArgument();
					var arg22 = ParseArgument();
					StringComparison cmp = StringComparison.OrdinalIgnoreCase;
					switch (fToken.ToUpperInvariant())
					{
						case "IGNORECASE":
							cmp = StringComparison.CurrentCultureIgnoreCase;
							break;

						case "SAMECASE":
							cmp = StringComparison.CurrentCulture;
							break;

						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, fToken, fFilter);
							break;
					}
					NextToken();
					if (fToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, fFilter);
					var equalsInfo = typeof(string).GetMethod("Equals", new Type[] {typeof(string), typeof(StringComparison)});
					var arg1IsNull = Expression.Equal(arg21.StartObject, Expression.Constant(null));
					var arg2IsNull = Expression.Equal(arg22.StartObject, Expression.Constant(null));
					var arg1EqualsArg2 = Expression.Call(arg21.StartObject, equalsInfo, new Expression[] { arg22.StartObject, Expression.Constant(cmp) });
					Expression cond = Expression.Condition(arg1IsNull, arg2IsNull, arg1EqualsArg2);
					fResult = new TriggerType(cond, false);
					NextToken();
					return true;
			}
		 
            fResult = default(TriggerType);
            return false;
		}

		/// <summary>
		/// YEAR(d), MONTH(d) and DAY(d) call the DateTime getter named by fFieldName. For a
		/// nullable operand, a null value gives -1 instead of throwing. The result is flagged like
		/// a literal.
		/// </summary>
		private TriggerType DateTest(string fFieldName)
		{
			NextToken();
			var arg1 = ParseInParens();
			var getter = typeof(DateTime).GetProperty(fFieldName).GetGetMethod();

			if (IsNullableType(arg1.StartObject.Type))
			{
				return new TriggerType(Expression.Condition(Expression.Equal(arg1.StartObject, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(arg1.StartObject, typeof(DateTime)), getter)), true);
			}

			return new TriggerType(Expression.Call(arg1.StartObject, getter), true);
		}

		private bool IsNullableType(Type type)
		{
			return JsonToken.EnumAppDomains(type) && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		private TriggerType ParseArgument()
		{
			TriggerType arg1 = ParseExpression();
			// Each ParseArgument call demands a trailing comma, which is why STREQUALS reads its
			// third part separately as a bare word.
			if (fToken != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, fToken, fPos, fFilter);
			NextToken();
			return arg1;
		}

		/// <summary>
		/// Reads raw characters up to fEndTok, then skips it and loads the next token. Running out
		/// of input first raises ErrMissingParen.
		/// </summary>
		private string ReadUntil(char fEndTok)
		{
			// Parse a string value
			StringBuilder b = new StringBuilder();
			while (!EndOfFile && NextChar() != fEndTok)
			{
				b.Append(NextChar());
				Advance();
			}
			if (NextChar() != fEndTok) FlxMessages.ThrowException(FlxErr.ErrMissingParen, fFilter);
			Advance();
			NextToken();
			return b.ToString();
		}

		private bool ParseDateEscape(string fNome, out TriggerType fExpressao)
		{
			// On entry fToken is already the escape letter (D, T or TS), because Primary advanced
			// past '{'.
			string fSaveFName = fToken;
			NextToken();
			if (!ParseDateLiteral(fSaveFName, true, out fExpressao)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, fSaveFName, fFilter);
			if (fToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, fFilter);

			NextToken();
			return true;
		}

		private bool ParseDateLiteral(string fTypeName, bool aAcceptUnits, out TriggerType fExpr)
		{
			// fTypeName picks the format: 0 is yyyy-MM-dd, 1 is HH:mm:ss and 2 is yyyy-MM-dd
			// HH:mm:ss. An unknown name puts fPos back where the quoted text began and returns
			// false. A known name with text outside its exact format throws
			// ErrInvalidFilterDateTime. NoCurrentDateDefault keeps today's date out of time-only
			// values.
			int fSavePos = fPos;

			string v = ReadString('\'');

			int fTypeIndex;
			if (aAcceptUnits) 
			{
				fTypeIndex = DateEscapeIndex(fTypeName);
			}
			else
			{
				fTypeIndex = DateTypeIndex(fTypeName);
			}

			if (fTypeIndex < 0)
			{
				fExpr = default(TriggerType);
				fPos = fSavePos;
				return false;
			}

			string[] fFormat = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"};
			DateTime d;
			if (DateTime.TryParseExact(v, fFormat[fTypeIndex], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out d))
			{
				fExpr = new TriggerType(Expression.Constant(d), true);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, v, fFilter, fFormat[fTypeIndex]);

			fExpr = default(TriggerType);
			return false;
		}

		private int DateTypeIndex(string fType)
		{
			switch (fType.ToUpperInvariant())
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

		private int DateEscapeIndex(string fType) //Here we will convert things like D for date, etc.
		{
			switch (fType.ToUpperInvariant())
			{
				case "D":
					return 0;

				case "T":
					return 1;

				case "TS":
					return 2;
			}
			return -1;
		}

		private string ReadString(char fQuote)
		{
			StringBuilder v = new StringBuilder();
			bool fClosed = AppendString(v, fQuote);
			if (!fClosed) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, fFilter);
			NextToken();
			return v.ToString();
		}

		/// <summary>
		/// A doubled quote inside the text stands for one quote, so 'it''s' reads as it's. Returns
		/// false when the input ends before a closing quote.
		/// </summary>
		private bool AppendString(StringBuilder v, char fQuote)
		{
			while (!EndOfFile)
			{
				if (NextChar() == fQuote)
				{
					Advance();
					if (NextChar() != fQuote) return true;
				}

				v.Append(NextChar());
				Advance();
			}

			return false;
		}
		#endregion //Parse

        #region Postix

		/// <summary>
		/// Each array is one precedence level. ParseBinary matches the entries case-insensitively
		/// against fToken.
		/// </summary>
		private static SurfaceDiff[] fpEvalOrd = new SurfaceDiff[]
        {
            new SurfaceDiff("AND", Expression.AndAlso),
            new SurfaceDiff("OR", Expression.OrElse),
        };

        private static SurfaceDiff[] fpEvalRel = new SurfaceDiff[]
        {
            new SurfaceDiff("<", Expression.LessThan),
            new SurfaceDiff("<=", Expression.LessThanOrEqual),
            new SurfaceDiff(">", Expression.GreaterThan),
            new SurfaceDiff(">=", Expression.GreaterThanOrEqual),
            new SurfaceDiff("<>", Expression.NotEqual),
            new SurfaceDiff("=", Expression.Equal)
        };

        private static SurfaceDiff[] fpEvalTerm = new SurfaceDiff[]
        {
            new SurfaceDiff("+", Expression.Add),
            new SurfaceDiff("-", Expression.Subtract),
        };

        private static SurfaceDiff[] fpEvalFac = new SurfaceDiff[]
        {
            new SurfaceDiff("*", Expression.Multiply),
            new SurfaceDiff("/", Expression.Divide),
        };

        /// <summary>
        /// Parses operands with aE and folds matching operators left to right. Each pass tries
        /// every operator of aOps, in array order, against the current token, and aLen repeats the
        /// passes until one finds no match. When operand types differ, MatchTypes converts one side
        /// first. The result keeps the left side's flag.
        /// </summary>
        private TriggerType ParseBinary(Func<TriggerType> aE, SurfaceDiff[] aOps, bool aLen)
        {
            var left = aE();

            if (fToken == null) return left;

            bool fAgain;
            do
            {
                fAgain = false;
                foreach (var fOp in aOps)
                {
                    if (string.Equals(fToken, fOp.Operator, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        var right = aE();
                        if (left.StartObject.Type != right.StartObject.Type)
                        {
                            MatchTypes(ref left, ref right);
                        }
                        left = new TriggerType(fOp.Evaluate(left.StartObject, right.StartObject), left.NoContent204);
                        fAgain = true;
                    }
                }
            } while (fAgain && aLen);

            return left;
        }

        /// <summary>
        /// The flagged side is converted to the other side's type, so Price &gt; 5 with a decimal
        /// Price turns 5 into decimal. When arg2 is not flagged, arg1 is converted instead, even if
        /// both are fields.
        /// </summary>
        private void MatchTypes(ref TriggerType arg1, ref TriggerType arg2)
        {
            if (arg2.NoContent204) 
            {
                arg2.StartObject = Expression.Convert(arg2.StartObject, arg1.StartObject.Type);
                arg2.NoContent204 = arg1.NoContent204;
            }
            else 
            {
                arg1.StartObject = Expression.Convert(arg1.StartObject, arg2.StartObject.Type);
                arg1.NoContent204 = arg2.NoContent204;
            }
        }
        #endregion //Postix
    }

    /// <summary>
    /// Pairs an operator's text with the Expression factory that builds it.
    /// </summary>
    internal struct SurfaceDiff
    {
        internal string Operator;
        internal Func<Expression, Expression, Expression> Evaluate;

        internal SurfaceDiff(string aOp, Func<Expression, Expression, Expression> f)
        {
            Operator = aOp;
            Evaluate = f;
        }
    }
}
