/*
 * A list of THtmlTag items with two flags; TestObject returns the items as an array, in list
 * order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Core
{
	internal sealed class IdMap2 : System.Collections.Generic.List<THtmlTag>
	{
		internal bool Label4;

		internal bool Details;

		internal THtmlTag[] TestObject()
		{
			return ToArray();
		}
	}
}
