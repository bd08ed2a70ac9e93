using System;

namespace FlexCel.Core
{
	/// <summary>
	/// State of the children of an outline group.
	/// </summary>
	public enum TCollapseChildrenMode
	{
		/// <summary>
		/// The children keep their state.
		/// </summary>
		DontModify = 0,

		/// <summary>
		/// The children are collapsed.
		/// </summary>
		Collapsed = 1,

		/// <summary>
		/// The children are expanded.
		/// </summary>
		Expanded = 2
	}
}
