/*
 * Holds a list of HttpUtility items and forwards each range, rename and scan call to every
 * non-null item in list order, and each item passes the call on to its own children. AdvanceStage
 * copies the items into another instance through each item's IsPartialOnly, using the given cache.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class FakeReadIndex<K, T> where K: GroupMatcher where T: HttpUtility<K>
    {
		#region Private Variables
        /// <summary>
        /// Entries may be null, and every loop skips them. The list is handed out directly by
        /// IsUnicodeClass, so callers add items to this same list.
        /// </summary>
        private List<T> DaysName;
		#endregion


        internal FakeReadIndex()
            : base()
        {
            DaysName = new List<T>();
        }

		#region Properties
		
        internal List<T> IsUnicodeClass
        {
            get { return DaysName; }
        }

        
        #endregion

        #region Internal Methods

		internal void UnloadClass(TXlsCellRange TextForeground, int IsSilhouette, int RegisterText, TDrawingGroupCache IndentBlocks)
        {
			for (int i = 0; i < IsUnicodeClass.Count; i++)
			{
				T g = IsUnicodeClass[i];
				if (g != null)
				{
					g.PseudoClass(TextForeground, IsSilhouette, RegisterText, IndentBlocks);
				}
			}
		}

		internal void HandleRenamed(TXlsCellRange Counter6, int PrivateSetter, int Jobdatamap, TDrawingGroupCache UsingToken)
		{
			for (int i = 0; i < IsUnicodeClass.Count; i++)
			{
				T g = IsUnicodeClass[i];
				if (g != null)
				{
					g.Errmsg(Counter6, PrivateSetter, Jobdatamap, UsingToken);
				}
			}
		}

        internal void GetColumns(string PeopleList, string AverageColor)
        {
            for (int i = 0; i < IsUnicodeClass.Count; i++)
            {
                T g = IsUnicodeClass[i];
                if (g != null)
                {
                    g.MatchProperty(PeopleList, AverageColor);
                }
            }
        }

        /// <summary>
        /// Appends copies to the target instead of replacing its list, so existing entries in the
        /// target are kept. A null entry is copied as null.
        /// </summary>
        internal virtual void AdvanceStage(FakeReadIndex<K, T> MetaReadRole, TDrawingGroupCache IsBuiltIn)
        {
            for (int i = 0; i < DaysName.Count; i++)
            {
                // The cast to T throws if IsPartialOnly returns an object that is not a T.
                MetaReadRole.DaysName.Add(DaysName[i] == null ? default(T) : (T)DaysName[i].IsPartialOnly(IsBuiltIn));
            }
        }

        internal void DropAllIndexes(int JsonConvert, int IsHoisted, ScanMode SiteUrl)
        {
            for (int i = 0; i < IsUnicodeClass.Count; i++)
            {
                T g = IsUnicodeClass[i];
                if (g != null)
                {
                    g.BasicAuth(JsonConvert, IsHoisted, SiteUrl);
                }
            }
        }
        #endregion
    }
}
