/*
 * Flags: JsonTemplate is 0, and the others are single bits from 1 to 128.
 */
using System;

namespace FlexCel.Pdf
{
	
	[FlagsAttribute]
	internal enum Reflection
	{
		JsonTemplate,
		HttpGet = 1,
		JustADecimal = 2,
		Scalar = 4,
		Percentile = 8,
		Children = 16,
		Requests = 32,
		RequestBodyKey = 64,
		JobName = 128,
	}
}
