/*
 * Defines a lookup from a ushort key to an integer, and one implementation that finds the key
 * among stored ranges by binary search.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class RevisionClass
    {
        internal abstract int TestJoin(ushort RecoveryResult);
    }

    internal class UserValidator : RevisionClass
    {
        TClassRange[] TableIndex;
        internal void BeginArray(int PathExample)
        {
            TableIndex = new TClassRange[PathExample];
        }
        internal void CreateDataDto(int SwitchSections, ushort LastEvent, ushort AdoOptions, ushort IsMissing)
        {
            TableIndex[SwitchSections] = new TClassRange(LastEvent, AdoOptions, IsMissing);
        }
        internal override int TestJoin(ushort SelectionPath)
        {
            // The probe range has both bounds equal to the key, and TableIndex must be sorted for
            // ScrollBox.DirectorySize for the search to work. A miss returns 0; a hit returns that
            // entry's LengthTable.
            TClassRange v = new TClassRange(SelectionPath, SelectionPath, 0);
            int index = Array.BinarySearch(TableIndex, v, ScrollBox.DirectorySize);
            if (index < 0) return 0;
            return TableIndex[index].LengthTable;
        }
    }
}
