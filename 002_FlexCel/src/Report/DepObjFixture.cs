/*
 * Keeps a name-indexed set of data-source managers (TFChunkManager) for a report. The registration
 * methods wrap a DataTable, a DataView or a VirtualDataTable in a manager, or store a given one,
 * always releasing any earlier entry of the same name first. Release means calling CollectStats on
 * the manager and dropping it from the map, and it only happens when the fixture was built to own
 * its data. IsLowSurrogate handles every entry and empties the map, while AsUInt64Test releases
 * only entries that pass the release test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;



namespace FlexCel.Report
{
    internal class DepObjFixture: IDisposable
    {        
        #region Variables
        /// <summary>
        /// When false, no path calls CollectStats on stored managers, and a new registration simply
        /// overwrites an existing entry of the same name.
        /// </summary>
        private bool ownsData;
        private TypeElement dataOwner;
        private Dictionary<string, TFChunkManager> dataSets;
        #endregion 

        #region Constructor
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        internal DepObjFixture(bool disposeData, TypeElement owner)
        {
            ownsData = disposeData;
            // Names compare ordinally and case-insensitively, so "Orders" and "orders" address the
            // same entry.
            dataSets = new Dictionary<string, TFChunkManager>(StringComparer.OrdinalIgnoreCase);
            dataOwner = owner;
        }
        #endregion

        #region Properties
        #region Family
        /// <summary>
        /// When data is owned, CollectStats runs on every entry regardless of its state; the map is
        /// then emptied in either case.
        /// </summary>
        internal void IsLowSurrogate()
        {
            if (ownsData)
                foreach(TFChunkManager ts in dataSets.Values)
                {
                    ts.CollectStats();                
                }
            
            dataSets.Clear();
        }

        internal void AsUInt64Test()
        {
            if (!ownsData) return;

            // Keys are copied to a list first because ReleaseDataSet removes entries, and removing
            // from the live Keys collection while enumerating it would throw.
            foreach (string s in new List<string>(dataSets.Keys))
                ReleaseDataSet(s, true);

        }
        #endregion Family

        #region Indexer
        private void RemoveExisting(string name)
        {
            ReleaseDataSet(name, false);
        }

        private void ReleaseDataSet(string name, bool inCleanup)
        {
            if(!ownsData) return;

            TFChunkManager ts = this[name];
            // When replacing (inCleanup false), an entry is released if CanRead or HasClrType is
            // set; during cleanup only CanRead qualifies. Entries that fail the test stay in the
            // map, and on replacement they are overwritten by the new assignment.
            if (ts != null && (ts.CanRead || !inCleanup && ts.HasClrType))
            {
                ts.CollectStats();
                dataSets.Remove(name);                
            }

        }
        #endregion Indexer

        #region MasterDataSetNames
        internal void Compile1(string name, DataTable table, bool disposeTable)
        {
            RemoveExisting(name);
            dataSets[name] = new TFChunkManager(name, new MetroWindow(name, null, table, disposeTable), "", "", "", true, disposeTable, dataOwner);
        }

        internal void TryFindColumn(string name, DataView view, bool disposeTable)
        {
            RemoveExisting(name);
            // Only the view's Table is wrapped; its RowFilter and Sort are read once here and
            // passed on as strings.
            dataSets[name] = new TFChunkManager(name, new MetroWindow(name, null, view.Table, disposeTable), view.RowFilter, view.Sort, "", true, disposeTable, dataOwner);
        }

        internal void GetRoDataRVA(string name, TFChunkManager source)
        {
            RemoveExisting(name);
            dataSets[name] = source;
        }


        internal void Test2x0x0(string name, VirtualDataTable table, bool disposeTable)
        {
            RemoveExisting(name);
            dataSets[name] = new TFChunkManager(name, table, "", "", "", disposeTable, disposeTable, dataOwner);
        }
        #endregion MasterDataSetNames

        /// <summary>
        /// A missing name yields null rather than an exception, which ReleaseDataSet relies on.
        /// </summary>
        internal TFChunkManager this[string name]
        {
            get
            {
                TFChunkManager rc = null;
                if (dataSets.TryGetValue(name, out rc)) return rc;
                return null;
            }
        }

        internal int Int64Property
        {
            get
            {
                return dataSets.Count;
            }
        }

        #endregion Properties

        #region Dispose
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposal calls CollectStats on owned entries but leaves the map itself intact.
                if (!ownsData) return;
                foreach(TFChunkManager ts  in dataSets.Values)
                {
                    ts.CollectStats();                    
                }
            }            
        }
        #endregion IDisposable

        /// <summary>
        /// Returns the map's live value collection, so later registrations show up in it, and
        /// registering while it is being enumerated throws.
        /// </summary>
        public Dictionary<string, TFChunkManager>.ValueCollection ScrolledWindow
        {
            get
            {
                return (dataSets.Values);
            }
        }
    }
}
