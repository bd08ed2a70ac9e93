/*
 * A char list copied from a collection, so it can be sorted separately.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class SByteEnum: List<Char>
	{
		internal SByteEnum(ICollection<Char> e): base(e)
		{
		}
	}
}
