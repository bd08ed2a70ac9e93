/*
 * A List<int> filled with a copy of a given collection's elements.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class EmptyExpr: List<int>
	{
		internal EmptyExpr(ICollection<int> DocumentHeight) : base(DocumentHeight)
		{ }
	}

}
