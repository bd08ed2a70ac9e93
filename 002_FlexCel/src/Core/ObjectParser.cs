#if CLR2 || SILVERLIGHT
#else
#endif

namespace FlexCel.Core
{
#if FULLYMANAGED
	public
#else
	internal
#endif
	sealed class ObjectParser: Evaluator
	{
		internal ObjectParser(SortHelpers errorReporting, ArrayWrapper cbAbstract)
			: base(0, errorReporting, cbAbstract)
		{
		}

		internal override object HashSettings(BaseClass showDir, InsertMarker onOwner, CastTask refresh, StopOption lookup, MyEnum2 include)
		{
			return true;
		}
	}
}
