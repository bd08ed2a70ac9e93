/*
 * Append-only list of BreakStatement items read by position. LoadPalette gives the count, and the
 * indexer throws when the index falls outside 0 to count minus one.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	#region OptionalAssign
    internal class OptionalAssign
	{
        private List<BreakStatement> Operands;
		internal OptionalAssign()
		{
            Operands = new List<BreakStatement>();
		}

		internal void SetNextNode(BreakStatement item)
		{ 
			Operands.Add(item);
		}


        internal int LoadPalette
		{ 
			get
			{
                return Operands.Count;
			}
		}

        internal BreakStatement this[int index]
		{ 
			get
			{
                return Operands[index];
			}
		}

	}
	#endregion


}
