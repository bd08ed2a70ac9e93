/*
 * Read-only pair of a string and a function from a Widget1 and a DifferentItem2 to a string.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct BsonUtils
	{
		public readonly string Thumbsdown;
		public readonly Func<Widget1, DifferentItem2, string> MsftEventData;

		public BsonUtils(string IntValues, Func<Widget1, DifferentItem2, string> CurrentTokens)
		{
			Thumbsdown = IntValues;
			MsftEventData = CurrentTokens;
		}
	}
}
