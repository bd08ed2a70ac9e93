/*
 * Value pair bundling a NameStyle and a CacheMiss; copies of the struct share the same CacheMiss
 * instance.
 */
namespace FlexCel.Core
{
	internal struct ButtonEvents
	{
		internal CacheMiss ObjectReferences;
		internal NameStyle ShowInFooter;

		internal ButtonEvents(NameStyle firstTerm, CacheMiss lastTerm)
		{
			ShowInFooter = firstTerm;
			ObjectReferences = lastTerm;
		}
	}
}
