/*
 * Bundles one NullAccessor and one ThingService, each created with the object and never replaced.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Helper classes
	internal class AttrManyRegSym
	{
		internal readonly NullAccessor ByNavigation = new NullAccessor();

		internal readonly ThingService PlusMe = new ThingService();
	}
	#endregion
}
