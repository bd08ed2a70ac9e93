namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// How a coordinate of a chart's manual layout is measured (xMode, yMode, wMode, hMode). Factor, the default of the
	/// file format, is not written; the other names are those the chart reader, writer and XlsxChart use.
	/// </summary>
	internal enum TXlsxLayoutMode
	{
		/// <summary>The value is relative to the default position or size ("factor", the default).</summary>
		Factor = 0,

		/// <summary>The value is the position of the edge, from the top-left of the chart ("edge").</summary>
		Edge = 1,

		/// <summary>Not set; the same as Factor, which the writer leaves out.</summary>
		Empty = Factor,

		/// <summary>Factor, under the name the chart reader uses.</summary>
		r36c5821e9a5e409e8033d6ecdb13e424 = Factor,

		/// <summary>Edge, under the name the chart reader uses.</summary>
		cf57ee989134b49be923c28bdcedc41dc = Edge,

		/// <summary>Factor, under the name XlsxChart uses.</summary>
		XlsErrEnfOfFile = Factor,

		/// <summary>Edge, under the name XlsxChart uses.</summary>
		XlsErrLackRecords = Edge
	}
}
