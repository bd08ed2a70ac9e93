namespace FlexCel.Render
{
	/// <summary>
	/// The chart element a pen or brush is drawn for. The chart renderer (TChartRenderer and the
	/// classes that call its TestBit, TestUndefined and UnwrapPackage) passes it to pick the
	/// element's default line and fill from the chart style, the luminance adjustment of the
	/// style colour, and the line caps (series-type lines get round caps).
	/// </summary>
	internal enum TChartStyleElement
	{
		/// <summary>A data series or point: its fill and line (markers, bars, areas, series line width).</summary>
		LinkTo,

		/// <summary>The outline of a series drawn as an outline (bar, area, pie border).</summary>
		MetaPath,

		/// <summary>The line of a series drawn as a line (line, scatter and radar charts).</summary>
		Handler,

		/// <summary>Another series line kind: round caps like the series line.</summary>
		Wrapped,

		/// <summary>The border of a series marker.</summary>
		AuthBasic401,

		/// <summary>The chart area: the background and border of the whole chart.</summary>
		PERCENT,

		/// <summary>The plot area: its fill and frame.</summary>
		IntOff,

		/// <summary>The main line of an axis, and the background of a data label over the plot area.</summary>
		ValueField,

		/// <summary>The major gridlines of an axis.</summary>
		FdStatic,

		/// <summary>The minor gridlines of an axis.</summary>
		CenterThumb,

		/// <summary>The legend: its fill and frame.</summary>
		SendStream,

		/// <summary>The frame and fill of a data label.</summary>
		BlobMD5,

		/// <summary>The leader line from a data label to its point.</summary>
		Handler1Mock,

		/// <summary>Drop lines, from the points down to the category axis.</summary>
		NameSymbolPat,

		/// <summary>Series lines, joining the stacked bars of a series.</summary>
		CalgMD5,

		/// <summary>High-low lines of a line or stock chart.</summary>
		LeftMargin,

		/// <summary>The up bars of a line or stock chart.</summary>
		AESCryptoServiceProvider,

		/// <summary>The down bars of a line or stock chart.</summary>
		AESCryptoServiceProvider2,

		/// <summary>A trendline.</summary>
		ImportSym,

		/// <summary>Error bars.</summary>
		LogicalChild
	}
}
