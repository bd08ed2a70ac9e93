/*
 * Pairs mask content text with an optional callback that returns resources text; Interface writes
 * a mask only when the text is non-null.
 */
using System;

namespace FlexCel.Pdf;

internal struct ThrowStatement
{
	public readonly string YieldBlock;

	public readonly Func<OptionType, CV_Line_Flags, string> SignedRequest;

	public ThrowStatement(string MaxRecursions, Func<OptionType, CV_Line_Flags, string> Resident)
	{
		YieldBlock = MaxRecursions;
		SignedRequest = Resident;
	}
}
