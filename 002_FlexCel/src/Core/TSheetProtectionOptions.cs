namespace FlexCel.Core
{
	/// <summary>
	/// What a protected sheet protects. For each option, true means the thing is protected (the user can't
	/// change it), except for SelectLockedCells and SelectUnlockedCells, which are true when the user can select
	/// those cells.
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
		/// Creates options with contents, objects and scenarios set to allOn, everything else protected and every
		/// cell selectable.
		/// </summary>
		public TSheetProtectionOptions(bool allOn)
		{
			Contents = allOn;
			Objects = allOn;
			Scenarios = allOn;
			CellFormatting = true;
			ColumnFormatting = true;
			RowFormatting = true;
			InsertColumns = true;
			InsertRows = true;
			InsertHyperlinks = true;
			DeleteColumns = true;
			DeleteRows = true;
			SortCellRange = true;
			EditAutoFilters = true;
			EditPivotTables = true;
			SelectLockedCells = true;
			SelectUnlockedCells = true;
		}

		/// <summary>Cell contents are protected.</summary>
		public bool Contents { get; set; }

		/// <summary>Objects are protected.</summary>
		public bool Objects { get; set; }

		/// <summary>Scenarios are protected.</summary>
		public bool Scenarios { get; set; }

		/// <summary>Cell formats are protected.</summary>
		public bool CellFormatting { get; set; }

		/// <summary>Column formats are protected.</summary>
		public bool ColumnFormatting { get; set; }

		/// <summary>Row formats are protected.</summary>
		public bool RowFormatting { get; set; }

		/// <summary>Columns can't be inserted.</summary>
		public bool InsertColumns { get; set; }

		/// <summary>Rows can't be inserted.</summary>
		public bool InsertRows { get; set; }

		/// <summary>Hyperlinks can't be inserted.</summary>
		public bool InsertHyperlinks { get; set; }

		/// <summary>Columns can't be deleted.</summary>
		public bool DeleteColumns { get; set; }

		/// <summary>Rows can't be deleted.</summary>
		public bool DeleteRows { get; set; }

		/// <summary>Locked cells can be selected.</summary>
		public bool SelectLockedCells { get; set; }

		/// <summary>Ranges can't be sorted.</summary>
		public bool SortCellRange { get; set; }

		/// <summary>Autofilters can't be used.</summary>
		public bool EditAutoFilters { get; set; }

		/// <summary>Pivot tables can't be changed.</summary>
		public bool EditPivotTables { get; set; }

		/// <summary>Unlocked cells can be selected.</summary>
		public bool SelectUnlockedCells { get; set; }
	}
}
