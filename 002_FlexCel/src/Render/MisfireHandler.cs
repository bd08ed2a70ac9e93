/*
 * A list of NodeHelper items that adds no members.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	class MisfireHandler: List<NodeHelper>
	{
	}
}
