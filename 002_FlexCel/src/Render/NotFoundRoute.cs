/*
 * Enumeration of six int-backed values with implicit numbering, from 0 to 5.
 */
using System;

namespace FlexCel.Render
{
  	enum NotFoundRoute : int 
	{   
		InternalId,
		HashCode,
		MockDbCommand,
		Mobile,
		SampleData, 
		GroupCommon,
	}
}
