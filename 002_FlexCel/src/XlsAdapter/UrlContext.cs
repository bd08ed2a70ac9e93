using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Sub-record with three 16-bit fields at offsets 0, 2 and 4.
	/// </summary>
	internal class UrlContext : FieldReference
	{
		internal UrlContext(int maxStack, byte[] expressionArray, EnumClass table)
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
	}
}
