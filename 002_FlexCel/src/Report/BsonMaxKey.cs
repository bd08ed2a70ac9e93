/*
 * Two negative members, so a default instance is zero and matches neither.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
	internal enum BsonMaxKey
	{
		QsRsrcs = -1,
		InvalidCursor = -2
	}
}
