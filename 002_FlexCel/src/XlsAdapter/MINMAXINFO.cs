namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The sheet a chart is written for, as the chart writer (TXlsxChartWriter) takes it: the sheet, through whose cells it
	/// reaches the workbook (to compute the caches of the chart's references, the formula text and the 1904 date system),
	/// and its index, the sheet that references without one refer to. FlexCel.Render's, FlexCel.Report's and
	/// FlexCel.Pdf's MINMAXINFO are other classes.
	/// </summary>
	internal class MINMAXINFO
	{
		/// <summary>The sheet the chart is in.</summary>
		internal TSheet Sheet;

		/// <summary>Index of that sheet.</summary>
		internal int SheetIndex;

		#region Members used under their hash names
		// Each stands for the field named in its body (the chart writer's names).
		internal ref TSheet y571d259da0f44203b38f085ab6a43cc4 => ref Sheet;
		internal ref int ne46131f7efe14852b44f0b8225fa7396 => ref SheetIndex;
		#endregion
	}
}
