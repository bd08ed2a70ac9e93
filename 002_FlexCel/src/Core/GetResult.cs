using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class GetResult:TypeRankPair
	{
		internal GetResult(SortHelpers LocTable, ArrayWrapper DocumentType):base(LocTable, DocumentType) {}
		
		/// <summary>
		/// Sine of an angle given in radians.
		/// </summary>
		protected override object GetMethodSpec(double Appt, bool VolatileChanges)
		{
			return Math.Sin(Appt);
		}
	}
}
