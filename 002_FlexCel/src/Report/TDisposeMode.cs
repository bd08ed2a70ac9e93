namespace FlexCel.Report;

/// <summary>
/// Indicates what to do with the data tables after the report has been generated.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
public enum TDisposeMode
{
	/// <summary>
	/// Data Tables will not be disposed. Useful for doing complex mail loops that require the tables to be opened for a long time.
	/// </summary>
	DoNotDispose = 0,

	/// <summary>
	/// Data Tables will be disposed after the report has been generated.
	/// </summary>
	DisposeAfterRun = 1,
}
