/*
 * Provides the data-table pieces that report rows are read from. ConsoleMain holds a DataView, its
 * current row and a key array that OnCompletion compares against. LeafSTMember and MixinsFixture
 * are VirtualDataTableState cursors: the first pads a wrapped state to a minimum row count with a
 * filler value, and the second reports a fixed number of rows that are all null. AXmlTag is a
 * two-column virtual table that lists another table's columns by position and name and can be
 * filtered with a LINQ filter string. WarpData and ImageService specialize the LINQ-backed table
 * so that derived tables and states keep their own types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Linq.Expressions;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ConsoleMain: IDisposable
	{
		internal DataView GenericRead;
		internal DataRowView LocalSettings;
		internal object[] ForPattern;
		
		internal ConsoleMain(DataView DefaultPage)
		{
			GenericRead = DefaultPage;
		}

		/// <summary>
		/// Compares the stored key with Regular item by item. It returns false when either array is
		/// null or the lengths differ; a null item matches only null, and other items use Equals.
		/// So {1, null} matches {1, null} but not {1, "a"}, and a boxed int 1 does not equal a
		/// boxed long 1.
		/// </summary>
		internal bool OnCompletion(object[] Regular)
		{
			if (ForPattern == null)
				return false;

			if (Regular == null) return false;
			if (ForPattern.Length != Regular.Length) return false;
			for (int i = 0; i < ForPattern.Length; i++)
			{
				if (ForPattern[i] == null)
				{
					if (Regular[i] != null) return false;
				}
				else if (!ForPattern[i].Equals(Regular[i])) return false;
			}
			return true;
		}
        /// <summary>
        /// Disposes the view and clears the reference, so a second Dispose does nothing; the row
        /// view and the key array are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (GenericRead != null) GenericRead.Dispose();
            GenericRead = null;
            GC.SuppressFinalize(this);
        }
	}

	/// <summary>
	/// Thin list wrapper: GetDestPath clears it, MaskGamma appends, IdentityInsert is the count,
	/// and the indexer throws ArgumentOutOfRangeException outside 0 to Count-1, as List does.
	/// </summary>
	internal sealed class MemberAccessor : IEnumerable<OffsetTable>
	{
		private List<OffsetTable> GoodXri;

		public MemberAccessor()
		{
			GoodXri = new List<OffsetTable>();
		}

		public void GetDestPath()
		{
			GoodXri.Clear();
		}

		public void MaskGamma(OffsetTable SqlServer)
		{
			GoodXri.Add(SqlServer);
		}

		public OffsetTable this[int Policies]
		{
			get
			{
				return GoodXri[Policies];
			}
		}

		public int IdentityInsert
		{
			get
			{
				return GoodXri.Count;
			}
		}

		IEnumerator<OffsetTable> IEnumerable<OffsetTable>.GetEnumerator()
		{
			return GoodXri.GetEnumerator();
		}

#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GoodXri.GetEnumerator();
		}

#endregion
	}

	/// <summary>
	/// Wraps another state and reports at least StatCount rows; rows past the end of the wrapped
	/// state return CalendarName for every column. With 3 wrapped rows and StatCount 5, there are 5
	/// rows, and rows 3 and 4 read as CalendarName.
	/// </summary>
	internal class LeafSTMember: VirtualDataTableState
	{
		VirtualDataTableState IsImplicit;
		int StatCount;
		object CalendarName;

		public LeafSTMember(VirtualDataTable NumberScanned, int MaxColor, object HttpCache, VirtualDataTableState Performers) : base(NumberScanned)
		{
			IsImplicit = Performers;
			StatCount = MaxColor;
			CalendarName = HttpCache;
		}

		public override int RowCount
		{
			get
			{
				return IsImplicit.RowCount > StatCount ? IsImplicit.RowCount : StatCount;
			}
		}

		public override object GetValue(int PROPERTY1)
		{
			// Uses this state's own Position, which can run past the wrapped rows, to choose
			// between the filler and the wrapped value.
			if (Position >= IsImplicit.RowCount)
				return CalendarName;

			return IsImplicit.GetValue(PROPERTY1);
		}

		public override object GetValue(int Instance5, int IdentityColumn)
		{
			if (Instance5 >= IsImplicit.RowCount)
				return CalendarName;

			return IsImplicit.GetValue(Instance5, IdentityColumn);
		}

		public override void MoveFirst()
		{
			IsImplicit.CreateTable();
		}

		public override void MoveNext()
		{
			// The wrapped state stops advancing at its end, so padding rows do not move it past
			// Eof.
			if (!IsImplicit.Eof())
				IsImplicit.MembersBuiltin();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] StoreProcedure, TSplitLink Visualization)
		{
			IsImplicit.MoveMasterRecord(StoreProcedure, Visualization);
		}

		public override int FilteredRowCount(TMasterDetailLink[] FilterTable)
		{
			int Dummy = IsImplicit.FilteredRowCount(FilterTable);
			// Filtered counts are padded the same way, so 2 filtered rows with StatCount 5 give 5.
			return Dummy < StatCount ? StatCount : Dummy;
		}
	}

	/// <summary>
	/// State with a fixed row count of Invalid whose values are all null and whose moves do
	/// nothing, so only the row count matters.
	/// </summary>
	internal class MixinsFixture: VirtualDataTableState
	{
		int Invalid;

		public MixinsFixture(VirtualDataTable VersionMajor, int ReleaseDate) : base(VersionMajor)
		{
			Invalid = ReleaseDate;
		}

		public override int RowCount
		{
			get
			{
				return Invalid;
			}
		}

		public override object GetValue(int PROPERTY1)
		{
			return null;
		}

		public override object GetValue(int PROPERTY4, int IdentityColumn)
		{
			return null;
		}

		public override void MoveFirst()
		{}

		public override void MoveNext()
		{}

	}


	/// <summary>
	/// One row of the column table: a column's position and its name.
	/// </summary>
	internal struct DatabaseHelper
	{
		int AccessToken;
		string AdditionRole;

		public int LastYYValue
		{
			get
			{
				return AccessToken;
			}
			set
			{
				AccessToken = value;
			}

		}

		public string TrueStatement
		{
			get
			{
				return AdditionRole;
			}
			set
			{
				AdditionRole = value;
			}

		}

		internal DatabaseHelper(int Property, string IsDisabled)
		{
			AccessToken = Property;
			AdditionRole = IsDisabled;
		}
	}

	/// <summary>
	/// Virtual table whose rows describe another table's columns, one (Position, Name) row per
	/// column. A source with columns Id and Total gives the rows (0, Id) and (1, Total).
	/// </summary>
	internal class AXmlTag: VirtualDataTable
	{
		internal DatabaseHelper[] KnownOpCodes;

		public AXmlTag(string FirstRecord, VirtualDataTable ThreadExecutor, VirtualDataTable CurrentExtents): base(FirstRecord, ThreadExecutor)
		{
			KnownOpCodes = new DatabaseHelper[CurrentExtents.ColumnCount];
			for (int i = 0; i < KnownOpCodes.Length; i++)
				KnownOpCodes[i] = new DatabaseHelper(i, CurrentExtents.GetColumnName(i));
		}

		public AXmlTag(string DollarSymbol, VirtualDataTable Modify, DatabaseHelper[] DaysExcluded): base(DollarSymbol, Modify)
		{
			KnownOpCodes = DaysExcluded;
		}

		public override CultureInfo Locale
		{
			get
			{
				return CultureInfo.CurrentCulture;
			}
		}

		public override VirtualDataTableState CreateState(string IgnoreAmbientPragma, TMasterDetailLink[] LifeCycles, TSplitLink Expr4)
		{
			// Every state reads from the current KnownOpCodes array.
			return new StepDefinition(this, KnownOpCodes);
		}

		public override int ColumnCount
		{
			get
			{
				return 2;
			}
		}

		public override int GetColumn(string BytesCopied)
		{
			// Column names match case-insensitively, so "NAME" gives 1; any other name reports
			// ErrInvalidColumn.
			switch (BytesCopied.ToLowerInvariant())
			{
				case "position":
					return 0;
				case "name":
					return 1;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, new object[] {BytesCopied});
					return 0;
			}
		}

		public override string GetColumnName(int Columnnumber)
		{
			switch (Columnnumber)
			{
				case 0:
					return "Position";
				case 1:
					return "Name";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, new object[] {Columnnumber});
					return string.Empty;
			}
		}

		public override string GetColumnCaption(int AllDataOrInvalid)
		{
			switch (AllDataOrInvalid)
			{
				case 0:
					return "Position";
				case 1:
					return "Name";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, new object[] {AllDataOrInvalid});
					return string.Empty;
			}
		}

		public override VirtualDataTable FilterData(string MapMockingClientProxies, string ResultCode)
		{
			// With no filter, the new table shares the same row array. Otherwise FakeActions turns
			// the filter text into a query over the rows, and the matching rows are copied into a
			// new array.
			if (ResultCode == null)
				return new AXmlTag(MapMockingClientProxies, this, KnownOpCodes);

			TLinqFieldDefinitions<DatabaseHelper> fieldDefinitions = new TLinqFieldDefinitions<DatabaseHelper>();
			FakeActions<DatabaseHelper> pt = new FakeActions<DatabaseHelper>(ResultCode, fieldDefinitions, TableName);
			Func<IQueryable<DatabaseHelper>, IQueryable<DatabaseHelper>> Expr0 = pt.ForAllSettings();
			IQueryable<DatabaseHelper> result = Expr0(KnownOpCodes.AsQueryable());

			return new AXmlTag(MapMockingClientProxies, this, result.ToArray());

		}
	}

	/// <summary>
	/// LINQ-backed table whose derived tables are WarpData and whose states are ImageService, built
	/// from the base's data, fields and filters.
	/// </summary>
	internal class WarpData<T> : TLinqDataTable<T>
	{
		public WarpData(string Formats, VirtualDataTable Protected, IQueryable<T> Severity) : base(Formats, Protected, Severity)
		{}

		public WarpData(string OriginalItems, VirtualDataTable IsBase, IQueryable<T> IterationCount, TLinqDataTable<T> Touched, string[] TildeToken)
			: base(OriginalItems, IsBase, IterationCount, Touched, TildeToken)
		{}

		protected override VirtualDataTable CreateNewDataTable(string Medium, VirtualDataTable Picture, IQueryable<T> TheInt1, TLinqDataTable<T> BindableWidth, string[] HasFixedSize)
		{
			return new WarpData<T>(Medium, Picture, TheInt1, BindableWidth, HasFixedSize);
		}

		public override VirtualDataTableState CreateState(string QueryCompleted, TMasterDetailLink[] NullableDate, TSplitLink Param1)
		{
			return new ImageService<T>(this, Data, Fields, Filters, QueryCompleted, NullableDate, Param1);
		}
	}

	/// <summary>
	/// Passes every argument on to the base state unchanged.
	/// </summary>
	internal class ImageService<T> : TLinqDataTableState<T>
	{
		public ImageService(VirtualDataTable TextVersion, IQueryable<T> CurrentChunk, TLinqFieldDefinitions<T> SubscriptionId, string[] Decorator, string FSyncTrue, TMasterDetailLink[] Polygons, TSplitLink Millis)
			: base(TextVersion, CurrentChunk, SubscriptionId, Decorator, FSyncTrue, Polygons, Millis)

		{ }
	}
}
