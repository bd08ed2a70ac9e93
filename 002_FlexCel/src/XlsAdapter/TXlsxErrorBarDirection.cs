namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The direction of the error bars of an xlsx chart series (errDir), under the names the chart reader, writer
	/// and series use. A missing or unknown direction reads as x.
	/// </summary>
	internal enum TXlsxErrorBarDirection
	{
		/// <summary>Error bars along the x axis ("x").</summary>
		b8f5f2b0426a945a78c8f7758661ce064 = 0,

		/// <summary>Error bars along the y axis ("y").</summary>
		u0b7170a066774951a317db6837ae8c2b = 1,
	}
}
