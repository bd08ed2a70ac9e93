/*
 * Case-insensitive lookup tables and small holders used by the report engine. The three dictionary
 * types compare keys with OrdinalIgnoreCase, so "Total" and "TOTAL" are the same key.
 * OracleDelegate pairs one such string table with a FieldGetter, and BulgeEffect and
 * ResolveContext receive it. RefSym maps names to MyBinaryReader entries, each holding an adapter,
 * a culture and a flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace FlexCel.Report
{
    sealed class Contributor: Dictionary<string, TFlexCelUserFunction>
    {
        public Contributor()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    sealed class NLogLogger: Dictionary<string, TUserFunctionDictionary>
    {
        public NLogLogger()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    sealed class SparkleProcess: Dictionary<string, string>
    {
        public SparkleProcess()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    class OracleDelegate
    {
        internal SparkleProcess SemErr;
        internal FieldGetter UriRouter;

        internal OracleDelegate(SparkleProcess values, FieldGetter getter)
        {
            SemErr = values;
            UriRouter = getter;
        }
    }

    class MyBinaryReader
    {
        internal IDbDataAdapter NewBody;
        internal CultureInfo ImportLess;
        internal bool JtMiter;

        internal MyBinaryReader(IDbDataAdapter adapter, CultureInfo culture, bool flag)
        {
            NewBody = adapter;
            ImportLess = culture;
            JtMiter = flag;
        }
    }

    /// <summary>
    /// Registry of named adapter entries; names are matched ignoring case.
    /// </summary>
    class RefSym : IEnumerable<string>, IEnumerable
    {
        private Dictionary<string, MyBinaryReader> MinusRole;

        internal RefSym()
        {
            MinusRole = new Dictionary<string, MyBinaryReader>(StringComparer.OrdinalIgnoreCase);
        }

        internal void ReturnPort()
        {
            MinusRole.Clear();
        }

        /// <summary>
        /// Uses indexer assignment, so adding a name that already exists in any casing replaces the
        /// earlier entry instead of throwing.
        /// </summary>
        internal void GetXmlContents(string name, MyBinaryReader value)
        {
            MinusRole[name] = value;
        }

        internal MyBinaryReader this[string name]
        {
            get
            {
                // An unknown name gives null rather than an exception.
                MyBinaryReader result = null;
                if (MinusRole.TryGetValue(name, out result)) return result;
                return null;
            }
        }

        internal int SignReturnTo
        {
            get
            {
                return MinusRole.Count;
            }
        }

        /// <summary>
        /// Enumerates only the names, in the order the dictionary returns them.
        /// </summary>
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return MinusRole.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return MinusRole.Keys.GetEnumerator();
        }
    }
}
