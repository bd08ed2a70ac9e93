using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Describes a font from xref index. 
    /// </summary>
    internal struct TTableEntry
	{
        /// <summary>
        /// Object number and root value stored as read, unchecked.
        /// </summary>
        internal uint EntryPos;
        internal uint Offset;

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals")]
        internal TTableEntry(uint aObj, uint aRoot)
		{
            EntryPos = aObj;
            Offset = aRoot;
		}
	}
}
