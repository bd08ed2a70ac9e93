namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The running numbers of the parts an xlsx file holds one of per object (control properties,
	/// tables, query tables, slicers, timelines, pivot tables, single xml cells). The writer
	/// (TXlsxWriter) starts them at zero for the workbook and hands them by ref from sheet to
	/// sheet, so that part names go on counting across sheets instead of starting over.
	/// </summary>
	internal struct TXlsxPartCounters
	{
		#region Variables
		/// <summary>Control properties parts (ctrlProp) written so far.</summary>
		internal int h4c2b36b8fbfd4213a8438be8f720f635;
		/// <summary>Last table id given.</summary>
		internal int mfca2ad6c641946689551c40931a60414;
		/// <summary>Query tables written so far (tables and query tables share it).</summary>
		internal int me4aba6d4fe1c4565beef2b78ca9ffd52;
		/// <summary>Slicers written so far.</summary>
		internal int if5bc49418340401e94a2a54193bc9035;
		/// <summary>Timelines written so far.</summary>
		internal int ac3a66210b3904407a312991e7f9bdc65;
		/// <summary>Pivot tables written so far.</summary>
		internal int vb591de4030c24b82aba5230332a5c188;
		/// <summary>Single xml cell parts written so far.</summary>
		internal int h5b3abd18176142939658582fefccc879;
		#endregion

		#region Names the worksheet writer reads them by
		/// <summary>The control number the worksheet's controls start at (<see cref="h4c2b36b8fbfd4213a8438be8f720f635"/>).</summary>
		internal int MaxResultsToVisit => h4c2b36b8fbfd4213a8438be8f720f635;
		/// <summary>The table id the worksheet's table parts start at (<see cref="mfca2ad6c641946689551c40931a60414"/>).</summary>
		internal int ArraySerializationWorkers => mfca2ad6c641946689551c40931a60414;
		#endregion
	}
}
