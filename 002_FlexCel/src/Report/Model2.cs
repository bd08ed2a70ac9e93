/*
 * Maps names to AssemblyInfo values, ignoring case, and enumerates the names only.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class Model2 : IEnumerable<string>
    {
        private Dictionary<string, AssemblyInfo> Underlying;

        internal Model2()
        {
            Underlying = new Dictionary<string, AssemblyInfo>(StringComparer.OrdinalIgnoreCase);
        }

        internal void IsFull()
        {
            Underlying.Clear();
        }

        /// <summary>
        /// Adds or replaces, so a name that differs only in case overwrites the earlier entry.
        /// </summary>
        internal void HexValue(string UseCheckpoints, AssemblyInfo Mscorlib)
        {
            Underlying[UseCheckpoints] = Mscorlib;
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        internal AssemblyInfo this[string MessageHandler]
        {
            get
            {
                AssemblyInfo Mscorlib = null;
                if (Underlying.TryGetValue(MessageHandler, out Mscorlib)) return Mscorlib;
                return null;
            }
        }

        internal int ZipCode
        {
            get { return Underlying.Count; }
        }

        #region IEnumerable<string> Members

        /// <summary>
        /// Enumerates the live key collection, so calling HexValue or IsFull during a loop makes
        /// the enumerator throw InvalidOperationException.
        /// </summary>
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return Underlying.Keys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Underlying.Keys.GetEnumerator();
        }

        #endregion
    }
}
