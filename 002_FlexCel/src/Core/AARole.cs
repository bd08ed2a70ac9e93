/*
 * List of unsigned 32-bit values, created empty or with a preset capacity.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Core
{
	internal class AARole : List<UInt32>
	{
		internal AARole() : base()
		{
		}

		internal AARole(int capacity) : base(capacity)
		{
		}

	}
}
