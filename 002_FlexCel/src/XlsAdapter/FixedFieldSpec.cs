/*
 * Read-only view of three values at offsets 0, 2 and 4; the last is cast to Int16, so in an
 * unchecked context 65535 reads as -1.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class FixedFieldSpec: FeedElement
	{
		internal FixedFieldSpec(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}

		internal int Localization
		{
			get {return Calculate(0);}
		}

		internal int AdjustDuration
		{
			get {return Calculate(2); }
		}

		internal int MINUTES
		{
			get
			{
				return (Int16)Calculate(4);
			}
		}
	}
}
