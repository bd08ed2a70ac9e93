/*
 * Adapts several internal data sources to the report engine's VirtualDataTable and
 * VirtualDataTableState pair, where each table describes its columns and its CreateState builds
 * the cursor the report reads rows from. One table exposes only the row-position column, and its
 * state reports how many splits of a referenced table there are. Another wraps a source table: it
 * passes column lookups through and rewraps filtered or distinct results so its index and tag are
 * kept. The others are a table with no columns whose state is built from a count, a state over a
 * CronExpression array, and a LINQ-backed table whose derived tables and states keep their own
 * subclass types.
 */
using System;
using FlexCel.Report;
namespace FlexCel.Report
{
	/// <summary>
	/// Table with a single column, the row-position column; its rows come from the split settings
	/// behind GenderEncoder rather than from stored data.
	/// </summary>
	internal class NullLiteral:VirtualDataTable
	{
		internal string Projections;
		/// <summary>
		/// Not set by the constructor; it must be assigned before Locale or a state's RowCount is
		/// read, or those reads dereference null.
		/// </summary>
		internal CultureInfoDTO GenderEncoder;
		internal int XmlComment;
		public NullLiteral(string tableName, VirtualDataTable createdBy, string sourceName, int index):base(tableName, createdBy)
		{
			Projections = sourceName;
			XmlComment = index;
		}


		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return GenderEncoder.HttpCache;
			}

		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new BadJob2(this);
		}

		public override int ColumnCount
		{
			get
			{
				return 1;
			}

		}

		public override int GetColumn(string columnName)
		{
			// The name is compared ignoring case under the current culture; any other name gives
			// -1.
			if (string.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase))
			{
				return 0;
			}
			return - 1;
		}

		/// <summary>
		/// Every index returns the same name, since there is only one column.
		/// </summary>
		public override string GetColumnName(int columnIndex)
		{
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return ReportTag.StrRowPosColumn;
		}
	}
	internal class BadJob2:VirtualDataTableState
	{
		/// <summary>
		/// Position for which CreateAlways was last computed; -1 means no cached value yet.
		/// </summary>
		private int HttpEndpoint;
		private int CreateAlways;
		public BadJob2(VirtualDataTable tableData):base(tableData)
		{
			HttpEndpoint = - 1;
		}

		public override int RowCount
		{
			get
			{
				// Recomputes only when Position has changed since the last computation, so
				// repeated reads at one position reuse the cached count.
				if (HttpEndpoint != Position)
				{
					int TotalRows = StartOffset.Test247();
					int PagesPerBatch = StartOffset.ReadonlyField.SplitCount;
					// A zero or negative total or split size gives zero rows and avoids dividing
					// by zero.
					if (TotalRows <= 0 || PagesPerBatch <= 0)
					{
						CreateAlways = 0;
					}
					else
					{
						// Ceiling division: 10 rows split by 3 gives (10 - 1) / 3 + 1 = 4, and 9
						// rows give 8 / 3 + 1 = 3.
						CreateAlways = (TotalRows - 1) / PagesPerBatch + 1;
					}

					HttpEndpoint = Position;
				}

				return CreateAlways;
			}

		}

		public override object GetValue(int column)
		{
			// Reports the position one-based, so the first row reads 1.
			return Position + 1;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveToRecord(int recordPos)
		{
		}

		/// <summary>
		/// Clears the cache so the next RowCount recomputes after the master record moves.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			HttpEndpoint = - 1;
		}

		/// <summary>
		/// The links are ignored; the filtered count is the same split count.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			return RowCount;
		}

		/// <summary>
		/// These accessors cast TableData to NullLiteral, so this state only works when created by
		/// that table.
		/// </summary>
		internal CultureInfoDTO StartOffset
		{
			get
			{
				return ((NullLiteral) TableData).GenderEncoder;
			}

		}

		internal string ShowLogo
		{
			get
			{
				return ((NullLiteral) TableData).Projections;
			}

		}

		internal int TestRegister
		{
			get
			{
				return ((NullLiteral) TableData).XmlComment;
			}

		}
	}
	/// <summary>
	/// Wraps a source table: the locale, columns and lookups all come from AppDomains, while the
	/// index and tag are handed to each state it creates.
	/// </summary>
	internal class ColorFixture:VirtualDataTable
	{
		internal VirtualDataTable AppDomains;
		internal int FromParameter;
		internal object HasCurrent;
		public ColorFixture(string tableName, VirtualDataTable createdBy, VirtualDataTable sourceTable, int index, object tag):base(tableName, createdBy)
		{
			AppDomains = sourceTable;
			FromParameter = index;
			HasCurrent = tag;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return AppDomains.Locale;
			}

		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// The wrapped state is created from the source table with the same sort and links.
			return new StringLower(this, FromParameter, HasCurrent, AppDomains.CreateState(sort, masterDetailLinks, splitLink));
		}

		public override int ColumnCount
		{
			get
			{
				return AppDomains.ColumnCount;
			}

		}

		public override int GetColumn(string columnName)
		{
			return AppDomains.GetColumn(columnName);
		}

		public override string GetColumnName(int columnIndex)
		{
			return AppDomains.GetColumnName(columnIndex);
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return AppDomains.GetColumnCaption(columnIndex);
		}

		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			// The filtered source is rewrapped so the new table still carries the same index and
			// tag.
			return new ColorFixture(newDataName, this, AppDomains.FilterData(newDataName, rowFilter), FromParameter, HasCurrent);
		}

		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			return new ColorFixture(newDataName, this, AppDomains.GetDistinct(newDataName, filterFields), FromParameter, HasCurrent);
		}

		public override object Lookup(int column, string keyNames, object[] keyValues)
		{
			return AppDomains.Lookup(column, keyNames, keyValues);
		}
	}
	/// <summary>
	/// Table with no columns; only the count passed to its state matters.
	/// </summary>
	internal class TagCache:VirtualDataTable
	{
		internal int Service;
		public TagCache(string tableName, VirtualDataTable createdBy, int count):base(tableName, createdBy)
		{
			Service = count;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return System.Globalization.CultureInfo.CurrentCulture;
			}

		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new QueryDocument(this, Service);
		}

		public override int ColumnCount
		{
			get
			{
				return 0;
			}

		}

		public override int GetColumn(string columnName)
		{
			// There are no columns, so any name is reported as invalid.
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, columnName);
			return 0;
		}

		public override string GetColumnName(int columnIndex)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}
	}
	internal class SoftEncoder:VirtualDataTableState
	{
		/// <summary>
		/// Each array element is one row; RowCount is the array length.
		/// </summary>
		private CronExpression[] ManyToOne;
		public SoftEncoder(VirtualDataTable tableData, CronExpression[] items):base(tableData)
		{
			ManyToOne = items;
		}

		public override int RowCount
		{
			get
			{
				return ManyToOne.Length;
			}

		}

		public override object GetValue(int column)
		{
			int Field = column;
			switch (Field)
			{
				case 0:
					// Column 0 is the zero-based position, unlike the one-based value of the
					// row-position state above.
					return Position;
				case 1:
					return ManyToOne[Position].PreviousTool;
				default:
					// Columns other than 0 and 1 read as null.
					return null;
			}

		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveToRecord(int recordPos)
		{
		}
	}
	internal class BlobContext<T>:TLinqDataTable<T>
	{
		public BlobContext(string tableName, VirtualDataTable createdBy, System.Linq.IQueryable<T> data):base(tableName, createdBy, data)
		{
		}

		public BlobContext(string tableName, VirtualDataTable createdBy, System.Linq.IQueryable<T> data, TLinqDataTable<T> parent, string[] filters):base(tableName, createdBy, data, parent, filters)
		{
		}

		/// <summary>
		/// Overridden so tables derived from this one are also BlobContext instances and create
		/// ToggleSwitch states.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string tableName, VirtualDataTable createdBy, System.Linq.IQueryable<T> data, TLinqDataTable<T> parent, string[] filters)
		{
			return new BlobContext<T>(tableName, createdBy, data, parent, filters);
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// Hands the current data, field definitions and filters to the state along with the
			// sort and links.
			return new ToggleSwitch<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
		}
	}

	internal class ToggleSwitch<T>:TLinqDataTableState<T>
	{
		public ToggleSwitch(VirtualDataTable tableData, System.Linq.IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink):base(tableData, data, fields, filters, sort, masterDetailLinks, splitLink)
		{
		}
	}
}
