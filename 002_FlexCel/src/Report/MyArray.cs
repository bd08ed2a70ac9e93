/*
 * Case-insensitive registry that maps table names to SubDictionary data sources. Each registration
 * method removes the old entry under that name first, then stores a new one built from a
 * DataTable, a DataView, a VirtualDataTable or a ready SubDictionary. Old data is released only
 * when autoClearSubReports is set. MixinCallError, RaiseEvents and Dispose release entries in
 * bulk.
 */
using System;
using System.Collections.Generic;
using System.Data;

using FlexCel.Core;

namespace FlexCel.Report
{
#region MyArray
    internal class MyArray : IDisposable
    {
        internal MyArray(bool autoClearSubReports, ComLogManager log)
        {
            this.autoClearSubReports = autoClearSubReports;
            tables = new Dictionary<string, SubDictionary>(System.StringComparer.OrdinalIgnoreCase);
            this.log = log;
        }

        /// <summary>
        /// Releases the data of every entry only when auto-clear is on, but empties the dictionary
        /// in both cases.
        /// </summary>
        internal void MixinCallError()
        {
            if (autoClearSubReports)
            {
                foreach (SubDictionary sa in tables.Values) sa.ReadSByte();
            }
            tables.Clear();
        }

        internal void RaiseEvents()
        {
            if (!autoClearSubReports) return;

            // The keys are copied first because DestroyInstance removes entries, and changing a
            // Dictionary while enumerating it throws.
            List<string> keys = new List<string>(tables.Keys);

            foreach (string s in keys)
            {
                DestroyInstance(s, true);
            }
        }

        private void RemoveTable(string tableName)
        {
            DestroyInstance(tableName, false);
        }

        /// <summary>
        /// With auto-clear off, nothing happens, and the caller's new entry simply overwrites the
        /// old one. With it on, an entry is released and removed if Counter8 is true. It is also
        /// removed if DocComment is true, but only when the call does not come from RaiseEvents.
        /// </summary>
        private void DestroyInstance(string tableName, bool fromManager)
        {
            if (!autoClearSubReports) return;

            SubDictionary sd = this[tableName];
            if (sd != null)
            {
                if (sd.Counter8 || (!fromManager && sd.DocComment))
                {
                    sd.ReadSByte();
                    tables.Remove(tableName);
                }
            }
        }

        internal void IsToken(string tableName, DataTable table, bool temporary)
        {
            RemoveTable(tableName);
            // A bare table gets no filter, sort or distinct, and the temporary flag becomes the
            // resync flag that RaiseEvents checks.
            tables[tableName] = new SubDictionary(tableName, new ThreadIDHelper(tableName, null, table, temporary), "", "", "", true, temporary, log); 
        }

        internal void ConstructType(string tableName, DataView view, bool temporary)
        {
            RemoveTable(tableName);
            // The view's RowFilter and Sort are reused as the entry's filter and sort strings.
            tables[tableName] = new SubDictionary(tableName, new ThreadIDHelper(tableName, null, view.Table, temporary), view.RowFilter, view.Sort, "", true, temporary, log); 
        }

        internal void NodesInserted(string tableName, SubDictionary subData)
        {
            RemoveTable(tableName);
            tables[tableName] = subData;
        }

        internal void GetStats(string tableName, VirtualDataTable table, bool temporary)
        {
            RemoveTable(tableName);
            // temporary sets both ownership and resync, so a non-temporary table is not disposed
            // by ReadSByte unless filtering made a copy of it.
            tables[tableName] = new SubDictionary(tableName, table, "", "", "", temporary, temporary, log); 
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing, and the lookup ignores case.
        /// </summary>
        internal SubDictionary this[string tableName]
        {
            get
            {
                SubDictionary cd;
                if (tables.TryGetValue(tableName, out cd)) return cd;
                return null;
            }
        }

        internal int RawUrl
        {
            get { return tables.Count; }
        }

        #region Members
        private Dictionary<string, SubDictionary> tables;
        private bool autoClearSubReports;
        private ComLogManager log;
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases data but leaves the entries in the dictionary.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;

            if (autoClearSubReports)
            {
                foreach (SubDictionary cd in tables.Values) cd.ReadSByte();
            }
        }
        #endregion

        public Dictionary<string, SubDictionary>.ValueCollection HasBeenSet
        {
            get
            {
                return tables.Values;
            }
        }
    }
    #endregion

}
