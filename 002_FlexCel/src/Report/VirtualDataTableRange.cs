/*
 * Provides a one-column table whose value in each row is that row's 1-based number, exposed under
 * the name ReportTag.StrRowPosColumn. NancyHost holds the settings. LeafReal128 computes the row
 * count either from the public HttpEnvelope field or, when Middle is set, by ceiling-dividing a
 * total by Middle's split count. That result is cached per position.
 */
namespace FlexCel.Report
{
	#region Range
	internal class NancyHost: VirtualDataTable
	{
		internal string StreamNotFound;
		[FlexCel.Core.Borrower]
		internal SettingsEvents Middle;
		internal int ORDERBY;
		public int HttpEnvelope;
		public NancyHost(string tableName, VirtualDataTable creator, string text, int number) : base(tableName, creator)
		{
			StreamNotFound = text;
			ORDERBY = number;
		}

		public override System.Globalization.CultureInfo Locale
		{
			// Falls back to the current thread culture when Middle has not been assigned.
			get {return Middle == null ? System.Globalization.CultureInfo.CurrentCulture : Middle.KeyMaker;}
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masters, TSplitLink splitLink)
		{
			// Sort, master links and split link are ignored, because the row numbers do not depend
			// on them.
			return new LeafReal128(this);
		}

		public override int ColumnCount
		{
			get { return 1; }
		}

		public override int GetColumn(string Field)
		{
			// The column name is matched ignoring case, and any other name returns -1.
			if (string.Equals(Field, ReportTag.StrRowPosColumn, System.StringComparison.OrdinalIgnoreCase)) return 0;

			return -1;
		}

		public override string GetColumnName(int Column)
		{
			// The single name is returned for any index, since there is only one column.
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int Column)
		{
			return ReportTag.StrRowPosColumn;
		}
	}

	internal class LeafReal128: VirtualDataTableState
	{
		private int CachedPosition;
		private int CachedRowCount;
		public LeafReal128(VirtualDataTable table)
			: base(table)
		{
			// A value of -1 marks the cached count as stale, so the first read of RowCount
			// computes it.
			CachedPosition = -1;
		}

		public override int RowCount
		{
			get
			{
				// Without Middle, the count is whatever was stored in HttpEnvelope and is not
				// cached.
				if (EmailAddress == null) return ((NancyHost)TableData).HttpEnvelope;
				if (CachedPosition != Position)
				{
					int total = EmailAddress.TestReverse();
					int splitCount = EmailAddress.OpenCurlyBrace.SplitCount;
					// A non-positive total or split count gives zero rows, which also keeps the
					// division in IsEnum away from zero.
					if (total <= 0 || splitCount <= 0) CachedRowCount = 0;
					else CachedRowCount = IsEnum(total, splitCount);
					CachedPosition = Position;
				}
				return CachedRowCount;
			}
		}

		internal static int IsEnum(int total, int splitCount)
		{
			// This is a ceiling division. A total of 10 with split 4 gives 9/4 + 1 = 3, and a
			// total of 8 with split 4 gives 7/4 + 1 = 2.
			return (total - 1) / splitCount + 1;
		}

		public override object GetValue(int column)
		{
			// The column is ignored, and the value is the 1-based row number.
			return Position+1;
		}

		public override object GetValue(int row, int column)
		{
			return row+1;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{	
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masters, TSplitLink splitLink)
		{
			// Resetting the cache forces RowCount to recompute after a master move, even at an
			// unchanged Position.
			CachedPosition = -1;
		}

		public override int FilteredRowCount(TMasterDetailLink[] masters)
		{
			// Master links are ignored, and the count is the same as RowCount.
			return RowCount;
		}

		#region Properties
		/// <summary>
		/// These casts assume the state was created by NancyHost.CreateState. Any other table
		/// throws InvalidCastException.
		/// </summary>
		internal SettingsEvents EmailAddress { get { return ((NancyHost)TableData).Middle; } }
		internal string Interceptor { get { return ((NancyHost)TableData).StreamNotFound; } }
		internal int OnlyInC { get { return ((NancyHost)TableData).ORDERBY; } }
		#endregion
	}
	#endregion
}
