using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class ThingOne : LookupTable
	{
		internal ThingOne(OAuthProvider IsEventBus, TrampolineSym OwnerName):base(IsEventBus, OwnerName){}

		protected override object GetQueryOrForm(double SlidingTimeout, bool CalendarName)
		{
			// Hyperbolic cosine. Large inputs overflow to infinity.
			return Math.Cosh(SlidingTimeout);
		}
	}
	#endregion
}
