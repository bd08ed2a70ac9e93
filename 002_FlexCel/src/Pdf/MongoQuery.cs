/*
 * Flags enum in which Cres2 equals TexCoords OR FaultBlock.
 */
using System;

namespace FlexCel.Pdf
{
	[Flags]
    internal enum MongoQuery : int
	{
        RouteResolver = 0,
        TexCoords = 1,
        FaultBlock = 2,
        Cres2 = 3
	}
}
