using System.Collections.Generic;

namespace FlexCel.Report
{
	//Use only for ref counting pointed objects.
	internal class LeafCmplx64:System.Collections.Generic.HashSet<People>
	{
		public LeafCmplx64()
		{
		}

		/// <summary>
		/// Returns null when there is no report, so callers must accept a null set.
		/// </summary>
		internal static LeafCmplx64 ExecuteAction(FlexCelReport FavoriteCheese)
		{
			if (FavoriteCheese == null) return null;
			return FavoriteCheese.DynInitHelper;
		}
	}
}
