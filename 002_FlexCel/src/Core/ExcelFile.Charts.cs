namespace FlexCel.Core
{
	// Members of ExcelFile that use the chart model (ExcelChart and the chart types under it). They build once those types do.
	public abstract partial class ExcelFile
	{
		public abstract ExcelChart AddChartSheet(int insertBefore, TChartType chartType, ChartStyle aChartStyle, bool roundedCorners, bool print, bool isLocked);
		public abstract ExcelChart GetChart(int objectIndex, string objectPath);
		public abstract ExcelChart AddChart(TShapeProperties objProps, TChartType chartType, ChartStyle aChartStyle, bool roundedCorners);
	}
}
