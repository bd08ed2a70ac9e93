/*
 * Wraps a List of CultureInfoDTO entries for index-based access. Every structural change raises
 * the Inherit flag. CleanUpName, GetTokenType and ColorLiterals pass their arguments on to each
 * entry in list order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// List of entries kept in insertion order until Reactivate sorts it with ActiveEvals.
    /// OutputWriter is set only by sorting and cleared by appending; Inherit is set by every
    /// structural change.
    /// </summary>
    internal class DifferentItem2<T> where T: CultureInfoDTO
    {
    #region Private Vars
        protected List<T> MaxBufferPages;

        /// <summary>
        /// This is the comparer Reactivate sorts with. When it is null, List.Sort falls back to
        /// Comparer&lt;T&gt;.Default.
        /// </summary>
        protected IComparer<T> ActiveEvals;
        /// <summary>
        /// ReadObject and indexer assignment leave this flag unchanged.
        /// </summary>
        protected bool OutputWriter;
        /// <summary>
        /// No method here resets this flag to false.
        /// </summary>
        protected bool Inherit;
    #endregion

        #region Public methods
        internal DifferentItem2()
        {
            OutputWriter = false;
            MaxBufferPages = new List<T>();
        }

        internal void OnNewRequest(T LowerDashes)
        {
            MaxBufferPages.Add(LowerDashes);
            OutputWriter = false;
            Inherit = true;
        }

        internal void ReadObject(int TokenIssuer, T Encodings)
        {
            // An index equal to StringC appends the entry. A larger index throws
            // ArgumentOutOfRangeException.
            MaxBufferPages.Insert(TokenIssuer, Encodings);
            Inherit = true;
        }

        protected void GetObjectType(T ExpiresColumn, int IssueMarker)
        {
            MaxBufferPages[IssueMarker] = ExpiresColumn;
            Inherit = true;
        }

        internal T this[int SpaceId]
        {
            get
            {
                return MaxBufferPages[SpaceId];
            }
            set
            {
                GetObjectType(value, SpaceId);
            }
        }

        internal int StringC
        {
            get
            {
                return MaxBufferPages.Count;
            }
        }

        internal void CleanUpName(TXlsCellRange IsGetter, int TableEndpoint, int AuthorCountry, FooLayout IgnoreAreaUrl, bool CurrentSchemas)
        {
            // StringC is re-read on every pass, so the loop follows the list's current length.
            for(int i = 0; i < StringC; i++)
            {
                this[i].NotNullSubtype(IsGetter, TableEndpoint, AuthorCountry, IgnoreAreaUrl, CurrentSchemas);
            }
        }

        internal void GetTokenType(TXlsCellRange HasRows, int ExitToken, int SpaMassage, FooLayout IntValues)
        {
            for(int i = 0; i < StringC; i++)
            {
                this[i].YieldChars(HasRows, ExitToken, SpaMassage, IntValues);
            }
        }

        internal void ColorLiterals(string OnceOnly, string ArgTypes)
        {
            for(int i = 0; i < StringC; i++)
            {
                this[i].BoolComplex(OnceOnly, ArgTypes);
            }
        }

        internal void Reactivate()
        {
            // List.Sort is not stable, so entries that compare equal may change their relative
            // order.
            MaxBufferPages.Sort(ActiveEvals);
            OutputWriter = true;
            Inherit = true;
        }

        internal void CanTemplate(int NullOne)
        {
            MaxBufferPages.RemoveAt(NullOne);
            Inherit = true;
        }

        /// <summary>
        /// Removes the first equal entry only, and like the other changes sets Inherit when one is
        /// removed.
        /// </summary>
        internal void OneTimeCommand(T HasElements)
        {
            // Matching uses T's Equals, and nothing changes when no entry matches.
            if (MaxBufferPages.Remove(HasElements)) Inherit = true;
        }
        #endregion
    }
}
