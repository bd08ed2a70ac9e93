using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Frame record. The color fields are masked to their low 24 bits, which drops the top byte.
	/// </summary>
	internal class TraceHelper : TChartDataRecord
	{
		internal TraceHelper(int maxStack, byte[] expressionArray, TContinueRecord table)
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
			return new ChartLineOptions(new TShapeLine(true, new TLineStyle(new TSolidFill((TDrawingColor)TChartRecord.PushEach(TextColor)), 12700, null, null, null, TLineDashing.Solid, null, null, null, null)));
		}

		#region Names the series reader uses
		// The MARKERFORMAT record: border colour (0), interior colour (4), marker type (8), flags
		// (10: automatic 0x1, no interior 0x10, no border 0x20), size (16), as TChartSeriesRecord reads them.

		/// <summary>The flags word at 10.</summary>
		internal int ofa5b602a67c949daa55ab1a15a19b89d { get { return ShadowPattern; } }

		/// <summary>The interior colour, 0x00BBGGRR.</summary>
		internal int xf97fd86e5e6842e2ba7546483e692a6c { get { return FrameColor; } }

		/// <summary>The marker type (TChartMarkerType).</summary>
		internal int c79e904fda22c4cd4af5b80dac73e8e78 { get { return FrameStyle; } }

		/// <summary>The marker size.</summary>
		internal int r1f37d2fe69074353ade52b9540353ddb { get { return Advance; } }
		#endregion
	}
}
