/*
 * A typed list of StubBehavior entries with no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class GenContext: List<StubBehavior>
	{
	}
}
