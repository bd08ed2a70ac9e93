using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A table of data that a report can read. Every source of data (DataTables and DataViews,
	/// lists and other enumerables, SQL queries...) is a descendant of this class; it describes the
	/// columns and creates a <see cref="VirtualDataTableState"/> for each band that walks its records.
	/// </summary>
	/// <remarks>
	/// A descendant must implement the columns, the locale and <see cref="CreateState"/>. Filtering,
	/// DISTINCT, relationships and lookups are optional: by default a table does not support them.
	/// </remarks>
	public abstract class VirtualDataTable : IDisposable
	{
		#region Privates
		private readonly string FTableName;
		private readonly VirtualDataTable FCreatedBy;
		private readonly object LookupLock = new object();
		private TLookupCache FLookupCache;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new table.
		/// </summary>
		/// <param name="aTableName">Name of the table, as the report knows it.</param>
		/// <param name="aCreatedBy">Table this one was made from (for example the table that was
		/// filtered to create this one), or null if none.</param>
		protected VirtualDataTable(string aTableName, VirtualDataTable aCreatedBy)
		{
			FTableName = aTableName;
			FCreatedBy = aCreatedBy;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Name of the table.
		/// </summary>
		public string TableName
		{
			get { return FTableName; }
		}

		/// <summary>
		/// Table this one was made from, or null.
		/// </summary>
		public VirtualDataTable CreatedBy
		{
			get { return FCreatedBy; }
		}
		#endregion

		#region Columns
		/// <summary>
		/// Culture used to compare and convert the values of this table.
		/// </summary>
		public abstract CultureInfo Locale { get; }

		/// <summary>
		/// Number of columns of the table.
		/// </summary>
		public abstract int ColumnCount { get; }

		/// <summary>
		/// Index of a column, or -1 if there is no column with that name.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		public abstract int GetColumn(string columnName);

		/// <summary>
		/// Name of the column at an index.
		/// </summary>
		/// <param name="columnIndex">Index of the column.</param>
		public abstract string GetColumnName(int columnIndex);

		/// <summary>
		/// Caption of the column at an index, as written by the full data set captions tag.
		/// </summary>
		/// <param name="columnIndex">Index of the column.</param>
		public abstract string GetColumnCaption(int columnIndex);

		/// <summary>
		/// Index of a column, and throws if it doesn't exist.
		/// </summary>
		internal int GetColumnWithException(string columnName)
		{
			int Result = GetColumn(columnName);
			if (Result < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, TableName);
			return Result;
		}
		#endregion

		#region Full data set
		/// <summary>
		/// Identifies, in a table made of several tables, the one that a full data set tag names.
		/// -1 means the whole table, which is what a single table always returns.
		/// </summary>
		/// <param name="aTableName">Name of the inner table, as written before the tag.</param>
		public virtual int GetFullDataSetMapId(string aTableName)
		{
			return -1;
		}

		/// <summary>
		/// Number of columns that a full data set tag for the map id writes.
		/// </summary>
		public virtual int FullDataSetColumnCount(int aMapId)
		{
			return ColumnCount;
		}

		/// <summary>
		/// Column of this table that is the column number aColumn of the map id.
		/// </summary>
		public virtual int GetFullDataSetColumn(int aColumn, int aMapId)
		{
			return aColumn;
		}
		#endregion

		#region States
		/// <summary>
		/// Creates the object that walks the records of this table for one band.
		/// </summary>
		/// <param name="sort">Sort of the records, as written in the config sheet. Might be empty.</param>
		/// <param name="masterDetailLinks">Links to the masters of this table. The state shows only the
		/// records related to the current record of each master.</param>
		/// <param name="splitLink">When not null, the state shows only the block of records that the
		/// split master is on.</param>
		public abstract VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink);
		#endregion

		#region Filters
		/// <summary>
		/// Creates a new table with the records of this one that meet a filter. Tables that can't
		/// be filtered throw.
		/// </summary>
		/// <param name="newDataName">Name of the new table.</param>
		/// <param name="rowFilter">Filter, as written in the config sheet.</param>
		public virtual VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			FlxMessages.ThrowException(FlxErr.ErrTableDoesNotSupportFilter, TableName);
			return null;
		}

		/// <summary>
		/// Creates a new table with the records of this one that differ on the given columns.
		/// Tables that can't do it throw.
		/// </summary>
		/// <param name="newDataName">Name of the new table.</param>
		/// <param name="filterFields">Columns that must be distinct.</param>
		public virtual VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			FlxMessages.ThrowException(FlxErr.ErrTableDoesNotSupportTagConfig, TableName, ReportTag.ConfigTag(ConfigTagEnum.Distinct));
			return null;
		}

		/// <summary>
		/// Relationship between this table (master) and another one (detail), or null if they
		/// are not related.
		/// </summary>
		/// <param name="aDetail">The other table.</param>
		public virtual TRelation GetRelationWith(VirtualDataTable aDetail)
		{
			return null;
		}

		/// <summary>
		/// Table of the detail named detailName as seen from this master, for masters whose records
		/// hold their details (like a list inside each object). Returns null when this table has no
		/// detail with that name, which is what the base class always returns; the report then uses
		/// detailTable, the table that has that name in the report.
		/// </summary>
		/// <param name="detailName">Name of the detail band.</param>
		/// <param name="detailTable">The table with that name in the report, or null if there is none.</param>
		public virtual VirtualDataTable GetDetail(string detailName, VirtualDataTable detailTable)
		{
			return null;
		}
		#endregion

		#region Lookup
		/// <summary>
		/// Finds the value of a column in the record whose key columns hold the given keys. The
		/// base class reads the whole table once for each definition and keeps the results, so
		/// every other lookup with the same definition is a search in memory. A key that is not
		/// found gives null.
		/// </summary>
		/// <param name="aLookupDef">Key columns and result column.</param>
		/// <param name="aKeys">Values of the key columns, in the order of the definition.</param>
		/// <param name="aTag">Lookup tag that asks, used only by descendants.</param>
		public virtual object Lookup(TLookupFieldDefinition aLookupDef, object[] aKeys, string aTag)
		{
			lock (LookupLock)
			{
				if (FLookupCache == null) FLookupCache = new TLookupCache();
				if (!FLookupCache.ContainsDefinition(aLookupDef))
				{
					using (VirtualDataTableState State = CreateState(string.Empty, new TMasterDetailLink[0], null))
					{
						FLookupCache.LoadDefinition(State, aLookupDef);
					}
				}
				return FLookupCache.GetValue(aLookupDef, aKeys);
			}
		}

		/// <summary>
		/// Finds the value of a column in the record whose key columns, named in keyNames and
		/// separated by commas, hold the given keys.
		/// </summary>
		/// <param name="column">Column of the result.</param>
		/// <param name="keyNames">Names of the key columns, separated by commas.</param>
		/// <param name="keys">Values of the key columns.</param>
		public virtual object Lookup(int column, string keyNames, object[] keys)
		{
			string[] Names = keyNames.Split(',');
			int[] KeyFields = new int[Names.Length];
			for (int i = 0; i < Names.Length; i++)
			{
				KeyFields[i] = GetColumnWithException(Names[i].Trim());
			}
			if (keys == null || keys.Length != KeyFields.Length) FlxMessages.ThrowException(FlxErr.ErrValuesAndKeysMismatch);
			return Lookup(new TLookupFieldDefinition(KeyFields, column, keyNames), keys, keyNames);
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Frees the resources of the table.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Frees the resources of the table. Descendants that hold resources override it and call
		/// the base.
		/// </summary>
		/// <param name="disposing">True when called from Dispose, false from a finalizer.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (LookupLock)
				{
					FLookupCache = null;
				}
			}
		}
		#endregion
	}
}
