using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Sub-record with three 16-bit fields at offsets 0, 2 and 4.
	/// </summary>
	internal class UrlContext : TChartDataRecord
	{
		internal UrlContext(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int BubbleScale 
		{
			get
			{
				int scale = GenericEnum(0);
				// 0xFFFF is returned as -1, so callers never see the raw 65535.
				if (scale == 0xFFFF)
					return -1;
				return scale;
			}
		}
		internal int AccessibilityCheck 
		{
			get
			{
				return GenericEnum(2);
			}
			set
			{
 				// Writes back into the record bytes, so later reads of offset 2 return the new
 				// value.
 				IsTable(2, value);
			}
		}
		internal int CachedFormula 
		{
			get
			{
				return GenericEnum(4);
			}
		}

		#region Names the series readers use
		// The DATAFORMAT record: point (0, -1 for the whole series), series index (2), series
		// number (4).

		/// <summary>The point the format is for, -1 for the whole series.</summary>
		internal int ud9d5744b021f4bd9ae2f5425981eb99f { get { return BubbleScale; } }

		/// <summary>The index of the series.</summary>
		internal int k31b98f1323ed433ca61e8a89bbc82cd8 { get { return AccessibilityCheck; } }

		/// <summary>The number of the series (its place in the legend).</summary>
		internal int v53a16123f26345d39eb5d6b9d5eb9cd9 { get { return CachedFormula; } }

		/// <summary>The index of the series, which TChartRecords lowers when a series before it is removed.</summary>
		internal int SectionIndex { get { return AccessibilityCheck; } set { AccessibilityCheck = value; } }
		#endregion
	}
}
