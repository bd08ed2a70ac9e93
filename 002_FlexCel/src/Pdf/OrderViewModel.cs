/*
 * One range entry: the codes Frozen through FourthEventId map to ColumnsDefault onward, as
 * CustomResolver computes it.
 */
namespace FlexCel.Pdf
{
	internal struct OrderViewModel
	{
		public ushort Frozen;
		public ushort FourthEventId;
		public ushort ColumnsDefault;

		public OrderViewModel(ushort NumberOfFonts, ushort FirstIdForThisRange, ushort FirstTtfLocalFont)
		{
			Frozen = NumberOfFonts;
			FourthEventId = FirstIdForThisRange;
			ColumnsDefault = FirstTtfLocalFont;
		}
	}
}
