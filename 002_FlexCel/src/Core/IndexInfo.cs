/*
 * Groups a CV_fldattr, which the constructor creates so ReportErrors starts non-null, with three
 * string lists and a map from integer keys to BsonChunk entries.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class IndexInfo
    {
        public IndexInfo()
        {
            ReportErrors = new CV_fldattr();
        }

        internal CV_fldattr ReportErrors;

        public List<string> CachedFiles = new List<string>();
        public List<string> ReadOnlyField = new List<string>();
        public List<string> DefaultTarget = new List<string>();

        public Dictionary<int, BsonChunk> Observer = new Dictionary<int, BsonChunk>();

    }
}
