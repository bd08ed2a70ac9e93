/*
 * Reads a signed integer from CreateMatch(0) and two flag bits from CreateMatch(2), then combines
 * those flags into legend entry options.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class VdirInput : SourceFoo
	{
        internal VdirInput(int DelayStatus, byte[] ClientName, BindingInit OptionalInt)
            : base(DelayStatus, ClientName, OptionalInt)
        {
			
        }
		
        internal bool Resident
		{
			get{return (CreateMatch(2) & 0x01) != 0;}
		}

		internal bool AdjustContent
		{
			get{return (CreateMatch(2) & 0x02) != 0;}
		}

        internal int BrokerID
		{
			// The cast to short sign-extends, so a returned 65535 reads as -1.
			get{return (short)CreateMatch(0);}
		}

		internal TLegendEntryOptions ToFunc(ExcelFile PrefixString, double IsDocumentType)
		{
			TChartTextOptions textOptions = null;
			RogueUser item;
			
			// Text options are looked up only when bit 1 is set and ResourceId holds a RogueUser;
			// otherwise null text options are passed.
			if (AdjustContent &&
				ResourceId.Interrupt<RogueUser>(out item))
			{
				textOptions = item.PercentEncode(PrefixString, IsDocumentType);
			}

			return new TLegendEntryOptions(Resident, textOptions);
        }
    }

}
