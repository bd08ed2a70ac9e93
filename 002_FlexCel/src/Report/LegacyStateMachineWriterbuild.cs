/*
 * Supports report data access. NLogEvents holds an open DataView, a current row and that row's
 * saved field values, so a detail table can tell whether its master row really changed;
 * BrowserContext keeps these by name. BlobHeapBuffer reads a table state once per lookup
 * definition and caches the result field by key field values. ListOfIds, SparkleLink and
 * BaseDomain are virtual tables that pass column queries to a wrapped table or have no columns,
 * and differ mainly in the state object they create. ActionEndpoint joins the columns of several
 * tables into one numbered range, and RequestBase exposes a position and a name from an array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using FlexCel.Core;
namespace FlexCel.Report
{
	#region Main Datatable class.
	/// <summary>
	/// Holds references to the open rowset and to one data row.
	/// </summary>
	internal class NLogEvents: IDisposable
	{
		internal DataView BloggerTab;
		internal DataRowView SpanMap;
		
		/// <summary>
		/// When reloading rows for the detail table, we will reload a row only if the master has
		/// changed from one record to another. So we need to compare the new value and the saved one to see if we must reload or not.
		/// As we cannot reliably compare RowView's to see if they contain the same data when the RowView is deleted, we store here the
		/// value of the fields in the row, and then compare to them, instead of comparing the actual RowView.
		/// </summary>
		internal object[] SyncLock;

		/// <summary>
		/// Only the view is set here; the row and the saved values start as null, so FixSemicolon
		/// returns false until values have been stored in SyncLock.
		/// </summary>
		internal NLogEvents(DataView MotionUtil)
		{
			BloggerTab = MotionUtil;
		}

		/// <summary>
		/// Returns true only when saved values exist, both arrays have the same length and every
		/// pair matches by Equals, with two nulls counting as equal. For example, saved {1, null}
		/// against {1, null} gives true, against {1, "a"} gives false, and against a three-item
		/// array gives false.
		/// </summary>
		internal bool FixSemicolon(object[] WriteCount2)
		{
			if (SyncLock == null) {return false;}
			if (WriteCount2 == null || SyncLock.Length != WriteCount2.Length) {return false;}
			for (int i = 0; i < SyncLock.Length; i++)
			{
				if (SyncLock[i] == null)
				{
					if (WriteCount2[i] != null) {return false;}
				}
				else if (!SyncLock[i].Equals(WriteCount2[i])) { return false;}
			}
			return true;
		}

		/// <summary>
		/// Disposes only the view and then clears the reference, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (BloggerTab != null) {BloggerTab.Dispose();}
			BloggerTab = null;
			GC.SuppressFinalize(this);
		}

	}
	#endregion

	#region Dictionary.

	/// <summary>
	/// A case-insensitive dictionary of open rowsets, keyed by name.
	/// </summary>
	internal sealed class BrowserContext: Dictionary<string, NLogEvents>
	{
		/// <summary>
		/// The ordinal case-insensitive comparer makes names such as "Orders" and "ORDERS" refer to
		/// the same entry.
		/// </summary>
		public BrowserContext(): base(StringComparer.OrdinalIgnoreCase)
		{

		}
	}
	#endregion

	#region SimpleService.
	internal class SimpleService
	{
        private string TestEvent;
        private string GuidField;
        private string[] ChunkId;
        private string[] StepRanges;

		/// <summary>
		/// The arrays are stored as given, so later changes the caller makes to them show through
		/// CssRule and CloseCount.
		/// </summary>
		public SimpleService(string IntProperty, string ShouldBeMapped, string[] SqlFilter, string[] Machine)
		{
            TestEvent = IntProperty;
            GuidField = ShouldBeMapped;
            ChunkId = SqlFilter;
            StepRanges = Machine;
		}

		public string[] CssRule
		{
			get
			{
                return ChunkId;
			}
		}
		
		public string[] CloseCount
		{
			get
            {
                return StepRanges;
			}
		}

		public string TopMessage
		{
			get
			{
                return TestEvent;
			}
		}

		public string Fulltrack
		{
			get
			{
                return GuidField;
			}
		}
	}
	#endregion

	#region BlobHeapBuffer
	internal class BlobHeapBuffer
	{
		/// <summary>
		/// One comparer instance is shared by every cache; it decides when two object[] keys match,
		/// since arrays used as keys would otherwise match only when they are the same instance.
		/// </summary>
		static VimUtil OAKLEY1536 = new VimUtil();
		/// <summary>
		/// One cache per lookup definition, mapping an array of key field values to the value of
		/// that row's result field.
		/// </summary>
		Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> MacroKey = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();

		internal bool GetDbMetadata(TLookupFieldDefinition MessagesSent)
		{
			return MacroKey.ContainsKey(MessagesSent);
		}

		/// <summary>
		/// Walks the state from its first row to Eof and builds each key from KeyFields in their
		/// declared order. When two rows have the same key, the later row's result overwrites the
		/// earlier one. Dictionary.Add throws if this definition is already cached, and
		/// GetDbMetadata reports whether it is.
		/// </summary>
		internal void GetWebRoot(VirtualDataTableState IsSorted, TLookupFieldDefinition TotalAmount)
		{
			Dictionary<object[], object> Cache = new Dictionary<object[], object>(OAKLEY1536);

			IsSorted.MoveFirst();
            while (!IsSorted.Eof())
			{
				object[] Key = new object[TotalAmount.KeyFields.Length];
				for (int i = 0; i < Key.Length; i++)
				{
					Key[i] = IsSorted.GetValue(TotalAmount.KeyFields[i]);
				}
				Cache[Key] = IsSorted.GetValue(TotalAmount.ResultField);
				IsSorted.MoveNext();
			}
			MacroKey.Add(TotalAmount, Cache);
		}

		/// <summary>
		/// The indexer throws when the definition was never loaded through GetWebRoot. A key that
		/// is not found returns null, which is the same result as a row whose stored result is
		/// null.
		/// </summary>
		internal object ResumeJob(TLookupFieldDefinition GoToFileReturn, object[] WideSpaceWidth)
		{
			object Result;
			if (this.MacroKey[GoToFileReturn].TryGetValue(WideSpaceWidth, out Result))
			{
				return Result;
			}
			
			return null;
		}
	}

	#endregion

	#region VirtualDataTables

	/// <summary>
	/// A Virtual Datatable built from a single table, but that adds a relative index to the list. You can use for example to create
	/// numbered lists.
	/// </summary>
	internal class ListOfIds: VirtualDataTable
	{
		internal VirtualDataTable Disposed;
		internal int TypeArgsSym;

		public ListOfIds(string LanguageParser, VirtualDataTable AccessorFirst, VirtualDataTable CalendarBase, int RotatorParent)
			: base(LanguageParser, AccessorFirst)
		{
			Disposed = CalendarBase;
			TypeArgsSym = RotatorParent;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get { return Disposed.Locale; }
		}

		/// <summary>
		/// The wrapped table creates the real state, and the stored number travels with it into the
		/// state built here.
		/// </summary>
		public override VirtualDataTableState CreateState(string IsCharSetAuto, TMasterDetailLink[] Deleted, TSplitLink LastFinished)
		{
			return new TDeferredActionList(this, 
				TypeArgsSym, Disposed.CreateState(IsCharSetAuto, Deleted, LastFinished));
		}

		public override int ColumnCount
		{
			get { return Disposed.ColumnCount; }
		}

		public override int GetColumn(string PrivateData)
		{
            return Disposed.GetColumn(PrivateData);
		}


		public override string GetColumnName(int LogsDir)
		{
			return Disposed.GetColumnName(LogsDir);
		}

		public override string GetColumnCaption(int SecretLength)
		{
			return Disposed.GetColumnCaption(SecretLength);
		}

		/// <summary>
		/// Filtering and distinct both run on the wrapped table and wrap the result again with the
		/// same number, so derived tables keep the extra behaviour of this class.
		/// </summary>
		public override VirtualDataTable FilterData(string TimedOut, string SomeValuefff)
		{
			return new ListOfIds(TimedOut, this, Disposed.FilterData(TimedOut, SomeValuefff), TypeArgsSym);
		}

		public override VirtualDataTable GetDistinct(string PersistIfNull, int[] OpenTime)
		{
			return new ListOfIds(PersistIfNull, this, Disposed.GetDistinct(PersistIfNull, OpenTime), TypeArgsSym);
		}

		public override TRelation GetRelationWith(VirtualDataTable Queries)
		{
			return Disposed.GetRelationWith(Queries);
		}
	}

	internal class SparkleLink : VirtualDataTable
	{
		internal VirtualDataTable ShowAllMembers;
		internal int FamORAssem;
		internal object Recovering;

		public SparkleLink(string LineId, VirtualDataTable PathInfo, VirtualDataTable ExpirationTime, int StatusLine, object AuthorSummary)
			: base(LineId, PathInfo)
		{
			ShowAllMembers = ExpirationTime;
			FamORAssem = StatusLine;
			Recovering = AuthorSummary;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get { return ShowAllMembers.Locale; }
		}

		public override VirtualDataTableState CreateState(string Counter2, TMasterDetailLink[] SmtpPort, TSplitLink Insertions)
		{
			// Like ListOfIds, but both the stored number and the stored object are passed to the
			// created state.
			return new ModelObject2(this, FamORAssem, Recovering,
				ShowAllMembers.CreateState(Counter2, SmtpPort, Insertions));
		}

		public override int ColumnCount
		{
			get { return ShowAllMembers.ColumnCount; }
		}

		public override int GetColumn(string DoIndent)
		{
			return ShowAllMembers.GetColumn(DoIndent);
		}


		public override string GetColumnName(int Values2)
		{
			return ShowAllMembers.GetColumnName(Values2);
		}

		public override string GetColumnCaption(int OnFound)
		{
			return ShowAllMembers.GetColumnCaption(OnFound);
		}

		public override VirtualDataTable FilterData(string IsBsonDocument, string ProfileName)
		{
			// Rewraps the filtered inner table with the same number and object, so both carry over
			// to derived tables.
			return new SparkleLink(IsBsonDocument, this, ShowAllMembers.FilterData(IsBsonDocument, ProfileName), FamORAssem, Recovering);
		}

        public override VirtualDataTable GetDistinct(string SubName, int[] CurrentContext)
		{
			return new SparkleLink(SubName, this, ShowAllMembers.GetDistinct(SubName, CurrentContext), FamORAssem, Recovering);
		}

		public override TRelation GetRelationWith(VirtualDataTable Personal)
		{
			return ShowAllMembers.GetRelationWith(Personal);
		}
	}

	/// <summary>
	/// A Virtual Datatable without columns of its own, whose state is built from a stored number.
	/// </summary>
	internal class BaseDomain : VirtualDataTable
	{
		internal int Bytes;

		public BaseDomain(string References, VirtualDataTable RParToken, int ClientPassword)
			: base(References, RParToken)
		{
			Bytes = ClientPassword;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get { return System.Globalization.CultureInfo.CurrentCulture; }
		}

		/// <summary>
		/// The state is built from the stored number alone; the filter, links and split arguments
		/// are not used.
		/// </summary>
		public override VirtualDataTableState CreateState(string GroupKeyword, TMasterDetailLink[] ILRange, TSplitLink IsUnhandled)
		{
			return new ImageReader(this, Bytes);
		}

		public override int ColumnCount
		{
			// There are no columns, so every column lookup below reports ErrInvalidColumn.
			get { return 0; }
		}

		public override int GetColumn(string ConnectionPool)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ConnectionPool);
			return 0;
		}

		public override string GetColumnName(int IsFreeOfCharge)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, IsFreeOfCharge);
			return string.Empty;
		}

		public override string GetColumnCaption(int Warning)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Warning);
			return string.Empty;
		}
	}
	#endregion

	#region VirtualDataTableStates

	internal class RequestBase: VirtualDataTableState
	{
		TPositionAndName[] ResultSegment;

		public RequestBase(VirtualDataTable SimpleValue, TPositionAndName[] InlineCssFiles)
			: base(SimpleValue)
		{
            ResultSegment = InlineCssFiles;
		}

		public override int RowCount
		{
			get { return ResultSegment.Length; }
		}

		/// <summary>
		/// Column 0 is the current position itself and column 1 is the name stored at that
		/// position; any other column gives null.
		/// </summary>
		public override object GetValue(int RefNum)
		{
			switch (RefNum)
			{
				case 0: return Position;
				case 1: return ResultSegment[Position].Name;
			}
			return null;
		}


		/// <summary>
		/// Same column layout, but it reads the given row instead of Position.
		/// </summary>
		public override object GetValue(int Rotate180, int IsMultiline)
		{
			switch (IsMultiline)
			{
				case 0: return Rotate180;
				case 1: return ResultSegment[Rotate180].Name;
			}
			return null;
		}

		public override void MoveFirst()
		{

		}

		public override void MoveNext()
		{

		}
	}

	#endregion

	#region VirtualDataTable.
	internal class ActionEndpoint: VirtualDataTable
	{
		internal List<VirtualDataTable> BarWaiter;

		public ActionEndpoint(string QueueId, VirtualDataTable MinRange, VirtualDataTable[] CaseToken)
			: base(QueueId, MinRange)
		{
			// AddRange copies the array's elements, so later changes to the caller's array do not
			// affect this table.
			BarWaiter = new List<VirtualDataTable>(CaseToken.Length);
			BarWaiter.AddRange(CaseToken);
		}

		public override System.Globalization.CultureInfo Locale
		{
			// The culture comes from the first table, and the list indexer throws if no tables
			// were given.
			get { return BarWaiter[0].Locale; }
		}

		public override VirtualDataTableState CreateState(string InfoLink, TMasterDetailLink[] FormatMessage, TSplitLink MaxServerCount)
		{
			return new SomeSettings(this, BarWaiter, InfoLink, FormatMessage, MaxServerCount);
		}

		/// <summary>
		/// The total is the sum of every table's columns, matching the combined numbering used by
		/// GetColumn and GetColumnName.
		/// </summary>
		public override int ColumnCount
		{
			get
			{
				int con = 0;
				for (int i = 0; i < BarWaiter.Count; i++)
				{
					con += BarWaiter[i].ColumnCount;
				}
				return con;
			}
		}

		public override int GetColumn(string MetaReadRole)
		{
			// A name such as "B.x" is looked up only in the table named B, and the result is
			// shifted by the column counts of the tables before it. With A having 3 columns and x
			// being B's column 1, the result is 3 + 1 = 4. If B matches but has no x, the method
			// returns -1 without trying the other tables.
			int dot = MetaReadRole.IndexOf(".");
			if (dot > 0)
			{
				string tablename = MetaReadRole.Substring(0, dot);
				int tableOffset = 0;
				for (int i = 0; i < BarWaiter.Count; i++)
				{
					if (string.Equals(BarWaiter[i].TableName, tablename, StringComparison.OrdinalIgnoreCase))
					{
						int f = BarWaiter[i].GetColumn(MetaReadRole.Substring(dot + 1));
						if (f >= 0) return f + tableOffset; else return -1;
					}
					tableOffset += BarWaiter[i].ColumnCount;
				}
			}
			// This runs when there is no dot, the dot is the first character, or no table name
			// matched. The whole string is searched in each table in order, and the first match
			// wins.
			int offset = 0;
			for (int i = 0; i < BarWaiter.Count; i++)
			{
				int f = BarWaiter[i].GetColumn(MetaReadRole);
				if (f >= 0) return f + offset;
				offset += BarWaiter[i].ColumnCount;
			}
			return -1;

		}

		/// <summary>
		/// Subtracts each table's column count until the index fits. With A = 3 and B = 2 columns,
		/// index 4 skips A (4 ≥ 3) and becomes B's column 1. Indexes past the total report
		/// ErrInvalidColumn.
		/// </summary>
		public override string GetColumnName(int InToken)
		{
			int offset = 0;
			for (int i = 0; i < BarWaiter.Count; i++)
			{
				if (InToken - offset < BarWaiter[i].ColumnCount)
				{
					return BarWaiter[i].GetColumnName(InToken - offset);
				}
				offset += BarWaiter[i].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, InToken);
			return string.Empty;
		}

		public override string GetColumnCaption(int Usings)
		{
			int offset = 0;
			for (int i = 0; i < BarWaiter.Count; i++)
			{
				if (Usings - offset < BarWaiter[i].ColumnCount)
				{
					return BarWaiter[i].GetColumnCaption(Usings - offset);
				}
				offset += BarWaiter[i].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Usings);
			return string.Empty;
		}
	}
	#endregion
}
