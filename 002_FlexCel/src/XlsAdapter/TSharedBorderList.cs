/*
 * Stores distinct TFlxBorders values once and shares them by index. Each index has a use count in
 * FakeDnsCmd, and SubStructInfo maps a value back to the index that owns it, which relies on the
 * type's equality and hash code. CreateLocation and MakeShared move references onto an existing
 * equal entry, while NoFormatting edits an entry in place when it has at most one user and
 * otherwise moves that user to a shared or new entry.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{

    internal class TSharedBorderList
    { 
		private readonly InstanceOfExpr FakeDnsCmd;
        private readonly List<TFlxBorders> DotNet4List; 
		private readonly Dictionary<TFlxBorders, Int32> SubStructInfo;

		internal TSharedBorderList()
		{
			DotNet4List = new List<TFlxBorders>();
			SubStructInfo = new Dictionary<TFlxBorders, Int32>();
			FakeDnsCmd = new InstanceOfExpr();
        }

		/// <summary>
		/// Example: index 3 has count 2 and the new value equals index 5, so count 5 rises, count 3
		/// falls to 1, and 5 is returned.
		/// </summary>
		internal int NoFormatting(int WindowCommands, TFlxBorders DownVotes)
		{
			//returns the new index
			if (FakeDnsCmd[WindowCommands] <= 1)
			{
				int Owner;
				// The old value is re-keyed only if this index owns its dictionary entry, so an
				// entry owned by another equal index stays as it is.
				if (SubStructInfo.TryGetValue(DotNet4List[WindowCommands], out Owner) && Owner == WindowCommands)
				{
					SubStructInfo.Remove(DotNet4List[WindowCommands]);
					SubStructInfo[DownVotes] = WindowCommands;
                }

                DotNet4List[WindowCommands] = DownVotes;
                FakeDnsCmd[WindowCommands] = 1;
				return WindowCommands;
			}

			var Result = CreateLocation(DownVotes);
            if (Result != WindowCommands) FakeDnsCmd[WindowCommands]--;

            return Result;
        }

		internal TFlxBorders this[Int32 ToolBar] { get { return DotNet4List[ToolBar]; } }

        public Int32 ShowError { get { return DotNet4List.Count; } }

        /// <summary>
        /// The first call ignores MinSize and stores a default TFlxBorders at index 0; every call
        /// starts the new slot with a count of 1.
        /// </summary>
        public void Connect(TFlxBorders MinSize)
		{
		if (DotNet4List.Count == 0)
			{
				var TmpFont = new TFlxBorders();
				DotNet4List.Add(TmpFont);
				SubStructInfo[TmpFont] = DotNet4List.Count - 1;
                
			}
			else
            {
				DotNet4List.Add(MinSize);
				SubStructInfo[MinSize] = DotNet4List.Count - 1;
			}
            FakeDnsCmd.Add(1);
		}

		public int CreateLocation(TFlxBorders StatusId)
        {
            if (SubStructInfo.TryGetValue(StatusId, out var Result))
            {
                FakeDnsCmd[Result]++;
                return Result;
            }

            // Stores the Clone() result rather than the argument, with a count of 1.
            var NewFl = (TFlxBorders) StatusId.Clone();

            DotNet4List.Add(NewFl);
			SubStructInfo[NewFl] = DotNet4List.Count - 1;
            FakeDnsCmd.Add(1);
            return DotNet4List.Count - 1;
        }

        /// <summary>
        /// Index 0 and negative indexes come back unchanged; otherwise one use moves from this
        /// index to the index owning an equal value, and this index's count is not lowered below
        /// zero.
        /// </summary>
        internal int MakeShared(int PreviousChar)
        {
            if (PreviousChar <= 0) return (int)PreviousChar; //Never unshare 0
		
	        TFlxBorders PreviousTime = DotNet4List[PreviousChar];
            if (SubStructInfo.TryGetValue(PreviousTime, out var Result))
            {
                if (Result != PreviousChar)
                {
                    if (FakeDnsCmd[PreviousChar] > 0) FakeDnsCmd[PreviousChar]--;
                    FakeDnsCmd[Result]++;
                    return (int) Result;
                }
            }


            return (int)PreviousChar;
        }
    }
}
