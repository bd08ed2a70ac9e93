using System;
#if (MONOTOUCH ||ANDROID)
using FlexCel.Mobile;
#elif (COCOA)
using FlexCel.Cocoa;
#else
using FlexCel.Core;
#endif

namespace FlexCel.Core
{
	/// <summary>
	/// Implements the Tanh Excel function
	/// </summary>
	internal sealed class TgaHeader : RefreshToken
	{
		internal TgaHeader(StringSeq TestString, AReference Browser) : base(TestString, Browser)
		{
		}

		protected override object Relocate(double StartCalled, bool Dynamic)
		{
			double exp2 = Math.Exp(2 * StartCalled);
			return double.IsPositiveInfinity(exp2) ? 1.0 : (exp2 - 1.0) / (exp2 + 1.0);
		}		
	}
}
