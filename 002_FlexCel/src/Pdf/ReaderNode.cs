/*
 * ReaderNode groups ParamTable rules by the index that Queues gives for position 0 of a
 * DataElement. UpdateIndices tries the rules of that group in order. The first rule whose
 * GetViewEngines succeeds is applied through TryFindParent and ends the call, and if none succeed
 * the call returns false. SetPEBytes and TrickyCast5 size the two levels before LogExpected fills
 * them.
 */
using System;
using FlexCel.Core;

using gid = System.Int32;

namespace FlexCel.Pdf
{
	internal class ReaderNode: Type1Point3
	{
		private ParamTable[][] NtlmSupport;
		internal void SetPEBytes(int StatusLine)
		{
		    NtlmSupport = new ParamTable[StatusLine][];
		}

		internal void TrickyCast5(int CursorID, int Schema)
		{
		    NtlmSupport[CursorID] = new ParamTable[Schema];
		}

		internal void LogExpected(int LogOnMode, int ParentFolder, ushort[] JobTitle, ushort Identifiers)
		{
		    NtlmSupport[LogOnMode][ParentFolder] = new ParamTable(JobTitle, Identifiers);
		}

		public override bool UpdateIndices(DataElement Flags32, OrderItem ArgumentTypes, int VerifiedEmail, HeapBuffer ScheduledItems, ushort AccessorRemove)
		{
			int IsFoldedSet = Queues.SetLineLength(Flags32.GetBoundaries(0));
			if (IsFoldedSet < 0 || IsFoldedSet >= NtlmSupport.Length) return false;
			ParamTable[] ManyTables = NtlmSupport[IsFoldedSet];
			for (int i = 0; i < ManyTables.Length; i++)
			{
				int MainInterp;
				// The value 1 passed to GetViewEngines is the position where checking starts,
				// right after position 0.
				if (ManyTables[i].GetViewEngines(Flags32, 1, ScheduledItems, AccessorRemove, out MainInterp))
				{
					// The span passed is AssemblyList.Length + 1 positions starting at 0; for
					// example, three entries give 4. MainInterp comes from GetViewEngines.
					Flags32.TryFindParent(0, MainInterp, ManyTables[i].AssemblyList.Length + 1, ManyTables[i].ToAppend, ScheduledItems, AccessorRemove);
					return true;
				}
			}
			return false;
		}
	}
}
