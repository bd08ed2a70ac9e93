using System;
using System.IO;

namespace FlexCel.Core
{
	/// <summary>
	/// A chart inside a sheet or a chart sheet. Use <see cref="ExcelFile"/> methods (GetChart, AddChart) to get an instance.
	/// This class is abstract: the file adapter that holds the chart implements each member.
	/// </summary>
	public abstract class ExcelChart : IEmbeddedObjects
	{
		#region Properties
		/// <summary>
		/// False for classic (xls) charts, true for xlsx charts.
		/// </summary>
		public abstract bool IsXlsxChart { get; }

		/// <summary>
		/// Gets or sets the style of the chart.
		/// </summary>
		public abstract ChartStyle Style { get; set; }

		/// <summary>
		/// Number of groups of series (subcharts) in the chart. A chart with a bar and a line part has two subcharts.
		/// </summary>
		public abstract int SubchartCount { get; }

		/// <summary>
		/// Number of series in a subchart.
		/// </summary>
		/// <param name="subchartPos">Subchart to query (1 based).</param>
		public abstract int SeriesInSubchart(int subchartPos);

		/// <summary>
		/// Adds a new group of series (a subchart) to the chart.
		/// </summary>
		/// <param name="chartType">Type of the new subchart.</param>
		/// <param name="axisIndex">0 for the primary axis, 1 for the secondary.</param>
		public abstract void AddSubchart(TChartType chartType, int axisIndex);

		/// <summary>
		/// Gets or sets the frame (line and fill) of the whole chart.
		/// </summary>
		public abstract TChartFrameOptions Background { get; set; }

		/// <summary>
		/// Default font for the chart.
		/// </summary>
		public abstract TFlxChartFont DefaultFont { get; set; }

		/// <summary>
		/// Default font for the data labels.
		/// </summary>
		public abstract TFlxChartFont DefaultLabelFont { get; }

		/// <summary>
		/// Default font for the axis labels.
		/// </summary>
		public abstract TFlxChartFont DefaultAxisFont { get; }

		/// <summary>
		/// Default font for the axis titles.
		/// </summary>
		public abstract TFlxChartFont DefaultAxisTitleFont { get; }

		/// <summary>
		/// Default font for the chart title.
		/// </summary>
		public abstract TFlxChartFont DefaultTitleFont { get; }

		/// <summary>
		/// How empty cells are drawn.
		/// </summary>
		public abstract TPlotEmptyCells PlotEmptyCells { get; set; }

		/// <summary>
		/// If true, the data in hidden rows and columns is drawn too.
		/// </summary>
		public abstract bool ShowDataInHiddenRowsAndCols { get; set; }

		/// <summary>
		/// Options of each subchart in the chart, one entry for each subchart.
		/// </summary>
		public abstract TChartOptions[] ChartOptions { get; }

		/// <summary>
		/// Changes the options of a subchart.
		/// </summary>
		/// <param name="subchartPos">Subchart to change (1 based).</param>
		/// <param name="options">New options. They must be of the class that matches the subchart type.</param>
		public abstract void SetChartOptions(int subchartPos, TChartOptions options);

		/// <summary>
		/// Gets or sets the plot area of the chart.
		/// </summary>
		public abstract TChartPlotArea PlotArea { get; set; }

		/// <summary>
		/// Options for 3D charts, or null if the chart is not 3D.
		/// </summary>
		public abstract TChart3DOptions Chart3DOptions { get; }

		/// <summary>
		/// Floor of a 3D chart.
		/// </summary>
		public abstract ChartWallOptions Floor { get; }

		/// <summary>
		/// Side wall of a 3D chart.
		/// </summary>
		public abstract ChartWallOptions SideWall { get; }

		/// <summary>
		/// Back wall of a 3D chart.
		/// </summary>
		public abstract ChartWallOptions BackWall { get; }
		#endregion

		#region Series
		/// <summary>
		/// Adds a series to the chart.
		/// </summary>
		/// <param name="value">Series to add.</param>
		/// <returns>Series index.</returns>
		public abstract int AddSeries(ChartSeries value);

		/// <summary>
		/// Deletes a series from the chart.
		/// </summary>
		/// <param name="index">Index of the series to delete (1 based).</param>
		public abstract void DeleteSeries(int index);

		/// <summary>
		/// Returns a series of the chart.
		/// </summary>
		/// <param name="index">Index of the series (1 based).</param>
		/// <param name="getDefinitions">If true, the formulas of the series are returned.</param>
		/// <param name="getValues">If true, the values of the series are returned.</param>
		/// <param name="getOptions">If true, the formatting options of the series are returned.</param>
		public abstract ChartSeries GetSeries(int index, bool getDefinitions, bool getValues, bool getOptions);

		/// <summary>
		/// Returns a series of a subchart.
		/// </summary>
		/// <param name="subchart">Subchart (1 based).</param>
		/// <param name="indexInSubchart">Index of the series inside the subchart (1 based).</param>
		/// <param name="getDefinitions">If true, the formulas of the series are returned.</param>
		/// <param name="getValues">If true, the values of the series are returned.</param>
		/// <param name="getOptions">If true, the formatting options of the series are returned.</param>
		public abstract ChartSeries GetSeriesInSubchart(int subchart, int indexInSubchart, bool getDefinitions, bool getValues, bool getOptions);

		/// <summary>
		/// Changes a series of the chart.
		/// </summary>
		/// <param name="index">Index of the series (1 based).</param>
		/// <param name="value">New value for the series.</param>
		public abstract void SetSeries(int index, ChartSeries value);

		/// <summary>
		/// Changes a series of a subchart.
		/// </summary>
		/// <param name="subchart">Subchart (1 based).</param>
		/// <param name="indexInSubchart">Index of the series inside the subchart (1 based).</param>
		/// <param name="value">New value for the series.</param>
		public abstract void SetSeriesInSubchart(int subchart, int indexInSubchart, ChartSeries value);

		/// <summary>
		/// Number of series in the chart.
		/// </summary>
		public abstract int SeriesCount { get; }

		/// <summary>
		/// Returns a series of a bubble chart.
		/// </summary>
		/// <param name="index">Index of the series (1 based).</param>
		/// <param name="getDefinitions">If true, the formulas of the series are returned.</param>
		/// <param name="getValues">If true, the values of the series are returned.</param>
		public abstract ChartBubbleSeries GetBubbleSeries(int index, bool getDefinitions, bool getValues);

		/// <summary>
		/// Changes a series of a bubble chart.
		/// </summary>
		/// <param name="index">Index of the series (1 based).</param>
		/// <param name="bubbleSeries">New value for the series.</param>
		public abstract void SetBubbleSeries(int index, ChartBubbleSeries bubbleSeries);
		#endregion

		#region Axis, labels, legend
		/// <summary>
		/// Returns the axes of the chart.
		/// </summary>
		public abstract TChartAxis[] GetChartAxis();

		/// <summary>
		/// Changes an axis of the chart.
		/// </summary>
		/// <param name="axis">Axis to set. Its Index says which axis.</param>
		public abstract void SetChartAxis(TChartAxis axis);

		/// <summary>
		/// Returns the data labels of the chart.
		/// </summary>
		public abstract TDataLabel[] GetDataLabels();

		/// <summary>
		/// Replaces the data labels of the chart.
		/// </summary>
		/// <param name="labels">Labels to set.</param>
		public abstract void SetDataLabels(TDataLabel[] labels);

		/// <summary>
		/// Returns the range of cells that the data labels of a series show.
		/// </summary>
		/// <param name="chartIndex">Subchart (1 based).</param>
		/// <param name="seriesIndex">Series inside the subchart (1 based).</param>
		public abstract TDataLabelsRange GetDataLabelsRange(int chartIndex, int seriesIndex);

		/// <summary>
		/// Changes the range of cells that the data labels of a series show.
		/// </summary>
		/// <param name="chartIndex">Subchart (1 based).</param>
		/// <param name="seriesIndex">Series inside the subchart (1 based).</param>
		/// <param name="value">The range to set.</param>
		public abstract void SetDataLabelsRange(int chartIndex, int seriesIndex, TDataLabelsRange value);

		/// <summary>
		/// Returns the title of the chart, or null if there is no title.
		/// </summary>
		public abstract TDataLabel GetTitle();

		/// <summary>
		/// Sets the title of the chart. Null removes it.
		/// </summary>
		/// <param name="value">Title to set.</param>
		public abstract void SetTitle(TDataLabel value);

		/// <summary>
		/// Returns the legend of the chart, or null if there is none.
		/// </summary>
		public abstract TChartLegend GetChartLegend();

		/// <summary>
		/// Sets the legend of the chart.
		/// </summary>
		/// <param name="value">Legend to set.</param>
		public abstract void SetChartLegend(TChartLegend value);

		/// <summary>
		/// Removes the legend of the chart.
		/// </summary>
		public abstract void RemoveChartLegend();

		/// <summary>
		/// Returns the trendline of a series, or null if it has none.
		/// </summary>
		/// <param name="chartIndex">Subchart (1 based).</param>
		/// <param name="seriesIndex">Series inside the subchart (1 based).</param>
		public abstract TChartTrendline GetTrendline(int chartIndex, int seriesIndex);

		/// <summary>
		/// Sets the trendline of a series.
		/// </summary>
		/// <param name="chartIndex">Subchart (1 based).</param>
		/// <param name="seriesIndex">Series inside the subchart (1 based).</param>
		/// <param name="trendline">Trendline to set.</param>
		public abstract void SetTrendline(int chartIndex, int seriesIndex, TChartTrendline trendline);
		#endregion

		#region Objects and images
		/// <summary>
		/// Number of objects (shapes) inside the chart.
		/// </summary>
		public abstract int ObjectCount { get; }

		/// <summary>
		/// Returns the properties of an object inside the chart.
		/// </summary>
		/// <param name="objectIndex">Index of the object (1 based).</param>
		/// <param name="GetShapeOptions">If true, the shape options are returned too.</param>
		public abstract TShapeProperties GetObjectProperties(int objectIndex, bool GetShapeOptions);

		/// <summary>
		/// Changes the text of an object inside the chart.
		/// </summary>
		public abstract void SetObjectText(int objectIndex, string objectPath, string text);

		/// <summary>
		/// Changes the text of an object inside the chart.
		/// </summary>
		public abstract void SetObjectText(int objectIndex, string objectPath, TRichString text);

		/// <summary>
		/// Changes the text of an object inside the chart.
		/// </summary>
		public abstract void SetObjectText(int objectIndex, string objectPath, TDrawingRichString text);

		/// <summary>
		/// Deletes an object from the chart.
		/// </summary>
		/// <param name="objectIndex">Index of the object (1 based).</param>
		public abstract void DeleteObject(int objectIndex);

		/// <summary>
		/// Deletes an object, or an object inside a group, from the chart.
		/// </summary>
		/// <param name="objectIndex">Index of the object (1 based).</param>
		/// <param name="objectPath">Path to the object inside a group.</param>
		public abstract void DeleteObject(int objectIndex, string objectPath);

		/// <summary>
		/// Number of images inside the chart.
		/// </summary>
		public abstract int ImageCount { get; }

		/// <summary>
		/// Writes an image of the chart to a stream.
		/// </summary>
		public abstract void GetImage(int imageIndex, string objectPath, ref TXlsImgType imageType, Stream outStream, bool usesObjectIndex);

		/// <summary>
		/// Writes the alternate (svg) image of the chart to a stream.
		/// </summary>
		public abstract void GetImageAlternate(int imageIndex, string objectPath, out TXlsImgType imageType, Stream outStream, bool usesObjectIndex);

		/// <summary>
		/// Returns true if the image has an alternate (svg) image.
		/// </summary>
		public abstract bool HasImageAlternate(int imageIndex, string objectPath, bool usesObjectIndex);

		/// <summary>
		/// Returns the placement and name of an image.
		/// </summary>
		public abstract TImageProperties GetImageProperties(int imageIndex, bool usesObjectIndex, string objectPath);

		/// <summary>
		/// Adds an image to the chart.
		/// </summary>
		public abstract void AddImage(byte[] data, TXlsImgType imageType, TImageProperties imageProperties);

		/// <summary>
		/// Adds an image with an svg alternate to the chart.
		/// </summary>
		public abstract void AddImageAlternate(byte[] PNGData, TImageProperties imageProperties, TSVGBlip aSVGBlip);

		/// <summary>
		/// Deletes an image from the chart.
		/// </summary>
		public abstract void DeleteImage(int imageIndex, bool usesObjectIndex, string objectPath);

		/// <summary>
		/// Clears the data of an image, keeping the shape.
		/// </summary>
		public abstract void ClearImage(int imageIndex, bool usesObjectIndex, string objectPath);

		/// <summary>
		/// Adds an autoshape to the chart.
		/// </summary>
		/// <returns>Index of the new object.</returns>
		public abstract int AddAutoShape(TShapeProperties shapeOptions);

		/// <summary>
		/// Links an object to a cell.
		/// </summary>
		public abstract void SetShapeLinkedCell(int objectIndex, string objectPath, string linkedCell);

		/// <summary>
		/// Returns the cell linked to an object.
		/// </summary>
		public abstract string GetShapeLinkedCell(int objectIndex, string objectPath);

		/// <summary>
		/// Returns the object path of an image.
		/// </summary>
		public abstract string ImageIndexToObjectPath(int imageIndex);
		#endregion
	}
}
