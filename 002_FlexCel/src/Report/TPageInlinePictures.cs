/*
 * Provides three case-insensitive string-keyed containers. TraceTarget is a plain map from names
 * to objects. SettingsModule maps names to IndexKeys and returns null for a missing name.
 * ReplayNetwork maps names to database parameters and throws for a missing name. Both of the last
 * two enumerate only their key names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;

#pragma warning disable 1591 // These are internal classes, so no need to document them.

namespace FlexCel.Report
{
    #region TTags
    internal sealed class TraceTarget : Dictionary<string, object>
    {
        public TraceTarget()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    #endregion

    #region TUserProperties
    internal class SettingsModule : IEnumerable<string>
    {
        private readonly Dictionary<string, IndexKeys> ConfirmMore;

        internal SettingsModule()
        {
            ConfirmMore = new Dictionary<string, IndexKeys>(StringComparer.OrdinalIgnoreCase);
        }

        internal void FetchDBRef()
        {
            ConfirmMore.Clear();
        }

        /// <summary>
        /// Adds the entry or replaces an existing one, including one whose name differs only in
        /// letter case.
        /// </summary>
        internal void OtherFlags(string ProfileName, IndexKeys HookFormSubmit)
        {
            ConfirmMore[ProfileName] = HookFormSubmit;
        }
        /// <summary>
        /// Returns null for a missing name rather than throwing.
        /// </summary>
        internal IndexKeys this[string CryptoKeyStore]
        {
            get
            {
                IndexKeys TheUda = null;
                if (ConfirmMore.TryGetValue(CryptoKeyStore, out TheUda)) return TheUda;
                return null;
            }
        }

        internal int OverloadedData
        {
            get { return ConfirmMore.Count; }
        }

        #region IEnumerable Members

        /// <summary>
        /// Yields only the names, in the dictionary's own order, which is not specified.
        /// </summary>
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return ConfirmMore.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ConfirmMore.Keys.GetEnumerator();
        }

        #endregion
    }
    #endregion

    #region TSqlParameterCollection
    internal class ReplayNetwork : IEnumerable<string>
    {
        private readonly Dictionary<string, System.Data.IDbDataParameter> Admins;

        internal ReplayNetwork()
        {
            Admins = new Dictionary<string, System.Data.IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
        }

        internal void CompileModule()
        {
            Admins.Clear();
        }

        /// <summary>
        /// Adds the parameter or replaces an existing one, including one whose name differs only in
        /// letter case.
        /// </summary>
        internal void GetOverlayIcon(string LogUserName, IDbDataParameter DeleteEmails)
        {
            Admins[LogUserName] = DeleteEmails;
        }
        /// <summary>
        /// A missing name throws ErrSqlParameterNotFound. Enumerating the keys first lets callers
        /// avoid that.
        /// </summary>
        internal IDbDataParameter this[string CountyName]
        {
            get
            {
                IDbDataParameter P = null;
                if (!Admins.TryGetValue(CountyName, out P)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, CountyName);
                return P;
            }
        }

        internal int LoggerFactory
        {
            get { return Admins.Count; }
        }

        #region IEnumerable Members

        public IEnumerator<string> GetEnumerator()
        {
            return Admins.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Admins.Keys.GetEnumerator();
        }

        #endregion
    }
    #endregion
}
