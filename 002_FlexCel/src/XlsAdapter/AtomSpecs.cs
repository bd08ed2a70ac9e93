namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The counters of the parts the xlsx writer (KubernetesSpec) numbers across all sheets of a workbook: each holds the
	/// number of the last part of its kind written so far (0 before the first), and the writer adds one before it
	/// names the next part, so the first one is part 1. The sheet writer reads them at the start of a sheet to know the
	/// numbers the sheet's own parts will get.
	/// </summary>
	internal struct AtomSpecs
	{
		/// <summary>Control properties parts (ctrlPropN).</summary>
		internal int h4c2b36b8fbfd4213a8438be8f720f635;

		/// <summary>Table parts.</summary>
		internal int mfca2ad6c641946689551c40931a60414;

		/// <summary>Query table parts.</summary>
		internal int me4aba6d4fe1c4565beef2b78ca9ffd52;

		/// <summary>Slicer parts.</summary>
		internal int if5bc49418340401e94a2a54193bc9035;

		/// <summary>Timeline parts.</summary>
		internal int ac3a66210b3904407a312991e7f9bdc65;

		/// <summary>Pivot table parts.</summary>
		internal int vb591de4030c24b82aba5230332a5c188;

		/// <summary>Single cell XML map parts.</summary>
		internal int h5b3abd18176142939658582fefccc879;

		/// <summary>
		/// The control properties counter (<see cref="h4c2b36b8fbfd4213a8438be8f720f635"/>), from which the sheet body
		/// numbers the ctrlProp parts its controls will get when they are written after it.
		/// </summary>
		internal int MaxResultsToVisit => h4c2b36b8fbfd4213a8438be8f720f635;

		/// <summary>
		/// The table counter (<see cref="mfca2ad6c641946689551c40931a60414"/>), from which the sheet body numbers the
		/// table parts it lists, before the tables are written after it.
		/// </summary>
		internal int ArraySerializationWorkers => mfca2ad6c641946689551c40931a60414;
	}
}
