/*
 * A list type holding SystemStart items, adding no members of its own.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class AlbumCase:List<SystemStart>
	{
	}

}
