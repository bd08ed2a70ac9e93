/*
 * Pairs one AttributeValue with a list of further values. The constructor starts the list empty,
 * but a default instance leaves it null.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal struct OemSymbol
	{
		public AttributeValue GoChain;

		public List<AttributeValue> Label6;

		public OemSymbol(AttributeValue DigitsValue)
		{
			GoChain = DigitsValue;
			Label6 = new List<AttributeValue>();
		}
	}
}
