/*
 * A list of 16-bit unsigned values, built by copying a given collection.
 */
using System;
using System.Collections.Generic;
using ExtractNum = System.UIntPtr;

namespace FlexCel.Pdf
{
	internal class Derived : List<UInt16>
	{
        internal Derived(ICollection<UInt16> Studio)
			:base (Studio)
		{
		}
	}
}
