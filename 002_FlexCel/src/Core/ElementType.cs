/*
 * Computes values[1] raised to values[0], so values {3, 2} give 2 to the 3rd, 8.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class ElementType: DictionaryKey
	{

		internal ElementType(LeafCmplx80 xls, Select NumberFormatting)
			:base(2,  xls, NumberFormatting)
		{		}

		protected override object NoGrouping(double[] values)
		{
			return Math.Pow(values[1], values[0]);
		}
	}
}
