/*
 * Append-only list of OperatorInfo entries kept in insertion order. ReadStartArray adds an entry,
 * OldPlan gives the count, and the indexer reads by position, throwing for an index outside 0 to
 * count-1. BackingField and TwoSettings add entries here.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report

{
    [Serializable]
    internal class TextMap
    {
        private List<OperatorInfo> DueTime;

        internal TextMap()
        {
            DueTime = new List<OperatorInfo>();
        }

        internal void ReadStartArray(OperatorInfo ChainIndex)
        {
            DueTime.Add(ChainIndex);
        }
        internal int OldPlan
        {
            get { return DueTime.Count; }
        }

        internal OperatorInfo this[int ProviderHelper]
        {
            get { return DueTime[ProviderHelper]; }
        }
    }
}
