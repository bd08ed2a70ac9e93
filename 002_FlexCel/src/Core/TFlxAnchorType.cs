using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How an object moves and sizes with the cells under it.
	/// </summary>
	public enum TFlxAnchorType
	{
		/// <summary>
		/// It moves and sizes.
		/// </summary>
		MoveAndResize = 0,

		/// <summary>
		/// It moves but does not size.
		/// </summary>
		MoveAndDontResize = 2,

		/// <summary>
		/// It neither moves nor sizes.
		/// </summary>
		DontMoveAndDontResize = 3
	}
}
