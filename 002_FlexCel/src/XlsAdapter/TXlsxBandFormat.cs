using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The format of one band of a surface chart (bandFmt): its index and shape properties, as the chart reader
	/// (TXlsxChartReader.BubbleAndAxes.cs) fills it, the writer (TXlsxChartWriter.ParseJoin) writes it and the surface groups
	/// (LocationRegion) copy it.
	/// </summary>
	internal class TXlsxBandFormat
	{
		internal long UID;
		internal TObjectProperties writer;

		internal ref long s3821af967a2f4b9baba2d70edd56c1b5 => ref UID;
		internal ref TObjectProperties mcc906951b99f458889f3a20e7674f03c => ref writer;

		/// <summary>
		/// A copy with its own shape properties.
		/// </summary>
		internal TXlsxBandFormat SetData()
		{
			TXlsxBandFormat result = new TXlsxBandFormat();
			result.UID = UID;
			if (writer != null) result.writer = (TObjectProperties)writer.Clone();
			return result;
		}
	}
}
