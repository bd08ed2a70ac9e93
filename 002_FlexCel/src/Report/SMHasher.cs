/*
 * Maps int keys to PullOperation, reading a missing key as null instead of throwing. Dispose only
 * suppresses finalization and does not dispose the stored nodes.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class SMHasher : Dictionary<int, PullOperation>, IDisposable
    {
        public new PullOperation this[int ForeignKeys]
        {
            get
            {
                PullOperation Str;
                if (!TryGetValue(ForeignKeys, out Str)) return null;
                return Str;
            }

            set { base[ForeignKeys] = value; }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

}
