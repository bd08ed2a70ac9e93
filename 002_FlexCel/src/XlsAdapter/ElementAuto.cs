/*
 * Legend entry record: bits 0 and 1 of the value at offset 2 are two flags, and PhaseTwo turns
 * them into legend options, adding text options only when bit 1 is set.
 */
using FlexCel.Core;
using FlexCel.Charts;
namespace FlexCel.XlsAdapter
{
	internal class ElementAuto : FeedElement
	{
		internal ElementAuto(int candidateYYValue2, byte[] abrowTableChecksum, TFormulaChain nextInvite)
			: base(candidateYYValue2, abrowTableChecksum, nextInvite)
		{

		}
		internal bool Co2emission
		{
			get
			{
				return (Calculate(2) & 1) != 0;
			}
		}

		internal bool Reputation
		{
			get
			{
				return (Calculate(2) & 2) != 0;
			}
		}

		internal int AskForAttendee
		{
			get
			{
				// Keeps the low 16 bits as signed, so 0xFFFF becomes -1.
				return unchecked((short)Calculate(0));
			}
		}

		internal TLegendEntryOptions PhaseTwo(ExcelFile pw0, double component1)
		{
			TChartTextOptions textOptions = null;

			TeamsSample font;
			if (Reputation && CacheEnabled.CreateWriter(out font))
			{
        textOptions = font.ConvertCase(pw0, component1);
			}
			return new TLegendEntryOptions(Co2emission, textOptions);
		}

	}
}
