using System.Collections.Generic;

namespace FlexCel.Render
{
	/// <summary>
	/// The entries of a chart legend, in the order they are drawn.
	/// </summary>
	internal class ExcelRenderLegend: List<ExcelRenderLegendEntry>
	{
	}
}
