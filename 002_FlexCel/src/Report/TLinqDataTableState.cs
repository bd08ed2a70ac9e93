using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Walks the records of a <see cref="TLinqDataTable{T}"/> for one band. The records are read
	/// once for each set of master records, sorted, and kept in memory, so the state can move to
	/// any record.
	/// </summary>
	/// <typeparam name="T">Type of the records.</typeparam>
	public class TLinqDataTableState<T> : VirtualDataTableState, ILinqDataTableState
	{
		#region Privates
		private readonly IQueryable<T> FData;
		private readonly TLinqFieldDefinitions<T> FFields;
		private readonly string[] FFilters;
		private readonly BreakStatement[] FSort;
		private List<T> FRows;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new state.
		/// </summary>
		/// <param name="aTableData">The table on which this state is open.</param>
		/// <param name="aData">The records of the table.</param>
		/// <param name="aFields">The columns of the table.</param>
		/// <param name="aFilters">Filters applied to the records that a master gives.</param>
		/// <param name="aSort">Columns to sort by, separated by commas, each one optionally followed by ASC or DESC.</param>
		/// <param name="aMasterDetailLinks">Links to the masters.</param>
		/// <param name="aSplitLink">Link to the split master, or null.</param>
		public TLinqDataTableState(VirtualDataTable aTableData, IQueryable<T> aData, TLinqFieldDefinitions<T> aFields, string[] aFilters, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
			: base(aTableData)
		{
			FData = aData;
			FFields = aFields;
			FFilters = aFilters ?? new string[0];
			FSort = aSort == null || aSort.Trim().Length == 0 ? null : BreakStatement.GetRecipient(aSort);

			if ((aMasterDetailLinks == null || aMasterDetailLinks.Length == 0) && aSplitLink == null)
			{
				FRows = Sort(FData == null ? new List<T>() : FData.ToList());
			}
			else
			{
				// The records depend on the masters, and come in MoveMasterRecord.
				FRows = new List<T>();
			}
		}
		#endregion

		#region Values
		/// <inheritdoc />
		public override int RowCount
		{
			get { return FRows.Count; }
		}

		/// <inheritdoc />
		public override object GetValue(int column)
		{
			return GetValue(Position, column);
		}

		/// <inheritdoc />
		public override object GetValue(int row, int column)
		{
			if (row < 0 || row >= FRows.Count) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			return FFields.GetValue(FRows[row], column);
		}

		/// <summary>
		/// The records are in memory, so any record can be read.
		/// </summary>
		public override void MoveToRecord(int recordNumber)
		{
		}
		#endregion

		#region Masters
		/// <summary>
		/// Reads the records that belong to the current master records, and the block of the
		/// split master when there is one.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			List<T> Rows = GetMasterRows(masterDetailLinks);
			if (splitLink != null)
			{
				int First = splitLink.ParentDataSource.Position * splitLink.SplitCount;
				List<T> Block = new List<T>();
				for (int i = First; i < First + splitLink.SplitCount && i < Rows.Count; i++)
				{
					Block.Add(Rows[i]);
				}
				Rows = Block;
			}
			FRows = Rows;
		}

		/// <inheritdoc />
		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			return GetMasterRows(masterDetailLinks).Count;
		}

		/// <summary>
		/// The records for the current master records, filtered and sorted. A link without a child
		/// field takes the records from the list property of the master record; a link with one
		/// keeps the records whose child field equals the field of the master.
		/// </summary>
		private List<T> GetMasterRows(TMasterDetailLink[] masterDetailLinks)
		{
			IEnumerable<T> Source = FData;
			bool FromMaster = false;
			List<TMasterDetailLink> FieldLinks = new List<TMasterDetailLink>();
			if (masterDetailLinks != null)
			{
				foreach (TMasterDetailLink Link in masterDetailLinks)
				{
					if (Link.ChildFieldName == null)
					{
						ILinqDataTableState Master = Link.ParentDataSource as ILinqDataTableState;
						TLinqDataTable<T> Table = TableData as TLinqDataTable<T>;
						if (Master == null || Table == null) continue;

						bool IsEmptyList;
						Source = Master.GetDetail<T>(Table, out IsEmptyList);
						FromMaster = true;
					}
					else
					{
						FieldLinks.Add(Link);
					}
				}
			}

			if (Source == null) return new List<T>();
			IQueryable<T> Query = Source.AsQueryable();
			if (FromMaster)
			{
				foreach (string Filter in FFilters)
				{
					Query = new TLinqFilterParser<T>(Filter, FFields, TableName).Parse()(Query);
				}
			}

			List<T> Result = new List<T>();
			if (FieldLinks.Count == 0)
			{
				Result.AddRange(Query);
				return Sort(Result);
			}

			int[] ChildColumns = new int[FieldLinks.Count];
			object[] MasterValues = new object[FieldLinks.Count];
			for (int i = 0; i < FieldLinks.Count; i++)
			{
				ChildColumns[i] = TableData.GetColumnWithException(FieldLinks[i].ChildFieldName);
				VirtualDataTableState Master = FieldLinks[i].ParentDataSource;
				// A master without records has no current record, and no detail record matches it.
				if (Master.RowCount <= 0 || Master.Eof()) return new List<T>();
				MasterValues[i] = Master.GetValue(FieldLinks[i].ParentField);
			}

			foreach (T Row in Query)
			{
				bool Matches = true;
				for (int i = 0; i < ChildColumns.Length; i++)
				{
					if (!TValueComparer.SameValue(FFields.GetValue(Row, ChildColumns[i]), MasterValues[i]))
					{
						Matches = false;
						break;
					}
				}
				if (Matches) Result.Add(Row);
			}
			return Sort(Result);
		}
		#endregion

		#region Sort
		private List<T> Sort(List<T> rows)
		{
			if (FSort == null || FSort.Length == 0) return rows;

			int[] Columns = new int[FSort.Length];
			for (int i = 0; i < FSort.Length; i++)
			{
				Columns[i] = TableData.GetColumnWithException(FSort[i].RedirectMethod);
			}

			// A stable sort, so that records with the same keys keep their order.
			IOrderedEnumerable<T> Sorted = null;
			for (int i = 0; i < Columns.Length; i++)
			{
				int Column = Columns[i];
				Func<T, object> Key = x => FFields.GetValue(x, Column);
				bool Descending = FSort[i].WordUtil;
				if (Sorted == null) Sorted = Descending ? rows.OrderByDescending(Key, TValueComparer.Instance) : rows.OrderBy(Key, TValueComparer.Instance);
				else Sorted = Descending ? Sorted.ThenByDescending(Key, TValueComparer.Instance) : Sorted.ThenBy(Key, TValueComparer.Instance);
			}
			return Sorted.ToList();
		}
		#endregion

		#region ILinqDataTableState
		/// <summary>
		/// The records of the list property of the current record that the detail table is named after.
		/// IsEmptyList is true when there is no current record or the property is null.
		/// </summary>
		public IEnumerable<TD> GetDetail<TD>(TLinqDataTable<TD> Detail, out bool IsEmptyList)
		{
			IsEmptyList = true;
			if (Position < 0 || Position >= FRows.Count) return Enumerable.Empty<TD>();
			T Current = FRows[Position];
			if (Current == null) return Enumerable.Empty<TD>();

			System.Reflection.PropertyInfo Prop = typeof(T).GetIntProperty(Detail.FindOrigTableName());
			if (Prop == null) return Enumerable.Empty<TD>();

			IEnumerable<TD> Result = Prop.GetValue(Current, null) as IEnumerable<TD>;
			if (Result == null) return Enumerable.Empty<TD>();
			IsEmptyList = false;
			return Result;
		}
		#endregion

		#region Comparer
		/// <summary>
		/// Compares and sorts values of columns: numbers of different types by their value, other
		/// values by their own comparison, null first. Arrays of values are equal when every item is.
		/// </summary>
		internal sealed class TValueComparer : IComparer<object>, IEqualityComparer<object[]>
		{
			internal static readonly TValueComparer Instance = new TValueComparer();

			private static bool IsNumber(object o)
			{
				return o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong
					|| o is float || o is double || o is decimal;
			}

			internal static bool SameValue(object a, object b)
			{
				if (a == null || a is DBNull) return b == null || b is DBNull;
				if (b == null || b is DBNull) return false;
				if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a, CultureInfo.InvariantCulture) == Convert.ToDouble(b, CultureInfo.InvariantCulture);
				return a.Equals(b);
			}

			public int Compare(object a, object b)
			{
				bool NullA = a == null || a is DBNull;
				bool NullB = b == null || b is DBNull;
				if (NullA) return NullB ? 0 : -1;
				if (NullB) return 1;
				if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
				if (a is string && b is string) return string.Compare((string)a, (string)b, StringComparison.CurrentCulture);
				IComparable Ca = a as IComparable;
				if (Ca != null && a.GetType() == b.GetType()) return Ca.CompareTo(b);
				return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
			}

			public bool Equals(object[] x, object[] y)
			{
				if (ReferenceEquals(x, y)) return true;
				if (x == null || y == null || x.Length != y.Length) return false;
				for (int i = 0; i < x.Length; i++)
				{
					if (!SameValue(x[i], y[i])) return false;
				}
				return true;
			}

			public int GetHashCode(object[] obj)
			{
				if (obj == null) return 0;
				int Result = 17;
				foreach (object o in obj)
				{
					int h = 0;
					if (o != null && !(o is DBNull)) h = IsNumber(o) ? Convert.ToDouble(o, CultureInfo.InvariantCulture).GetHashCode() : o.GetHashCode();
					Result = unchecked(Result * 31 + h);
				}
				return Result;
			}
		}
		#endregion
	}
}
