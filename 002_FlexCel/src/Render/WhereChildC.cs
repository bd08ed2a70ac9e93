/*
 * A list of Instance1 under its own type name, adding no members.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	class WhereChildC: List<Instance1>
	{

	}
}
