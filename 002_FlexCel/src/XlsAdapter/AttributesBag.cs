using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record holding only a 16-bit field at offset 0.
	/// </summary>
	internal class AttributesBag : TChartDataRecord
	{
		internal AttributesBag(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int IdSheet 
		{
			get
			{
				return GenericEnum(0);
			}
		}

		#region Names the chart reader (TChartRecords) uses
		// The AXISLINE record: which line the next LINEFORMAT formats, at 0.

		/// <summary>0 the axis, 1 the major gridlines, 2 the minor gridlines, 3 the walls or floor.</summary>
		internal int AxisLineType { get { return IdSheet; } }
		#endregion
	}
}
