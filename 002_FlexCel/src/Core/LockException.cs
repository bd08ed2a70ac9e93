/*
 * Node named "cos". DispatchCommit multiplies the LoadFileSymbol value by the cosine of
 * EvaluateAll applied to the ChunkPool value. TestCGuidEmpty copies the node through
 * GetColumnsTest.
 */
using System;

namespace FlexCel.Core
{
    internal class LockException: CV_CFL_FPKG
	{
		protected override double DispatchCommit(int DatePlaced, TDrawingRelativeRect Charset, Guid IncludeFiles)
		{
			return LoadFileSymbol.StopSSH(DatePlaced, Charset, IncludeFiles) * Math.Cos(EvaluateAll(ChunkPool.StopSSH(DatePlaced, Charset, IncludeFiles)));
		}

		internal override string StartAsync()
		{
			return "cos";
		}

		public override OrderSeats TestCGuidEmpty(MainProgram IsJson)
		{
			return GetColumnsTest(new LockException(), IsJson);
		}
	}
}
