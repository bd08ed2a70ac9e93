/*
 * An immutable pair of unsigned integers, both fixed by the constructor and never changed
 * afterwards.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct EventTable
	{
		internal readonly uint MdAbstract;
		internal readonly uint MatchRegex;

		internal EventTable(uint nId, uint nLength)
		{
			MdAbstract = nId;
			MatchRegex = nLength;
		}
	}
}
