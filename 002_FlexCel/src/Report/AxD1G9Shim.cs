/*
 * Defines report actions that change an output workbook at given positions, plus the small
 * containers they use. Each XTextWrapper subclass stores an insert mode and a row and column.
 * PrintMethods applies them after adding the row and column offsets carried by a FlowBranching.
 * PolicyRequest makes room for a source named range and copies its formats and cells there,
 * ChainPredicate deletes a one-row band, and DisableAll evaluates a cell expression to pick a
 * format and applies it. NewImageDialog keeps shallow clones of DisableAll actions and gives new
 * ones positions in batches, and OneExtension keeps running per-column sums as a sorted step list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// Base for actions that act at one spot in the output workbook. Subclasses read the stored
	/// mode through KeepConnection and the position through Timezone and DefaultSchema.
	/// </summary>
	internal abstract class XTextWrapper: PinvokeMap
	{
	#region Variables
		/// <summary>
		/// Expansion kind, translated into a FlexCel insert mode by KeepConnection.
		/// </summary>
		internal NewLineFinder Modifications;
        /// <summary>
        /// Row where the action lands. PolicyRequest passes it as the destination-row argument of
        /// InsertAndCopyRange.
        /// </summary>
        protected int InlineTok;
        /// <summary>
        /// Column where the action lands. PolicyRequest passes it as the destination-column
        /// argument.
        /// </summary>
        protected int RestParm;
        /// <summary>
        /// One-based row that DisableAll turns into a zero-based row (minus 1) when it evaluates
        /// its expressions. EmbedImages does not change it.
        /// </summary>
        protected int WorkerBuses;
        /// <summary>
        /// One-based column, turned zero-based by DisableAll like WorkerBuses.
        /// </summary>
        protected int LogFactory;
	#endregion

		/// <summary>
		/// Applies the action to the destination workbook. The FlowBranching adds Successors to the
		/// row and DoNotChange to the column, and the IndexBased object is told about rows or
		/// columns that were added or removed.
		/// </summary>
		internal abstract void PrintMethods(ExcelFile RestCMD, FlowBranching BindingContext, IndexBased IsGuid);

        internal XTextWrapper(NewLineFinder SourceFiles, int PathInfo, int Inventory, int HashBitLength, int SubscriptionId)
		{
			Modifications = SourceFiles;
			InlineTok = PathInfo;
			RestParm = Inventory;
			WorkerBuses = HashBitLength;
			LogFactory = SubscriptionId;
		}

		/// <summary>
		/// Maps the stored kind to the FlexCel mode used for insertion. Any value not listed,
		/// including ones added later, falls back to ShiftRowDown, which inserts whole rows.
		/// </summary>
		internal TFlxInsertMode KeepConnection
		{
			get
			{
                switch (Modifications)
                {
                    case NewLineFinder.MergeChunks: return TFlxInsertMode.ShiftColRight;
                    case NewLineFinder.OriginalName: return TFlxInsertMode.ShiftRangeDown;
                    case NewLineFinder.Exterior: return TFlxInsertMode.ShiftRangeRight;
                    case NewLineFinder.TimeHours: return TFlxInsertMode.NoneRight;
                    case NewLineFinder.NotResolved: return TFlxInsertMode.NoneDown;
                    default: return TFlxInsertMode.ShiftRowDown;
                }
			}
		}

        /// <summary>
        /// Where does InsertRange go.
        /// </summary>
		public int Timezone
		{
			get { return InlineTok; }
		}

        /// <summary>
        /// Which Column or Row does this belongs to.
        /// </summary>
		public int DefaultSchema
		{
			get { return RestParm; }
		}
    }

	/// <summary>
	/// Copies a named range from a template workbook into the output. It first inserts space, then
	/// copies column or row formats, then copies the cells without shifting anything.
	/// </summary>
	internal class PolicyRequest: XTextWrapper
	{
		private IntRect BlobElement;
		private bool Browser;
		private bool Cres2;

		/// <summary>
		/// The mode comes from the IntRect. The row and column are stored twice, as the insert
		/// position and as WorkerBuses/LogFactory. MetaReadRole feeds Cres2 (row formats) and
		/// ZoomToWindow feeds Browser (column formats).
		/// </summary>
		internal PolicyRequest(IntRect UseCheckpoints, int IsNonVariant, int AsBsonMinKey, bool MetaReadRole, bool ZoomToWindow)
            : base(UseCheckpoints.JoinExpression, IsNonVariant, AsBsonMinKey, IsNonVariant, AsBsonMinKey)
		{
			BlobElement = UseCheckpoints;
			Cres2 = MetaReadRole;
			Browser = ZoomToWindow;
		}


		internal override void PrintMethods(ExcelFile IsDefaultValue, FlowBranching IsAbsoluteUrl, IndexBased SomeOtherValue)
		{
			//Calculate tops and row and column
			ExcelFile Flags = BlobElement.Run();
			// Looks up the name at workbook scope (-1). PlusRegister1 may then replace the result,
			// and the range must end up non-null and on a real sheet, or an exception is thrown.
			TXlsNamedRange nr = Flags.GetNamedRange(BlobElement.Counter4, -1);
			nr = IntRect.PlusRegister1(BlobElement.Counter4, Flags, nr);
			if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, BlobElement.Counter4);
			if (nr.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, BlobElement.Counter4);
			// Later format and cell copies read from Flags.ActiveSheet, so the source sheet has to
			// be selected before them.
			Flags.ActiveSheet = nr.SheetIndex;

			//An expansion can be up to 1 range with the same dimensions as name.
			if (KeepConnection == TFlxInsertMode.ShiftColRight || KeepConnection == TFlxInsertMode.ShiftRangeRight)
			{
				// The inserted area is the name minus its last column. The final NoneRight copy of
				// the full name fills the inserted columns plus one column already at the
				// destination. Example: name columns 3..6 gives ms columns 3..5, so 3 columns are
				// inserted and 4 are copied.
				TXlsCellRange ms = new TXlsCellRange(nr.Top, nr.Left, nr.Bottom, nr.Right - 1);

				if (KeepConnection == TFlxInsertMode.ShiftColRight)
				{
					// In whole-column mode, the range covers every row so entire columns are
					// inserted.
					ms.Top = 1;
					ms.Bottom = FlxConsts.Max_Rows + 1;
				}

				// Inserts only when the name is wider than one column. A single-column name needs
				// no new space.
				if (nr.Left <= nr.Right && nr.Left < nr.Right)
				{
					int RightCol = Timezone + IsAbsoluteUrl.Successors;
					// Whole columns are inserted, so the row argument is 1 and not the destination
					// row.
					if (KeepConnection == TFlxInsertMode.ShiftColRight) RightCol = 1; //BottomRow stays at the same row.

					IsDefaultValue.InsertAndCopyRange(ms, RightCol, DefaultSchema + IsAbsoluteUrl.DoNotChange, 1, KeepConnection, TRangeCopyMode.None);
					// When the IntRect carries an IdProperties object, it is told how many columns
					// were inserted and which rows they span, and its running column total grows
					// by the same count.
					if (BlobElement.IdProperties != null)
					{
                        BlobElement.IdProperties.MatchMethod
                            (
                                ms.ColCount, Timezone + IsAbsoluteUrl.Successors, Timezone + IsAbsoluteUrl.Successors + ms.RowCount - 1, IsAbsoluteUrl.Successors);

                        BlobElement.IdProperties.SnXdata += ms.ColCount;
					}
				}

				// Formats are copied after the insertion, so they land on the final positions of
				// the new cells.
				StarRegister2(IsDefaultValue, IsAbsoluteUrl, Flags, nr);

				// Content is copied with NoneRight, so nothing shifts again. The source is the
				// template workbook and its active sheet.
				if (nr.Left <= nr.Right) IsDefaultValue.InsertAndCopyRange(nr, Timezone + IsAbsoluteUrl.Successors, DefaultSchema + IsAbsoluteUrl.DoNotChange, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, Flags, Flags.ActiveSheet);
			}
			else
			{
				// Vertical case: the name minus its last row is inserted, one row less than its
				// height. Example: name rows 10..12 inserts rows 10..11, so 2 rows.
				TXlsCellRange ms = new TXlsCellRange(nr.Top, nr.Left, nr.Bottom - 1, nr.Right);

				if (KeepConnection == TFlxInsertMode.ShiftRowDown)
				{
					// In ShiftRowDown mode, the range covers every column so whole rows are
					// inserted.
					ms.Left = 1;
					ms.Right = FlxConsts.Max_Columns + 1;
				}

				if (nr.Top <= nr.Bottom && nr.Top < nr.Bottom)
				{
                    int BottomRow = DefaultSchema + IsAbsoluteUrl.DoNotChange;
                    // Whole rows are inserted, so the column argument is 1 and not the destination
                    // column.
                    if (KeepConnection == TFlxInsertMode.ShiftRowDown) BottomRow = 1; //BottomRow stays at the same row.

					IsDefaultValue.InsertAndCopyRange(ms, Timezone + IsAbsoluteUrl.Successors, BottomRow, 1, KeepConnection, TRangeCopyMode.None);
					if (BlobElement.IdProperties != null)
					{
						// Reports the inserted row count and the destination column span, starting
						// at DefaultSchema plus the offset and ColCount wide, then adds the count
						// to the running row total.
						BlobElement.IdProperties.NotifyClosed(ms.RowCount, DefaultSchema + IsAbsoluteUrl.DoNotChange, DefaultSchema + IsAbsoluteUrl.DoNotChange + ms.ColCount - 1, IsAbsoluteUrl.DoNotChange);

						BlobElement.IdProperties.TcpPortJson += ms.RowCount;
					}
				}

				StarRegister2(IsDefaultValue, IsAbsoluteUrl, Flags, nr);

				// Cells are copied only when the name is non-empty and starts at a positive row
				// and column. NoneDown leaves the layout made above unchanged.
				if (nr.Top <= nr.Bottom && nr.Left <= nr.Right && nr.Top > 0 && nr.Left > 0) IsDefaultValue.InsertAndCopyRange(nr, Timezone + IsAbsoluteUrl.Successors, DefaultSchema + IsAbsoluteUrl.DoNotChange, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, Flags, Flags.ActiveSheet);
			}
		}

		/// <summary>
		/// Copies layout from the template sheet to the destination. Column formats are copied when
		/// Browser is set, or when whole columns were inserted for a name that does not span every
		/// row. Row settings are copied under the mirrored rule for rows.
		/// </summary>
		private void StarRegister2(ExcelFile IsNLogPresent, FlowBranching AllNames, ExcelFile QueryOperators, TXlsCellRange FirstChild)
		{
			if (Browser || ((KeepConnection == TFlxInsertMode.ShiftColRight) && (FirstChild.Top > 1 || FirstChild.Bottom < (FlxConsts.Max_Rows + 1))))
			{
				IsNLogPresent.CopyColFormats(QueryOperators, QueryOperators.ActiveSheet, FirstChild.Left, DefaultSchema + AllNames.DoNotChange, FirstChild.ColCount);
			}

			if (Cres2 || ((KeepConnection == TFlxInsertMode.ShiftRowDown) && (FirstChild.Left > 1 || FirstChild.Right < (FlxConsts.Max_Columns + 1))))
			{
				// Every row of the name is copied, the last one included.
				for (int f = FirstChild.Top; f <= FirstChild.Bottom; f++)
				{
					if (!QueryOperators.IsEmptyRow(f))
					{
						// Maps the source row to the destination row by its offset inside the
						// name. Example: name top 5, Timezone plus Successors 20, source row 7
						// gives destination row 22.
						int f2 = f - FirstChild.Top + Timezone + AllNames.Successors;
						IsNLogPresent.SetRowHeight(f2, QueryOperators.GetRowHeight(f));
						IsNLogPresent.SetRowOptions(f2, QueryOperators.GetRowOptions(f));

						int fmt = QueryOperators.GetRowFormat(f);
						// A negative row format means the row has none, so nothing is set.
						if (fmt >= 0)
						{
							TFlxFormat xfCopy = QueryOperators.GetFormat(fmt);
							xfCopy.LinkedStyle.AutomaticChoose = false; //we don't want the formatting to be bold on grand total after copy, even if the the real format is.
							IsNLogPresent.SetRowFormat(f2, IsNLogPresent.AddFormat(xfCopy));
						}

						// Keep-together links this row with the next one, so it is skipped on the
						// last sheet row, where f2+1 would pass Max_Rows.
						if (f2 + 1 <= FlxConsts.Max_Rows) 
						{
                            bool preCount = QueryOperators.GetKeepRowsTogether(f);
							IsNLogPresent.KeepRowsTogether(f2, f2 + 1, preCount, true);
						}
					}
				}
			}
        }
    }

	/// <summary>
	/// Deletes a one-row band that spans from DefaultSchema to ExpectedTag. It always uses
	/// OriginalName, which KeepConnection turns into ShiftRangeDown.
	/// </summary>
	internal class ChainPredicate: XTextWrapper
	{
		/// <summary>
		/// Last column of the deleted band, before the column offset is added.
		/// </summary>
		internal int ExpectedTag;
        internal ChainPredicate(
            int NullByteArray, int Hasher, int Nonces, int NoCallback)
            : base(NewLineFinder.OriginalName, NullByteArray, Hasher, NullByteArray, NoCallback)
            {
			ExpectedTag = Nonces;
            }

		/// <summary>
		/// The IndexBased argument must not be null. It gets a count of -1 over the deleted column
		/// span, and its TcpPortJson counter is lowered by one to match the removed row.
		/// </summary>
		internal override void PrintMethods(ExcelFile Relation, FlowBranching LineContent, IndexBased OpenTime)
		{
			// ShiftRangeDown limits the shift to the cells under the band, not whole rows.
			Relation.DeleteRange(new TXlsCellRange(Timezone + LineContent.Successors, DefaultSchema + LineContent.DoNotChange, Timezone + LineContent.Successors, ExpectedTag + LineContent.DoNotChange), TFlxInsertMode.ShiftRangeDown);
			OpenTime.NotifyClosed(-1, DefaultSchema + LineContent.DoNotChange, ExpectedTag + LineContent.DoNotChange, LineContent.DoNotChange);
            OpenTime.TcpPortJson--;
        }
    }

    /// <summary>
    /// Chooses a format at print time by evaluating a cell expression to a format name and applies
    /// that format to its cell or range.
    /// </summary>
    internal class DisableAll: QueryLetClause
    {
        private BsonMemberMap DownFilename;
        private TOneCellValue ColumnIndex;
        private TOneCellValue[] EventsXml;

        /// <summary>
        /// The first cell value gives the format name and the array gives extra arguments for
        /// user-defined formats. Renderers and MyChild are passed to the base as the position.
        /// </summary>
        internal DisableAll(BsonMemberMap IsConstructor, TOneCellValue InXmlMode, TOneCellValue TimeDelta, TOneCellValue[] RequestMessage, int Renderers, int MyChild)
            : base(InXmlMode, NewLineFinder.ExternKeyword, Renderers, MyChild)
            {
            DownFilename = IsConstructor;
            ColumnIndex = TimeDelta;
            EventsXml = RequestMessage;
            }

        internal override void PrintMethods(ExcelFile LastSegment, FlowBranching TestProperty1, IndexBased ExitKindToken)
        {
            //We don't use Top, Left, Bottom and Right here, in case this is inside a RANGE 1
            int Top;
            int Left;
            int Bottom;
            int Right;
            // PopulatePerson fills in the target corners. They may come in reverse order, so they
            // are normalized below.
            PopulatePerson(TestProperty1, out Top, out Left, out Bottom, out Right);

            //We do with those up to here. Then we have to reorder them, for the new method to work.
            int TopTotal = Math.Min(Top, Bottom);
            int LeftTotal = Math.Min(Left, Right);
            int BottomTotal = Math.Max(Top, Bottom);
            int RightTotal = Math.Max(Left, Right);

            RangeSlider C = new RangeSlider();
            C.BlueLevels = LastSegment;
            // Evaluates the name expression at the zero-based cell (WorkerBuses-1, LogFactory-1).
            // The result is left in C.RelationalMask and turned into a string for the lookup.
            ColumnIndex.SeekRandomly(WorkerBuses - 1, LogFactory - 1, 0, 0, C);
            TXlsCellRange Formula = new TXlsCellRange(TopTotal, LeftTotal, BottomTotal, RightTotal);

            // User-format arguments are evaluated at the same cell before the format is resolved.
            object[] userData = BsonMemberMap.ChangeType(LastSegment, WorkerBuses - 1, LogFactory - 1, 0, 0, EventsXml);
            ConditionAdded FinalCondition = DownFilename.ParseOption(OrMatcher.BindSelect(C.RelationalMask), LastSegment, Formula, userData);

            // Without Accept, a single format is applied. With it, the overload that also takes
            // Accept and DefaultMember is used. In both cases DataTypesTest must pass, or the
            // cells are left as they are.
            if (FinalCondition.Accept == null)
            {
                if (FinalCondition.DataTypesTest())
                {
                    LastSegment.SetCellFormat(TopTotal, LeftTotal, BottomTotal, RightTotal, FinalCondition.MatchMembers(LastSegment));
                }
            }
            else
            {
                if (FinalCondition.DataTypesTest())
                {
                    LastSegment.SetCellFormat(TopTotal, LeftTotal, BottomTotal, RightTotal, FinalCondition.AssertEquality(LastSegment), FinalCondition.Accept, FinalCondition.DefaultMember);
                }
            }
        }

        /// <summary>
        /// Shallow copy through MemberwiseClone: the clone shares ColumnIndex, EventsXml and
        /// DownFilename with this object, so disposing either one disposes the shared values.
        /// </summary>
        internal DisableAll GenTypedArg()
        {
            return (DisableAll)MemberwiseClone();
        }

        /// <summary>
        /// Moves the action by writing the new row and column into both this class's fields and the
        /// base class's Opcode and StatementRole. WorkerBuses and LogFactory stay as they were.
        /// </summary>
        internal void EmbedImages(int IsAnsiClass, int BirthDateRaw)
        {
        	InlineTok = IsAnsiClass;
            Opcode = IsAnsiClass;
            RestParm = BirthDateRaw;
            StatementRole = BirthDateRaw;
        }

        /// <summary>
        /// Runs the action with only row and column offsets. The tracker is null, which works here
        /// because this PrintMethods never reads it.
        /// </summary>
        internal void GetNextToken(ExcelFile OAuthChannel, int GrantType, int IsRetryable)
        {
            FlowBranching val = new FlowBranching(GrantType, IsRetryable, 0, 0, 0, 0);
			PrintMethods(OAuthChannel, val, null);
        }

        /// <summary>
        /// Disposes the evaluated cell values only when disposing explicitly, and sets the fields
        /// to null, so a second call finds nothing to dispose.
        /// </summary>
        protected override void Dispose(bool Writes)
        {
            if (Writes)
            {
                if (ColumnIndex != null) ColumnIndex.Dispose();
                ColumnIndex = null;
                if (EventsXml != null) 
                {
                    for (int i = 0; i < EventsXml.Length; i++)
                    {
                        if (EventsXml[i] != null) EventsXml[i].Dispose();
                    }
                    EventsXml = null;
                }
            }

            base.Dispose(Writes);
        }
    }

    /// <summary>
    /// Collects clones of DisableAll actions so that each queued copy can later get its own
    /// position.
    /// </summary>
    internal class NewImageDialog : IEnumerable<DisableAll>
    {
        private List<DisableAll> ProgramEnd;
        /// <summary>
        /// Index of the first clone that has no final position yet.
        /// </summary>
        private int Development;

        internal NewImageDialog()
        {
            ProgramEnd = new List<DisableAll>();
            Development = 0;
        }

        /// <summary>
        /// Stores a clone, so later EmbedImages calls do not move the caller's instance.
        /// </summary>
        internal void AssignValue(DisableAll TextViewState)
        {
            ProgramEnd.Add(TextViewState.GenTypedArg());
        }

        /// <summary>
        /// Positions only the clones added since the last call, then marks them done. Example: add
        /// 3 and call, and items 0..2 move; add 2 more and call, and only 3..4 move.
        /// </summary>
        internal void AsInt32Test(int IsUnique, int TimeReporter)
        {
            //We assume this is already "deep" copied.
            int c = ProgramEnd.Count;
            for (int i = Development; i < c; i++)
            {
                ProgramEnd[i].EmbedImages(IsUnique, TimeReporter);                 
            }
            Development = c;
        }

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ProgramEnd.GetEnumerator();
        }

        #endregion

        #region IEnumerable<DisableAll> Members

        /// <summary>
        /// The generic enumerator is explicit and the non-generic one is public, so code outside
        /// the class that casts to IEnumerable&lt;DisableAll&gt; gets typed items.
        /// </summary>
        IEnumerator<DisableAll> IEnumerable<DisableAll>.GetEnumerator()
        {
            return ProgramEnd.GetEnumerator();
        }

        #endregion
    }

    internal class XmlFoldStart
    {
        /// <summary>
        /// The two-argument constructor leaves LineKey false.
        /// </summary>
        internal string[] TableNameRegex;
        internal object ActionEntries;
        internal bool LineKey;

		public XmlFoldStart(string[] IsIterator, object OpenFileImpl)
		{
			TableNameRegex = IsIterator;
			ActionEntries = OpenFileImpl;
			LineKey = false;
		}

		public XmlFoldStart(string[] Capabilities, object Translator, bool FooDependency)
		{
			TableNameRegex = Capabilities;
			ActionEntries = Translator;
			LineKey = FooDependency;
		}

		/// <summary>
		/// Returns a copy with LineKey set. The array and the object are shared with the original,
		/// not duplicated.
		/// </summary>
		internal XmlFoldStart WriteToBuffer()
		{
			return new XmlFoldStart(TableNameRegex, ActionEntries, true);
		}
    }

    /// <summary>
    /// Created with default(), this struct leaves CommonWeb null, so BeginInvoke needs an instance
    /// made through the constructor.
    /// </summary>
    internal struct RunningProcess
	{
		internal int GeneralUpper;
		internal TExcelObjectList CommonWeb;

		/// <summary>
		/// Starts the counter at 0 and creates a fresh object list.
		/// </summary>
		internal RunningProcess(int Platform)
		{
			GeneralUpper = 0;
			CommonWeb = new TExcelObjectList(true);
		}

		internal long[] BeginInvoke()
		{
            // The list builds the result from the current GeneralUpper value.
            return CommonWeb.InlineDefaults(GeneralUpper);
		}
    }

    #region TApiInformation

    internal class SubSubSource
    {
        internal ListReader InnerDisp;
        internal double NullObject;
        internal int TheAction;
        internal bool CurrentTarget;
        internal TAutofitMerged MembersByName;

        /// <summary>
        /// Default settings: scale 1, flag on, and TheArguments and OnLastCell as the chosen
        /// options. TheAction keeps its default of 0.
        /// </summary>
        internal SubSubSource()
        {
            InnerDisp = ListReader.TheArguments;
            NullObject = 1;
            CurrentTarget = true;
            MembersByName = TAutofitMerged.OnLastCell;
        }
    }

    #endregion //TApiInformation

    internal class LinqDeepGraph
    {
        internal int EventLock;
        internal int Search;
        internal SubSubSource Wrappers;

        internal LinqDeepGraph()
        {
            // -1 in both fields means no value has been set yet.
            EventLock = -1;
            Search = -1;
            Wrappers = new SubSubSource();
        }
    }


    #region TXFormatList
    /// <summary>
    /// Maps format names to formats. Keys ignore case, so the names Total and TOTAL refer to the
    /// same entry.
    /// </summary>
    internal sealed class Model10 : Dictionary<string, ConditionAdded>
    {
        public Model10() : base(StringComparer.OrdinalIgnoreCase){}

		/// <summary>
		/// Unlike the indexer, an unknown name raises ErrInvalidFormat with the name in the
		/// message.
		/// </summary>
		public ConditionAdded Passes(string IsDefined)
		{
			ConditionAdded o;
			if (!this.TryGetValue(IsDefined, out o)) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, IsDefined);
			return o;
		}
    }

    #endregion

    #region XTFormatList
    internal sealed class WriteFn : Dictionary<string, TFlexCelUserFormat>
    {
        public WriteFn() : base(StringComparer.OrdinalIgnoreCase){}
    }
    #endregion

	#region XlsBestFit
	/// <summary>
	/// Resolves a format name against the fixed formats in IsolationLevel first and the
	/// user-defined formats in Available second. Either map may be null.
	/// </summary>
	internal struct BsonMemberMap
	{
        public Model10 IsolationLevel;
		public WriteFn Available;

		public BsonMemberMap(Model10 SomeDate, WriteFn AcceptChanges)
		{
			IsolationLevel = SomeDate;
			Available = AcceptChanges;
		}

		/// <summary>
		/// True when either map knows the name. Fixed and user-defined formats are treated alike
		/// here.
		/// </summary>
		internal bool TDivEx(string UtcIssued)
		{
			if (IsolationLevel != null && IsolationLevel.ContainsKey(UtcIssued)) return true;
			if (Available != null && Available.ContainsKey(UtcIssued)) return true;

			return false;
        }

        /// <summary>
        /// A fixed format is returned as stored. A user format is evaluated against the workbook,
        /// range and arguments and wrapped with false as its last flag, and a null entry raises
        /// ErrUndefinedUserFormat. An unknown name throws only when IsolationLevel exists;
        /// otherwise the method returns null.
        /// </summary>
        internal ConditionAdded ParseOption(string BeepCount, ExcelFile Flags64, TXlsCellRange HttpsRequired, object[] Balance)
        {
            ConditionAdded xf;
            if (IsolationLevel != null && IsolationLevel.TryGetValue(BeepCount, out xf))
            {
                return xf;
            }

            TFlexCelUserFormat ff;
            if (Available != null && Available.TryGetValue(BeepCount, out ff))
            {
            	if (ff == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, BeepCount);
                TFlxPartialFormat p = ff.Evaluate(Flags64, HttpsRequired, Balance);
                return new ConditionAdded(p.Format, p.Apply, p.ExternalBorders, false);
            }

            if (IsolationLevel != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, BeepCount);

            return null;
        }

        /// <summary>
        /// Evaluates each expression at the given cell and offsets, one result per slot in the same
        /// order. A null array gives an empty array, never null.
        /// </summary>
        internal static object[] ChangeType(ExcelFile MaxPageSize, int Variadic, int Latitude, int Projector, int ExternAlias, TOneCellValue[] TypeNames)
        {
            if (TypeNames == null) return new object[0];
            object[] ParsedN = new object[TypeNames.Length];

            for (int q = 0; q < TypeNames.Length; q++)
            {
                RangeSlider v = new RangeSlider();
                v.BlueLevels = MaxPageSize;
                TypeNames[q].SeekRandomly(Variadic, Latitude, Projector, ExternAlias, v);
                ParsedN[q] = v.RelationalMask;
            }

            return ParsedN;
        }
	}
	#endregion

    #region Table
    /// <summary>
    /// Case-insensitive map from names to cell values.
    /// </summary>
    internal sealed class DataStream : Dictionary<string, TOneCellValue>
    {
        public DataStream() : base(StringComparer.OrdinalIgnoreCase) {}
    }
    #endregion

    #region RootCollection
    internal sealed class NancyCookie: Dictionary<string, XmlFoldStart>
    {
        public NancyCookie() : base(StringComparer.OrdinalIgnoreCase){}
    }
    #endregion

    #region TXlsReplaceFormulas
    /// <summary>
    /// Case-insensitive map from name to replacement text.
    /// </summary>
    internal sealed class ButtonEvents: Dictionary<string, string>
    {
        public ButtonEvents() : base(StringComparer.OrdinalIgnoreCase){}
    }
    #endregion

    #region TXlsSumSpanWeight
	internal class CsrfFixture
	{
        internal ButtonEvents RelatedFinder;
        internal DataStream Select;

		internal CsrfFixture(ButtonEvents IsDesktopWin32, DataStream TotalLength)
		{
			RelatedFinder = IsDesktopWin32;
            Select = TotalLength;
		}
	}
	#endregion

    #region TNamedVariableList
	/// <summary>
	/// Case-insensitive map of named database parameters, enumerated by name.
	/// </summary>
	internal class TheLoadMethod: IEnumerable<string>
	{
        private Dictionary<string, IDbDataParameter> FNaked;

        internal TheLoadMethod()
		{
            FNaked = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}


        internal void MaxAggregate()
        {
            FNaked.Clear();
        }

        /// <summary>
        /// Adds the name or replaces its entry, so adding the same name twice leaves one entry with
        /// the last parameter.
        /// </summary>
        internal void Colours(string Street2, IDbDataParameter AutoHideSize)
        {
            FNaked[Street2] = AutoHideSize;
        }


		/// <summary>
		/// An unknown name throws ErrSqlParameterNotFound instead of returning null.
		/// </summary>
		internal IDbDataParameter this[string BundleInit]
		{
			get
			{
                IDbDataParameter iDataParam = null;
				if(!FNaked.TryGetValue(BundleInit, out iDataParam)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, BundleInit);
                return iDataParam;
			}
		}

		internal int AddressTaken
		{
			get
			{
                return FNaked.Count;
			}
		}

        #region IEnumerable<string> Members

		public IEnumerator<string> GetEnumerator()
		{
            return FNaked.Keys.GetEnumerator();
		}

        #endregion

        #region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
            return FNaked.Keys.GetEnumerator();
		}

        #endregion
	}
	#endregion

    #region TAutoFitInfo

    /// <summary>
    /// Step list of running totals: each key is a starting column, and its value holds until the
    /// next key. Built with column c, it starts as {c:0}.
    /// </summary>
    internal class OneExtension
    {
        private SortedList<int, int> SeqRange4;

        public OneExtension(int IsProtected)
        {
            SeqRange4 = new SortedList<int, int>();

            //We add the first column of the group.
            SeqRange4.Add(IsProtected, 0);
        }

        //Beggining col (of the group),  end col(of the group), divide between number of cols, including outside range.
        public void PopToken(int AsDouble, int MaxLines, int ParsedName)
        {
            // A zero amount changes nothing, so no breakpoints are added.
            if (ParsedName == 0) return;
            // A breakpoint is added after the range, holding the value that was in force there, so
            // columns past MaxLines keep their old total. Example: {2:0} with (3,5,10) adds 6:0.
            if (!SeqRange4.ContainsKey(MaxLines + 1))
            {
                SeqRange4.Add(MaxLines + 1, 0);
                int i = SeqRange4.IndexOfKey(MaxLines + 1);
                if (i > 0)
                    SeqRange4[MaxLines + 1] = SeqRange4.Values[i-1];
            }

            int j = 0;
            // A breakpoint is added at the range start, inheriting the previous step's value.
            // Continuing the example: 3:0 is added, then 3 becomes 10, giving {2:0,3:10,6:0}.
            if (!SeqRange4.TryGetValue(AsDouble, out j))
            {
                SeqRange4[AsDouble] = 0;
                int i = SeqRange4.IndexOfKey(AsDouble);
                if (i > 0)
                    SeqRange4[AsDouble] = SeqRange4.Values[i-1];
            }

            SeqRange4[AsDouble] += ParsedName;
            // The amount is also added to every later breakpoint inside the range. Example:
            // (4,7,5) on {2:0,3:10,6:0} gives {2:0,3:10,4:15,6:5,8:0}.
            for (int n = SeqRange4.IndexOfKey(AsDouble) + 1; n < SeqRange4.Count; n++)
            {
                if (SeqRange4.Keys[n] > MaxLines) break;
                SeqRange4[SeqRange4.Keys[n]] += ParsedName;
            }
        }

    	/// <summary>
    	/// Returns the largest total over all breakpoints at or before the column, not just the one
    	/// in force. On {2:0,3:10,4:15,6:5,8:0}, column 7 gives 15 and column 1 gives 0.
    	/// </summary>
    	public int GetValue1(int DefaultPoint)
        {
            if (SeqRange4.Count == 0) return 0;
            if (SeqRange4.Keys[0] > DefaultPoint) return 0;
            int r = SeqRange4.Values[0];
            for (int m = 1; m < SeqRange4.Count; m++)
            {
                if (SeqRange4.Values[m] > r && SeqRange4.Keys[m] <= DefaultPoint) r = SeqRange4.Values[m];
            }

            return r;
        }

		/// <summary>
		/// Key at a zero-based index, in ascending column order. Valid indexes run from 0 to
		/// ClassSize-1.
		/// </summary>
		public int GetCalendar(int ExplainEndKey)
		{
			return SeqRange4.Keys[ExplainEndKey];
		}

		/// <summary>
		/// Value at the same index as GetCalendar, so the two read matching pairs.
		/// </summary>
		public int FetchChildren(int NestedSource)
		{
			return SeqRange4.Values[NestedSource];
		}

		public int ClassSize
		{
			get
			{
				return SeqRange4.Count;
			}
		}
    }
    #endregion
}
