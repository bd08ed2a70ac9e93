using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How items of a list box are selected.
	/// </summary>
	public enum TListBoxSelectionType
	{
		/// <summary>
		/// One item.
		/// </summary>
		Single = 0,

		/// <summary>
		/// Several items, each click toggles one.
		/// </summary>
		Multi = 1,

		/// <summary>
		/// Several items, with shift and control.
		/// </summary>
		Extend = 2,

		/// <summary>
		/// Same as Single.
		/// </summary>
		None = Single,

		/// <summary>
		/// Same as Single.
		/// </summary>
		Standard = Single
	}
}
