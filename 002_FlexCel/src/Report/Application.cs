/*
 * Compiles a filter string into a function that applies a LINQ Where to an IQueryable<T>. A
 * tokenizer walks the text with a cursor and keeps the current token. A recursive-descent parser
 * builds an expression tree over one T parameter, from AND/OR through NOT, comparisons, + and -, *
 * and /, signs, parentheses and atoms. TestNewSyntax never resets the cursor, so each instance
 * parses its text once.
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
	internal class Application<T>
	{
		/// <summary>
		/// One operator table per precedence level, lowest first. Each table maps token text to the
		/// Expression factory that joins two operands.
		/// </summary>
		private static readonly NoRootModule[] VerArgs = new NoRootModule[] { new NoRootModule("AND", Expression.AndAlso), new NoRootModule("OR", Expression.OrElse)};
		private static readonly NoRootModule[] Descendants = new NoRootModule[] { new NoRootModule("<", Expression.LessThan), new NoRootModule("<=", Expression.LessThanOrEqual), new NoRootModule(">", Expression.GreaterThan), new NoRootModule(">=", Expression.GreaterThanOrEqual), new NoRootModule("<>", Expression.NotEqual), new NoRootModule("=", Expression.Equal) };
		private static readonly NoRootModule[] Library = new NoRootModule[] { new NoRootModule("+", Expression.Add), new NoRootModule("-", Expression.Subtract)};
		private static readonly NoRootModule[] StopReading = new NoRootModule[] { new NoRootModule("*", Expression.Multiply), new NoRootModule("/", Expression.Divide)};

		/// <summary>
		/// Source text; TrueTypeFont is the cursor into it, and EditorOptions holds the current
		/// token, or null at end of text.
		/// </summary>
		readonly string InvalidBlockId;
		int TrueTypeFont;
		readonly String Reply;
		string EditorOptions;
		private ParameterExpression WindowBounds;
		private readonly TLinqFieldDefinitions<T> FromParameter;

		public Application(string IsCacheValid, TLinqFieldDefinitions<T> BlobType, string ShowExpander)
		{
			InvalidBlockId = IsCacheValid;
			TrueTypeFont = 0;
			FromParameter = BlobType;
			Reply = ShowExpander;
		}

		/// <summary>
		/// Reads the next token. Whitespace is skipped, a run of letters, digits, underscores and
		/// dots is one token, and any other character stands alone, with &lt;=, &lt;&gt; and &gt;=
		/// merged. "Qty&gt;=10.5" gives "Qty", "&gt;=", "10.5".
		/// </summary>
		private void ParameterTest()
		{
			while (!ReadUntil() && Char.IsWhiteSpace(InvalidBlockId[TrueTypeFont]))
				TrueTypeFont++;

			if (ReadUntil())
			{
				EditorOptions = null;
				return;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(InvalidBlockId[TrueTypeFont]);

			if (IsAllUpperCase(InvalidBlockId[TrueTypeFont]))
			{
				TrueTypeFont++;
				while(!ReadUntil() && IsAllUpperCase(InvalidBlockId[TrueTypeFont]))
				{
					sb.Append(InvalidBlockId[TrueTypeFont]);
					TrueTypeFont++;
				}
			}
			else TrueTypeFont++;

			string Return = sb.ToString();

			// The merge only checks the character right after the operator, so "< =" stays two
			// tokens.
			char c = GetFakeUrl();

			//If we have something like < = > = we join them in one.
			if ((Return == "<" && (c == '=' || c == '>')) || (Return == ">" && c == '='))
			{
				Return = Return + c;
				TrueTypeFont++;
			}
			EditorOptions = Return;
		}

		private bool IsAllUpperCase(char Secondaries)
		{
			if (Char.IsLetterOrDigit(Secondaries)||Secondaries == '_' || Secondaries == '.') return true;
			return false;
		}

		private bool ReadUntil()
		{
			return TrueTypeFont >= InvalidBlockId.Length;
		}

		private void OnEmit()
		{
			if (!ReadUntil()) TrueTypeFont++;
		}

		private char GetFakeUrl()
		{
			if (ReadUntil()) return '\0';
			return InvalidBlockId[TrueTypeFont];
		}


		/// <summary>
		/// Any token still pending after one full parse, such as a stray ')', is rejected. The
		/// lambda is built once and captured by the returned function.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> TestNewSyntax()
		{
			WindowBounds = Expression.Parameter(typeof(T), "x");

			ParameterTest();
			MouseHandler elem = DefineValue();
			if (EditorOptions != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, EditorOptions, InvalidBlockId);
			if (!ReadUntil()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, InvalidBlockId, String.Empty);

			Expression<Func<T, bool>> filter= Expression.Lambda<Func<T, bool>> (elem.SchedThread, WindowBounds);
			return x => x.Where(filter);
		}


		private MouseHandler DefineValue()
		{
			return Parenthesized();
		}

		/// <summary>
		/// Left-associative binary level: "1 - 2 - 3" folds to (1 - 2) - 3. With ChildProperty
		/// false the outer loop runs once, so after a comparison only operators later in the same
		/// table are still taken.
		/// </summary>
		private MouseHandler ResolveView(Func<MouseHandler> PInvokeInfo, NoRootModule[] DownloadedPath, bool ChildProperty)
		{
			MouseHandler elem = PInvokeInfo();
			if (EditorOptions == null) return elem;

			bool Return;
			do
			{
				Return = false;
				foreach (NoRootModule Door in DownloadedPath)
					if (String.Equals(EditorOptions, Door.SelfId, StringComparison.OrdinalIgnoreCase))
					{
						ParameterTest();
						MouseHandler NewElem = PInvokeInfo();
						// Expression factories reject mixed operand types such as int and double,
						// so one side is converted first.
						if(elem.SchedThread.Type!=NewElem.SchedThread.Type)	AddParam(ref elem, ref NewElem);
						elem = new MouseHandler(Door.Optional(elem.SchedThread, NewElem.SchedThread), elem.NewSizeRequest);
						Return = true;
					}
			} while (Return && ChildProperty);

			return elem;
		}

		/// <summary>
		/// Converts the right side to the left side's type if the right is flagged, else the left
		/// to the right's. Literals are flagged, so in Price &gt; 5 with a double Price, 5 becomes
		/// Convert(5, double).
		/// </summary>
		private void AddParam(ref MouseHandler Marker, ref MouseHandler Expressions)
		{
			if (Expressions.NewSizeRequest)
			{
				Expressions.SchedThread = Expression.Convert(Expressions.SchedThread,Marker.SchedThread.Type);
				Expressions.NewSizeRequest=Marker.NewSizeRequest;
			}
			else
			{
				Marker.SchedThread = Expression.Convert(Marker.SchedThread,Expressions.SchedThread.Type);
				Marker.NewSizeRequest=Expressions.NewSizeRequest;
			}
		}

		private MouseHandler Parenthesized()
		{
			// AND and OR share one table, so they have equal precedence: a OR b AND c is (a OR b)
			// AND c.
			return ResolveView(CleanName, VerArgs, true);
		}

		/// <summary>
		/// NOT applies to a whole comparison, so NOT a = b negates (a = b).
		/// </summary>
		private MouseHandler CleanName()
		{
			MouseHandler elem;
			if (String.Equals(EditorOptions, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				ParameterTest();
				elem = FallbackInvoke();
				elem.SchedThread = Expression.Not(elem.SchedThread);
			}
			else elem = FallbackInvoke();

			return elem;
		}

		private MouseHandler FallbackInvoke()
		{
			return ResolveView(GetIdGenerator, Descendants, false);
		}


		private MouseHandler GetIdGenerator()
		{
			return ResolveView(GetLocalIp, Library, true);
		}

		private MouseHandler GetLocalIp()
		{
			return ResolveView(Grouping1, StopReading, true);
		}

		/// <summary>
		/// A + or - is a sign only when no whitespace follows it. "-5" negates, "+5" just drops the
		/// +, and "- 5" reaches CtorFull as the atom "-".
		/// </summary>
		private MouseHandler Grouping1()
		{
			if (EditorOptions == "+" || EditorOptions == "-")
			{
				bool Return = EditorOptions == "-";
				if (!Char.IsWhiteSpace(GetFakeUrl()))
				{
					ParameterTest();
					MouseHandler elem = GetNavigator();
					if (Return) elem.SchedThread = Expression.Negate(elem.SchedThread);
					return elem;
				}
			}
			return GetNavigator();
		}


		private MouseHandler ScrollToLine()
		{
			MouseHandler elem = DefineValue();
			if (EditorOptions != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, InvalidBlockId);
			ParameterTest();
			return elem;
		}

		private MouseHandler GetNavigator()
		{
			if (EditorOptions == "(")
			{
				ParameterTest();
				return ScrollToLine();
			}
			else return CtorFull();
		}


		/// <summary>
		/// Quoted strings and bracketed names are read raw. Otherwise the next token decides the
		/// form: "(" means a function and a quote means a typed date. Failing those, the atom is
		/// tried as column, int, long, double, bool and null, so 3000000000 becomes a long.
		/// </summary>
		private MouseHandler CtorFull()
		{
			if (EditorOptions == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, InvalidBlockId);

			string ActiveBrowsers = EditorOptions;
			switch (ActiveBrowsers)
			{
				case "'": return new MouseHandler(Expression.Constant(Collation('\'')), false);
				// Reading up to ']' without tokenizing lets names hold spaces or operator
				// characters.
				case "[":
					var Return=Listen(']');
					if (!FromParameter.ContainsColumn(Return))
						FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Return, Reply);

					return new MouseHandler(Expression.Property(WindowBounds, Return), false);
			}

			ParameterTest();

			MouseHandler NewElem;
			
			if (EditorOptions == "(" && CompileLayout(ActiveBrowsers, out NewElem)) return NewElem;
			if (EditorOptions == "'" && OpenSCManager(ActiveBrowsers, false, out NewElem)) return NewElem;
			if (ActiveBrowsers == "{" && UseAlias(ActiveBrowsers, out NewElem)) return NewElem;

			if (FromParameter.ContainsColumn(ActiveBrowsers)) return new MouseHandler(Expression.Property(WindowBounds, ActiveBrowsers), false);
			
			int i;
			if (Int32.TryParse(ActiveBrowsers, NumberStyles.Any, CultureInfo.InvariantCulture, out i)) return new MouseHandler(Expression.Constant(i), true);

			long l;
			if (Int64.TryParse(ActiveBrowsers, NumberStyles.Any, CultureInfo.InvariantCulture, out l)) return new MouseHandler(Expression.Constant(l), true);

			double d;
			if (Double.TryParse(ActiveBrowsers, NumberStyles.Any, CultureInfo.InvariantCulture, out d)) return new MouseHandler(Expression.Constant(d), true);

			bool b;
			if (Boolean.TryParse(ActiveBrowsers, out b)) return new MouseHandler(Expression.Constant(b), true);

			if (String.Equals(ActiveBrowsers, "null", StringComparison.OrdinalIgnoreCase)) return new MouseHandler(Expression.Constant(null), false);

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, ActiveBrowsers, InvalidBlockId);
			return new MouseHandler(); //Never arrives here.
		}

		/// <summary>
		/// Built-in functions, matched case-insensitively. An unknown name returns false and falls
		/// back to the column and literal checks.
		/// </summary>
		private bool CompileLayout(string ProgressColour, out MouseHandler Touched)
		{
			switch (ProgressColour.ToUpperInvariant())
			{
				case "ISNULL":
					ParameterTest();
					MouseHandler elem = ScrollToLine();
					Touched = new MouseHandler(Expression.Equal(elem.SchedThread, Expression.Constant(null)), false);
					return true;

				case "YEAR":
					Touched = TestOneMaxKey("Year");
					return true;

				case "MONTH":
					Touched = TestOneMaxKey("Month");
					return true;

				case "DAY":
					Touched = TestOneMaxKey("Day");
					return true;

				// The third argument is a bare mode word read as a token, not as an expression.
				case "STREQUALS":
					ParameterTest();
					MouseHandler a=TestEnUs();
					MouseHandler b=TestEnUs();
					StringComparison sc = StringComparison.OrdinalIgnoreCase;
					switch (EditorOptions.ToUpperInvariant())
					{
						case "IGNORECASE":
							sc = StringComparison.CurrentCultureIgnoreCase;
							break;
						case "SAMECASE":
							sc = StringComparison.CurrentCulture;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, EditorOptions, InvalidBlockId);
							break;
					}

					ParameterTest();
					if (EditorOptions != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, InvalidBlockId);

					MethodInfo mi= typeof(String).GetMethod("Equals", new Type[]{typeof(string), typeof(StringComparison)});
					// When a is null the result is whether b is null too. Otherwise a.Equals(b,
					// mode) is called, so a null a never gets the instance call.
					Expression IsNull=Expression.Equal(a.SchedThread, Expression.Constant(null));
					Expression OtherIsNull=Expression.Equal(b.SchedThread, Expression.Constant(null));
					Expression NotNull=Expression.Call(a.SchedThread, mi, b.SchedThread, Expression.Constant(sc));
					var xret= Expression.Condition(IsNull, OtherIsNull, NotNull);
						
					Touched = new MouseHandler(xret, false);
					ParameterTest();
					return true;
			}

			Touched = default(MouseHandler);
			return false;
		}

		/// <summary>
		/// A Nullable&lt;&gt; argument yields -1 when null. The result is flagged, so AddParam may
		/// convert it to the other operand's type.
		/// </summary>
		private MouseHandler TestOneMaxKey(string DateTime2)
		{
			ParameterTest();
			MouseHandler elem = ScrollToLine();
			MethodInfo MethodInfo = typeof(DateTime).GetProperty(DateTime2).GetGetMethod();
			if (RouteInvoker(elem.SchedThread.Type)) return new MouseHandler(Expression.Condition(Expression.Equal(elem.SchedThread, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(elem.SchedThread, typeof(DateTime)),MethodInfo)), true);
			else return new MouseHandler(Expression.Call(elem.SchedThread, MethodInfo), true);
		}

		private bool RouteInvoker(Type DocComment)
		{
			return NancyModule.GetResource(DocComment) && DocComment.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		private MouseHandler TestEnUs()
		{
			MouseHandler elem = DefineValue();
			if (EditorOptions != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, EditorOptions, TrueTypeFont, InvalidBlockId);
			ParameterTest();
			return elem;
		}

		/// <summary>
		/// Keeps whitespace, skips the delimiter, then loads the next token; a missing delimiter
		/// reports ErrMissingParen.
		/// </summary>
		private string Listen(char Int32Value)
		{
			StringBuilder sb = new StringBuilder();
			while (!ReadUntil() && GetFakeUrl() != Int32Value)
			{
				sb.Append(GetFakeUrl());
				OnEmit();
			}

			if (GetFakeUrl() != Int32Value) FlxMessages.ThrowException(FlxErr.ErrMissingParen, InvalidBlockId);
			OnEmit();
			ParameterTest();

			return sb.ToString();
		}

		/// <summary>
		/// Braced form: a short code (d, t or ts), the quoted text, then "}".
		/// </summary>
		private bool UseAlias(string CurrentFrame, out MouseHandler OutputCache)
		{
			string ActiveBrowsers = EditorOptions;
			ParameterTest();

			if (!OpenSCManager(ActiveBrowsers, true, out OutputCache))
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, ActiveBrowsers, InvalidBlockId);

			if (EditorOptions != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, InvalidBlockId);
			ParameterTest();
			return true;
		}

		/// <summary>
		/// Reads the quoted text first, then maps the keyword to a format index. An unknown keyword
		/// restores the cursor and returns false; text that fails the exact invariant format
		/// reports ErrInvalidFilterDateTime.
		/// </summary>
		private bool OpenSCManager(string Updated, bool NotMapped2, out MouseHandler Databases)
		{
			int savedpos = TrueTypeFont;
			string Preferences = Collation('\'');
			int Int32Value = NotMapped2 ? TestFileDoes(Updated) : IsDayExcluded(Updated);

			if (Int32Value < 0)
			{
				Databases = default(MouseHandler);
				TrueTypeFont = savedpos;
				return false;
			}

			string[] MoveNext= new String[] {"yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"};
			string ActiveStart = MoveNext[Int32Value];

			DateTime RBracketToken;

			// NoCurrentDateDefault puts a time-only value on DateTime's default date instead of
			// today.
			if (DateTime.TryParseExact(Preferences, ActiveStart, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out RBracketToken))
			{
				Databases = new MouseHandler(Expression.Constant(RBracketToken), true);
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, Preferences, InvalidBlockId, ActiveStart);

			Databases = default(MouseHandler);
			return false;
		}

		private int IsDayExcluded(string Models)
		{
			switch(Models.ToUpperInvariant())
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

		private int TestFileDoes(string IsRecurContext)
		{
			switch(IsRecurContext.ToUpperInvariant())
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

		/// <summary>
		/// The tokenizer has already consumed the opening quote. A doubled quote stands for one
		/// quote, so 'it''s' yields it's.
		/// </summary>
		private string Collation(char LogOnText)
		{
			StringBuilder sb = new StringBuilder();
			bool Return = PushFront(sb, LogOnText);
			if (!Return) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, InvalidBlockId);
			ParameterTest();
			return sb.ToString();
		}

		/// <summary>
		/// Returns true with the cursor just past the closing delimiter, or false if the text ends
		/// first.
		/// </summary>
		private bool PushFront(StringBuilder LookupIndex, char UserSetupUrl)
		{
			while (!ReadUntil())
			{
				if (GetFakeUrl() == UserSetupUrl)
				{
					OnEmit();
					if (GetFakeUrl() != UserSetupUrl) return true;
				}
				LookupIndex.Append(GetFakeUrl());
				OnEmit();
			}

			return false;
		}
	}

	/// <summary>
	/// ResolveView matches SelfId case-insensitively, so "and" works like "AND".
	/// </summary>
	struct NoRootModule
	{
		internal string SelfId;
		internal Func<Expression, Expression, Expression> Optional;

		internal NoRootModule(string IgnoreAreaUrl, Func<Expression, Expression, Expression> ShortValue)
		{
			SelfId = IgnoreAreaUrl;
			Optional = ShortValue;
		}
	}
}
