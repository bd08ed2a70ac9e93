namespace FlexCel.Report
{
	/// <summary>
	/// Declares a five-value enumeration numbered 0 to 4, ModFlags first.
	/// </summary>
	internal enum SparkleSpinner
	{
		ModFlags = 0,
		BoundRoutes = 1,
		AllTypes = 2,
		EndColumnKey = 3,
        TheData = 4,
	}
}
