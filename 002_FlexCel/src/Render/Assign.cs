/*
 * Dispatches a NodeSeq value to one of three private static helpers and passes along only the
 * isOutline integer. The helpers have empty bodies.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Assign {
	public void Tokenise(Byte[] key, SimpleProperty other) { }
	static void ProcessCandidates(NodeSeq task, Int64 toFile, Int32 isOutline)
			{
				// Values other than the three listed cases match no branch, so nothing is called.
				switch( task )
				{
					case NodeSeq.BlockIndex:
						LogWithEventID(isOutline);
						return;
					case NodeSeq.LoginName1:
						LiteralTest(isOutline);
						return;
					case NodeSeq.PackageLength:
						RecoverJobs(isOutline);
						return;
				}
		}
		private static void LogWithEventID(Int32 IsValidMode) {}
		private static void LiteralTest(Int32 pos) {}
		private static void RecoverJobs(Int32 count) {}
	}
}
