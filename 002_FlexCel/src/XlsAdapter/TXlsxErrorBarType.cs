namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Which error bars of an xlsx chart series are drawn (errBarType), under the names the chart reader, writer
	/// and series use. A missing or unknown type reads as both.
	/// </summary>
	internal enum TXlsxErrorBarType
	{
		/// <summary>Plus and minus bars ("both").</summary>
		v1af8144aebb84fd1babcdf84a9488649 = 0,

		/// <summary>Minus bars only ("minus").</summary>
		f6260410e9bc844789b9444c357ef6691 = 1,

		/// <summary>Plus bars only ("plus").</summary>
		qd94c0f2cae824eb1926021437bacbdda = 2,
	}
}
