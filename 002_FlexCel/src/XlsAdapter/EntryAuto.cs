using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A 3-D area chart group (area3DChart): the grouping, varyColors and series of the area groups (TXlsxAreaChartBase) with
	/// the depth of the gap between series (gapDepth), as the chart reader (TXlsxChartReader.WhenAnyDynamic) fills it
	/// and the writer (TXlsxChartWriter.SplitHelper) writes it. FlexCel.Core's and FlexCel.Render's EntryAuto are other classes.
	/// </summary>
	internal class EntryAuto : TXlsxAreaChartBase
	{
		/// <summary>Depth of the gap between series, as a fraction of a data point's width; 1.5 (150%), the format's default, when absent.</summary>
		internal double GapDepth = 1.5;

		/// <summary>
		/// A copy with its own series and the same gap depth.
		/// </summary>
		internal EntryAuto CopyArea3D()
		{
			EntryAuto result = new EntryAuto();
			UnscalePoint(result);
			result.GapDepth = GapDepth;
			return result;
		}

		public override TChartGroupBase UseNancy()
		{
			return CopyArea3D();
		}

		#region Members used under their hash names
		// Stands for the field named in its body (the chart writer's name).
		internal ref double u87fe8382199441adbaf3e6d0b1e81a9b => ref GapDepth;
		#endregion
	}
}
