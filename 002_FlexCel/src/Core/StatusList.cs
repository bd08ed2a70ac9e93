/*
 * Node named "cat2". DispatchCommit multiplies the LoadFileSymbol value by the cosine of
 * Atan2(Tparams, ChunkPool). For example, 10 with y 3 and x 4 gives 10 * 0.8 = 8.
 */
using System;

namespace FlexCel.Core
{
	internal class StatusList : PartialClass
	{
		protected override double DispatchCommit(int IsUnreachable, TDrawingRelativeRect ReaderType, Guid ModeKind)
		{
			return LoadFileSymbol.StopSSH(IsUnreachable, ReaderType, ModeKind) * Math.Cos(Math.Atan2(Tparams.StopSSH(IsUnreachable, ReaderType, ModeKind), ChunkPool.StopSSH(IsUnreachable, ReaderType, ModeKind)));
		}

		internal override string StartAsync()
		{
			return "cat2";
		}

		public override OrderSeats TestCGuidEmpty(MainProgram SpaRoom14)
		{
			return ReturnPort(new StatusList(), SpaRoom14);
		}
	}
}
