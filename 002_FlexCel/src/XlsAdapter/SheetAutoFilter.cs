namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What a sheet keeps of its autofilter besides the filtered range (which the workbook keeps as
	/// a name): whether the sheet is in filter mode, and the autofilter's records and kept
	/// extension elements.
	/// </summary>
	internal class SheetAutoFilter
	{
		/// <summary>True when the sheet is in filter mode (some rows are hidden by the filter).</summary>
		internal bool LastTop;

		/// <summary>The records and the kept extension elements of the autofilter.</summary>
		internal readonly InputTypeModel StaticEvents;

		internal SheetAutoFilter()
		{
			StaticEvents = new InputTypeModel();
		}
	}
}
