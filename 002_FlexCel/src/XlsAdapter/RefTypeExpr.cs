/*
 * Builds a new list by passing each entry, in order, through BinaryText with the same
 * ShowExpander.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RefTypeExpr:List<AffectedEntity>
	{
		internal RefTypeExpr AsArraySegment(HintAttribute ShowExpander)
		{
			var Result = new RefTypeExpr();
			for (int i = 0; i < Count; i++)
			{
				Result.Add(this[i].BinaryText(ShowExpander));
			}
			return Result;
		}
	}
}
