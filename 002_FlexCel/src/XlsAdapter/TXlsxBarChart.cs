using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A bar chart group (barChart): the bar direction, grouping, varyColors, series and axis ids of SourceObject,
	/// with the gap between categories (gapWidth), the overlap of the bars (overlap) and the series lines
	/// (serLines), as the chart reader fills it, the writer writes it and XlsxChart reads and sets it.
	/// </summary>
	internal class TXlsxBarChart : SourceObject
	{
		/// <summary>Gap between categories in percent of a bar's width; 150 when the file leaves it out, the format's default.</summary>
		internal int GapWidth = 150;
		/// <summary>Overlap of the bars of a category in percent (-100 to 100); 0 when absent.</summary>
		internal int Overlap;
		/// <summary>The series lines; the reader adds to this list, so it is never null.</summary>
		internal List<TObjectProperties> SerLines = new List<TObjectProperties>();

		/// <summary>
		/// A copy with its own series and series lines.
		/// </summary>
		internal TXlsxBarChart CopyBar()
		{
			TXlsxBarChart result = new TXlsxBarChart();
			RunTests(result);
			result.GapWidth = GapWidth;
			result.Overlap = Overlap;
			result.SerLines = new List<TObjectProperties>(SerLines.Count);
			foreach (TObjectProperties line in SerLines)
			{
				result.SerLines.Add(line == null ? null : (TObjectProperties)line.Clone());
			}
			return result;
		}

		public override TChartGroupBase UseNancy()
		{
			return CopyBar();
		}

		#region Members used under other names
		// Each stands for the field named in its body: the chart reader, writer and XlsxChart each name them their own way.
		// The chart part reader and writer take the gap and the overlap as fractions (1.5 for 150%), as they take the gaps of
		// the other chart groups; XlsxChart takes them in percent.
		internal double d0d0cd6e146a04b1daa11d036e6fbf4b6 { get { return GapWidth / 100.0; } set { GapWidth = (int)System.Math.Round(value * 100); } }
		internal ref int timestampToString => ref GapWidth;
		internal double t559e99ab62744e5a8b3b1bd510b5fa57 { get { return Overlap / 100.0; } set { Overlap = (int)System.Math.Round(value * 100); } }
		internal ref int first => ref Overlap;
		internal ref List<TObjectProperties> dc374201d036a45599a89128ce22d5229 => ref SerLines;
		internal ref TXlsxBarDirection failed => ref Direction;
		internal ref TStackedMode changeOrigin => ref StackedMode;
		internal ref bool sendSig => ref VaryColors;
		internal ref long[] flush => ref AxisIds;
		#endregion
	}
}
