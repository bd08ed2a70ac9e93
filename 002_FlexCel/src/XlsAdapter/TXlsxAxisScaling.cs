using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Drawing.Drawing2D;
using FlexCel.Report;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Axis scaling: log base, orientation and optional bounds. Min and Max are nullable, and null
	/// means no bound is set.
	/// </summary>
	internal class TXlsxAxisScaling
	{
		/// <summary>
		/// Copy of the scaling. All fields are values, and ExtraData goes through GetRootScope so
		/// its contents are not shared.
		/// </summary>
		internal TXlsxAxisScaling GetNodeTitle()
		{
			return new TXlsxAxisScaling() {
				LogBase = LogBase,
				Orientation = Orientation,
				Min = Min,
				Max = Max,
				ExtraData = TKeptXmlElementList.GetRootScope(ExtraData)
			};
		}

		internal void RebuildBundles(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		internal double LogBase;
		internal TXlsxAxisOrientation Orientation;
		internal double? Max;
		internal double? Min;
		public TKeptXmlElementList ExtraData;

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref double? h8677b84722064723b51d312d2f20c03d => ref Max;
		internal ref double? y8124c36ec772452d8a50366aabc8783e => ref Min;
		#endregion

		#region Members under the names the chart part reader uses
		// Each stands for the field named in its body (the scaling reader, TXlsxChartReader.DwordDiv, names them by their xlsx elements).
		internal ref double logBase => ref LogBase;
		internal ref TXlsxAxisOrientation orientation => ref Orientation;
		internal ref double? max => ref Max;
		internal ref double? min => ref Min;
		#endregion
	}
}
