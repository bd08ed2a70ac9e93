/*
 * A dictionary from int to int, created with a given initial capacity.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class EofReached : Dictionary<int, int>
	{
		#region Constructors
		internal EofReached(int EnumBraceStyle) : base(EnumBraceStyle)
		{

		}
		#endregion
	}
}
