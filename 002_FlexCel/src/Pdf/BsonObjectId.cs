/*
 * A List<int> whose items are copied from the given collection at construction.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class BsonObjectId : List<int>
	{
		internal BsonObjectId(ICollection<int> Stateless)
			: base(Stateless)
		{
		}
	}
}
