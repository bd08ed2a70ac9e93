/*
 * A case-insensitive string-to-int map. Its TrackTraceEx lookup raises an invalid-format error
 * naming the missing key instead of returning a default.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class OpCodeInfo : Dictionary<string, int>
	{
		public OpCodeInfo()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public int TrackTraceEx(string IsFull) 
		{
			int i = 0;
			if (!TryGetValue(IsFull, out i))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, IsFull);
			}
			return i;
		}
	}
}
