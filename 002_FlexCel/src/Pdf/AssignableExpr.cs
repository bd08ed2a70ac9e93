/*
 * Declares the mapping from a 16-bit value to an integer, where callers treat a negative result as
 * no match.
 */
using System;
using FlexCel.Core;
using System.Security;

namespace FlexCel.Pdf
{
	#region Class AssignableExpr
	internal abstract class AssignableExpr
	{
		public abstract int TestFreeze(UInt16 TryEnd);
	}
	#endregion
}
