/*
 * A List of ushort values whose only constructor copies the items of the given collection.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using gid = System.Int32;

namespace FlexCel.Pdf
{
	internal class UserNullable : List<ushort>
	{
		internal UserNullable(ICollection<ushort> ByNameLookup) : base(ByNameLookup)
		{
		}
	}
}
