/*
 * A List of ushort that starts with a copy of the given collection.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class CommitInfo: List<ushort>
	{
		internal CommitInfo(ICollection<ushort> IsDeclared):base(IsDeclared)
		{
		}
	}
}
