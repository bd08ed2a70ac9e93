namespace FlexCel.Report
{
	/// <summary>
	/// Where the data sets of a report are registered by name (the report itself), as the data of a band looks up the
	/// data sets that the relationships name.
	/// </summary>
	internal interface IReportDataSets
	{
		/// <summary>
		/// The data set registered with this name, or null if there is none.
		/// </summary>
		TReportDataSet SetReplayData(string dataSetName);
	}
}
