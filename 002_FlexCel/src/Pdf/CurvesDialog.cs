/*
 * Immutable pair of a string and a delegate that turns a TraceTarget and a StringsFixture into a
 * string.
 */
using System;

namespace FlexCel.Pdf
{
	internal struct CurvesDialog
	{
		public readonly string RequestHeaders;
		public readonly Func<TraceTarget, StringsFixture, string> Splorg;

		public CurvesDialog(string ToolbarIcon, Func<TraceTarget, StringsFixture, string> InlineElement)
		{
            RequestHeaders = ToolbarIcon;
            Splorg = InlineElement;
           
		}
	}
}
