/*
 * A dictionary from unsigned keys to integers, with no added members.
 */
using System.Collections.Generic;



namespace FlexCel.Pdf

{
	internal sealed class NullLog : Dictionary<uint, int>

	{

	}

}
