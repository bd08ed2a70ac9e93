/*
 * Holds a long and an optional TObjectProperties; UseValue returns a copy in which the properties
 * object is cloned, not shared.
 */
using System.Runtime.CompilerServices;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class EntryElement
    {
        internal long BondLengths;
        internal TObjectProperties BaseDir;

        internal EntryElement UseValue()
        {
            var Result = new EntryElement();

            Result.BondLengths = BondLengths;
            // A null BaseDir stays null in the copy.
            if (BaseDir != null) Result.BaseDir = (TObjectProperties)BaseDir.Clone();

            return Result;
        }

    }
}
