/*
 * Computes a two-argument arctangent: both operands are evaluated with the same three inputs,
 * passed to Math.Atan2 (ToolbarTop first, TypeLayout second) and checked by AssertArgument.
 * AsInt32Test copies the formula through BuildResult.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class ClientMessage : InsertPosition
	{
		protected override double DiscoverAsync(int SymMethod, TDrawingRelativeRect IsChildContext, System.Guid ResolutionUsec)
		{
            return AssertArgument(Math.Atan2(ToolbarTop.CanExecuteRedo(SymMethod, IsChildContext, ResolutionUsec), TypeLayout.CanExecuteRedo(SymMethod, IsChildContext, ResolutionUsec)));
		}

		internal override string ReadFileLines() {return "at2";}

		public override UnboxCast AsInt32Test(CharConstant IsPrimitive)
        {
            return BuildResult(new ClientMessage(), IsPrimitive);
        }
	}
}
