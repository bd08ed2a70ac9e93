/*
 * Builds and runs nested report ranges. FieldSpec nodes form a tree, and each node keeps its cell
 * range, an untouched copy of that range, an optional data cursor (CultureInfoDTO) and its child
 * nodes in a sortable StringLiteral list. CultureInfoDTO is built by walking up the parent chain
 * of a spec and collecting master-detail links. It then answers value, row-count and position
 * reads for one table. ArrayBuilder keeps a private copy of an included workbook's bytes, finds a
 * named range in it and prepares a nested FlexCelReport; Run later reopens those bytes and fills
 * them. TwilioCallList inserts that filled range into the destination sheet, copies formats and
 * reports the inserted rows or columns back to the parent spec.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Diagnostics;
using System.IO;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// A node in the range tree. CellRange may be widened to full rows or columns, while
	/// OriginalRange keeps the range as passed in. Children are held in Outputs, and Checksum is
	/// the optional cursor that drives repetition.
	/// </summary>
	internal class FieldSpec:IComparable, SessionTypes, IDisposable
	{
		#region Variables
		private CultureInfoDTO DataState;

		/// <summary>
		/// While positive, Dispose only decrements this and returns, so an owner can raise it to
		/// survive that many extra Dispose calls.
		/// </summary>
		internal int KeyMap;

		private FieldSpec ParentSpec;
		private FieldSpec ParentIfSpec;

		private StringLiteral Children;

		private TXlsCellRange CellRange = null;
		private TXlsCellRange OriginalRange = null;

		private TimeAuto ModeValue;

		private string MaxChars;

		private string Chunks;

		private bool TraceValue;

        /// <summary>
        /// Every non-null entry is disposed when this spec is really disposed.
        /// </summary>
        internal IndexEntry[] MaxBlockSize;

    	internal EnumHelper QueueLock;

		internal bool ThisName;

		/// <summary>
		/// Running totals of rows and columns added under this spec, increased by TestOneMaxKey and
		/// Standby respectively.
		/// </summary>
		internal int ExplicitLayout;

		internal int InnerFactory;

    	/// <summary>
    	/// Increased by TwilioCallList with the row and column counts it inserts.
    	/// </summary>
    	internal int DecoratedDao;
		internal int HmacSha384;
		/// <summary>
		/// Created on first use when a child reports inserted rows (Prepayment) or columns
		/// (Sharded) through TestOneMaxKey or Standby.
		/// </summary>
		internal Associations Prepayment;
		internal Associations Sharded;
		
		internal bool UrlResolver;
		/// <summary>
		/// Subtracted from MinLevel in AcceptTypes.
		/// </summary>
		internal int WorkItems;
		
		#endregion

        #region Constructors

		/// <summary>
		/// Both stored ranges are clones, so later edits to the caller's range or to CellRange
		/// never touch OriginalRange.
		/// </summary>
		internal FieldSpec(CultureInfoDTO state, FieldSpec parent, FieldSpec parentIf, TXlsCellRange cellRange, string book, TimeAuto subExprSize, bool trace, string errorNumber, bool traceError)
		{
			DataState = state;
			ParentSpec = parent;
			ParentIfSpec = parentIf;
			Children = new StringLiteral();
			ModeValue = subExprSize;
			MaxChars = book;
			Chunks = errorNumber;
			TraceValue = trace;
			if (cellRange != null)
			{
				CellRange = (TXlsCellRange)cellRange.Clone();
				OriginalRange = (TXlsCellRange)cellRange.Clone();
				if (traceError)
				{
					// TargetForm reads ModeValue, which is assigned above, so that assignment must
					// stay before this block.
					if (TargetForm == TimeAuto.Suggestion || TargetForm == TimeAuto.Timeoutable)
					{
						// For example, a range over rows 5..8 becomes rows 1..Max_Rows+1 here,
						// while OriginalRange still says 5..8.
						CellRange.Top = 1;
						CellRange.Bottom = FlxConsts.Max_Rows + 1;
					}

					if (TargetForm == TimeAuto.ImageHeight || TargetForm == TimeAuto.Interpreter)
					{
						CellRange.Left = 1;
						CellRange.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				OriginalRange = null;
				CellRange = null;
			}
		}

		/// <summary>
		/// Uses parentIf as both the parent and the parent-if.
		/// </summary>
		internal FieldSpec(CultureInfoDTO state, FieldSpec parentIf, TXlsCellRange cellRange, string book, TimeAuto subExprSize, bool trace, string errorNumber, bool traceError)
			: this(state, parentIf, parentIf, cellRange, book, subExprSize, trace, errorNumber, traceError)
		{
		}

		#endregion


		internal CultureInfoDTO Checksum
		{
			get { return DataState;}
			set { DataState = value;}
		}

		/// <summary>
		/// Row count of the cursor, or 1 when there is no cursor, so a spec without data counts as
		/// one row.
		/// </summary>
		internal int MinLevel
		{
			get
			{
				if (Checksum == null) return 1;
				return Checksum.InferenceScore;
			}
		}

		/// <summary>
		/// Clamped to at least 1: with 10 rows and WorkItems 12, 10-12=-2 gives 1.
		/// </summary>
		internal int AcceptTypes
		{
			get
			{
				int newFirst  = MinLevel - WorkItems;
				if (newFirst < 1) newFirst = 1;
				return newFirst ;
			}
		}

		/// <summary>
		/// Adds the inserted rows to this spec and, when there is a parent, records the column span
		/// startCol..endCol with the row count on the parent's Prepayment, creating it on the first
		/// call.
		/// </summary>
		internal void TestOneMaxKey(int rowsAdded, int startCol, int endCol, int startRow)
		{
			ExplicitLayout += rowsAdded;
			if (Rulers != null) 
			{
				if(Rulers.Prepayment == null) 
				{
					Rulers.Prepayment = new Associations(Rulers.Validator.Left + startRow);
				}
				Rulers.Prepayment.AsActionResult(startCol, endCol, rowsAdded);
			}
		}

		/// <summary>
		/// Column counterpart of TestOneMaxKey: counts columns here and records the row span
		/// startRow..endRow on the parent's Sharded.
		/// </summary>
		internal void Standby(int columnsAdded, int startRow, int endRow, int startCol)
		{
			InnerFactory += columnsAdded;
			if (Rulers != null) 
			{
				if(Rulers.Sharded == null) 
				{
					Rulers.Sharded = new Associations(Rulers.Validator.Top + startCol);
				}
				Rulers.Sharded.AsActionResult(startRow, endRow, columnsAdded);
			}

		}

		
		/// <summary>
		/// Calls AddLocal on its own cursor when there is one, but still visits the children
		/// without one. Unless the level is Debuggable, each child's cursor gets TestAsObjectId
		/// (moving its master record through the links) before the recursive call, and
		/// ConferenceDao is passed down as LastName.
		/// </summary>
		internal void CallMoveNext(Tracer CallbackRowNum)
		{
			if (Checksum != null) Checksum.AddLocal();

			if (CallbackRowNum == Tracer.Debuggable) return;

			Tracer newLevel = CallbackRowNum;
			if (CallbackRowNum == Tracer.ConferenceDao) newLevel = Tracer.LastName;

			for (int i = 0; i < Outputs.NextInChain; i++)
			{
				//If an statement has a state associated, we must go to the maximum level it will reach, In case of a call inside a For.
				CultureInfoDTO localdatar = Outputs[i].Checksum;
				if (localdatar != null) localdatar.TestAsObjectId();


				Outputs[i].CallMoveNext(newLevel);
			}
		}

    	/// <summary>
    	/// Same descent as CallMoveNext, but calls RunItemFunc on its own cursor. With no cursor it
    	/// returns at once, so the children are not visited.
    	/// </summary>
    	internal void AppendText(Tracer AlertBuilder)
		{
			if (Checksum == null) return;

			Checksum.RunItemFunc();
			if (AlertBuilder == Tracer.Debuggable) return;

			Tracer newLevel = AlertBuilder;
			if (AlertBuilder == Tracer.ConferenceDao) newLevel = Tracer.LastName;

			for (int i = 0; i < Outputs.NextInChain; i++)
			{
				//If an statement has a state associated, we must go to the maximum level it will reach, In case of a call inside a For.
				CultureInfoDTO localdatar = Outputs[i].Checksum;
				if (localdatar != null) localdatar.TestAsObjectId();


				Outputs[i].CallMoveNext(newLevel);
			}
		}

        /// <summary>
        /// A spec without a cursor reports true; otherwise the cursor's Eof decides.
        /// </summary>
        internal bool Prepare2()
		{
			if (Checksum == null) return true;

			return Checksum.GetSymbols();
		}




		/// <summary>
		/// Sets the flag on this node and, recursively, on every descendant, with children visited
		/// from last to first.
		/// </summary>
		internal void TestJobBuilder(bool CompleteBuilder)
		{
			ThisName  = CompleteBuilder;
			if (Outputs != null) for (int i = Outputs.NextInChain-1; i >= 0; i--) Outputs[i].TestJobBuilder(CompleteBuilder);
		}

		/// <summary>
		/// The range this if covers.
		/// </summary>
		internal TXlsCellRange Validator
		{
			get { return CellRange;}
		}

		/// <summary>
		/// The range this if covers, unmodified by any command.
		/// </summary>
		internal TXlsCellRange Before
		{
			get { return OriginalRange;}
		}

		/// <summary>
		/// The parent if this one is contained in.
		/// </summary>
		internal FieldSpec Rulers
		{
			get {return ParentSpec;}
			set {ParentSpec = value;}
		}

		/// <summary>
		/// The parent if this one is contained in.
		/// </summary>
		internal FieldSpec InputPolicy
		{
			get {return ParentIfSpec;}
			set {ParentIfSpec = value;}
		}

		/// <summary>
		/// Never null after construction, because the constructor creates the list; Dispose relies
		/// on that.
		/// </summary>
		internal StringLiteral Outputs
		{
			get {return Children;}
		}

		internal TimeAuto TargetForm
		{
			get {return ModeValue;}
			set {ModeValue = value;}
		}

		internal bool OptionName
		{
			get {return TraceValue;}
		}

		public string Counter9
		{
			get { return Chunks;}
			set {Chunks = value;}
		}

		public string DateTimeN
		{
			get { return MaxChars;}
			set {MaxChars = value;}
		}
		#region IComparable Members

		/// <summary>
		/// Orders by current range first and by original range on ties. The cast throws
		/// InvalidCastException for anything that is not a FieldSpec; StringLiteral.RemoveParent
		/// sorts with this.
		/// </summary>
		public int CompareTo(object SchemaId)
		{
			TXlsCellRange cellRange2 = ((FieldSpec)SchemaId).Validator;
			int result = CompareCellRange(CellRange, cellRange2);
			if (result != 0) return result;

			TXlsCellRange newCellRange = ((FieldSpec)SchemaId).Before;
			return CompareCellRange(OriginalRange, newCellRange);
		}

		/// <summary>
		/// Left and Top ascend, while Right and Bottom descend, so a range sorts before a smaller
		/// one sharing its top-left corner. For example, A1:C3 against A1:B2 gives Right 3&gt;2, so
		/// -1.
		/// </summary>
		private static int CompareCellRange(TXlsCellRange First, TXlsCellRange Second)
		{
			if (First.Left < Second.Left) return -1;
			if (First.Left > Second.Left) return 1;
			if (First.Top < Second.Top) return -1;
			if (First.Top > Second.Top) return 1;
			if (First.Right > Second.Right) return -1;
			if (First.Right < Second.Right) return 1;
			if (First.Bottom > Second.Bottom) return -1;
			if (First.Bottom < Second.Bottom) return 1;

			return 0;
		}

		#endregion

        #region Properties

        /// <summary>
        /// Despite the names, StartColor is the top row and AllFolders the left column of the
        /// current range; both need a non-null range.
        /// </summary>
        public int StartColor
        {
            get { return Validator.Top; }
        }

        public int AllFolders
        {
            get { return Validator.Left; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the cursor, the MaxBlockSize entries and QueueLock, then disposes every child
        /// recursively, but only when no skip count remains in KeyMap.
        /// </summary>
        public void Dispose()
        {
            if (KeyMap > 0)
            {
                KeyMap--;
                return;
            }

            if (DataState != null) DataState.Dispose();
            if (MaxBlockSize != null)
                foreach (IndexEntry o in MaxBlockSize)
                {
                    if (o != null)
                        o.Dispose();
                }

            if (QueueLock != null)
				QueueLock.Dispose();

        	for (int i = 0; i < Outputs.NextInChain; i++)
                Outputs[i].Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion
    }

	/// <summary>
	/// Ordered child list of FieldSpec nodes. Indexing and DropDatabase throw for out-of-range
	/// positions, as List does.
	/// </summary>
	internal class StringLiteral
	{
		protected List<FieldSpec> ContentCache;

		internal StringLiteral()
		{
			ContentCache = new List<FieldSpec>();
		}

		internal void CollectStats(FieldSpec IsOption)
		{
			ContentCache.Add(IsOption);
		}

		internal FieldSpec this[int literalElIndex]
		{
			get { return ContentCache[literalElIndex]; }
			set { ContentCache[literalElIndex] = value; }
		}

		internal int NextInChain
		{
			get { return ContentCache.Count; }
		}

		internal void DropDatabase(int getImageLocationNum)
		{
			ContentCache.RemoveAt(getImageLocationNum);
		}

		/// <summary>
		/// Sorts in place using FieldSpec.CompareTo.
		/// </summary>
		internal void RemoveParent()
		{
			ContentCache.Sort();
		}
		internal static readonly MockDatabase AliasManager = new MockDatabase();
    }

    /// <summary>
    /// Dictionary whose indexer reads false for a missing key instead of throwing; the setter adds
    /// or overwrites.
    /// </summary>
    internal class IsValidValues : Dictionary<int, bool>
	{
		new public bool this[int flagId]
		{
			get
			{
				bool retVal;
				if(!TryGetValue(flagId, out retVal)) return false;
				return retVal;
			}
			set {base[flagId] = value;}
		}
	}

	/// <summary>
	/// Encapsulates the datasources of a report and the current records that are active.
	/// Also has methods to read all avaliable fields and set if nulls, if EOF...
	/// </summary>
	internal class CultureInfoDTO:IDisposable
	{
		#region Private Members

		/// <summary>
		/// Table this cursor reads from; column lookups, captions and column count come from it.
		/// </summary>
		private VirtualDataTable TagSet;

		/// <summary>
		/// Allows navigation on the table synchronized with the report.
		/// </summary>
    	private VirtualDataTableState DataMap;

		/// <summary>
		/// array with the relations between the active rows of each table.
		/// </summary>
    	private TMasterDetailLink[] MasterDetailLinks;

		/// <summary>
		/// This is a split relation defined through code, because of the cyclic reference in the split/unsplit logic.
		/// You can have only one of this type, and its parent needs to be the same active node as the one in the spread.
		/// </summary>
		internal TSplitLink ReadonlyField = null;
    	/// <summary>
    	/// Data source name passed in, shown in column-not-found errors through Profile and stored
    	/// on the cursor as InstanceEvents.
    	/// </summary>
    	private string ActiveTheme;

    	#endregion

		/// <summary>
		/// Walks from ArrayPool up through Rulers. For every ancestor that has a cursor, it adds
		/// the table relation with IssueUrl if one exists, records a split link when the ancestor's
		/// cursor is a BadJob2 named SqlClient, and adds the matching manual relations from both
		/// lists. The state is created last because it needs the collected links and the split
		/// link.
		/// </summary>
		public CultureInfoDTO(string SqlClient, VirtualDataTable IssueUrl, LogEventInfo Args, LogEventInfo ServerApp, FieldSpec ArrayPool, string RuleValue, DateTimeParser SourceData)
		{
			ReadonlyField = null;
			FieldSpec localstate = ArrayPool;
			RESTCommand dr = new RESTCommand();

			while (localstate != null)
			{
				if (localstate.Checksum != null)
				{
					TRelation localRel = localstate.Checksum.TagSet.GetRelationWith(IssueUrl);
					if (localRel != null) dr.TraceData(localstate.Checksum.DataMap, localRel);

					BadJob2 localtableEventProducer = localstate.Checksum.DataMap as BadJob2;
					if (localtableEventProducer != null && string.Equals(localtableEventProducer.ShowLogo, SqlClient, StringComparison.CurrentCultureIgnoreCase))
					{
						// A second matching split master is an error, which allows only one split
						// link per cursor.
						if (ReadonlyField  != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, SqlClient, localtableEventProducer.TableName, ReadonlyField.ParentDataSource.TableName);
						ReadonlyField  = new TSplitLink(localtableEventProducer, localtableEventProducer.TestRegister);
					}

					NoEvents1(SourceData, IssueUrl, Args, localstate, dr);
					NoEvents1(SourceData, IssueUrl, ServerApp, localstate, dr);
				}
				localstate = localstate.Rulers;
			}

			MasterDetailLinks = dr.ToArray();
			TagSet = IssueUrl;
    		ActiveTheme = SqlClient;
			DataMap = IssueUrl.CreateState(RuleValue, MasterDetailLinks, ReadonlyField );
			DataMap.InstanceEvents = SqlClient;
		}

		/// <summary>
		/// Applies only relationships whose detail dataset is IssueUrl, or a table it was created
		/// from, and whose master is the ancestor's table. Unknown dataset names always throw.
		/// Missing columns throw when checked against the declared datasets, but only skip the
		/// relationship when looked up in the live tables.
		/// </summary>
		private static void NoEvents1(DateTimeParser PerformanceCounter, VirtualDataTable TfsClient, LogEventInfo IgnoreResult, FieldSpec Json, RESTCommand AdapterId)
		{
			foreach (RangeSlider rk in IgnoreResult)
			{
				EffectData masterInfo = PerformanceCounter.GetILCode(rk.AsBoolean);
				if (masterInfo == null || masterInfo.Rotate180 == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rk.AsBoolean);
				EffectData detailInfo = PerformanceCounter.GetILCode(rk.ServiceBus);
				if (detailInfo == null || detailInfo.Rotate180 == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rk.ServiceBus);

				if (!CancelAsync(detailInfo.Rotate180, TfsClient)) continue;
				if (!CancelAsync(masterInfo.Rotate180, Json.Checksum.TagSet)) continue;
				FindLabel(masterInfo.Rotate180, rk.PreviousChar, true);
				FindLabel(detailInfo.Rotate180, rk.ValueProvider, true);

				int[] detail = FindLabel(TfsClient, rk.ValueProvider, false);
				int[] master = FindLabel(Json.Checksum.TagSet, rk.PreviousChar, false);

				if (detail == null || master == null) continue;

				AdapterId.TraceData(Json.Checksum.DataMap, new TRelation(Json.Checksum.TagSet, TfsClient, master, detail));
			}
		}

		/// <summary>
		/// Maps column names to indexes in order. A missing name throws in strict mode, otherwise
		/// the whole result is null; an empty name array gives an empty array.
		/// </summary>
		private static int[] FindLabel(VirtualDataTable ForeignKeyMap, string[] GroupId, bool ForeignKeyGraph)
		{
			int[] retVal = new int[GroupId.Length];
			for (int i = 0; i < retVal.Length; i++)
			{
				int colIndex = ForeignKeyMap.GetColumn(GroupId[i]);
				if (colIndex < 0)
				{
					if (ForeignKeyGraph) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, GroupId[i], ForeignKeyMap.TableName);
					else return null;
				}
				retVal[i] = colIndex;
			}
			return retVal;
		}

		/// <summary>
		/// True when WebRequest, or any table reached through its CreatedBy chain, has the same
		/// TableName as VerificationDate. When WebRequest is null the result is true only if
		/// VerificationDate is also null.
		/// </summary>
		private static bool CancelAsync(VirtualDataTable VerificationDate, VirtualDataTable WebRequest)
		{
			if (WebRequest == null) return VerificationDate == null;
			if (VerificationDate == null) return false;
			if (VerificationDate.TableName == WebRequest.TableName) return true;
			return CancelAsync(VerificationDate, WebRequest.CreatedBy);
		}

		/// <summary>
		/// Throws on an unknown column, while IsMappedByChar below returns the negative index
		/// unchanged.
		/// </summary>
		public int GetArgument(string preferred_SearchFieldsv131)
		{
			int foundColumn = TagSet.GetColumn(preferred_SearchFieldsv131);
			if (foundColumn < 0)  FlxMessages.ThrowException(FlxErr.ErrColumNotFound, preferred_SearchFieldsv131, Profile);
			return foundColumn;
		}

        public int IsMappedByChar(string lifecycle)
        {
            int toReturn = TagSet.GetColumn(lifecycle);
            return toReturn;
        }

		public VirtualDataTable WriteFlood()
		{
			return TagSet;
		}

    public CultureInfo HttpCache
		{
      get {return TagSet.Locale; }
		}

    public NullLiteral Minute
		{
			get { return TagSet as NullLiteral; }
		}

		internal int Test247()
		{
            return DataMap.FilteredRowCount(MasterDetailLinks);
		}
    public void TestAsObjectId()
    {
      DataMap.MoveMasterRecord(MasterDetailLinks, ReadonlyField);
    }
		public int InferenceScore
		{
			get
			{
				return DataMap.RowCount;
			}
		}

		public int LowerCase
		{
			get
			{
				return DataMap.Position;
			}
		}

    public void AddLocal()
    {
      DataMap.Redden();
    }
		public void RunItemFunc()
		{
			DataMap.OpenWrite();
		}

		public bool GetSymbols()
		{
            return DataMap.Eof();
		}

        /// <summary>
        /// -1 returns the row count even at EOF. Otherwise EOF throws first, and among other
        /// negative indexes only Memento (the current position) is accepted.
        /// </summary>
        public object ParseMain(int preferred_SearchFields)
        {
            if (preferred_SearchFields == -1) return DataMap.RowCount;
            if (GetSymbols()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (preferred_SearchFields < 0) 
            {
                TStackedTable spec = (TStackedTable)preferred_SearchFields;
                if (spec == TStackedTable.Memento) return DataMap.Position ;
                FlxMessages.ThrowException(FlxErr.ErrInternal); 
            }
            return DataMap.GetValue(preferred_SearchFields);
        }

        /// <summary>
        /// Reads a column at any row without moving the cursor for the caller. For example, at
        /// position 3, reading row 7 moves to 7, reads, and the finally block moves back to 3 even
        /// if the read throws.
        /// </summary>
        public object AbsoluteUrls(int Version7, int Lookup2)
        {
            // Row-count requests skip all range checks; the row is checked before the column.
            if (Lookup2 == -1) return DataMap.RowCount;
            if (Version7 >= InferenceScore) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (Version7 < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
            if (Lookup2 >= Servers)  FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Lookup2);
            if (Lookup2 < 0) //special columns
            {
                TStackedTable spec = (TStackedTable)Lookup2;
                if (spec == TStackedTable.Memento) return DataMap.Position;
                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Lookup2); 
            }

            if (Version7 == DataMap.Position) return DataMap.GetValue(Lookup2);

            int oldPosition = DataMap.Position;

            object retValue;
            try
            {
                DataMap.IsReachable(Version7);
                retValue = DataMap.GetValue(Lookup2);
            }
            finally
            {
                DataMap.IsReachable(oldPosition);
            }
            return retValue;
        }


        public int Servers
        {
            get
            {
                return TagSet.ColumnCount;
            }
        }

		public string ReadJson(int ParentTop)
		{
			return TagSet.GetColumnCaption(ParentTop);
		}


		public string Profile
		{
			get
			{
				return ActiveTheme;
			}
		}

    #region IDisposable Members

    /// <summary>
    /// DataMap is set to null after disposal, so a repeated call does not dispose the state again.
    /// </summary>
    public void Dispose()
    {
      if (DataMap != null) DataMap.Dispose();
      DataMap = null;
      GC.SuppressFinalize(this);
    }

    #endregion

		#region internal
		internal VirtualDataTable IsComImport(string ConstructorBuilder, VirtualDataTable hostname)
		{
			return TagSet.GetDetail(ConstructorBuilder, hostname);
		}

		internal bool Chained(TAggregateType ConvertedValue, int Password2, out double? expected)
		{
			return DataMap.TryAggregate(ConvertedValue, Password2, out expected);
		}

    internal bool IsClsCompliant()
    {
      return DataMap.Eof();
    }
		#endregion
    }

	/// <summary>
	/// Holds a private copy of an included workbook, the spec for its named range, and the nested
	/// FlexCelReport that prepares and later fills it.
	/// </summary>
	internal class ArrayBuilder:IDisposable
	{
		#region Variables

		private byte[] SheetData = null;
		private string BuildArray1;
		private TimeAuto StorageEngine;
    	private FieldSpec OptimisisticLock;
    	private string StartupProject;
    	private bool SystemValue;
    	private List<ObjectId> AllowDocking;
    	private List<ObjectId> NamespaceID;
    	private FlexCelReport SessionRow;
		#endregion

		#region Constructor
		/// <summary>
		/// Any failure during setup disposes what was already built and rethrows the original
		/// exception.
		/// </summary>
		internal ArrayBuilder(byte[] DataArr, string warnings, TimeAuto newasincludereports, FieldSpec report, string databases, int pos, AzureADHeader SelectStSql, string EventName, bool trackermanager, FlexCelReport BeginMigration)
		{
			try
			{
				SheetData = new byte[DataArr.Length]; //copy it so the user can release the original, and easily dispose us.
				Array.Copy(DataArr, 0, SheetData, 0, SheetData.Length);

				StorageEngine = newasincludereports;
				BuildArray1 = databases;
				SystemValue = trackermanager;
				BuildSheetFromArrayData(report, warnings, EventName, SelectStSql, pos, BeginMigration);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

        
		/// <summary>
		/// Root spec for the named range: no cursor, ListDict mode, no trace and no range widening.
		/// </summary>
		private static FieldSpec CreateConstraintData(TXlsCellRange MyCollection, FieldSpec Centre2, string destRToken)
		{
            return new FieldSpec(null, Centre2, MyCollection, destRToken, TimeAuto.ListDict, false, string.Empty, false);
		}

        /// <summary>
        /// Looks up the named range across all sheets (-1) and throws if it is missing. Unless
        /// SystemValue is set, GetFreeMemory may replace both the spec and the byte array through
        /// ref, and fills the two lists Run later needs.
        /// </summary>
        private void GetTokenSecret(FieldSpec sheetInfo, string ItemBuilder, string LinkTable, AzureADHeader SelectStSql, int pos, ExcelFile Machine, MemoryStream Serializer1, FlexCelReport BeginMigration)
        {
            Machine.Open(Serializer1);
            Machine.ActiveFileName = LinkTable;
            TXlsNamedRange Info3 = Machine.GetNamedRange(ItemBuilder, -1);
            if (Info3 == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, ItemBuilder);

            StartupProject = ItemBuilder;
            OptimisisticLock = CreateConstraintData(Info3, sheetInfo, ItemBuilder);

            SessionRow = new FlexCelReport(pos, BuildArray1, SelectStSql, BeginMigration);
            if (!SystemValue)
            {
                SessionRow.GetFreeMemory(Machine, ref OptimisisticLock, Info3.SheetIndex, ref SheetData, out AllowDocking, out NamespaceID);
            }

            Machine.ActiveSheet = Info3.SheetIndex;
            return;
        }

        /// <summary>
        /// When SelectedMax is above 1, errors pass through unchanged; otherwise they are rethrown
        /// as ErrOnIncludeReport with the stored name.
        /// </summary>
        private void BuildSheetFromArrayData(FieldSpec sheet1, string popularName, string SearchFor, AzureADHeader PadCharacter, int SelectedMax, FlexCelReport BeginMigration)
        {
            ExcelFile ArrayInfo = new XlsFile();
            using (var newStream = new MemoryStream(SheetData))
            {
                newStream.Position = 0;
                if (SelectedMax > 1)
                {
                    GetTokenSecret(sheet1, popularName, SearchFor, PadCharacter, SelectedMax, ArrayInfo, newStream, BeginMigration);
                }
                else 
                {
                    try
                    {
                        GetTokenSecret(sheet1, popularName, SearchFor, PadCharacter, SelectedMax, ArrayInfo, newStream, BeginMigration);
                    }
                    catch (Exception Err)
                    {
                        FlxMessages.ThrowException(Err, FlxErr.ErrOnIncludeReport, BuildArray1, Err.Message);
                    }
                }
            }
        }

		/// <summary>
		/// Opens a fresh workbook from the stored bytes on every call, so repeated runs do not
		/// share edits. It needs the constructor to have filled the spec and lists, and any error
		/// is rethrown as ErrOnIncludeReport.
		/// </summary>
		internal ExcelFile Run()
		{
			ExcelFile ArrayInfo = new XlsFile();
			using (var newStream = new MemoryStream(SheetData))
			{
				newStream.Position = 0;
				try
				{
					ArrayInfo.Open(newStream);
					ArrayInfo.ActiveSheet = ArrayInfo.ActiveSheet; //set the global formats so they are always avaliable.
					if (!SystemValue)
					{
						SessionRow.LoadFromJson(ArrayInfo, OptimisisticLock, AllowDocking, NamespaceID);
					}
				}
				catch (Exception Err)
				{
					FlxMessages.ThrowException(Err, FlxErr.ErrOnIncludeReport, BuildArray1, Err.Message);
				}
			}
			return ArrayInfo;
		}
		#endregion

		public string MarkerType
		{
			get {return StartupProject;}
			set {StartupProject = value;}
		}

		public TimeAuto Constraint
		{
			get {return StorageEngine;}
			set {StorageEngine = value;}
		}

        public override string ToString()
		{
            return String.Empty;
		}

        #region IDisposable Members
        /// <summary>
        /// Resolves the include name against the directory of the active file and writes it back
        /// into e.FileName. For example, active file C:\r\main.xls with inc.xls gives C:\r\inc.xls.
        /// Rooted names are kept, and an invalid active path falls back to an empty base.
        /// </summary>
        internal static byte[] ReadValue(GetIncludeEventArgs e, ExcelFile Ev)
		{
			string path = Ev.ActiveFileName;
			try
			{
				if (path.Length > 0) path = Path.GetDirectoryName(path);
			}
			catch(ArgumentException)
			{
				path = String.Empty;
			}
			if (Path.IsPathRooted(e.FileName)) path = String.Empty;
			e.FileName = Path.Combine(path, e.FileName);

			return XmlSerializer.FindSeatType(e.FileName);
		}
        /// <summary>
        /// Calls LoadReferences on the nested report before disposing it, then drops both
        /// references.
        /// </summary>
        public void Dispose()
        {
            if (OptimisisticLock != null) OptimisisticLock.Dispose();
            if (SessionRow != null)
            {
                SessionRow.LoadReferences();
				((IDisposable)SessionRow).Dispose();
            }
            SessionRow = null;
            OptimisisticLock = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }

	/// <summary>
	/// Offsets passed to insertion; in this code StreamingData is the row offset and Failed the
	/// column offset.
	/// </summary>
	internal class TFChunkReader
	{
		internal int StreamingData = 0;
		internal int Failed = 0;
		internal int IsStatic = 0;
		internal int YyDgoto = 0;
		internal int AliasFormat = 0;
		internal int BehaviorGraph = 0;

		internal TFChunkReader(int newrow, int newcol, int newSizingVariable2, int newmaxcol, int modeManager, int OWNER_NAME)
		{
			this.StreamingData = newrow;
			this.Failed = newcol;
			this.IsStatic = newSizingVariable2;
			this.YyDgoto = newmaxcol;
			this.AliasFormat = modeManager;
			this.BehaviorGraph = OWNER_NAME;
		}
	}

	internal class TwilioCallList: NullDispatcher
	{
		private ArrayBuilder AllowDocking;
    	private bool NamespaceID;
    	private bool DbTransaction;

		internal TwilioCallList(ArrayBuilder ds, int newView, int newIntrinsic2, bool oReturnType, bool Types) : base(ds.Constraint, newView, newIntrinsic2)
		{
			this.AllowDocking = ds;
			this.DbTransaction = oReturnType;
			this.NamespaceID = Types;
		}

		#region TAnyDataOperation Members

		/// <summary>
		/// Runs the include and finds its named range on the active sheet. It first shifts existing
		/// cells by inserting the range minus its last column (or row), then copies formats, then
		/// copies the whole range, including objects, over that place. For example, a range over
		/// rows 10..14 inserts 4 rows and then copies 5.
		/// </summary>
		internal override void TestGeoNear(ExcelFile DbAdapters, TFChunkReader ClassContainer, FieldSpec ghost)
		{
			ExcelFile ArrayInfo = AllowDocking.Run();
			TXlsNamedRange Info3 = ArrayInfo.GetNamedRange(AllowDocking.MarkerType, ArrayInfo.ActiveSheet);

			if (HasEquals == TFlxInsertMode.ShiftColRight || HasEquals == TFlxInsertMode.ShiftRangeRight)
			{
				// For a full-column shift the inserted block spans every row and starts at row 1.
				TXlsCellRange cr = new TXlsCellRange(Info3.Top, Info3.Left, Info3.Bottom, Info3.Right - 1);
				if (HasEquals == TFlxInsertMode.ShiftColRight)
				{
					cr.Top = 1;
					cr.Bottom = FlxConsts.Max_Rows + 1;
				}

				// True only when the range spans more than one column, so a single-column range
				// inserts nothing.
				if (Info3.Left <= Info3.Right && Info3.Left < Info3.Right)
				{
					int dest = StartColor + ClassContainer.StreamingData; if (HasEquals == TFlxInsertMode.ShiftColRight) dest = 1;
					DbAdapters.InsertAndCopyRange(cr, dest, AllFolders + ClassContainer.Failed, 1, HasEquals, TRangeCopyMode.None);
					// Tells the parent spec how many columns were inserted and over which rows.
					if (ghost != null) ghost.Standby(cr.ColCount, StartColor + ClassContainer.StreamingData, StartColor + ClassContainer.StreamingData + cr.RowCount, ClassContainer.StreamingData);
					if (ghost != null) ghost.HmacSha384 += cr.ColCount;
				}
				SetTimeout(DbAdapters, ClassContainer, ArrayInfo, Info3);

				if (Info3.Left <= Info3.Right)
				{
					DbAdapters.InsertAndCopyRange(Info3, StartColor + ClassContainer.StreamingData, AllFolders + ClassContainer.Failed, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, ArrayInfo, ArrayInfo.ActiveSheet);
				}
			}
			else
			{
				TXlsCellRange cr = new TXlsCellRange(Info3.Top, Info3.Left, Info3.Bottom - 1, Info3.Right);
				if (HasEquals == TFlxInsertMode.ShiftRowDown)
				{
					cr.Left = 1;
					cr.Right = FlxConsts.Max_Columns + 1;
				}

				// True only when the range spans more than one row; the parent then learns the
				// inserted row count and column span.
				if (Info3.Top <= Info3.Bottom && Info3.Top < Info3.Bottom)
				{
					int dest = AllFolders + ClassContainer.Failed; if (HasEquals == TFlxInsertMode.ShiftRowDown) dest = 1;
					DbAdapters.InsertAndCopyRange(cr, StartColor + ClassContainer.StreamingData, dest, 1, HasEquals, TRangeCopyMode.None);
					if (ghost != null) ghost.TestOneMaxKey(cr.RowCount, AllFolders + ClassContainer.Failed, AllFolders + ClassContainer.Failed + cr.ColCount, ClassContainer.Failed);
					if (ghost != null) ghost.DecoratedDao += cr.RowCount;
				}

				SetTimeout(DbAdapters, ClassContainer, ArrayInfo, Info3);
				if (Info3.Top <= Info3.Bottom)
				{
					DbAdapters.InsertAndCopyRange(Info3, StartColor + ClassContainer.StreamingData, AllFolders + ClassContainer.Failed, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, ArrayInfo, ArrayInfo.ActiveSheet);
				}
			}
		}

		/// <summary>
		/// Column formats are copied when NamespaceID is set, or when a column shift does not cover
		/// full-height columns; the &amp;&amp; binds tighter than ||.
		/// </summary>
		private void SetTimeout(ExcelFile DbAdapter, TFChunkReader textBox4, ExcelFile ConfigUrl, TXlsCellRange contextEnabled)
		{
			if (NamespaceID || HasEquals == TFlxInsertMode.ShiftColRight && (contextEnabled.Top > 1 || contextEnabled.Bottom < FlxConsts.Max_Rows + 1))
			{
                DbAdapter.CopyColFormats(ConfigUrl, ConfigUrl.ActiveSheet, contextEnabled.Left, AllFolders + textBox4.Failed, contextEnabled.ColCount);
			}

			// Row formats are copied when this is requested, or when a row shift inserts less than
			// full-width rows. The bottom row is copied too.
			if (DbTransaction || HasEquals == TFlxInsertMode.ShiftRowDown && (contextEnabled.Left > 1 || contextEnabled.Right < FlxConsts.Max_Columns + 1))
			{
				// Each non-empty source row r maps to r - Top + StartColor + row offset. For
				// example, with Top 10, StartColor 5 and offset 2, row 12 goes to row 9.
				for (int r = contextEnabled.Top; r <= contextEnabled.Bottom; r++)
				{
					if (ConfigUrl.IsEmptyRow(r)) continue;
					int destRow = r - contextEnabled.Top + StartColor + textBox4.StreamingData;

					DbAdapter.SetRowHeight(destRow, ConfigUrl.GetRowHeight(r));
					DbAdapter.SetRowOptions(destRow, ConfigUrl.GetRowOptions(r));
					TFlxFormat fmt = ConfigUrl.GetFormat(ConfigUrl.GetRowFormat(r));
					// Turned off before AddFormat so the copied row format is stored as given.
					fmt.LinkedStyle.AutomaticChoose = false;
					DbAdapter.SetRowFormat(destRow, DbAdapter.AddFormat(fmt));
					// Guarded so that destRow+1 never goes past the last sheet row.
					if (destRow + 1 <= FlxConsts.Max_Rows) DbAdapter.KeepRowsTogether(destRow, destRow + 1, ConfigUrl.GetKeepRowsTogether(r), true);
				}
			}
		}

		#endregion
	}
}
