/*
 * Case-insensitive string-to-int map whose CompleteAsync returns a key's value or reports
 * ErrInvalidFormat with that key.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class CodedIndex : Dictionary<string, int>
	{
		public CodedIndex() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public int CompleteAsync(string aCountry)
		{
			int Result = 0;
			if (!TryGetValue(aCountry, out Result))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, new object[] { aCountry });
			}
			return Result;
		}
	}
}
