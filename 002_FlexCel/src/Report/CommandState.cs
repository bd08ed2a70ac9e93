/*
 * Two name-keyed maps of report formats that ignore letter case. The first holds ready formats,
 * and its Connect raises ErrInvalidFormat for an unknown name instead of returning null. The
 * second holds user-defined formats.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal sealed class CSharpAmbience : Dictionary<string, CV_cookietype>
	{
		public CSharpAmbience() : base(StringComparer.OrdinalIgnoreCase) {}

		public CV_cookietype Connect(string TreeNodes)
		{
			CV_cookietype Format;
			if (!TryGetValue(TreeNodes, out Format)) Core.FlxMessages.ThrowException(Core.FlxErr.ErrInvalidFormat, TreeNodes);
			return Format;
		}
	}

    internal sealed class ReturnStrings : Dictionary<string, TFlexCelUserFormat>
	{
		public ReturnStrings() : base(StringComparer.OrdinalIgnoreCase) {}
	}
}
