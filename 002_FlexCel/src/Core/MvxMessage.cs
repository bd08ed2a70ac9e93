/*
 * Clamp node named "pin". DispatchCommit evaluates three operands and keeps the middle one inside
 * the bounds set by the first and third. For example, min 0, value 5 and max 3 return 3.
 */
using System;

namespace FlexCel.Core
{
	internal class MvxMessage : PartialClass
	{
		protected override double DispatchCommit(int ViewModelType, TDrawingRelativeRect Attempts, Guid IsGroupJoin)
		{
			double min = LoadFileSymbol.StopSSH(ViewModelType, Attempts, IsGroupJoin);
			double ang = ChunkPool.StopSSH(ViewModelType, Attempts, IsGroupJoin);
			double max = Tparams.StopSSH(ViewModelType, Attempts, IsGroupJoin);

			// The lower bound is checked first, so it wins when min exceeds max. With min 4, max 2
			// and value 3, the result is 4.
			if (ang < min) return min;
			if (ang > max) return max;
			return ang;
		}

		internal override string StartAsync()
		{
			return "pin";
		}

		public override OrderSeats TestCGuidEmpty(MainProgram Nickname)
		{
			return ReturnPort(new MvxMessage(), Nickname);
		}
	}
}
