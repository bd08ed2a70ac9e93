/*
 * A named list of Direction items that adds no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class GetFreshStats: List<Direction>
	{
		
	}
}
