using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Whether a saved xlsx file asks Excel to recalculate all its formulas when it opens it.
	/// </summary>
	public enum TFullRecalcOnLoadMode
	{
		/// <summary>
		/// The file asks for a full recalculation only when it needs one. This is the default.
		/// </summary>
		Automatic = 0,

		/// <summary>
		/// The file always asks for a full recalculation.
		/// </summary>
		AlwaysRecalc = 1,

		/// <summary>
		/// The file never asks for a full recalculation.
		/// </summary>
		NeverRecalc = 2
	}
}
