namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The area a chart's manual layout refers to (layoutTarget): the plot area alone or with its tick labels. The values
	/// are those of <see cref="FlexCel.Core.TChartLayoutTarget"/>, into which XlsxChart casts them. Outer, the default of
	/// the file format, is not written; the other names are those the chart reader, writer and XlsxChart use.
	/// </summary>
	internal enum TXlsxLayoutTarget
	{
		/// <summary>The plot area without tick labels ("inner").</summary>
		Inner = 0,

		/// <summary>The plot area with its tick labels ("outer", the default).</summary>
		Outer = 1,

		/// <summary>Not set; the same as Outer, which the writer leaves out.</summary>
		Empty = Outer,

		/// <summary>Inner, under the name the chart reader uses.</summary>
		me503ffc08efd4c94869786dbd51dc2e3 = Inner,

		/// <summary>Outer, under the name the chart reader uses.</summary>
		wbcfa424af7d549a396f6541fc1f5a0ea = Outer,

		/// <summary>Inner, under the name XlsxChart uses.</summary>
		enumeratorConfig = Inner,

		/// <summary>Outer, under the name XlsxChart uses.</summary>
		forItem = Outer
	}
}
