/*
 * Keeps a case-insensitive map from variable names to ReliefData entries and decides when an
 * entry's table is released. Every add method first calls WithTypeName, which drops an existing
 * entry of that name if it is marked with SomeField2 or owns a cloned table, and then stores the
 * new entry under the name. Releasing through HideWidget, and removal by ReceiveMessage or
 * WithTypeName, happen only when the constructor flag is true. With the flag false, entries are
 * just overwritten or cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
    /// <summary>
    /// Keeps a list of variables that have already been serialized (with the Detail attribute in templates).
    /// </summary>
    internal class FromUnixTime : IDisposable
    {
        #region Fields
        /// <summary>
        /// When true, entries dropped by this collection have HideWidget called on them. When
        /// false, ReceiveMessage and ApplyNavigator do nothing, and VisitFieldSig and Dispose skip
        /// HideWidget.
        /// </summary>
        private bool ServiceAndApi;
        private WindowsNewLine ArgNamesCache;
        /// <summary>
        /// Keys use OrdinalIgnoreCase, so "Orders" and "ORDERS" refer to the same entry and the
        /// later add replaces the earlier one.
        /// </summary>
        private Dictionary<string, ReliefData> Filesystem;
        #endregion

        #region Constructors
        internal FromUnixTime(bool IsImplicit, WindowsNewLine ConsumerId)
        {
            ServiceAndApi = IsImplicit;
            Filesystem = new Dictionary<string, ReliefData>(StringComparer.OrdinalIgnoreCase);
            ArgNamesCache = ConsumerId;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The dictionary is emptied whatever the flag is. Only the release step depends on
        /// ServiceAndApi.
        /// </summary>
        internal void VisitFieldSig()
        {
            if (ServiceAndApi) foreach (var rDt in Filesystem.Values)
            {
                rDt.HideWidget();
            }
            Filesystem.Clear();
        }

        internal void ReceiveMessage() 
        {
            if (!ServiceAndApi) return;

            // The keys are copied first because ApplyNavigator removes from the dictionary inside
            // the loop. Enumerating Filesystem.Keys directly would throw on the first removal.
            var keys = new List<string>(Filesystem.Keys);
            foreach (string key in keys) 
            {
                // Passing true means only entries with SomeField2 set are removed. Entries that
                // merely own a cloned table survive this pass.
                ApplyNavigator(key, true);
            }           
        }

        private void WithTypeName(string CorType)
        {
            ApplyNavigator(CorType, false);
        }

        private void ApplyNavigator(string ReleaseNotes, bool LongValue)
        {
            if (!ServiceAndApi) return;          
            ReliefData rDt = this[ReleaseNotes];
            if (rDt != null)
            {
                // Example: an entry with SomeField2 false and ResetPalette true is removed when
                // its name is re-added (LongValue false), but it is kept by ReceiveMessage
                // (LongValue true).
                if (rDt.SomeField2 || (!LongValue && rDt.ResetPalette))
                {
                    rDt.HideWidget();
                    Filesystem.Remove(ReleaseNotes);
                }
            }
        }

        internal void CtorBlank(string IsApproved, DataTable Typename, bool CaseToken)
        {
            WithTypeName(IsApproved);
            // The DataTable is wrapped in a new ResourcePath and marked as cloned (true), so
            // HideWidget will dispose that wrapper later. CaseToken is used for the wrapper and
            // also becomes the ignoreConfiguration flag.
            Filesystem[IsApproved] = new ReliefData(IsApproved, new FlexCel.Core.ResourcePath(IsApproved, null, Typename, CaseToken), String.Empty, String.Empty,String.Empty, true, CaseToken, ArgNamesCache);
        }

        internal void DefineDocument(string SomeOtherParam, DataView Bindings, bool FavoriteTeams)
        {
            WithTypeName(SomeOtherParam);
            // The view's RowFilter and Sort become the entry's filter and sort. The wrapper is
            // built over the view's underlying Table, not the view itself.
            Filesystem[SomeOtherParam] = new ReliefData(SomeOtherParam, new FlexCel.Core.ResourcePath(SomeOtherParam, null, Bindings.Table, FavoriteTeams), Bindings.RowFilter, Bindings.Sort, String.Empty, true, FavoriteTeams, ArgNamesCache);
        }

        internal void ReadRecordType(string Manifest, ReliefData ExcludedDates )
        {
            WithTypeName(Manifest);
            Filesystem[Manifest] = ExcludedDates;
        }
        internal void FormatType(string SaveAs, VirtualDataTable IsBsonDocument, bool NextTableName) 
        {
            WithTypeName(SaveAs);
            // The same flag is passed as both the cloned marker and ignoreConfiguration, so a
            // caller-owned table should be passed with false.
            Filesystem[SaveAs] = new ReliefData(SaveAs, IsBsonDocument, String.Empty, String.Empty, String.Empty, NextTableName, NextTableName, ArgNamesCache);
        }
        #endregion

        #region Properties
        internal ReliefData this[string WasProcessed]
        {
            get
            {
                ReliefData res = null;
                // An unknown name returns null instead of throwing. ApplyNavigator relies on this.
                if (Filesystem.TryGetValue(WasProcessed, out res)) return res;
                return null;
            }
        }

        internal int AtLineStart
        {
            get { return Filesystem.Count; }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }
        /// <summary>
        /// Unlike VisitFieldSig, this releases tables but leaves the entries in the dictionary.
        /// </summary>
        protected virtual void Dispose(bool IncludeOutput)
        {
            if (!IncludeOutput) return;
            if (ServiceAndApi) foreach (ReliefData rDt in Filesystem.Values)
            {
                rDt.HideWidget();
            }

        }
        #endregion

        /// <summary>
        /// Returns the dictionary's live value collection, so it reflects later adds and removals.
        /// </summary>
        public Dictionary<string, ReliefData>.ValueCollection IsConnecting
        {
            get { return Filesystem.Values; }
        }

    }
}
