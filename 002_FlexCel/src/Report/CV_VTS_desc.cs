/*
 * Maps names case-insensitively to Prepared formats.
 */
namespace FlexCel.Report
{
	using System.Collections.Generic;
	using System;
	using FlexCel.Core;

	internal sealed class CV_VTS_desc : Dictionary<string, Prepared>
	{
		public CV_VTS_desc(): base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public Prepared EmitOperator(string name)
		{
			Prepared prepared;

			// An unknown name is reported through FlxMessages as an invalid-format error that
			// names it.
			if(!TryGetValue(name, out prepared))
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat,
				                           name);

			return prepared;
		}
	}
}
