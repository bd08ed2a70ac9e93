/*
 * An int-to-int Dictionary whose constructor only sets the initial capacity.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class Backreference: Dictionary<int, int>
	{
		internal Backreference(int ServerHi): base(ServerHi)
		{ }
	}
}
