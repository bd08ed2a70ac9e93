/*
 * String-to-int table whose keys ignore case under ordinal comparison; Command1 reports a missing
 * key through FlxMessages.ThrowException with ErrInvalidFormat.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class SimpleVariable: Dictionary<string, int>
	{
		public SimpleVariable()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}

		#region Methods

		public int Command1(string s)
		{
			int Col = 0;
			if (!TryGetValue(s, out Col))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, s);
			}
			return Col;
		}
		#endregion
	}
}
