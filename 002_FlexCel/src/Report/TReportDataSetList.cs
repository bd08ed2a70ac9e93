/*
 * Keeps the data sets of a report by name and decides when each one is released through IsMinima.
 * Every registration method first offers the entry it is about to overwrite for release, then
 * stores the new one. RcMonitor gates all releases: when it is false, entries are dropped but
 * never released. AsyncCall releases everything and empties the list, GetBlendOps releases only
 * entries that own their table, and Dispose releases what is left.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
    [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
    [System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
    internal class TReportDataSetList : IDisposable
    {
        private readonly bool RcMonitor;
        private readonly IReportDataSets ShowBody;
        private readonly Dictionary<string, TReportDataSet> unrecognized;

        internal TReportDataSetList(bool aRcMonitor, IReportDataSets entities)
        {
            RcMonitor = aRcMonitor;
            // Names ignore case, so "Orders" and "ORDERS" share one slot and registering either
            // replaces the other.
            unrecognized = new Dictionary<string, TReportDataSet>(StringComparer.OrdinalIgnoreCase);
            ShowBody = entities;
        }


        /// <summary>
        /// Releases each entry only when RcMonitor is set, but always clears, so later lookups
        /// return null either way.
        /// </summary>
        internal void AsyncCall()
        {
            if (RcMonitor)
            {
                foreach (TReportDataSet en in unrecognized.Values)
                    en.IsMinima();
            }
            unrecognized.Clear();
        }

        /// <summary>
        /// These entities are needed now not later since we can access the parent
        /// </summary>
        internal void GetBlendOps()
        {
            if (!RcMonitor) return;
            // Iterates over a copy of the keys because NextLong can remove entries, and changing
            // the dictionary while enumerating it would throw.
            foreach (string entName in new List<string>(unrecognized.Keys))
            {
                NextLong(entName, true);
            }
        }

        private void ToCSharp(string aEntityName)
        {
            NextLong(aEntityName, false);
        }

        /// <summary>
        /// With RealChildCount true (the final pass) only an entity that owns its table is released;
        /// with false (the entity is being replaced) one that reads all its records is released too.
        /// </summary>
        private void NextLong(string aEntityName, bool RealChildCount)
        {
            if (!RcMonitor) return;

            // The indexer returns null for an unknown name, so releasing a name that was never
            // registered does nothing.
            TReportDataSet Child = this[aEntityName];
            if (Child != null)
            {
                // Any other entity stays tracked and will be cleaned up later by AsyncCall or
                // Dispose.
                if (Child.OwnsTable || !RealChildCount && Child.ReadAll)
                {
                    Child.IsMinima();
                    unrecognized.Remove(aEntityName);
                }
            }
        }

        internal void GetNextSegment(string aMasterName, System.Data.DataTable aMasTable, bool MasTableIsMember)
        {
            // Must run before the assignment below, or the old entry is overwritten and never
            // offered for release.
            ToCSharp(aMasterName);
            unrecognized[aMasterName] = new TReportDataSet(aMasterName, new ArraySeq(aMasterName, null, aMasTable, MasTableIsMember), "", "", "", true, MasTableIsMember, ShowBody);
        }

        internal void RepeatNoMagic(string aMasterName, DataView aMasView, bool MasViewIsMember)
        {
            ToCSharp(aMasterName);
            // The view's RowFilter and Sort are stored next to its underlying Table, so they
            // travel with the data set.
            unrecognized[aMasterName] = new TReportDataSet(aMasterName, new ArraySeq(aMasterName, null, aMasView.Table, MasViewIsMember), aMasView.RowFilter, aMasView.Sort, "", true, MasViewIsMember, ShowBody);
        }

        internal void TestHint(string aMasterName, TReportDataSet aMasterBlobEnt)
        {
            ToCSharp(aMasterName);
            // Stores the caller's object as it is; no new data set is built around it.
            unrecognized[aMasterName] = aMasterBlobEnt;
        }

        internal void TestMinBson(string aMasterName, VirtualDataTable aMasterTable, bool aIsMemberTable)
        {
            ToCSharp(aMasterName);
            // The same aIsMemberTable value is passed for two separate constructor flags.
            unrecognized[aMasterName] = new TReportDataSet(aMasterName, aMasterTable, "", "", "", aIsMemberTable, aIsMemberTable, ShowBody);
        }

        internal TReportDataSet this[string aMasterName]
        {
            get
            {
                TReportDataSet ret;
                if (unrecognized.TryGetValue(aMasterName, out ret)) return ret;
                return null;
            }
        }

        internal int Count
        {
            get { return unrecognized.Count; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Releases the entries but does not clear them, so calling this twice would release
            // them twice; with disposing false it does nothing.
            if (disposing)
            {
                if (!RcMonitor) return;
                foreach (TReportDataSet en in unrecognized.Values)
                    en.IsMinima();
            }
        }

        /// <summary>
        /// A live view of the dictionary's values, so entries added or removed later show up in it.
        /// </summary>
        public Dictionary<string, TReportDataSet>.ValueCollection EntityChildren
        {
            get
            {
                return unrecognized.Values;
            }
        }
    }
}
