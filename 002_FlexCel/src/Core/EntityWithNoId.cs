/*
 * A plain list of Point2D values with no members of its own.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.Core
{
	internal sealed class EntityWithNoId: System.Collections.Generic.List<Point2D>
	{
	
		public EntityWithNoId() { }
	}

}
