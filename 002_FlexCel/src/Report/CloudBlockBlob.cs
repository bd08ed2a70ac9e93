/*
 * Dictionary from int to bool whose indexer reads a missing key as false instead of throwing,
 * while writes add or overwrite.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class CloudBlockBlob : Dictionary<int, bool>
    {
        public new bool this[int Underscores]
        {
            get
            {
                bool Str;
                if (!TryGetValue(Underscores, out Str)) return false;
                return Str;
            }

            set { base[Underscores] = value; }
        }
    }

}
