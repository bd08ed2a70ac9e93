using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Drawing.Drawing2D;
using FlexCel.Report;
using FlexCel.Pdf;
using FlexCel.Charts;
using FlexCel.Pptx;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Axis scaling: log base, orientation and optional bounds. Min and Max are nullable, and null
	/// means no bound is set.
	/// </summary>
	internal class AttributeBlock
	{
		/// <summary>
		/// Copy of the scaling. All fields are values, and ExtraData goes through GetRootScope so
		/// its contents are not shared.
		/// </summary>
		internal AttributeBlock GetNodeTitle()
		{
			return new AttributeBlock() {
				LogBase = LogBase,
				Orientation = Orientation,
				Min = Min,
				Max = Max,
				ExtraData = BitVector16.GetRootScope(ExtraData)
			};
		}

		internal void RebuildBundles(SybevoEncoder encoder)
		{
			BitVector16.ForProperty(ref ExtraData, encoder);
		}

		internal double LogBase;
		internal LaunchpadBase Orientation;
		internal double? Max;
		internal double? Min;
		public BitVector16 ExtraData;
	}
}
