/*
 * Parses text into a date and returns only the fractional part of its serial, so 123.75 gives
 * 0.75; unparsable text gives #VALUE!.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class Messages: WriterChoice
	{
		internal Messages(LeafCmplx80 xls, Select Serializer)
			:base(xls, Serializer)
		{		}

		protected override object ToArraySegment(string s)
		{
			DateTime d;
			if (!Derived.SetMetadata(s, out d)) return TFlxFormulaErrorValue.ErrValue;
			double result = FlxDateTime.ToOADate(d, SharpTreeNode.Seconds);
			return result - Math.Floor(result);
		}
	}
}
