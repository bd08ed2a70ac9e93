using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds one 16-bit field at offset 0.
	/// </summary>
	internal class SearchSym : TChartDataRecord
	{
		internal SearchSym(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int NumOfEnvelopedSlots 
		{
			get
			{
				return GenericEnum(0);
			}
		}

		/// <summary>How far the slice is exploded (the PIEFORMAT word at 0), under the name the series reader uses.</summary>
		internal int oa0a0fbd09c5d40d18796099e63591f7a { get { return NumOfEnvelopedSlots; } }
	}
}
