/*
 * An int-to-int dictionary whose constructor only presizes its capacity.
 */
using System.Collections.Generic;



namespace FlexCel.Pdf

{
	internal sealed class TCmap: Dictionary<int, int>

	{

		internal TCmap(int capacity): base(capacity)

		{

		}

	}

}
