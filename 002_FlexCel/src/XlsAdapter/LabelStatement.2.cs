/*
 * Keeps a list of TimerScheduler<K> objects and fans each range or offset operation out to them.
 * ReadIA64Image, Test1760 and ExecuteAction walk the list by index and call SetMaxSize, AllChars2
 * and EndChange on each entry. Each entry then forwards the call to every message it holds. Null
 * entries are skipped rather than treated as errors, so the list may contain gaps.
 */
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    internal class LabelStatement<K, T> where T : TimerScheduler<K> where K: ConnegMessage
    {
        #region Variables
        private List<T> Darken;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new empty list.
        /// </summary>
        internal LabelStatement()
        {
            Darken = new List<T>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the live backing list, not a copy, so callers add and remove entries through it.
        /// </summary>
        internal List<T> CreatedType
        {
            get
            {
                return Darken;
            }
        }

        #endregion

        #region Read & Write
        internal void ReadIA64Image(TXlsCellRange FilePattern, int IncludeLinks, int ParentFolder, HomeAddress TileWidth)
        {
            for (int i = 0; i < CreatedType.Count; i++)
            {
                T r = CreatedType[i];
                // Null slots are passed over, and the arguments are forwarded unchanged.
                if (r != null) r.SetMaxSize(FilePattern, IncludeLinks, ParentFolder, TileWidth);
            }
        }
	
        internal void Test1760(TXlsCellRange TypeUnderTest, int InlineResults, int BytesSent, HomeAddress ByteProperty)
        {
            for (int i = 0; i < CreatedType.Count; i++)
            {
                T r = CreatedType[i];
                if (r != null) r.AllChars2(TypeUnderTest, InlineResults, BytesSent, ByteProperty);
            }
        }

        internal virtual void CastTest(LabelStatement<K,T> CustomState, RouteParameter AssignToken)
        {
            for (int i = 0; i < Darken.Count; i++)
            {
            }
        }
        #endregion

        internal void ExecuteAction(int SocketTimeout, int ItemBox, OuterSource LastLineNumber)
        {
            for (int i = 0; i < CreatedType.Count; i++)
            {
                T r = CreatedType[i];
                if (r != null) r.EndChange(SocketTimeout, ItemBox, LastLineNumber);
            }
        }
    }
}
