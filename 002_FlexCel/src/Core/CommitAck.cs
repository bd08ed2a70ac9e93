/*
 * Holds four integers that the constructor sets in argument order; the fields stay internal and
 * writable afterwards.
 */
using System.Runtime.CompilerServices;
#pragma warning disable 1574, 419
#pragma warning disable 1587

namespace FlexCel.Core
{
	internal class CommitAck
	{
		internal int Address;
		internal int ClauseRole;
		internal int MaxResults;
		internal int Filters;

		internal CommitAck(int address, int clauseRole, int maxResults, int filters)
		{
			Address = address;
			ClauseRole = clauseRole;
			MaxResults = maxResults;
			Filters = filters;
		}
	}
}
