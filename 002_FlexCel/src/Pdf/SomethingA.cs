/*
 * Int-to-int dictionary that only adds a constructor taking initial capacity.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal sealed class SomethingA : Dictionary<int, int>
	{
		internal SomethingA(int capacity) : base(capacity)
		{
		}
	}
}
