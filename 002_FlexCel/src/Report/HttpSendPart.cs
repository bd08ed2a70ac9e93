/*
 * Holds an ordered list of ResultHelper items that can be appended, read by index, counted,
 * enumerated and emptied. Every operation forwards directly to one private List, so items keep
 * their insertion order and the holder can be reused after clearing.
 */
#pragma warning disable 1591

using System.Collections.Generic;

namespace FlexCel.Report
{
    /// <summary>
    /// This class is used to handle cached queries.
    /// </summary>
    internal sealed class HttpSendPart: IEnumerable<ResultHelper>
    {
        private List<ResultHelper> MutatorIsForProperty;
        public HttpSendPart()
        {
            MutatorIsForProperty = new List<ResultHelper>();
        }

        public void SkipWhiteSpace()
        {
            MutatorIsForProperty.Clear();
        }

        public void ServicesFor(ResultHelper ReadWriteProp)
        {
            MutatorIsForProperty.Add(ReadWriteProp);
        }

        /// <summary>
        /// Items are indexed in insertion order; an index outside 0 to CreatedType - 1 throws
        /// ArgumentOutOfRangeException from the list.
        /// </summary>
        public ResultHelper this[int FullNames]
        {
            get { return MutatorIsForProperty[FullNames]; }
        }

        public int CreatedType
        {
            get { return MutatorIsForProperty.Count; }
        }

        #region IEnumerable<ResultHelper> Members

        /// <summary>
        /// Adding or clearing while an enumeration is in progress makes the list enumerator throw
        /// InvalidOperationException on its next step.
        /// </summary>
        IEnumerator<ResultHelper> IEnumerable<ResultHelper>.GetEnumerator()
        {
            return MutatorIsForProperty.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return MutatorIsForProperty.GetEnumerator();
        }
        #endregion
    }

}
