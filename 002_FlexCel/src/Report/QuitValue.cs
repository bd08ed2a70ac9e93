/*
 * Holds two arrays of cell values and releases them together. Dispose disposes every non-null
 * entry in each array, skips an array that is null, and then suppresses finalization.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Caches most recently used parameters.
    /// </summary>
    internal class QuitValue: IDisposable
    {
        internal TOneCellValue[] ChunkHeader;
        internal int OldOffset;
        internal TOneCellValue[] Acquired;

        public void Dispose()
        {
            if (ChunkHeader != null)
                foreach (TOneCellValue item in ChunkHeader)
                    if (item != null)
                        item.Dispose();
            if (Acquired != null)
                foreach (TOneCellValue item in Acquired)
                    if (item != null)
                        item.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
