using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A table made of a query or list of objects of type T: every public property of T is a
	/// column, and a property that holds a list of other objects is a detail of the table.
	/// Descendants say which class the filtered copies and the states are.
	/// </summary>
	/// <typeparam name="T">Type of the records.</typeparam>
	public abstract class TLinqDataTable<T> : VirtualDataTable, ILinqDataTable
	{
		#region Privates
		private readonly IQueryable<T> FData;
		private readonly TLinqFieldDefinitions<T> FFields;
		private readonly TLinqDataTable<T> FParent;
		private readonly string[] FFilters;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a table over a query.
		/// </summary>
		/// <param name="aTableName">Name of the table.</param>
		/// <param name="aCreatedBy">Table this one was made from, or null.</param>
		/// <param name="aData">The records. For a detail, the records come from each master record
		/// instead, and this might be empty.</param>
		protected TLinqDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData)
			: this(aTableName, aCreatedBy, aData, null, null)
		{
		}

		/// <summary>
		/// Creates a table that is a filtered copy of another one.
		/// </summary>
		/// <param name="aTableName">Name of the table.</param>
		/// <param name="aCreatedBy">Table this one was made from, or null.</param>
		/// <param name="aData">The records, already filtered.</param>
		/// <param name="aParent">Table this one is a copy of, or null. The copy shares its fields.</param>
		/// <param name="aFilters">Filters that the copy applies to the records that a master gives it.</param>
		protected TLinqDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
			: base(aTableName, aCreatedBy)
		{
			FData = aData;
			FParent = aParent;
			FFields = aParent != null ? aParent.Fields : new TLinqFieldDefinitions<T>();
			FFilters = aFilters ?? new string[0];
		}

		/// <summary>
		/// Creates a table of the same class as this one. FilterData and GetDistinct return the tables
		/// created here.
		/// </summary>
		protected abstract VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters);
		#endregion

		#region Properties
		/// <summary>
		/// The records of the table.
		/// </summary>
		public IQueryable<T> Data
		{
			get { return FData; }
		}

		/// <summary>
		/// The columns of the table.
		/// </summary>
		public TLinqFieldDefinitions<T> Fields
		{
			get { return FFields; }
		}

		/// <summary>
		/// Filters that are applied to the records that a master gives to this table.
		/// </summary>
		public string[] Filters
		{
			get { return FFilters; }
		}
		#endregion

		#region Columns
		/// <inheritdoc />
		public override CultureInfo Locale
		{
			get { return CultureInfo.CurrentCulture; }
		}

		/// <inheritdoc />
		public override int ColumnCount
		{
			get { return FFields.ColumnCount; }
		}

		/// <inheritdoc />
		public override int GetColumn(string columnName)
		{
			int Result;
			if (columnName != null && FFields.TryGetColumn(columnName, out Result)) return Result;
			return -1;
		}

		/// <inheritdoc />
		public override string GetColumnName(int columnIndex)
		{
			return FFields.GetColumnName(columnIndex);
		}

		/// <inheritdoc />
		public override string GetColumnCaption(int columnIndex)
		{
			return FFields.GetColumnName(columnIndex);
		}
		#endregion

		#region Filters
		/// <summary>
		/// Creates a table with the records that meet the filter. The filter is also kept, so that
		/// a copy used as a detail filters the records of each master.
		/// </summary>
		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			if (rowFilter == null || rowFilter.Trim().Length == 0)
			{
				return CreateNewDataTable(newDataName, this, FData, this, FFilters);
			}

			Func<IQueryable<T>, IQueryable<T>> Filter = new TLinqFilterParser<T>(rowFilter, FFields, TableName).Parse();
			string[] NewFilters = new string[FFilters.Length + 1];
			Array.Copy(FFilters, NewFilters, FFilters.Length);
			NewFilters[FFilters.Length] = rowFilter;
			return CreateNewDataTable(newDataName, this, FData == null ? null : Filter(FData), this, NewFilters);
		}

		/// <summary>
		/// Creates a table with the first record of each group of records that hold the same values
		/// in the given columns.
		/// </summary>
		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			IQueryable<T> Distinct = null;
			if (FData != null)
			{
				HashSet<object[]> Seen = new HashSet<object[]>(new TLinqDataTableState<T>.TValueComparer());
				List<T> Result = new List<T>();
				foreach (T Row in FData)
				{
					object[] Key = new object[filterFields.Length];
					for (int i = 0; i < Key.Length; i++) Key[i] = FFields.GetValue(Row, filterFields[i]);
					if (Seen.Add(Key)) Result.Add(Row);
				}
				Distinct = Result.AsQueryable();
			}
			return CreateNewDataTable(newDataName, this, Distinct, this, FFilters);
		}
		#endregion

		#region Details
		/// <summary>
		/// True when T has a property with that name (ignoring case) that holds a list of records.
		/// </summary>
		public bool HasDetail(string dataTableName)
		{
			return GetDetailProperty(dataTableName) != null;
		}

		/// <summary>
		/// Name of the table as it was added to the report: the name of the first table of the
		/// chain of copies, without the path of masters before it.
		/// </summary>
		public string FindOrigTableName()
		{
			TLinqDataTable<T> Root = this;
			while (Root.FParent != null) Root = Root.FParent;
			string Name = Root.TableName ?? string.Empty;
			int Sep = Name.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (Sep >= 0) Name = Name.Substring(Sep + ReportTag.DbSeparator.Length);
			return Name;
		}

		/// <summary>
		/// A detail that is a property of T is related to this table without columns: its records
		/// are those of the property in the current record of this table.
		/// </summary>
		public override TRelation GetRelationWith(VirtualDataTable aDetail)
		{
			ILinqDataTable LinqDetail = aDetail as ILinqDataTable;
			if (LinqDetail == null) return null;
			if (!HasDetail(LinqDetail.FindOrigTableName())) return null;
			return new TRelation(this, aDetail, null, null);
		}

		/// <summary>
		/// When T has a list of records named detailName, returns a table of those records whose data
		/// comes from each record of this table. A table with that name in the report is used when it
		/// holds records of the same type.
		/// </summary>
		public override VirtualDataTable GetDetail(string detailName, VirtualDataTable detailTable)
		{
			PropertyInfo Prop = GetDetailProperty(detailName);
			if (Prop == null) return null;

			Type ElementType = GetElementType(Prop.PropertyType);
			if (ElementType == null) return null;

			if (detailTable != null && IsLinqTableOf(detailTable.GetType(), ElementType)) return detailTable;

			Type DetailType = typeof(TLinqDataTable<>.TDetailDataTable<>).MakeGenericType(typeof(T), ElementType);
			return (VirtualDataTable)Activator.CreateInstance(DetailType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				new object[] { detailName, this }, CultureInfo.InvariantCulture);
		}

		private PropertyInfo GetDetailProperty(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			PropertyInfo Prop = typeof(T).GetIntProperty(name);
			if (Prop == null) return null;
			if (Prop.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(Prop.PropertyType)) return null;
			return Prop;
		}

		/// <summary>
		/// Type of the records of a list, or null when the list is not an IEnumerable&lt;X&gt;.
		/// </summary>
		internal static Type GetElementType(Type listType)
		{
			if (listType.IsArray) return listType.GetElementType();
			if (listType.IsGenericType && listType.GetGenericTypeDefinition() == typeof(IEnumerable<>)) return listType.GetGenericArguments()[0];
			foreach (Type i in listType.GetInterfaces())
			{
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)) return i.GetGenericArguments()[0];
			}
			return null;
		}

		private static bool IsLinqTableOf(Type tableType, Type elementType)
		{
			for (Type t = tableType; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(TLinqDataTable<>)) return t.GetGenericArguments()[0] == elementType;
			}
			return false;
		}

		/// <summary>
		/// Detail made of a list property of the master records. It has no records of its own:
		/// each state takes them from the current record of the master.
		/// </summary>
		private sealed class TDetailDataTable<TD> : TLinqDataTable<TD>
		{
			public TDetailDataTable(string aTableName, VirtualDataTable aCreatedBy)
				: base(aTableName, aCreatedBy, Enumerable.Empty<TD>().AsQueryable())
			{
			}

			private TDetailDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<TD> aData, TLinqDataTable<TD> aParent, string[] aFilters)
				: base(aTableName, aCreatedBy, aData, aParent, aFilters)
			{
			}

			protected override VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<TD> aData, TLinqDataTable<TD> aParent, string[] aFilters)
			{
				return new TDetailDataTable<TD>(aTableName, aCreatedBy, aData, aParent, aFilters);
			}

			public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
			{
				return new TLinqDataTableState<TD>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
			}
		}
		#endregion
	}
}
