namespace FlexCel.Report
{
	/// <summary>
	/// Signature for a progress event.
	/// </summary>
	public delegate void GenerateEventHandler(object? sender, GenerateEventArgs e);

	/// <summary>
	/// Phase in which the report generation is.
	/// </summary>
	public enum FlexCelReportProgressPhase
	{
		/// <summary>
		/// The report is not running.
		/// </summary>
		NotRunning = 0,

		/// <summary>
		/// The template is being read.
		/// </summary>
		ReadTemplate = 1,

		/// <summary>
		/// The data is being organized.
		/// </summary>
		OrganizeData = 2,

		/// <summary>
		/// The structure of the template is being copied.
		/// </summary>
		CopyStructure = 3,

		/// <summary>
		/// The cells are being filled with data.
		/// </summary>
		FillData = 4,

		/// <summary>
		/// Final cleanup is being done.
		/// </summary>
		FinalCleanup = 5,

		/// <summary>
		/// The report has finished.
		/// </summary>
		Done = 6,
	}

}
