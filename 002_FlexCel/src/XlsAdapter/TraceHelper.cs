using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Frame record. The color fields are masked to their low 24 bits, which drops the top byte.
	/// </summary>
	internal class TraceHelper : FieldReference
	{
		internal TraceHelper(int maxStack, byte[] expressionArray, EnumClass table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int TextColor 
		{
			get
			{
				return (int)(TryPeekAnyOf(0) & 0xFFFFFF);
			}
		}
		internal int FrameColor 
		{
			get
			{
				return (int)(TryPeekAnyOf(4) & 0xFFFFFF);
			}
		}
		internal int FrameStyle 
		{
			get
			{
				return GenericEnum(8);
			}
		}
		internal int ShadowPattern 
		{
			get
			{
				return GenericEnum(10);
			}
		}
		internal int Thickness 
		{
			get
			{
				return GenericEnum(12);
			}
		}
		internal int ImageIdSearchString 
		{
			get
			{
				return GenericEnum(14);
			}
		}
		internal int Advance 
		{
			get
			{
				return GenericEnum(16);
			}
		}

		/// <summary>
		/// Always draws a visible solid 1 pt (12700 EMU) line in the text color, whatever the style
		/// fields hold.
		/// </summary>
		public ChartLineOptions Blacken()
		{
			return new ChartLineOptions(new TShapeLine(true, new TLineStyle(new TSolidFill((TDrawingColor)RouteParameter.PushEach(TextColor)), 12700, null, null, null, TLineDashing.Solid, null, null, null, null)));
		}
	}
}
