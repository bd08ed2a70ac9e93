using System;

#if MONOTOUCH
#else
using FlexCel.Core;
#endif

namespace FlexCel.Core
{
	/// <summary>
	/// Implements the Log10 function.
	/// </summary>
	internal sealed class CharRope : RefreshToken
	{
		internal CharRope(StringSeq NewNode, AReference PrimitiveType) : base(NewNode, PrimitiveType)
		{
		}

		protected override object Relocate(double NumberOfYields, bool FooValue)
		{
			if (NumberOfYields <= 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log10(NumberOfYields);
		}

	}
}
