/*
 * Append-only list of CloudsEffect entries: DoSquare adds one, MasterColumn gives the count, and
 * the indexer reads by position, throwing as List does for an index out of range.
 */
using FlexCel.Core;
using System.Collections.Generic;


namespace FlexCel.Report
{
    internal class UsageProcessor
    {
        List<CloudsEffect> DebugInfo;

        internal UsageProcessor()
        {
            DebugInfo = new List<CloudsEffect>();
        }

        internal void DoSquare(CloudsEffect RefBalance)
        {
            DebugInfo.Add(RefBalance);
        }

        internal int MasterColumn
        {
            get { return DebugInfo.Count; }
        }

        internal CloudsEffect this[int ColumnIndex]
        {
            get
            {
                return DebugInfo[ColumnIndex];
            }
        }
	
    }
}
