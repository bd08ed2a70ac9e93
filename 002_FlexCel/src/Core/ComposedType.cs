/*
 * Criterion built for a null criteria value: it never orders against a cell, and equality matches
 * only a cell holding the number 0.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using ExcelTypes = System.Object;

namespace FlexCel.Core
{
	class ComposedType : SubModule2
	{
		internal ComposedType(BooleanAuto relation, int column)
			: base(relation, column)
		{
		}

		internal override bool GetOptionParts(ExcelTypes c1, ref int result)
		{
			return false;
		}

		internal override bool Subscribed(ExcelTypes c1)
		{
			return (c1 is double && (double)c1 == 0);
		}
	}
}
