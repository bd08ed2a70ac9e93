/*
 * Abstract base with no state that declares seven operations for subclasses to implement. Its
 * protected constructor means only subclasses can create instances.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class ViewLocator
	{
		#region Overrides
		internal abstract void ListAllGitAcls(FlexCel.Core.TObjectProperties SimpleVersion);
		internal abstract void ParseFloat(FormInput ShippingCode, bool ToolbarIcon);

		internal abstract CronTrigger LoadFromLiquid();

		internal abstract void ReadStream(ParameterUtils IsInitOnly, int IsCData, string Political, LabelMarker LuisServices);

		internal abstract void TestAddSet(SimpleVaryBy LogDate);

		internal abstract void GetObjectIndex(ReactiveObject WriterList, int SmallInteger);

		internal abstract FlexCel.Core.XunitHelper TestLength1();
		#endregion

		#region Ctor
		protected ViewLocator() { } 
		#endregion
	}
}
