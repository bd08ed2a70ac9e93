/*
 * Stores, once at construction, what a chart pass works with: a renderer, workbook, canvas, chart,
 * target rectangle, command, zoom factor and per-chart options. They are kept in protected or
 * internal fields for derived classes and callers.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class FnReader
	{
		protected ExcelFile Joins;
		protected SC_ACTION_TYPE CreateHandler;
		internal ExcelChart Normals;
		protected TUIRectangle HmacLength;
		
		protected NestedEnum EofHandler;
		internal TChartOptions[] StagedEvents;
		
		protected FindByCommand EnqueuedKeys;
		protected double FactoryLock;

		internal FnReader(NestedEnum renderer, ExcelFile workbook, SC_ACTION_TYPE canvas, ExcelChart chart, TUIRectangle coords, FindByCommand command, double zoom, TChartOptions[] chartOptions)
		{
			EofHandler = renderer;
			CreateHandler = canvas;
			Normals = chart;
			HmacLength = coords;
			Joins = workbook;
			EnqueuedKeys = command;
			FactoryLock = zoom;
			StagedEvents = chartOptions;
		}

	}
}
