/*
 * Turns font style flags into a factor DefaultMode and a divisor GetterMethod, which
 * VerifyNotRegex applies to a measured text height.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct CielFixture
	{
		internal double DefaultMode;
		internal double GetterMethod;

		internal CielFixture(TFlxFontStyles CanSplit)
		{
			// Subscript is tested first, so it wins when both flags are set.
			if ((CanSplit & TFlxFontStyles.Subscript) != 0)
			{
				DefaultMode = 2d/3d;
				GetterMethod = 8;
			}
			else if ((CanSplit & TFlxFontStyles.Superscript) != 0)
			{
				DefaultMode = 2d/3d;
				GetterMethod = -1.5;
			}
			else
			{
				DefaultMode = 1;
				GetterMethod = 0;
			}
		}

		internal double VerifyNotRegex(LeafCmplx128 KeyRemapMode, TUIFont InnerContent)
		{
			// With a measured Height of 12, subscript gives 1.5 and superscript gives -8; plain
			// text skips measuring and returns 0.
			if (GetterMethod != 0) return KeyRemapMode.TestFalseFalse(Int128.SpinOutHigh, InnerContent, null).Height / GetterMethod;
			
			return 0;
		}

	}
}
