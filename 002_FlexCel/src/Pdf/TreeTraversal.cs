/*
 * Maps a ushort through a table of SubSubSource records found by binary search; a value with no
 * match maps to 0.
 */
using System;

namespace FlexCel.Pdf
{
    internal class TreeTraversal : DateTimeParser
    {
        #region Variables

        SubSubSource[] ItemChanging;
        #endregion

        #region Public Methods
        internal void BoxArg(int CustomKeys)
        {
            ItemChanging = new SubSubSource[CustomKeys];
        }

        internal void OpenSCManager(int QueryCompleted, ushort IsShiftMasked, ushort HasSet, ushort IsOptional)
        {
            ItemChanging[QueryCompleted] = new SubSubSource(IsShiftMasked, HasSet, IsOptional);
        }


        #endregion

        #region Abstract Methods

        internal override ushort OnConnection(ushort ToolbarIcon)
        {
            // The search key has the value in both EofHandler and LockOnInsert. For
            // Array.BinarySearch to work, OpenSCManager must fill ItemChanging completely and in
            // the order the OutputTarget comparer expects.
            SubSubSource Tokens = new SubSubSource(ToolbarIcon, ToolbarIcon, 0);
            int res = Array.BinarySearch(ItemChanging, Tokens, OutputTarget.GitHub);
            if (res < 0) return 0;
            return ItemChanging[res].Reflection;
        }
        #endregion
    }
}
