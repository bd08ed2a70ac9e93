/*
 * A List of BsonInt64 records under its own type name, adding no members.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class EndpointToken : List<BsonInt64>
	{
	}
}
