/*
 * Turns a filter text into a LINQ predicate over T and returns a function that applies it to a
 * query with Queryable.Where. GetAssembly is a one-token lookahead tokenizer: it keeps the current
 * token in AlwaysVisible and the read position in InsertModeImpl, and every parse method reads
 * that token and then calls GetAssembly to move on. Recursive descent runs from AND/OR, through
 * NOT and a single comparison, to + and -, then * and /, then unary signs and parentheses, and
 * finally literals, columns, functions and date literals. Each level builds an Expression over the
 * shared parameter DbPathDescr, and syntax errors are raised through FlxMessages.ThrowException.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class SomethingC<T>
	{
		/// <summary>
		/// Filter text being parsed.
		/// </summary>
		private string ExcExpr;
		/// <summary>
		/// Read position in ExcExpr. After GetAssembly it sits just past the current token, which
		/// string and bracket readers rely on to read raw characters.
		/// </summary>
		private int InsertModeImpl;
		/// <summary>
		/// Becomes null once only whitespace remains, which the parse methods treat as end of
		/// input.
		/// </summary>
		private string AlwaysVisible; //id or symbol
		/// <summary>
		/// ContainsColumn on these definitions decides whether an identifier or bracketed name
		/// becomes a property access on the parameter.
		/// </summary>
		private TLinqFieldDefinitions<T> NormalMode;

		/// <summary>
		/// Created in ResolveDbPath before any token is parsed, because every column access is
		/// built on it.
		/// </summary>
		private ParameterExpression DbPathDescr;


		/// <summary>
		/// IsDoubleColon is stored in TimerThread and is only passed to the column-not-found error.
		/// </summary>
		public SomethingC(string CaretOpacity, TLinqFieldDefinitions<T> AdditionalInfo, string IsDoubleColon)
		{
			ExcExpr = CaretOpacity;
			this.InsertModeImpl = 0;
			this.NormalMode = AdditionalInfo;
			this.TimerThread = IsDoubleColon;
		}

		//<Unary> ::= -? <Token> | +? <Token>
		//<Token> ::= <Expression> | <Filter> | <Constant>

		//<Expression> ::= (<Unary> <Op> <Unary> (,... n) )
		//<Filter> ::= Year(<Unary>) |Month(<Unary>) | Day(<Unary>) | IsNull(<Unary>) | 
		//StrEquals((Unary), (Unary), (IgnoreCase|SameCase))
		//<Constant> ::='<DateTime>' | Number | Boolean | DataBase ColName | [Col Name]
		//<Op> ::= AND |OR | < | > | <= | >= | <> | =

		private void GetAssembly()
		{
			// The end test comes first so ExcExpr is never indexed past its length.
			while (!TestFieldName() && Char.IsWhiteSpace(ExcExpr[InsertModeImpl]))
				this.InsertModeImpl++;

			if (TestFieldName())
			{
				AlwaysVisible=null;
				return;
			}


			StringBuilder Tokens=new StringBuilder();
			Tokens.Append(ExcExpr[InsertModeImpl]);
			// Letters, digits, '_' and '.' form one token, so "Price" and "1.5" are read whole;
			// any other character is a token by itself.
			if (FindLabel(ExcExpr[InsertModeImpl]))
			{
				InsertModeImpl++;
				while(!TestFieldName() && FindLabel(ExcExpr[InsertModeImpl]))
				{
					Tokens.Append(ExcExpr[InsertModeImpl]);
					InsertModeImpl++;
				}
			}
			else
			{
				InsertModeImpl++;
			}

			String r=Tokens.ToString();
			char n=GetScale();
			// Only "<=", "<>" and ">=" are merged from two characters. For "a>=3", ">" is read,
			// the peek finds '=', and the token becomes ">=".
			if (r == "<" && ((n =='=' || n =='>')) || r == ">" && n =='=')
			{
				r += n;
				InsertModeImpl++;
			}

			AlwaysVisible = r;
		}


		private bool FindLabel(char HasPublicKey)
		{
			if (Char.IsLetterOrDigit(HasPublicKey) || HasPublicKey == '_' || HasPublicKey == '.') return true;
			return false;
		}

		private bool TestFieldName()
		{
			return InsertModeImpl >= ExcExpr.Length;
		}

		private void Test3x2()
		{
			if (!TestFieldName()) InsertModeImpl++;
		}

		private char GetScale()
		{
			// Returning '\0' at the end lets callers compare the peeked character without checking
			// the length first.
			if (TestFieldName()) return '\0';
			return ExcExpr[InsertModeImpl];
		}

		public Func<IQueryable<T>, IQueryable<T>> ResolveDbPath()
		{
			DbPathDescr = Expression.Parameter(typeof(T), "x");

			// Loads the first token, since every parse method expects AlwaysVisible to already
			// hold it.
			this.GetAssembly();
			BookSearchItem BookSea = ScrollDown();

			// Tokens left after a complete expression mean trailing text, as in "a = 1 b", which
			// stops with "b" unconsumed.
			if (AlwaysVisible != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, AlwaysVisible, ExcExpr);
			if (!TestFieldName()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, ExcExpr, "");

			// The tree is handed to Where uncompiled, so the query provider receives the
			// expression itself.
			Expression<Func<T, bool>> Local_filter = Expression.Lambda<Func<T, bool>>(BookSea.XOffsetBasis, DbPathDescr);
			return delegate(IQueryable<T> ModelBinders)
					   {
						   return ModelBinders.Where(Local_filter);
					   };
		}

		//<Expression> ::= <Primary1> <ExpressionRoot>  ... n
		//<ExpressionRoot> ::= (<Unary> <Op> <Unary>)
		private BookSearchItem ScrollDown()
		{
			// Entry point at the lowest precedence; parentheses and function arguments re-enter
			// here.
			return CreateViews();
		}

		private BookSearchItem SetAuthor(Func<BookSearchItem> IdHack, ServiceControl[] CurrentHealth, bool IsInDesignTime)
		{
			// Generic left-associative binary level: IdHack parses the next tighter level and
			// CurrentHealth lists the operators matched, case-insensitively, against the current
			// token. For "a > 5 AND b < 3", the AND level gets "a > 5" from the comparison level,
			// matches AND, parses "b < 3" and combines both with AndAlso. IsInDesignTime keeps
			// looping while an operator matched; with false only one pass over the table is made.
			BookSearchItem LeftSide = IdHack.Invoke();
			if (AlwaysVisible == null) return LeftSide;

			bool FoundOp;
			do
			{
				FoundOp = false;
				foreach (ServiceControl Op in CurrentHealth)
				{
					if (String.Equals(AlwaysVisible, Op.CenterThumb, StringComparison.OrdinalIgnoreCase))
					{
						this.GetAssembly();
						BookSearchItem RightSide = IdHack.Invoke();
						// Operand types must match for the Expression factory methods, so the
						// sides are converted before combining.
						if (LeftSide.XOffsetBasis.Type != RightSide.XOffsetBasis.Type) CountFrom(ref LeftSide, ref RightSide);
						LeftSide = new BookSearchItem(Op.Field3.Invoke(LeftSide.XOffsetBasis, RightSide.XOffsetBasis), LeftSide.CurrentForm);
						FoundOp = true;
					}
				}
			}
			while (FoundOp && IsInDesignTime);

			return LeftSide;
		}

		private void CountFrom(ref BookSearchItem OnceProp, ref BookSearchItem Indices)
		{
			// The side whose CurrentForm is true, as the number, boolean, date and date-part
			// branches set it, is converted to the other side's type; for a decimal column
			// compared with 5, the int constant becomes decimal. Otherwise the left side is
			// converted to the right side's type.
			if (Indices.CurrentForm)
			{
				Indices.XOffsetBasis = Expression.Convert(Indices.XOffsetBasis, OnceProp.XOffsetBasis.Type);
				Indices.CurrentForm = OnceProp.CurrentForm;
			}
			else
			{
				OnceProp.XOffsetBasis = Expression.Convert(OnceProp.XOffsetBasis, Indices.XOffsetBasis.Type);
				OnceProp.CurrentForm = Indices.CurrentForm;
			}
		}

		private BookSearchItem CreateViews()
		{
			// AND and OR share one table, so they have equal precedence: "a OR b AND c" is built
			// as (a OR b) AND c.
			return SetAuthor(TypeForward3, NoNamespace, true);
		}

		private BookSearchItem TypeForward3()
		{
			BookSearchItem Operand;
			// NOT wraps one comparison, so "NOT a = 1 AND b" becomes (NOT (a = 1)) AND b.
			if (String.Equals(AlwaysVisible, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				this.GetAssembly();
				Operand = AsyncGetTest();
				Operand.XOffsetBasis = Expression.Not(Operand.XOffsetBasis);
			}
			else
			{
				Operand = AsyncGetTest();
			}
			return Operand;
		}

		private BookSearchItem AsyncGetTest()
		{
			// Passing false means the comparison level makes one pass over its table instead of
			// looping.
			return SetAuthor(SendNull, WriteOps, false);
		}

		private BookSearchItem SendNull()
		{
			// Additive level, above multiplicative.
			return SetAuthor(MakeSelection, ResolveLinkTos, true);
		}

		private BookSearchItem MakeSelection()
		{
			return SetAuthor(RunProgram, ServerInfo, true);
		}

		private BookSearchItem RunProgram()
		{
			// A sign directly followed by a non-space character is read as a unary sign, so "8+
			// -6" means 8 + (-6).
			if (AlwaysVisible == "+" || AlwaysVisible=="-")
			{
				bool Negative = AlwaysVisible == "-";
				if (!Char.IsWhiteSpace(this.GetScale()))
				{
					//We assume this is a number, not an operator. Can't have a=8+ -6 without a space in between. 
					//a= 8+ -6 has the same ambiguity between	8+(-6) and 8+ -6
					//Unary sign in negative numbers is so much more likely, that we take the negative number interpretation.
					this.GetAssembly();
					BookSearchItem Bookmark = ImportedType();
					if (Negative) Bookmark.XOffsetBasis = Expression.Negate(Bookmark.XOffsetBasis);
					return Bookmark;
				}
			}

			return ImportedType();
		}

		private BookSearchItem GetStructInfo()
		{
			// Called with the cursor past "(", it parses a full expression and requires the
			// closing ")".
			BookSearchItem Inner = ScrollDown();
			if (AlwaysVisible != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, ExcExpr);
			this.GetAssembly();
			return Inner;
		}

		private BookSearchItem ImportedType()
		{
				if (AlwaysVisible == "(")
				{
					this.GetAssembly();
					return GetStructInfo();
				}
				else
				{
					return GetNextSmaller();
				}
		}

		private BookSearchItem GetNextSmaller()
		{
			// Literals and names. The string and bracket cases read raw characters from the
			// cursor, which is just past the opening character, and advance the token themselves.
			if (AlwaysVisible == null)  FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, ExcExpr);

			string CurrentToken = AlwaysVisible;
			switch (CurrentToken)
			{
				case "'": //String
					string Downtime = FailConversion(Convert.ToChar("'"));
					return new BookSearchItem(Expression.Constant(Downtime), false);
				case "[":
					// Bracketed names may contain spaces: "[Order Date]" gives "Order Date".
					string FieldName = RemoveChild(']');
					if (!NormalMode.ContainsColumn(FieldName)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, FieldName, TimerThread);
					return new BookSearchItem(Expression.Property(DbPathDescr, FieldName), false);
			}

			this.GetAssembly();
			BookSearchItem ReflectionObject2;

			// Function names only count when followed by "(", so a column named Year still works
			// on its own.
			if (AlwaysVisible == "(" && Test247(CurrentToken, out ReflectionObject2))
			{
				return ReflectionObject2;
			}

			// DATE, TIME or TIMESTAMP followed by a quoted literal.
			if (AlwaysVisible == "'" && BoundedLength(CurrentToken, false, out ReflectionObject2))
			{
				return ReflectionObject2;
			}

			// Brace-escaped literal such as {ts '...'}; AlwaysVisible here holds the letter code
			// after the brace.
			if (CurrentToken == "{" && IsKeyDown1(CurrentToken, out ReflectionObject2))
			{
				return ReflectionObject2;
			}
			switch(CurrentToken)
			{
				default:

					if (NormalMode.ContainsColumn(CurrentToken)) //it can not be a constant because it's a non reserved id
						return new BookSearchItem(Expression.Property(DbPathDescr, CurrentToken), false);
			
					int AnyKey;
					// Numbers try int, then long, then double with invariant culture, so "7" is
					// int, "3000000000" is long and "1.5" is double.
					if (Int32.TryParse(CurrentToken, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out AnyKey)) return new BookSearchItem(Expression.Constant(AnyKey), true);

					long LobEnc;
					if (Int64.TryParse(CurrentToken, System.Globalization.NumberStyles.Any,System.Globalization.CultureInfo.InvariantCulture, out LobEnc)) return new BookSearchItem(Expression.Constant(LobEnc), true);

					double Offset3x2;
					if (Double.TryParse(CurrentToken, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out Offset3x2)) return new BookSearchItem(Expression.Constant(Offset3x2), true);

					Boolean LId12;
					if (Boolean.TryParse(CurrentToken, out LId12)) return new BookSearchItem(Expression.Constant(LId12), true);

					// A null constant is typed object, so the other side of a comparison decides
					// the conversion.
					if (String.Equals("null", CurrentToken, StringComparison.OrdinalIgnoreCase)) return new BookSearchItem(Expression.Constant(null) , false);
					
					break;
			}
			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, ExcExpr);
			return new BookSearchItem();
		}

		/// <summary>
		/// Built-in functions. The current token is "(", so each branch first moves past it.
		/// </summary>
		private bool Test247(string RedirectUrl, out BookSearchItem LocalTime)
		{
			switch (RedirectUrl.ToUpperInvariant())
			{
				case "YEAR":
					LocalTime = SpinCpu("Year");
					return true;
				case "MONTH":
					LocalTime = SpinCpu("Month");
					return true;
				case "DAY":
					LocalTime = SpinCpu("Day");
					return true;
				case "ISNULL":
					this.GetAssembly();
					BookSearchItem LocalSearch = GetStructInfo();
					// Tests the inner expression for equality with null.
					LocalTime = new BookSearchItem(Expression.Equal(LocalSearch.XOffsetBasis, Expression.Constant(null)), false);
					return true;
				case "STREQUALS":
					this.GetAssembly();
					// Each argument must end with a comma; the third token must then be IgnoreCase
					// or SameCase.
					BookSearchItem BookAccess = this.SetIndexSize();
					BookSearchItem Index1 = this.SetIndexSize();
					StringComparison Value5 = StringComparison.OrdinalIgnoreCase;
					switch (AlwaysVisible.ToUpperInvariant())
					{
						case "IGNORECASE":
							Value5 = StringComparison.CurrentCultureIgnoreCase;
							break;
						case "SAMECASE":
							Value5 = StringComparison.CurrentCulture;
							break;
						default:
							FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, AlwaysVisible, ExcExpr);
							break;
					}

					this.GetAssembly();
					if (AlwaysVisible != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, ExcExpr);

					// Resolves string.Equals(string, StringComparison) for a call on the first
					// argument.
					MethodInfo ResponseObject = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });
					Expression Leaf7Id3 = Expression.Equal(BookAccess.XOffsetBasis, Expression.Constant(null));
					Expression Blog4First = Expression.Equal(Index1.XOffsetBasis, Expression.Constant(null)); //if the first field is null, the result is whether the second one is null too.

					Expression BigSkipInventory;
					BigSkipInventory = Expression.Call(BookAccess.XOffsetBasis, ResponseObject, Index1.XOffsetBasis, Expression.Constant(Value5));
					// The null test comes before the Equals call, so a null first argument does
					// not reach the method call.
					Expression InsertHeader = Expression.Condition(Leaf7Id3, Blog4First, BigSkipInventory);
					LocalTime = new BookSearchItem(InsertHeader, false);
					this.GetAssembly();
					return true;
			}
			LocalTime = new BookSearchItem();
			return false;
		}

		private BookSearchItem SpinCpu(string MsDateUtc)
		{
			this.GetAssembly();
			BookSearchItem BookExtract;
			BookSearchItem BookBrief = this.GetStructInfo();
			// MsDateUtc names a DateTime property, so Year, Month or Day is read through its
			// getter.
			PropertyInfo Datestime = typeof(DateTime).GetProperty(MsDateUtc);
			MethodInfo LocalModel = Datestime.GetGetMethod(); //Get the property's get function
			Type HardwareType = BookBrief.XOffsetBasis.Type;
			// Nullable arguments yield -1 when null; otherwise the value is converted to DateTime
			// before the getter is called.
			if (this.OpenSCManager(HardwareType))
			{
				BookExtract = new BookSearchItem(Expression.Condition(Expression.Equal(BookBrief.XOffsetBasis, Expression.Constant(null)),
                    Expression.Constant(-1) /*if it is null, that means it does not comply so we return an invalid value*/,  
                    
					Expression.Call(
						Expression.Convert(BookBrief.XOffsetBasis, typeof(DateTime)), //if it is a nullable<DateTime>, we need to convert it first to DateTime.
						LocalModel)), true);
			}
			else
			{
				BookExtract = new BookSearchItem(Expression.Call(BookBrief.XOffsetBasis, LocalModel), true);
			}
			return BookExtract;

		}

		private bool OpenSCManager(Type TokenEndpoint)
		{
			// True for a type accepted by Accessibility.WarningEnable whose generic definition is
			// Nullable<>, as a DateTime? column would be.
			return Accessibility.WarningEnable(TokenEndpoint) && TokenEndpoint.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}
		private BookSearchItem SetIndexSize()
		{
			// Parses one function argument and consumes its terminating comma.
			BookSearchItem Side = this.ScrollDown();
			if (AlwaysVisible != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, AlwaysVisible, this.InsertModeImpl, ExcExpr);
			this.GetAssembly();
			return Side;
		}

		/// <summary>
		/// Reads raw characters up to Languages, skips it and loads the next token. A missing
		/// terminator raises ErrMissingParen.
		/// </summary>
		private string RemoveChild(char Languages)
		{
			StringBuilder ReflectedMembers = new StringBuilder();
			while (!TestFieldName() && this.GetScale() != Languages)
			{
				ReflectedMembers.Append(this.GetScale());
                Test3x2();
			}

			if (this.GetScale() != Languages) FlxMessages.ThrowException(FlxErr.ErrMissingParen, ExcExpr);

            Test3x2();
			this.GetAssembly();
			return ReflectedMembers.ToString();
		}

		private bool IsKeyDown1(string SomeField2, out BookSearchItem Sensitive)
		{
			string IncludeType = AlwaysVisible;
			this.GetAssembly();

			// IncludeType is the letter code d, t or ts, mapped through TestObject.
			if (!BoundedLength(IncludeType, true, out Sensitive))
			{
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, IncludeType, ExcExpr);
			}

			if (AlwaysVisible != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, ExcExpr);
			this.GetAssembly();
			return true;

		}


		private bool BoundedLength(string BackingField, bool AllEvents, out BookSearchItem Counter4)
		{
			// The cursor is saved so an unknown keyword can rewind to before the quoted text.
			int AmbientType = this.InsertModeImpl;
            string InsertFree = FailConversion('\'');

			// AllEvents selects the brace letter codes (TestObject) over the full keywords
			// (GetTotal); both give an index into the format list.
			int Otype=AllEvents?this.TestObject(BackingField):this.GetTotal(BackingField);
			if (Otype < 0) //Not found, error. Errors are handled in caller. 
			{
				Counter4 = new BookSearchItem();
				this.InsertModeImpl = AmbientType;
				return false;
			}
				
			// Index 0 is date only, 1 time only and 2 both; the text must match the chosen format
			// exactly.
			string[] Value8 = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			DateTime DatabaseReader2;
            // NoCurrentDateDefault keeps a time-only value such as '13:45:00' on
            // DateTime.MinValue's date instead of today's.
            if (DateTime.TryParseExact(InsertFree, Value8[Otype], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out DatabaseReader2))
			{
				Counter4 = new BookSearchItem(Expression.Constant(DatabaseReader2), true);
				return true;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, InsertFree, ExcExpr, Value8[Otype]);
			Counter4 = new BookSearchItem();
			return false;

		}



		/// <summary>
		/// Maps DATE, TIME and TIMESTAMP to format indexes 0 to 2, or -1 when the keyword is
		/// unknown.
		/// </summary>
		private int GetTotal(string PreviousLine)
		{
			switch (PreviousLine.ToUpperInvariant())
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

		/// <summary>
		/// Maps the letter codes D, T and TS to the same indexes, or -1.
		/// </summary>
		private int TestObject(string FilteredItems)
		{
			switch (FilteredItems.ToUpperInvariant())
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
		/// Reads a quoted string whose opening quote was already consumed, then loads the next
		/// token; without a closing quote it raises ErrUnterminatedString.
		/// </summary>
		private string FailConversion(char IsStarted)
		{

			StringBuilder PartUsageString = new StringBuilder();
			if (!this.ShouldFlatten(PartUsageString, IsStarted)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, ExcExpr);

			this.GetAssembly();
			return PartUsageString.ToString();
		}

		private bool ShouldFlatten(StringBuilder DocumentSize, char AllowDocking)
		{
			while (!TestFieldName())
			{
				// A doubled quote stands for one literal quote: for it''s' the first pair appends
				// one quote, and the last quote ends the string.
				if (this.GetScale() == AllowDocking)
				{
					this.Test3x2();
					if (this.GetScale() != AllowDocking) return true; //This is the end of the string
				}

				DocumentSize.Append(GetScale());
				this.Test3x2();
			}

			// Reaching the end of the text without a closing quote reports failure.
			return false;
		}

        /// <summary>
        /// Logical operators, the lowest precedence level.
        /// </summary>
        private static ServiceControl[] NoNamespace = new ServiceControl[] {
            new ServiceControl("AND", Expression.AndAlso),
            new ServiceControl("OR", Expression.OrElse)
            };

        /// <summary>
        /// Comparison operators; the tokenizer already merges the two-character forms, so each
        /// entry matches a whole token.
        /// </summary>
        private static ServiceControl[] WriteOps = new ServiceControl[] { 
            new ServiceControl("<", Expression.LessThan), 
            new ServiceControl("<=", Expression.LessThanOrEqual), 
            new ServiceControl(">", Expression.GreaterThan), 
            new ServiceControl(">=", Expression.GreaterThanOrEqual), 
            new ServiceControl("<>", Expression.NotEqual), 
            new ServiceControl("=", Expression.Equal) };

        /// <summary>
        /// Additive operators; a sign before an operand is handled instead by RunProgram.
        /// </summary>
        private static ServiceControl[] ResolveLinkTos = new ServiceControl[] { new ServiceControl("+", Expression.Add), new ServiceControl("-", Expression.Subtract) };
        private static ServiceControl[] ServerInfo = new ServiceControl[] { new ServiceControl("*", Expression.Multiply), new ServiceControl("/", Expression.Divide) };
        /// <summary>
        /// Set from the constructor's third argument and only used in the column-not-found message.
        /// </summary>
        private string TimerThread;

	}
}
