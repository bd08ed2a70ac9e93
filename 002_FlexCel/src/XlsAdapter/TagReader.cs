/*
 * Reads a legend entry record: a signed entry index at 0, and a flags word at 2 whose bits 0x1 and
 * 0x2 feed VersionHeader.
 */
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TagReader : TChartDataRecord
	{
		internal TagReader(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal bool Draw3DVarying 
		{
			get
			{
				return (GenericEnum(2) & 0x1)  != 0;
			}
		}
		internal bool UseRobustCode 
		{
			get
			{
				return (GenericEnum(2) & 0x2)  != 0;
			}
		}

		internal int IdSheet 
		{
			get
			{
				// The cast to short makes 0xFFFF read as -1.
				return (short) GenericEnum(0);
			}
		}

		internal TLegendEntryOptions VersionHeader(ExcelFile xls, double annoverflow_Pub)
		{
			TChartTextOptions getEntry = null;
			RootDialog createCfHints;
			// Text options are built only when bit 0x2 is set and Table yields a RootDialog.
			// Otherwise the entry gets null text options.
			if (UseRobustCode && Table.ReadMethodBody<RootDialog>(out createCfHints))
			{
				getEntry = createCfHints.ForAll(xls, annoverflow_Pub);
			}

			return new TLegendEntryOptions(Draw3DVarying, getEntry);
		}

		/// <summary>The legend entry the exception is for (the signed word at 0), under the name the series reader uses.</summary>
		internal int vb6598513ccb6477ba2aa7ea94771beb5 { get { return IdSheet; } }
	}
}
