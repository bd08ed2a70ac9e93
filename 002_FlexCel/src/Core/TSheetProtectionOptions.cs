namespace FlexCel.Core
{
	/// <summary>
	/// What a protected sheet protects. Contents, Objects and Scenarios are true when they are protected; every
	/// other option is true when the user may still do it on the protected sheet (as the xls and xlsx readers and
	/// writers take them).
	/// </summary>
	public class TSheetProtectionOptions
	{
		/// <summary>
		/// Creates the options Excel uses when a sheet is protected: contents, objects and scenarios are protected
		/// and every cell can be selected.
		/// </summary>
		public TSheetProtectionOptions()
			: this(true)
		{
		}

		/// <summary>
		/// Creates options with contents, objects and scenarios set to allOn, nothing else allowed and every
		/// cell selectable.
		/// </summary>
		public TSheetProtectionOptions(bool allOn)
		{
			Contents = allOn;
			Objects = allOn;
			Scenarios = allOn;
			SelectLockedCells = true;
			SelectUnlockedCells = true;
		}

		/// <summary>Cell contents are protected.</summary>
		public bool Contents { get; set; }

		/// <summary>Objects are protected.</summary>
		public bool Objects { get; set; }

		/// <summary>Scenarios are protected.</summary>
		public bool Scenarios { get; set; }

		/// <summary>Cell formats may be changed.</summary>
		public bool CellFormatting { get; set; }

		/// <summary>Column formats may be changed.</summary>
		public bool ColumnFormatting { get; set; }

		/// <summary>Row formats may be changed.</summary>
		public bool RowFormatting { get; set; }

		/// <summary>Columns may be inserted.</summary>
		public bool InsertColumns { get; set; }

		/// <summary>Rows may be inserted.</summary>
		public bool InsertRows { get; set; }

		/// <summary>Hyperlinks may be inserted.</summary>
		public bool InsertHyperlinks { get; set; }

		/// <summary>Columns may be deleted.</summary>
		public bool DeleteColumns { get; set; }

		/// <summary>Rows may be deleted.</summary>
		public bool DeleteRows { get; set; }

		/// <summary>Locked cells can be selected.</summary>
		public bool SelectLockedCells { get; set; }

		/// <summary>Ranges may be sorted.</summary>
		public bool SortCellRange { get; set; }

		/// <summary>Autofilters may be used.</summary>
		public bool EditAutoFilters { get; set; }

		/// <summary>Pivot tables may be changed.</summary>
		public bool EditPivotTables { get; set; }

		/// <summary>Unlocked cells can be selected.</summary>
		public bool SelectUnlockedCells { get; set; }
	}
}
