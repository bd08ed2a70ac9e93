/*
 * Supplies data sources and helpers for report data tables. Small VirtualDataTableState classes
 * yield sequence numbers, list names, or a row-capped view of another state, and a
 * VirtualDataTable hands out states built from a fixed Modulo. A LINQ-backed table gets its states
 * from the generic base classes. Employee splits an ordering text into field names with a
 * descending flag. WorkAddress<T> is a recursive-descent parser: NextToken keeps one token of
 * lookahead in Token and Pos, and each Parse method consumes the tokens of its level and leaves
 * the next token current. The resulting expression tree becomes a Where clause over an
 * IQueryable<T>, while DynamicProxy lets object arrays act as keys in hashed collections.
 */
using System.ComponentModel.Design;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Report;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Globalization;
namespace FlexCel.Report
{
	#pragma warning disable 1591

	/// <summary>
	/// Immutable holder for two names and two string lists. The properties return the constructor
	/// values without copying: HasMethods is the third argument, Install the fourth, IgnoreFailures
	/// the first and MainRuleSet the second.
	/// </summary>
	internal class TileEffect
	{
		private string FirstName;
		private string SecondName;
		private string[] FirstList;
		private string[] SecondList;

		public TileEffect(string LBraceToken, string InsideBehavior, string[] SourceCodeLine, string[] PublicKey)
		{
			FirstName = LBraceToken;
			SecondName = InsideBehavior;
			FirstList = SourceCodeLine;
			SecondList = PublicKey;
		}

		public string[] HasMethods
		{
			get { return FirstList; }
		}

		public string[] Install
		{
			get { return SecondList; }
		}

		public string IgnoreFailures
		{
			get { return FirstName; }
		}

		public string MainRuleSet
		{
			get { return SecondName; }
		}
	}

	/// <summary>
	/// Two object arrays are equal when they have the same length and each pair of elements is
	/// equal after TExcelTypes.ConvertToAllowedObject, so the converted values are compared rather
	/// than the raw ones.
	/// </summary>
	internal class DynamicProxy : IEqualityComparer<object[]>
	{
		public bool Equals(object[] BlockStack, object[] Formats)
		{
			// Both arrays must be non-null; a length mismatch ends the comparison before any
			// element is converted.
			if (BlockStack.Length != Formats.Length) return false;
			for (int l = 0; l < BlockStack.Length; l++)
			{
				// The static object.Equals treats two null converted values as equal and a single
				// null as unequal.
				if (!object.Equals(TExcelTypes.ConvertToAllowedObject(BlockStack[l], true), TExcelTypes.ConvertToAllowedObject(Formats[l], true)))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The hash is taken from the whole converted array through BadDest.BuildSections; arrays
		/// equal under Equals must produce the same value there for hashed lookups to find them.
		/// </summary>
		public int GetHashCode(object[] IsNotPublic)
		{
			return BadDest.BuildSections(TExcelTypes.ConvertToAllowedObject(IsNotPublic, true));
		}
	}

	/// <summary>
	/// Returns the numbers in a column.
	/// </summary>
	internal class SquaresBrush: VirtualDataTableState
	{
		/// <summary>
		/// Position at which CachedRowCount was last computed; -1 means nothing is cached.
		/// </summary>
		int LastPosition;
		int CachedRowCount;

		/// <summary>
		/// Creates a new instance of the state.
		/// </summary>
		/// <param name="IsAtSafePoint">a reference to the DataTable</param>
		public SquaresBrush(VirtualDataTable IsAtSafePoint): base(IsAtSafePoint)
		{
			// Starting at -1 makes the first RowCount read compute the count, unless Position
			// itself is -1.
			LastPosition = -1;
		}
		/// <summary>
		/// MoveFirst and MoveNext change nothing here; values depend only on Position or the row
		/// argument, and RowCount re-checks Position on every read.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		/// <summary>
		/// Row is calculated when Position changes.
		/// </summary>
		public override int RowCount
		{
			get
			{
				// Without a SqlBlobStorage the count comes straight from the MouseHover table's
				// CompletedEvent, and nothing is cached.
				if (Usings == null) return ((MouseHover)TableData).CompletedEvent;
				// Recomputes only when Position has moved since the last read, or after
				// MoveMasterRecord cleared LastPosition.
				if (LastPosition != Position)
				{
					int RowsA = Usings.Inclusive();
					int Count = Usings.InvalidMd5.SplitCount;
					// A non-positive total or split size gives zero rows, so MixinWithArgs is only
					// reached with both values positive.
					if (RowsA <= 0 || Count <= 0)
					{
						CachedRowCount = 0;
					}
					else
					{
						CachedRowCount = MixinWithArgs(RowsA, Count);
					}

					LastPosition = Position;
				}

				return CachedRowCount;
			}
		}

		/// <summary>
		/// Ceiling division for positive inputs: the number of groups of TimeLocked items needed to
		/// hold JobStoreClass items. For example, 10 items in groups of 3 give (10 - 1) / 3 + 1 =
		/// 4, and 9 items give 8 / 3 + 1 = 3.
		/// </summary>
		internal static int MixinWithArgs(int JobStoreClass, int TimeLocked)
		{
			return (JobStoreClass - 1) / TimeLocked + 1;
		}

		/// <summary>
		/// Returns the desired value.
		/// </summary>
		/// <param name="CreateDirs">The column index.</param>
		/// <returns>The requested value.</returns>
		public override object GetValue(int CreateDirs)
		{
			// The column is ignored: every column of the current row returns the 1-based row
			// number, Position + 1.
			int Row;

			Row = Position + 1;

			return Row;
		}

		/// <summary>
		/// Returns the desired value.
		/// </summary>
		/// <param name="TcpPort">The row index.</param>
		/// <param name="LinkedId">The column index.</param>
		/// <returns>The requested value.</returns>
		public override object GetValue(int TcpPort, int LinkedId)
		{
			// Uses the same 1-based numbering for an explicit row, so row 0 gives 1 and row 4
			// gives 5; the column is ignored.
			return TcpPort + 1;
		}

		/// <summary>
		/// A new master record may change the counts, so the cache is invalidated and the next
		/// RowCount read recomputes.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] RoleName, TSplitLink Supplier)
		{
			LastPosition = -1;
		}

		public override int FilteredRowCount(TMasterDetailLink[] Confidence)
		{
			//Not filtered at all.
			return RowCount;
		}

		/// <summary>
		/// These three properties require TableData to be a MouseHover; otherwise the cast throws
		/// InvalidCastException.
		/// </summary>
		internal SqlBlobStorage Usings
		{
			get { return ((MouseHover)TableData).BasePath; }
		}

		internal string RequestUri
		{
			get { return ((MouseHover)TableData).Improved; }
		}

		internal int IsConstrained
		{
			get { return ((MouseHover)TableData).ResolveCache; }
		}
	}

	/// <summary>
	/// Class that shows how to create limits to a virtual datatable.
	/// </summary>
	internal class PopupBehavior: VirtualDataTableState
	{
		/// <summary>
		/// The wrapped state; all navigation, positioning and values pass through to it, and only
		/// the row counts are capped.
		/// </summary>
		private VirtualDataTableState Source;
        /// <summary>
        /// Upper limit on the row count this state reports.
        /// </summary>
        private int MaxRows;

		public PopupBehavior(VirtualDataTable IsEmptyTag, int NewImageWidth, VirtualDataTableState CanDragDrop): base(IsEmptyTag)
		{
			Source = CanDragDrop;
			MaxRows = NewImageWidth;
		}

		/// <summary>
		/// Forwards to Source.VariadicArgs1; this state keeps no position of its own.
		/// </summary>
		public override void MoveFirst()
		{
			Source.VariadicArgs1();
		}

        /// <summary>
        /// Forwards to Source.FeatureSetup.
        /// </summary>
        public override void MoveNext()
		{
			Source.FeatureSetup();
		}

		public override int RowCount
		{
			get
			{
				// Returns the smaller of Source.RowCount and MaxRows. With MaxRows 5, a source
				// with 12 rows reports 5 and one with 3 rows reports 3.
				if (Source.RowCount < MaxRows) return Source.RowCount;
				return MaxRows;
			}
		}

		/// <summary>
		/// Position is read from Source, so MaxRows does not limit it.
		/// </summary>
		public override int Position
		{
			get
			{
				return Source.Position;
			}
		}

		public override object GetValue(int TypeOfParsing)
		{
			return Source.GetValue(TypeOfParsing);
		}

		public override object GetValue(int DateTimeLocal, int IsSynthetic)
		{
			return Source.GetValue(DateTimeLocal, IsSynthetic);
		}

		public override void MoveMasterRecord(TMasterDetailLink[] UtcInstance, TSplitLink WarningsCount)
		{
			Source.MoveMasterRecord(UtcInstance, WarningsCount);
		}

		public override int FilteredRowCount(TMasterDetailLink[] WhenExpression)
		{
			// Applies the same cap to the source's filtered count.
			int Rows = Source.FilteredRowCount(WhenExpression);
			if (Rows < MaxRows) return Rows;
			return MaxRows;
		}
	}

	/// <summary>
	/// A table with no columns whose states are NancyOwinHost objects built from this table and
	/// Modulo.
	/// </summary>
	internal class RedFixture : VirtualDataTable
	{
		/// <summary>
		/// The value passed to every state created by this table.
		/// </summary>
		internal int Modulo ;

		/// <summary>
		/// FormsAuth is stored as Modulo and passed to each state that CreateState makes.
		/// </summary>
		public RedFixture(string ActiveText, VirtualDataTable UserSetupUrl, int FormsAuth): base(ActiveText, UserSetupUrl)
        {
            Modulo = FormsAuth;
        }

        /// <summary>
        /// Creates a new state.
        /// Every time that the processes wants to scan the Data a new State must be created.
        /// </summary>
        /// <param name="MatchCase">Unused.</param>
        /// <param name="FillSelection">Unused</param>
        /// <param name="IsReuseSlot">Unused</param>
        /// <returns>The new state</returns>
        public override VirtualDataTableState CreateState(string MatchCase, TMasterDetailLink[] FillSelection, TSplitLink IsReuseSlot)
        {
            // Returns a fresh state on each call and ignores the sort, master-detail and split
            // arguments.
            return new FlexCel.Core.NancyOwinHost(this, Modulo);
        }

        /// <summary>
        /// The Culture used by this table.
        /// This impacts decimal and thousand separators and the DateFormat.
        /// </summary>
        public override System.Globalization.CultureInfo Locale
        {
            // Read on each access, so it follows whatever culture the current thread has at that
            // moment.
            get { return System.Globalization.CultureInfo.CurrentCulture; }
        }

		#region Unused

		/// <summary>
		/// The table exposes no named columns; each name or index lookup below reports
		/// ErrInvalidColumn.
		/// </summary>
		public override int ColumnCount
		{
			get { return 0; }
		}

		public override int GetColumn(string IsFailed)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, IsFailed);
			return 0;
		}

		public override string GetColumnName(int EndColor)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, EndColor);
			return String.Empty;
		}
		
		public override string GetColumnCaption(int LocalEndPoint)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, LocalEndPoint);
			return String.Empty;
		}

		#endregion
	}

	/// <summary>
	/// Returns the names of a list.
	/// </summary>
	internal class LessEngine: VirtualDataTableState
	{
		/// <summary>
		/// The list served row by row; row i maps to Names[i].
		/// </summary>
		private TPositionAndName[] Names;

        /// <summary>
        /// Creates a new instance of the state.
        /// </summary>
        /// <param name="MachineName">a reference to the DataTable</param>
        public LessEngine(VirtualDataTable MachineName, TPositionAndName[] VisualElement): base(MachineName)
		{
			Names = VisualElement;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		/// <summary>
		/// Returns the desired value.
		/// </summary>
		/// <param name="TypeElements">The column index.</param>
		/// <returns>The requested value.</returns>
		public override object GetValue(int TypeElements)
		{
			// Column 0 is the 0-based index of the current row and column 1 its name; any other
			// column returns null. At Position 2, column 1 gives Names[2].Name.
			switch (TypeElements)
			{
				case 0:
					return Position;
				case 1:
					return Names[Position].Name;
			}

			return null;
		}

		/// <summary>
		/// Returns the desired value.
		/// </summary>
		/// <param name="Deletejob">The row index.</param>
		/// <param name="ListItemText">The column index.</param>
		/// <returns>The requested value.</returns>
		public override object GetValue(int Deletejob, int ListItemText)
		{
			// Same mapping as above, but for an explicit row index instead of Position.
			switch (ListItemText)
			{
				case 0:
					return Deletejob;
				case 1:
					return Names[Deletejob].Name;
			}

			return null;
		}

		/// <summary>
		/// One row per entry; an empty array gives zero rows.
		/// </summary>
		public override int RowCount
		{
			get { return Names.Length; }
		}
	}

    /// <summary>
    /// LINQ table that uses DockGroupType&lt;T&gt; for its states. CreateNewDataTable builds the
    /// same type, so tables derived from this one keep that behavior.
    /// </summary>
    internal class BsonSerializer<T>: TLinqDataTable<T>
    {

        public BsonSerializer(string Responses, VirtualDataTable Defines, IQueryable<T> LevelOrdinal) :
            base(Responses, Defines, LevelOrdinal)
        {
        }

        public BsonSerializer(string HeaderTemplate, VirtualDataTable QueueEndpoint, IQueryable<T> Separator, TLinqDataTable<T> MyString, string[] SaveAll)
            : base(HeaderTemplate, QueueEndpoint, Separator, MyString, SaveAll)
        {
        }

        /// <summary>
        /// Derived tables are built as BsonSerializer&lt;T&gt; again, passing all five arguments
        /// unchanged to the second constructor.
        /// </summary>
        protected override VirtualDataTable CreateNewDataTable(string MemberProvider, VirtualDataTable NickNames, IQueryable<T> BadExtension, TLinqDataTable<T> ItemId, string[] IsDestructor)
        {
            return new BsonSerializer<T>(MemberProvider, NickNames, BadExtension, ItemId, IsDestructor);
        }

        /// <summary>
        /// The state receives this table's Data, Fields and Filters together with the sort text,
        /// master-detail links and split link.
        /// </summary>
        public override VirtualDataTableState CreateState(string IsUnreachable, TMasterDetailLink[] CountChanging, TSplitLink StringA)
        {
            return new DockGroupType<T>(this, Data, Fields, Filters, IsUnreachable, CountChanging, StringA);
        }
    }

    /// <summary>
    /// Adds nothing to TLinqDataTableState&lt;T&gt;; it only forwards each constructor argument.
    /// </summary>
    internal class DockGroupType<T>: TLinqDataTableState<T>
    {
        public DockGroupType(VirtualDataTable ButtonText, IQueryable<T> TypeCount, TLinqFieldDefinitions<T> SearchPattern, string[] TypeKeyword, string IsDisposed, TMasterDetailLink[] IsNewSlot, TSplitLink ContentVisible)
            :
            base(ButtonText, TypeCount, SearchPattern, TypeKeyword, IsDisposed, IsNewSlot, ContentVisible)
        {
        }
    }

    /// <summary>
    /// Each entry holds a field name in ExplicitTarget and, in Opassign, whether the order is
    /// descending.
    /// </summary>
    internal struct Employee       //This is used for parsing the orderBy parameter.
    {
        internal string ExplicitTarget;
        internal bool Opassign;

        /// <summary>
        /// For example, "Name desc, [Order Date] ASC, Order Date" gives (Name, true), ([Order
        /// Date], false) and (Order Date, false), because a last word other than ASC or DESC stays
        /// part of the name. Null input returns null; an empty string gives one entry with an empty
        /// name.
        /// </summary>
        public static Employee[] BeginScope(string MessageCounter)
        {
            if (MessageCounter == null) return null;
            // Commas always separate entries, so a field name cannot itself contain a comma.
            string[] Parts = MessageCounter.Split(',');
            Employee[] Result = new Employee[Parts.Length];
            for (int A = 0; A < Result.Length; A++)
            {
                Result[A] = new Employee();
                string Item = Parts[A].Trim();
                // Only the last word is tested for a direction, so names with inner spaces still
                // work.
                int SpacePos = Item.LastIndexOf(' ');
                Result[A].ExplicitTarget = Item;
                // The tail after the last space must be at least two characters long; a shorter
                // tail leaves the whole item as the name.
                if (SpacePos > 0 && SpacePos < Item.Length - 2)
                {
                    string Direction = Item.Substring(SpacePos + 1).Trim();
                    // Direction words match case-insensitively.
                    if (string.Equals(Direction, "DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        Result[A].Opassign = true;
                        Result[A].ExplicitTarget = Item.Substring(0, SpacePos).Trim();
                    }
                    else if (string.Equals(Direction, "ASC", StringComparison.OrdinalIgnoreCase))
                    {
                        Result[A].ExplicitTarget = Item.Substring(0, SpacePos).Trim();
                    }
                }
            }

            return Result;
        }
    }

    /// <summary>
    /// The WorkAddress divides a filter into tokens an returns a lambda expression that can be used in the linq api.
    /// </summary>
    internal class WorkAddress<T>
    {
        /// <summary>
        /// Filter text being parsed.
        /// </summary>
        private string Filter;
        /// <summary>
        /// Index of the next unread character in Filter.
        /// </summary>
        private int Pos;
        /// <summary>
        /// Current lookahead token, or null once the input is exhausted.
        /// </summary>
        private string Token;
        /// <summary>
        /// Decides which bare or bracketed names are columns of T.
        /// </summary>
        private TLinqFieldDefinitions<T> FieldDefinitions;
        /// <summary>
        /// The lambda parameter of type T that each column access is built on; set by
        /// LoadCljScript.
        /// </summary>
        private ParameterExpression Param;
        /// <summary>
        /// Used in the column-not-found message.
        /// </summary>
        private string TableName;

        public WorkAddress(string AllowNullItems, TLinqFieldDefinitions<T> RegisterText, string IssuedUtc)
        {
            this.Filter = AllowNullItems;
            this.Pos = 0;
            this.FieldDefinitions = RegisterText;
            this.TableName = IssuedUtc;
        }

        /// <summary>
        /// Skips whitespace, then reads either a run of identifier characters or one other
        /// character into Token. For example, "Qty&gt;=10 AND x" yields "Qty", "&gt;=", "10",
        /// "AND", "x", and 1.5 stays one token because '.' counts as an identifier character.
        /// </summary>
        private void NextToken()
        {
            while (!AtEnd() && char.IsWhiteSpace(Filter[Pos])) Pos++;

            // A null Token marks the end of input for all parsing methods.
            if (AtEnd())
            {
                Token = null;
                return;
            }

            StringBuilder TokenText = new StringBuilder();
            TokenText.Append(Filter[Pos]);
            if (IsIdChar(Filter[Pos]))
            {
                Pos++;
                while (!AtEnd() && IsIdChar(Filter[Pos]))
                {
                    TokenText.Append(Filter[Pos]);
                    Pos++;
                }
            }
            else
            {
                Pos++;
            }

            string NewToken = TokenText.ToString();
            char NextChar = CurrentChar();
            // Merges the two-character operators "<=", "<>" and ">="; any other symbol stays one
            // character, so "=" is never combined.
            if (NewToken == "<" && (NextChar == '=' || NextChar == '>') || NewToken == ">" && NextChar == '=')
            {
                NewToken += NextChar.ToString();
                Pos++;
            }

            Token = NewToken;
        }

        /// <summary>
        /// Dots are allowed so dotted names and decimal numbers read as single tokens.
        /// </summary>
        private bool IsIdChar(char c)
        {
            if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
            return false;
        }

        private bool AtEnd()
        {
            return Pos >= Filter.Length;
        }

        /// <summary>
        /// Advance never moves past the end, and CurrentChar returns '\0' there, so looking beyond
        /// the end gives '\0' instead of an index error.
        /// </summary>
        private void Advance()
        {
            if (!AtEnd()) Pos++;
        }

        private char CurrentChar()
        {
            if (AtEnd()) return '\0';
            return Filter[Pos];
        }

        public Func<IQueryable<T>, IQueryable<T>> LoadCljScript()
        {
            // Param is created before parsing because each column access refers to it; NextToken
            // then primes the first token.
            Param = Expression.Parameter(typeof(T), "x");
            NextToken();
            ModifierEntity Local_make_expression = ParseExpression();
            // A token left over after a full expression, such as a stray ")", is reported as
            // unexpected.
            if (Token != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, this.Token, Filter);
            if (!AtEnd()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, Filter, "");

            // The parsed expression becomes the body with Param as its only parameter;
            // Expression.Lambda requires that body to be of type bool.
            Expression<Func<T, bool>> Local_filter = Expression.Lambda<Func<T, bool>>(Local_make_expression.FinishButton, Param);

            // The same lambda is reused for each queryable passed in; the function only adds the
            // Where clause.
            return BodyHandler => BodyHandler.Where(Local_filter);
        }

        private ModifierEntity ParseExpression()
        {
            return ParseLogical();
        }

        /// <summary>
        /// Generic left-associative level: parses one operand, then, while the token matches an
        /// operator name case-insensitively, consumes it, parses the right operand and folds both
        /// into that operator's node. With Repeat true, "a OR b AND c" becomes (a OR b) AND c,
        /// since both operators sit on one level. With Repeat false, the operator list is scanned
        /// only once.
        /// </summary>
        private ModifierEntity ParseBinary(Func<ModifierEntity> ParseOperand, BraceForcement[] Operators, bool Repeat)
        {
            ModifierEntity Left = ParseOperand();
            if (this.Token == null) return Left;
            bool Found;
            do
            {
                Found = false;
                foreach (BraceForcement Operator in Operators)
                {
                    if (string.Equals(Token, Operator.GrayOut, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken();
                        ModifierEntity Right = ParseOperand();
                        // Differently typed operands are aligned first, because Expression.Add,
                        // Equal and the rest reject mismatched operand types.
                        if (Left.FinishButton.Type != Right.FinishButton.Type)
                        {
                            MatchTypes(ref Left, ref Right);
                        }

                        // The combined node keeps the left operand's literal flag.
                        Left = new ModifierEntity(Operator.TrySym(Left.FinishButton, Right.FinishButton), Left.TaskGeneric);
                        Found = true;
                    }
                }
            } while (Found && Repeat);

            return Left;
        }

        /// <summary>
        /// Converts the literal side (TaskGeneric true) to the other side's type, so in [Price]
        /// &gt; 5 the int 5 becomes the column's type. When the right side is not a literal, the
        /// left side is converted to the right's type instead, whatever its flag. The converted
        /// side takes over the other side's flag.
        /// </summary>
        private void MatchTypes(ref ModifierEntity Left, ref ModifierEntity Right)
        {
            if (Right.TaskGeneric)
            {
                Right.FinishButton = Expression.Convert(Right.FinishButton, Left.FinishButton.Type);
                Right.TaskGeneric = Left.TaskGeneric;
            }
            else
            {
                Left.FinishButton = Expression.Convert(Left.FinishButton, Right.FinishButton.Type);
                Left.TaskGeneric = Right.TaskGeneric;
            }
        }

        /// <summary>
        /// Lowest precedence: AND and OR, chained left to right.
        /// </summary>
        private ModifierEntity ParseLogical()
        {
            return ParseBinary(ParseNot, LogicalOperators, true);
        }

        /// <summary>
        /// NOT applies to a single comparison, binding tighter than AND and OR: NOT a = b AND c is
        /// (NOT (a = b)) AND c.
        /// </summary>
        private ModifierEntity ParseNot()
        {
            ModifierEntity Result;
            if (string.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                Result = ParseComparison();
                Result.FinishButton = Expression.Not(Result.FinishButton);
            }
            else
            {
                Result = ParseComparison();
            }

            return Result;
        }

        /// <summary>
        /// Operands are additive expressions; Repeat is false, so the comparison operators are
        /// scanned once rather than looped.
        /// </summary>
        private ModifierEntity ParseComparison()
        {
            return ParseBinary(ParseAdditive, ComparisonOperators, false);
        }

        /// <summary>
        /// Plus and minus bind looser than times and divide, so 1 + 2 * 3 gives 1 + (2 * 3).
        /// </summary>
        private ModifierEntity ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, AdditiveOperators, true);
        }

        private ModifierEntity ParseMultiplicative()
        {
            return ParseBinary(ParseUnary, MultiplicativeOperators, true);
        }

        /// <summary>
        /// A sign is unary only when the next character is not whitespace, so -5 negates 5, while
        /// "- 5" in operand position falls through to ParsePrimary with "-" as its token. A leading
        /// + is dropped.
        /// </summary>
        private ModifierEntity ParseUnary()
        {
            if (Token == "+" || Token == "-")
            {
                bool Negate = Token == "-";
                if (!char.IsWhiteSpace(CurrentChar()))
                {
                    NextToken();
                    ModifierEntity Result = ParsePrimary();
                    if (Negate)
                        Result.FinishButton = Expression.Negate(Result.FinishButton);
                    return Result;
                }
            }

            return ParsePrimary();
        }

        /// <summary>
        /// Expects the opening parenthesis to be consumed already; parses the inner expression and
        /// then consumes the closing one.
        /// </summary>
        private ModifierEntity ParseParenthesized()
        {
            ModifierEntity Local_make_expression = ParseExpression();
            if (Token != ")")
            {
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.Filter);
            }

            NextToken();
            return Local_make_expression;
        }

        /// <summary>
        /// A parenthesized group restarts at the lowest precedence level.
        /// </summary>
        private ModifierEntity ParsePrimary()
        {
            if (Token == "(")
            {
                NextToken();
                return ParseParenthesized();
            }

            return ParseValue();
        }

        /// <summary>
        /// Handles a literal, a column or a function call. Quotes and brackets are handled before
        /// any lookahead, because their content is read raw from Pos. Every other token is followed
        /// by NextToken, so the next token can select a function call, a typed date literal or an
        /// escaped date.
        /// </summary>
        private ModifierEntity ParseValue()
        {
            if (Token == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, this.Filter);
            }

            string Local_token = Token;
            switch (Local_token)
            {
                // A quoted string becomes a string constant without the literal flag.
                case "'":
                    return new ModifierEntity(Expression.Constant(ReadString('\'')), false);
                // Bracketed names are read raw up to ']', so they can contain spaces, as in [Order
                // Date]; the name must be a column of T.
                case "[":
                    string Local_propertyName = ReadUntil(']');
                    if (!FieldDefinitions.ContainsColumn(Local_propertyName))
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Local_propertyName, TableName);
                    return new ModifierEntity(Expression.Property(Param, Local_propertyName), false);
            }

            NextToken();

            ModifierEntity Local_result;
            // NAME( starts a function call; unknown names fall through to the later checks with
            // "(" as the current token.
            if (Token == "(" && TryParseFunction(Local_token, out Local_result))
                return Local_result;

            // A word followed by a quote is a typed literal, such as DATE 'text' or TIMESTAMP
            // 'text'.
            if (Token == "'" && TryParseDateLiteral(Local_token, false, out Local_result))
                return Local_result;

            // Braces introduce the escaped forms {d 'text'}, {t 'text'} and {ts 'text'}.
            if (Local_token == "{" && ParseEscapedDate(Local_token, out Local_result))
                return Local_result;

            // Bare names are checked as columns before numbers and booleans, so a matching column
            // name takes priority.
            if (FieldDefinitions.ContainsColumn(Local_token))
            {
                return new ModifierEntity(Expression.Property(Param, Local_token), false);
            }

            int IntValue;
            // Numbers take the narrowest type that parses with invariant culture: 42 is int,
            // 3000000000 is long and 1.5 is double. All are flagged as literals, so they convert
            // to the other operand's type.
            if (int.TryParse(Local_token, NumberStyles.Any, CultureInfo.InvariantCulture, out IntValue))
            {
                return new ModifierEntity(Expression.Constant(IntValue), true);
            }

            long LongValue;
            if (long.TryParse(Local_token, NumberStyles.Any, CultureInfo.InvariantCulture, out LongValue))
            {
                return new ModifierEntity(Expression.Constant(LongValue), true);
            }

            double DoubleValue;
            if (double.TryParse(Local_token, NumberStyles.Any, CultureInfo.InvariantCulture, out DoubleValue))
            {
                return new ModifierEntity(Expression.Constant(DoubleValue), true);
            }

            // true and false are recognised without regard to case through bool.TryParse.
            bool BoolValue;
            if (bool.TryParse(Local_token, out BoolValue))
            {
                return new ModifierEntity(Expression.Constant(BoolValue), true);
            }

            // null is an object-typed constant without the literal flag, so in [Name] = null the
            // column side is converted to object.
            if (string.Equals(Local_token, "null", StringComparison.OrdinalIgnoreCase))
            {
                return new ModifierEntity(Expression.Constant(null), false);
            }

            // Any other token is reported; the return after it gives the method a value on every
            // path, as the compiler requires.
            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Local_token, Filter);
            return new ModifierEntity();
        }

        /// <summary>
        /// Entered with Token on "("; each function consumes its own argument list. Unknown names
        /// return false without consuming anything.
        /// </summary>
        private bool TryParseFunction(string FunctionName, out ModifierEntity Result)
        {
            switch (FunctionName.ToUpperInvariant())
            {
                // Compares the single argument with a null constant.
                case "ISNULL": //%BOPENPAREN EEXPRESSION %BCLOSPAREN
                    {
                        NextToken();
                        ModifierEntity Argument = ParseParenthesized();
                        Result = new ModifierEntity(Expression.Equal(Argument.FinishButton, Expression.Constant(null)), false);
                        return true;
                    }
                // YEAR, MONTH and DAY read the matching DateTime property.
                case "YEAR":
                    {
                        Result = ParseDatePart("Year");
                        return true;
                    }
                case "MONTH":
                    {
                        Result = ParseDatePart("Month");
                        return true;
                    }
                case "DAY":
                    {
                        Result = ParseDatePart("Day");
                        return true;
                    }
                // The first two arguments end in commas that ParseArgument consumes; the third
                // must be IGNORECASE or SAMECASE, both of which compare with the current culture.
                case "STREQUALS": //STREQUALS(expr, expr, stringComparison);
                    {
                        NextToken();
                        ModifierEntity First = ParseArgument();
                        ModifierEntity Second = ParseArgument();

                        StringComparison searchComparison;
                        switch (Token.ToUpperInvariant())
                        {
                            case "IGNORECASE":
                                searchComparison = StringComparison.CurrentCultureIgnoreCase;
                                break;
                            case "SAMECASE":
                                searchComparison = StringComparison.CurrentCulture;
                                break;
                            default:
                                // Assigned even on the error path, so the variable is definitely
                                // assigned after the switch.
                                searchComparison = StringComparison.OrdinalIgnoreCase;
                                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, this.Filter);
                                break;
                        }

                        NextToken();
                        if (Token != ")")
                        {
                            FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.Filter);
                        }

                        // The instance overload string.Equals(string, StringComparison) is called
                        // on the first argument.
                        MethodInfo Local_comparison = typeof(string).GetMethod("Equals", new Type[2] { typeof(string), typeof(StringComparison) });

                        Expression Local_test1 = Expression.Equal(First.FinishButton, Expression.Constant(null));
                        Expression Local_test2 = Expression.Equal(Second.FinishButton, Expression.Constant(null));
                        Expression Local_callEquals = Expression.Call(First.FinishButton, Local_comparison, Second.FinishButton, Expression.Constant(searchComparison));
                        // Builds first == null ? second == null : first.Equals(second, mode), so a
                        // null first argument never calls Equals and two nulls compare equal.
                        Expression Local_cond = Expression.Condition(Local_test1, Local_test2, Local_callEquals);

                        Result = new ModifierEntity(Local_cond, false);
                        // Skips the closing parenthesis checked above.
                        NextToken();
                        return true;
                    }
                default:
                    Result = new ModifierEntity();
                    return false;
            }
        }

        /// <summary>
        /// Builds a DateTime property read on the parenthesized argument, flagged as a literal so
        /// the int result converts to the other operand's type.
        /// </summary>
        private ModifierEntity ParseDatePart(string TheProperty)
        {
            NextToken();
            ModifierEntity Local_value;
            ModifierEntity Local_expr = ParseParenthesized();
            MethodInfo Local_Prop = typeof(DateTime).GetProperty(TheProperty).GetGetMethod();
            Type Local_type = Local_expr.FinishButton.Type;
            // For a nullable argument, a null value yields -1 instead of a conversion error, so
            // YEAR([Shipped]) = -1 selects rows with no date.
            if (IsNullableType(Local_type))
            {
                Local_value = new ModifierEntity(Expression.Condition(Expression.Equal(Local_expr.FinishButton, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(Local_expr.FinishButton, typeof(DateTime)), Local_Prop)), true);
            }
            else
            {
                Local_value = new ModifierEntity(Expression.Call(Local_expr.FinishButton, Local_Prop), true);
            }

            return Local_value;
        }

        /// <summary>
        /// True only when SourceItem.GetXrdsUrl accepts the type and its generic definition is
        /// Nullable&lt;&gt;.
        /// </summary>
        private bool IsNullableType(Type aType)
        {
            return SourceItem.GetXrdsUrl(aType) && aType.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Parses one function argument and requires a comma after it, consuming the comma.
        /// </summary>
        private ModifierEntity ParseArgument()
        {
            ModifierEntity Local_make_expression = ParseExpression();
            if (Token != ",")
            {
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, Pos, this.Filter);
            }

            NextToken();
            return Local_make_expression;
        }

        /// <summary>
        /// Reads raw characters from Pos up to EndChar without tokenizing, skips EndChar and loads
        /// the next token. A missing EndChar is reported as ErrMissingParen.
        /// </summary>
        private string ReadUntil(char EndChar)
        {
            StringBuilder Text = new StringBuilder();
            while (!AtEnd() && CurrentChar() != EndChar)
            {
                Text.Append(CurrentChar());
                Advance();
            }

            if (CurrentChar() != EndChar) FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.Filter);

            Advance();
            NextToken();
            return Text.ToString();
        }

        /// <summary>
        /// Token holds the kind letter after '{'; after the quoted value, a closing '}' is required
        /// and consumed.
        /// </summary>
        private bool ParseEscapedDate(string NewMember, out ModifierEntity Result)
        {
            string Local_tok = Token;
            NextToken();
            if (!TryParseDateLiteral(Local_tok, true, out Result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Local_tok, Filter);
            if (Token != "}")
            {
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, this.Filter);
            }

            NextToken();
            return true;
        }

        /// <summary>
        /// Reads the quoted value first, then chooses the format from Kind; an unknown kind
        /// restores Pos to just after the opening quote and returns false.
        /// </summary>
        private bool TryParseDateLiteral(string Kind, bool Escaped, out ModifierEntity Result)
        {
            int Local_initpos = Pos;
            string Local_val = ReadString('\'');
            int Local_format = Escaped ? GetEscapedFormatIndex(Kind) : GetFormatIndex(Kind);
            if (Local_format < 0)
            {
                Result = new ModifierEntity();
                this.Pos = Local_initpos;
                return false;
            }

            // Indexes 0, 1 and 2 select the date, time and date-time patterns; parsing is exact
            // and invariant, so a value in another layout is reported rather than guessed.
            string[] Local_format_options = { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
            string Local_format_option = Local_format_options[Local_format];

            DateTime Local_val_date;
            // NoCurrentDateDefault makes a time-only value such as TIME '13:45:00' fall on 1
            // January of year 1 rather than on today.
            if (DateTime.TryParseExact(Local_val, Local_format_option, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out Local_val_date))
            {
                Result = new ModifierEntity(Expression.Constant(Local_val_date), true);
                return true;
            }
            else
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, Local_val, this.Filter, Local_format_option);
                Result = new ModifierEntity();
                return false;
            }
        }

        /// <summary>
        /// Typed literal kinds, matched without regard to case; -1 means the word is not a date
        /// kind.
        /// </summary>
        private int GetFormatIndex(string Kind)
        {
            switch (Kind.ToUpperInvariant())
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
        /// Escaped kinds d, t and ts map to the same three formats.
        /// </summary>
        private int GetEscapedFormatIndex(string Kind)
        {
            switch (Kind.ToUpperInvariant())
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
        /// Expects Pos just after the opening quote; reads to the closing quote, then loads the
        /// next token.
        /// </summary>
        private string ReadString(char Quote)
        {
            StringBuilder Local_string = new StringBuilder();
            if (!ReadQuoted(Local_string, Quote))
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, this.Filter);

            NextToken();
            return Local_string.ToString();
        }

        /// <summary>
        /// Writes the string and goes to the next char till it finds a quote or reaches the end.
        /// </summary>
        /// <returns>True if it ends with a quote.</returns>
        private bool ReadQuoted(StringBuilder Text, char Quote)
        {
            while (!AtEnd())
            {
                // A quote followed by another quote is an escaped quote, so 'O''Brien' reads as
                // O'Brien; a single quote ends the string with Pos just past it.
                if (CurrentChar() == Quote)
                {
                    Advance();
                    if (CurrentChar() != Quote)
                        return true;
                }

                Text.Append(CurrentChar());
                Advance();
            }

            return false;
        }



        /// <summary>
        /// Each entry pairs a keyword with the Expression factory that builds its node; matching is
        /// whole-token and case-insensitive, so "and" also works.
        /// </summary>
        private static BraceForcement[] LogicalOperators = 
        {
        new BraceForcement("AND", Expression.AndAlso),
        new BraceForcement("OR", Expression.OrElse)
        };

        /// <summary>
        /// "&lt;=", "&lt;&gt;" and "&gt;=" arrive as single tokens from NextToken, so list order
        /// does not affect which entry matches.
        /// </summary>
        private static BraceForcement[] ComparisonOperators = new BraceForcement[] 
        {
        new BraceForcement("<", Expression.LessThan),
        new BraceForcement("<=", Expression.LessThanOrEqual),
        new BraceForcement(">", Expression.GreaterThan),
        new BraceForcement(">=", Expression.GreaterThanOrEqual),
        new BraceForcement("<>", Expression.NotEqual),
        new BraceForcement("=", Expression.Equal)
        };

        /// <summary>
        /// Additive operators for ParseAdditive.
        /// </summary>
        private static BraceForcement[] AdditiveOperators = 
        {
        new BraceForcement("+", Expression.Add),
        new BraceForcement("-", Expression.Subtract)
        };

        /// <summary>
        /// Multiplicative operators for ParseMultiplicative, the tightest binary level.
        /// </summary>
        private static BraceForcement[] MultiplicativeOperators = 
        {
        new BraceForcement("*", Expression.Multiply),
        new BraceForcement("/", Expression.Divide)
        };
    }

}
