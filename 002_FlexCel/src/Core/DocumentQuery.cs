using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Implements a search tree.
    /// </summary>
    internal class DocumentQuery
    {
        private IComparer<char> Prepare2;
        private DockedPane DoWhilePattern;
        private bool LightDataType;

        /// <summary>
        /// Creates an empty DocumentQuery.
        /// </summary>
        /// <param name="PageSize">Comparer used to order the nodes (char will be compared using this)</param>
        /// <param name="SendFailureIn">Set this as true to match the words from the end</param>
        public DocumentQuery(IComparer<char> PageSize, bool SendFailureIn)
        {
            Prepare2 = PageSize;
            DoWhilePattern = new DockedPane(PageSize);
            LightDataType = SendFailureIn;
        }

        /// <summary>
        /// Creates a new Document Query. In Order to search a word, it is faster to create a DocumentQuery than scanning the
        /// word list many times.
        /// </summary>
        /// <param name="Street1">A list with the words that we want to search for.</param>
        /// <param name="PropertyMaps">True if case should be preserved, false if we want a case insensitive search</param>
        /// <param name="RemoveMethod">True if we want to match words from the end. Words can be searched only in one direction, not both.</param>
        public DocumentQuery(string[,] Street1, bool PropertyMaps, bool RemoveMethod)
        {
            IComparer<char> Comp;
            if (PropertyMaps) Comp = Comparer<char>.Default;
            else Comp = new PosConverter();

            Prepare2 = Comp;
            LightDataType = RemoveMethod;
            DoWhilePattern = new DockedPane(Comp);

            // A null word table yields an empty tree; every cell of the 2D table is indexed, null
            // or empty cells being skipped by GetCaption.
            if (Street1 == null) return;
            for (int j = 0; j < Street1.GetLength(0); j++)
            {
                for (int i = 0; i < Street1.GetLength(1); i++)
                {
                    GetCaption(Street1[j, i]);
                }
            }
        }

        /// <summary>
        /// Adds a word to the DocumentQuery.
        /// </summary>
        /// <param name="AsNullableGuid">The string to index</param>
        public void GetCaption(string AsNullableGuid)
        {
            // Empty words are ignored, so the root never gets marked as a word end and a match
            // length is never 0 by a match.
            if (String.IsNullOrEmpty(AsNullableGuid)) return;
            DockedPane DockedPane = DoWhilePattern;
            if (LightDataType)
            {
                // For backward matching, words are stored reversed so a walk from the end of the
                // text follows them.
                for (int i = AsNullableGuid.Length - 1; i >= 0; i--)
                {
                    DockedPane = DockedPane.AddService(AsNullableGuid[i]);
                }
            }
            else
            {
                foreach (char a in AsNullableGuid)
                {
                    DockedPane = DockedPane.AddService(a);
                }
            }
            DockedPane.RequestToken = true;
        }

        /// <summary>
        /// Returns the Length of the match that begins at MapFunction. If no match is found, 0 is returned.
        /// Matches are done in the direction specified in the constructor (from lef to right, or from right to left).
        /// </summary>
        /// <param name="ExpectedType">The string that should be matched agains the DocumentQuery.</param>
        /// <param name="MapFunction">The index at which the matching should start (could be the first position, or the last depending on how
        /// the DocumentQuery was constructed)</param>
        /// <returns>The length of the match that begins at the specified position, or 0 if no match is found</returns>
        public int SetAsIncoming(string ExpectedType, int MapFunction)
        {
            if (LightDataType) return Split1(ExpectedType, MapFunction);

            int iLastMatch = 0;
            DockedPane DockedPane = DoWhilePattern;

            // Keeps walking after a match to find the longest one. Example: with "ab" and "abcd"
            // stored, "abcx" gives 2.
            for (int i = MapFunction; i < ExpectedType.Length; i++)
            {
                DockedPane = DockedPane.FromObjectUri(ExpectedType[i]);
                // The walk stops at the first character without a child; the last complete word
                // seen is returned.
                if (DockedPane == null) return iLastMatch;
                if (DockedPane.RequestToken) iLastMatch = i - MapFunction + 1;
            }
            return iLastMatch;
        }

        /// <summary>
        /// Mirror of the forward walk: starts at the given index and moves toward 0, the length
        /// counting the start character.
        /// </summary>
        private int Split1(string RequestUri, int InitialValue)
        {
            int iLastMatch = 0;
            DockedPane DockedPane = DoWhilePattern;

            for (int i = InitialValue; i >= 0; i--)
            {
                DockedPane = DockedPane.FromObjectUri(RequestUri[i]);
                if (DockedPane == null) return iLastMatch;
                if (DockedPane.RequestToken) iLastMatch = (InitialValue - i) + 1;
            }
            return iLastMatch;
        }
    }
}
