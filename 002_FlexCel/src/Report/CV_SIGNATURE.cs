/*
 * Turns a filter string into a function that narrows an IQueryable<T> with Where. GetToken splits
 * the text, keeping the read position in Cp and the current token in NotifyAvail, and the parsing
 * methods read and advance that shared state. Parsing is recursive descent from loosest to
 * tightest: AND/OR, NOT, comparisons, + and -, * and /, a unary sign, parentheses, then literals,
 * columns and functions in SimpleEdit. AllHeaders is the common binary-operator loop and
 * VisitConstant reconciles operand types; errors go through FlxMessages.ThrowException.
 */
using System;
using System.Linq;
using FlexCel.Core;
using System.Linq.Expressions;
using System.Globalization;
using System.Text;

namespace FlexCel.Report
{
	class CV_SIGNATURE<T>
	{
		private int Cp;
		private ParameterExpression Dict1;

		private string EncodedFamily;
		/// <summary>
		/// Current token, or null once only whitespace remains; parsers test it and then call
		/// GetToken to consume it.
		/// </summary>
		private string NotifyAvail;
		private TLinqFieldDefinitions<T> Fields;
		private string Field;

		/// <summary>
		/// Indexed by the 0, 1, 2 returned by TextToDateType (DATE, TIME, TIMESTAMP) and TOrder (D,
		/// T, TS).
		/// </summary>
		private static readonly string[] _DateFormats = { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };

		/// <summary>
		/// Token text is matched ignoring case. AND and OR share one table, so they bind equally
		/// and group left to right: a OR b AND c is (a OR b) AND c.
		/// </summary>
		internal static MvxTypeCache[] LinqKeywords = { new MvxTypeCache("AND", Expression.AndAlso), new MvxTypeCache("OR", Expression.OrElse) };
		internal static MvxTypeCache[] NativeInt = { new MvxTypeCache("<", Expression.LessThan), new MvxTypeCache("<=", Expression.LessThanOrEqual), new MvxTypeCache(">", Expression.GreaterThan), new MvxTypeCache(">=", Expression.GreaterThanOrEqual), new MvxTypeCache("<>", Expression.NotEqual), new MvxTypeCache("=", Expression.Equal) };
		internal static MvxTypeCache[] TypedByRef = { new MvxTypeCache("+", Expression.Add), new MvxTypeCache("-", Expression.Subtract) };
		internal static MvxTypeCache[] BsonValueList = { new MvxTypeCache("*", Expression.Multiply), new MvxTypeCache("/", Expression.Divide) };

		public CV_SIGNATURE(string Reader, TLinqFieldDefinitions<T> Threshold, string Ps)
		{
			EncodedFamily = Reader;
			Cp = 0;
			Fields = Threshold;
			Field = Ps;
		}

		/// <summary>
		/// Skips whitespace, then reads a run of letters, digits, '_' and '.' (so 10.5 and A.B stay
		/// whole) or a single other character, merging &lt;=, &lt;&gt; and &gt;= by peeking:
		/// [Qty]&gt;=10.5 gives [, Qty, ], &gt;=, 10.5.
		/// </summary>
		private void GetToken()
		{
			while (!EofCtx() && char.IsWhiteSpace(EncodedFamily[Cp]))
				Cp++;

			if (EofCtx())
			{
				NotifyAvail = null;
				return;
			}

			StringBuilder TranslateWord = new StringBuilder();
			TranslateWord.Append(EncodedFamily[Cp]);

			if (TestCell(EncodedFamily[Cp]))
			{

				Cp++;
				while (!EofCtx())
				{
					if (!TestCell(EncodedFamily[Cp]))
						break;
					TranslateWord.Append(EncodedFamily[Cp]);
					Cp++;
				}
			}
			else
				Cp++;

			string r = TranslateWord.ToString();

			char y = PeekNode();

			if (r == "<" && (y == '=' || y == '>') || r == ">" && y == '=')
			{
				r += y.ToString();
				Cp++;
			}
			NotifyAvail = r;
		}

		private bool TestCell(char PrintRegion)
		{
			if (char.IsLetterOrDigit(PrintRegion) || PrintRegion == '_' || PrintRegion == '.') return true;
			return false;
		}

		private bool EofCtx()
		{
			return Cp >= EncodedFamily.Length;
		}

		private void Step()
		{
			if (!EofCtx())
				Cp++;
		}

		private char PeekNode()
		{
			if (EofCtx()) return '\0';
			return EncodedFamily[Cp];
		}

		/// <summary>
		/// Because predicate is an Expression&lt;Func&lt;T, bool&gt;&gt; and v an
		/// IQueryable&lt;T&gt;, Where binds to Queryable.Where and the provider receives the tree,
		/// not a compiled delegate. Any token or text left after the parse is an error.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> ReadValue()
		{
			//Each Lambda can only have one parameter, so we need a new lambda every time we parse this.
			Dict1 = Expression.Parameter(typeof(T), "x");
			GetToken();
			Action2 r = TestAll();
			if (NotifyAvail != null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, NotifyAvail, EncodedFamily);
			if (!EofCtx())
				FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, EncodedFamily, "");

			var predicate = Expression.Lambda<Func<T, bool>>(r.Expression, Dict1);

			Func<IQueryable<T>, IQueryable<T>> filter = v => v.Where(predicate);
			return filter;
		}

		/// <summary>
		/// Parses a left operand with FixPath, then, while the current token matches an entry of
		/// MoreBlarg, consumes it, parses a right operand and folds both into one node: 1 - 2 - 3
		/// is (1 - 2) - 3. With Business false the table is walked once, so after a match only an
		/// operator later in the table can follow; a &lt; b &lt; c leaves the second &lt; for
		/// ReadValue to reject. The node keeps the left operand's flag.
		/// </summary>
		private Action2 AllHeaders(Func<Action2> FixPath, MvxTypeCache[] MoreBlarg, bool Business)
		{
			var r1 = FixPath();

			if (NotifyAvail == null) return r1;

			bool done;
			do
			{
				done = false;
				foreach (MvxTypeCache o in MoreBlarg)
				{
					if (string.Equals(NotifyAvail, o.OriginalAsset, StringComparison.OrdinalIgnoreCase))
					{
						GetToken();
						var r2 = FixPath();
						if (r1.Expression.Type != r2.Expression.Type)
							VisitConstant(ref r1, ref r2);

						r1 = new Action2(o.LayerNameEntry(r1.Expression, r2.Expression), r1.HideLastThreshold);
						done = true;
					}
				}
			}
			while (done & Business);
			return r1;
		}

		/// <summary>
		/// Converts the right operand to the left's type when it carries the constant flag, else
		/// the left to the right's type, copying that flag across. [Price] &gt; 5 with a decimal
		/// Price converts the 5; 5 &lt; [Price] converts the left 5.
		/// </summary>
		private void VisitConstant(ref Action2 OpenWindows, ref Action2 FireTimestamp)
		{
			if (FireTimestamp.HideLastThreshold)
			{
				FireTimestamp.Expression = Expression.Convert(FireTimestamp.Expression, OpenWindows.Expression.Type);
				FireTimestamp.HideLastThreshold = OpenWindows.HideLastThreshold;

			}
			else
			{
				OpenWindows.Expression = Expression.Convert(OpenWindows.Expression, FireTimestamp.Expression.Type);
				OpenWindows.HideLastThreshold = FireTimestamp.HideLastThreshold;
			}
		}

		private Action2 TestAll()
		{
			return KeywordsOrAnd();
		}

		private Action2 KeywordsOrAnd()
		{
			return AllHeaders(AndKeywords, LinqKeywords, true);
		}

		/// <summary>
		/// NOT covers a single comparison: NOT a = b AND c is (NOT (a = b)) AND c.
		/// </summary>
		private Action2 AndKeywords()
		{
			Action2 r;
			if (string.Equals(NotifyAvail, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				GetToken();
				r = SimpleText();
				r.Expression = Expression.Not(r.Expression);
			}
			else
				r = SimpleText();

			return r;
		}

		private Action2 SimpleText()
		{
			return AllHeaders(LineStr, NativeInt, false);
		}

		private Action2 LineStr()
		{
			return AllHeaders(BasicStream, TypedByRef, true);
		}

		private Action2 BasicStream()
		{
			return AllHeaders(ReadElement, BsonValueList, true);
		}

		/// <summary>
		/// A + or - is a sign only when no whitespace follows it: -5 becomes Negate(5), while in -
		/// 5 the - stays current and SimpleEdit takes it as a plain word. After an operand, LineStr
		/// has already taken + or - as binary.
		/// </summary>
		private Action2 ReadElement()
		{
			if (NotifyAvail == "+" || NotifyAvail == "-")
			{
				bool isNeg = NotifyAvail == "-";
				if (!char.IsWhiteSpace(PeekNode()))
				{
					GetToken();
					Action2 r1 = BlockTest();
					if (isNeg) r1.Expression = Expression.Negate(r1.Expression);
					return r1;
				}
			}
			return BlockTest();
		}

		private Action2 NumTest()
		{
			var r1 = TestAll();
			if (NotifyAvail != ")")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, EncodedFamily);

			GetToken();
			return r1;
		}
		private Action2 BlockTest()
		{
			if (NotifyAvail == "(")
			{
				GetToken();
				return NumTest();
			}
			return SimpleEdit();
		}

		/// <summary>
		/// Order of tries: quoted string, bracketed column, word followed by ( as a function, word
		/// followed by a quote as a date literal, braced date literal, bare column, then int, long,
		/// double, bool and null. Numeric, bool and date constants carry the flag VisitConstant
		/// uses; strings and null do not.
		/// </summary>
		private Action2 SimpleEdit()
		{
			if (NotifyAvail == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, EncodedFamily);

			string token = NotifyAvail;
			switch (token)
			{
				case "'":
					return new Action2(Expression.Constant(ReturnVal('\'')));

				case "[":
					string fieldAlias = HelpTest(']');
					if (!Fields.ContainsColumn(fieldAlias))
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldAlias, Field);

					return new Action2(Expression.Property(Dict1, fieldAlias));
			}

			GetToken();

			if (NotifyAvail == "(" && AppendToStream(token, out Action2 ret))
				return ret;

			if (NotifyAvail == "'" && ParseFormat(token, false, out ret))
				return ret;

			if (token == "{" && RewriteOutput(token, out ret))
				return ret;

			if (Fields.ContainsColumn(token))
				return new Action2(Expression.Property(Dict1, token));

			int ri;
			// The narrowest type that parses wins: 7 is int, 3000000000 is long, 1.5 is double.
			if (int.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out ri))
				return new Action2(Expression.Constant(ri), true);

			long rl;
			if (long.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out rl))
				return new Action2(Expression.Constant(rl), true);

			double rd;
			if (double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out rd))
				return new Action2(Expression.Constant(rd), true);

			bool rb;
			if (bool.TryParse(token, out rb))
				return new Action2(Expression.Constant(rb), true);

			if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase))
				return new Action2(Expression.Constant(null));


			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, EncodedFamily);
			return new Action2();
		}

		/// <summary>
		/// Entered with ( still current, so each case consumes it itself; an unknown name returns
		/// false and SimpleEdit goes on treating the word as a value.
		/// </summary>
		private bool AppendToStream(string Optimization, out Action2 DefaultCharset)
		{
			string funcName = Optimization.ToUpperInvariant();
			switch (funcName)
			{
				case "ISNULL":
					GetToken();
					var isNull = NumTest();
					DefaultCharset = new Action2(Expression.Equal(isNull.Expression, Expression.Constant(null)));
					return true;

				case "YEAR":
					DefaultCharset = PropertyCast("Year");
					return true;

				case "MONTH":
					DefaultCharset = PropertyCast("Month");
					return true;

				case "DAY":
					DefaultCharset = PropertyCast("Day");
					return true;

				case "STREQUALS":
					#region Complex Parameter
					// STREQUALS(a, b, mode): the first two arguments each end at a comma, and mode
					// is IGNORECASE (current culture, ignoring case) or SAMECASE (current
					// culture).
					GetToken();
					var left_expression = SumOfQueries();
					var right_expression = SumOfQueries();

					var strComp = StringComparison.OrdinalIgnoreCase;
					switch (NotifyAvail.ToUpperInvariant())
					{
						case "IGNORECASE": strComp = StringComparison.CurrentCultureIgnoreCase; break;
						case "SAMECASE": strComp = StringComparison.CurrentCulture; break;
						default: FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, NotifyAvail, EncodedFamily); break;
					}

					GetToken();

					if (NotifyAvail != ")")
						FlxMessages.ThrowException(FlxErr.ErrMissingParen, EncodedFamily);

					var equalsMethodInfo = typeof(String).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });

					var leftNull = Expression.Equal(left_expression.Expression, Expression.Constant(null));
					var rightNull = Expression.Equal(right_expression.Expression, Expression.Constant(null));
					var call = Expression.Call(left_expression.Expression, equalsMethodInfo, right_expression.Expression, Expression.Constant(strComp));

					// Builds leftNull ? rightNull : a.Equals(b, mode): two nulls match, one null
					// does not, and Equals is never called on a null left.
					var callIfNotAnyNull = Expression.Condition(leftNull, rightNull, call);

					DefaultCharset = new Action2(callIfNotAnyNull);
					GetToken();
					#endregion
					return true;

				default: DefaultCharset = new Action2(); return false;
			}
		}

		/// <summary>
		/// Parses (expr) and calls the named DateTime getter. For a Nullable expression a null
		/// value gives -1 instead, so YEAR([Shipped]) on an empty Shipped is -1. The result is
		/// flagged so it can be converted to the other operand's type.
		/// </summary>
		private Action2 PropertyCast(string NotBetween)
		{
			GetToken();
			var r1 = NumTest();
			var getOfNotBetween = typeof(DateTime).GetProperty(NotBetween).GetGetMethod();
			var mce = r1.Expression.Type;
			if (NullableIsStmt(mce))
				return new Action2(Expression.Condition(Expression.Equal(r1.Expression, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(r1.Expression, typeof(DateTime)), getOfNotBetween)), true);

			return new Action2(Expression.Call(r1.Expression, getOfNotBetween), true);
		}

		private bool NullableIsStmt(Type t)
		{
			return NullAstType.ToggleBookmark(t) && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		private Action2 SumOfQueries()
		{
			var r1 = TestAll();
			if (NotifyAvail != ",")
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, NotifyAvail, Cp, EncodedFamily);

			GetToken();
			return r1;
		}

		/// <summary>
		/// Reads raw characters after the opening [ up to Relations, bypassing the tokenizer so
		/// names may hold spaces: [Unit Price] gives Unit Price. It then steps past the closer and
		/// loads the next token.
		/// </summary>
		private string HelpTest(char Relations)
		{
			StringBuilder r = new StringBuilder();

			while (!EofCtx() && PeekNode() != Relations)
			{
				r.Append(PeekNode());
				Step();
			}

			if (PeekNode() != Relations)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, EncodedFamily);
			Step();

			GetToken();
			return r.ToString();
		}


		/// <summary>
		/// On entry the current token is the word after {, such as d, t or ts, which picks the
		/// format; the quoted value and a closing } must follow.
		/// </summary>
		private bool RewriteOutput(string InitialValue, out Action2 CatchClauses)
		{

			string DefaultFormat = NotifyAvail;
			GetToken();

			if (!ParseFormat(DefaultFormat, true, out CatchClauses))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, DefaultFormat, EncodedFamily);

			if (NotifyAvail != "}")
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, EncodedFamily);

			GetToken();
			return true;
		}

		/// <summary>
		/// The quoted text is read before the word is checked, so a bad quote fails even for a
		/// non-date word; for such a word Cp is set back to just after the opening quote and false
		/// is returned. Otherwise the text is parsed exactly with the invariant culture, e.g.
		/// TIMESTAMP needs yyyy-MM-dd HH:mm:ss, and NoCurrentDateDefault keeps TIME values off the
		/// current date.
		/// </summary>
		private bool ParseFormat(string ShouldRefresh, bool ImportsClauses, out Action2 Interceptor)
		{
			int pos = Cp;
			string parString = ReturnVal('\'');

			int dateType = ImportsClauses ? TOrder(ShouldRefresh) : TextToDateType(ShouldRefresh);
			if (dateType < 0)
			{
				Interceptor = new Action2();
				Cp = pos;
				return false;
			}

			string format = _DateFormats[dateType];
			DateTime date;
			if (DateTime.TryParseExact(parString, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out date))
			{
				Interceptor = new Action2(Expression.Constant(date), true);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, parString, EncodedFamily, format);
			Interceptor = new Action2();
			return false;
		}

		private int TextToDateType(string OptionIndex)
		{
			switch (OptionIndex.ToUpperInvariant())
			{
				case "DATE": return 0;
				case "TIME": return 1;
				case "TIMESTAMP": return 2;
			}
			return -1;
		}

		private int TOrder(string UrlCategory)
		{
			switch (UrlCategory.ToUpperInvariant())
			{
				case "D": return 0;
				case "T": return 1;
				case "TS": return 2;
			}
			return -1;
		}

		private string ReturnVal(char BackgroundFill)
		{
			StringBuilder tokenCache = new StringBuilder();
			if (!TestTwoClauses(tokenCache, BackgroundFill))
				FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, EncodedFamily);

			GetToken();
			return tokenCache.ToString();
		}

		/// <summary>
		/// Entered just past the opening quote. A doubled quote is kept once, so 'it''s' gives
		/// it's; returns true with Cp past the closing quote, or false if input ends first.
		/// </summary>
		private bool TestTwoClauses(StringBuilder ExpectedUser, char SearchTerm)
		{
			while (!EofCtx())
			{
				if (PeekNode() == SearchTerm)
				{ //This happens if I have '' in the input string.
					Step();
					if (PeekNode() != SearchTerm) return true;
				}

				ExpectedUser.Append(PeekNode());
				Step();
			}
			return false;
		}
	}

	/// <summary>
	/// Parse result: the expression plus a flag, set on numeric, bool and date constants and on
	/// YEAR/MONTH/DAY results, telling VisitConstant that this side may be converted.
	/// </summary>
	struct Action2
	{
		internal Expression Expression;
		internal bool HideLastThreshold;

		internal Action2(Expression SocketTimeout, bool IsFooBarred = false)
		{
			Expression = SocketTimeout;
			HideLastThreshold = IsFooBarred;
		}
	}

	struct MvxTypeCache
	{
		internal string OriginalAsset;
		internal Func<Expression, Expression, Expression> LayerNameEntry;

		internal MvxTypeCache(string IsOneInteger, Func<Expression, Expression, Expression> Transport)
		{
			OriginalAsset = IsOneInteger;
			LayerNameEntry = Transport;
		}
	}
}
