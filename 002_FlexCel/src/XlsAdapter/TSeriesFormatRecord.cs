using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record with a single 16-bit field at offset 0.
	/// </summary>
	internal class TSeriesFormatRecord : TChartDataRecord
	{
		internal TSeriesFormatRecord(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int ValidationSymbol 
		{
			get
			{
				return GenericEnum(0);
			}
		}

		/// <summary>
		/// The SERFMT flags word at 0 (smoothed line 0x1, 3D bubbles 0x2, shadow 0x4), under the name
		/// the series reader uses.
		/// </summary>
		internal int a07c7d3c7370b474c8e4cc8e44c5c8e42 { get { return ValidationSymbol; } }
	}
}
