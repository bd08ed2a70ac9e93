/*
 * Keeps a case-insensitive map from names to ParameterData entries. Each registering method first
 * runs the release check on any entry already stored under that name, then stores the new entry.
 * The new entry is built from a DataTable, from a DataView's table with its row filter and sort,
 * or from a VirtualDataTable, or it is passed in ready-made. When the visitor owns its data,
 * CountEnum is called on entries as they are released, cleared or disposed. Otherwise no entry is
 * touched beyond the map being cleared in GetIndexer.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class TypeVisitor : IDisposable
    {
        private readonly bool OwnsData;
        private readonly Entity3 Owner;
        readonly Dictionary<string, ParameterData> DataSources;

        internal TypeVisitor(bool ownsData, Entity3 owner)
        {
            OwnsData = ownsData;
            // Lookups ignore case, so "Orders" and "orders" name the same entry.
            DataSources = new Dictionary<string, ParameterData>(StringComparer.OrdinalIgnoreCase);
            Owner = owner;
        }


        internal void GetIndexer()
        {
            if (OwnsData)
                foreach (ParameterData d in DataSources.Values)
                    d.CountEnum();
            // Clears in both modes, so the map is emptied even when the entries were not given
            // their CountEnum call.
            DataSources.Clear();
        }

        internal void LoadPostData()
        {
            if (!OwnsData)
                return;

            // Keys are copied into a list first because ReleaseSource removes entries, and
            // removing from a Dictionary while enumerating it throws.
            foreach (string name in new List<string>(DataSources.Keys))
            {
                ReleaseSource(name, FinalPass: true);
            }
        }

        private void ReleaseExisting(string name)
        {
            ReleaseSource(name, FinalPass: false);
        }

        private void ReleaseSource(string name, bool FinalPass)
        {
            if (!OwnsData) return;

            ParameterData d = this[name];
            if (d != null)
            {
                // ConstantValue entries are released on any pass, but Member1 entries only outside
                // the final pass, so an entry with only Member1 set survives LoadPostData.
                if (d.ConstantValue || (!FinalPass && d.Member1))
                {
                    d.CountEnum();
                    DataSources.Remove(name);
                }
            }
        }

        internal void ToSlaveOk(string name, DataTable table, bool disposeTable)
        {
            // If the existing entry is not released here, the assignment below replaces it without
            // a CountEnum call.
            ReleaseExisting(name);
            DataSources[name] = new ParameterData(name, new ArraySeq(name, null, table, disposeTable), "", "", "", true, disposeTable, Owner);
        }

        internal void GetResponse(string name, DataView view, bool disposeTable)
        {
            ReleaseExisting(name);
            // Only the view's table, RowFilter and Sort are carried over; the view object itself
            // is not stored.
            DataSources[name] = new ParameterData(name, new ArraySeq(name, null, view.Table, disposeTable), view.RowFilter, view.Sort, "", true, disposeTable, Owner);
        }

        internal void UpdateBookmark(string name, ParameterData source)
        {
            ReleaseExisting(name);
            DataSources[name] = source;
        }

        internal void AddFermionTerm(string name, VirtualDataTable table, bool disposeTable)
        {
            ReleaseExisting(name);
            DataSources[name] = new ParameterData(name, table, "", "", "", disposeTable, disposeTable, Owner);
        }

        internal ParameterData this[string Param1]
        {
            get
            {
                ParameterData result = null;
                // A missing name yields null rather than throwing.
                if (DataSources.TryGetValue(Param1, out result)) return result;
                return null;
            }
        }

        internal int DatabaseSchema
        {
            get
            {
                return DataSources.Count;
            }
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Entries stay in the map after this, because Dispose does not clear it.
                if (OwnsData)
                    foreach (ParameterData d in DataSources.Values)
                        d.CountEnum();
            }
        }
        #endregion

        public Dictionary<string, ParameterData>.ValueCollection TypeMaps
        {
            get
            {
                return DataSources.Values;
            }
        }
    }
}
