/*
 * Error bar record: byte 0 decides both direction and which bars are drawn, byte 1 is the error
 * type, byte 2 a flag, and a double sits at offset 4.
 */
using System;
using FlexCel.Core;
using FlexCel.Charts;
namespace FlexCel.XlsAdapter
{
	internal class SkillResponses: FeedElement
	{
		internal SkillResponses(int xixTime,byte[] genericRegionOp, TFormulaChain btbExcl): base(xixTime, genericRegionOp, btbExcl)
		{

		}

		public TChartErrorBarDirection InitialType
		{
			get
			{
				byte erbDir = TextConvert[0];
				switch (erbDir)
				{
					case 1:
					case 2: return TChartErrorBarDirection.Horizontal;
					default: return TChartErrorBarDirection.Vertical;
				}
			}
		}

		public TChartErrorBarErrorType CancelRoute
		{
			get
			{
				return (TChartErrorBarErrorType)TextConvert[1];
			}
		}

		public bool DebugMode
		{
			get
			{
				return TextConvert[2] != 0;
			}
		}

		public double TheTextBox
		{
			get
			{
				// Read in the machine's byte order.
				return BitConverter.ToDouble(TextConvert, 4);
			}
		}

		public TChartErrorBarBarType IsConditional
		{
			get
			{
				// Same byte as InitialType: e.g. 3 gives Plus here but Vertical there, while 1
				// gives Plus and Horizontal.
				switch(TextConvert[0])
				{
					case 1:
					case 3:
						return TChartErrorBarBarType.Plus;
					case 2:
					case 4:
						return TChartErrorBarBarType.Minus;
					default:
						return TChartErrorBarBarType.None;
				}
			}
		}
	}
}
