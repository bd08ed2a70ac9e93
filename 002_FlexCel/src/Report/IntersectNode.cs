/*
 * Declares an internal enum whose three members take implicit int values 0 to 2.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	using FlexCel.Core;

	internal enum IntersectNode
	{		
		TreeFlattener
		,
		NextPos
		,
		FormData
	}
}
