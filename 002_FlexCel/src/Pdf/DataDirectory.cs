/*
 * An int list filled from a given collection; ModelType uses it to sort keys.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class DataDirectory : List<int>
	{
		internal DataDirectory(ICollection<int> MatchIndex) : base(MatchIndex)
		{
		}
	}
}
