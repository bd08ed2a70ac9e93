/*
 * A list of ExternSheetEntry whose accessors forward an index to that entry, returning false or an
 * empty string instead of throwing when the index is out of range.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class GraphVizEdge: List<ExternSheetEntry>
    {


        /// <summary>
        /// True only for 0 &lt;= index &lt; Count; for example, index 3 in a three-entry list
        /// fails.
        /// </summary>
        private bool MapArea(int index) { return index < this.Count && index >= 0;}







        internal bool IsInputKey(int index)
        {
            if (!MapArea(index)) return false;
            return this[index].LogLevelTest();
        }

        internal bool EnsureBuffers(int index)
        {
            if (!MapArea(index)) return false;
            return this[index].GetForeground();
        }

        internal string WriteInt16(int index)
        {
            if (!MapArea(index)) return "";
            return this[index].NumberTest();
        }

        internal string MoveCaret(int index)
        {
            if (!MapArea(index)) return "";
            return this[index].GetRole();
        }







    }
}
