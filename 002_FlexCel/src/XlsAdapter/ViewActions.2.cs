/*
 * Base for collections of child items that also keep a filtered copy of attribute entries taken
 * from a ScopedCode, so they can be written out again later. SchedulePurge captures the entries,
 * ToNullableType writes them followed by each child, and Logical4 clones the collection through
 * InflateMembers, which subclasses supply. The attribute array stays null until SchedulePurge
 * runs, and ToNullableType writes nothing in that case.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    //Changes to this class should be reviewed in UacHelper
    /// <summary>
    /// Base classs for Autofilter collections.
    /// </summary>
    internal abstract class ViewActions<T> where T: CharRope 
	{
		#region Variables
		/// <summary>
		/// Null until SchedulePurge runs; ToNullableType writes the entries back out.
		/// </summary>
		private SeatQuantity[] IsCachePublic;
        protected List<T> SecondPage;

        #endregion

        #region constructors
        protected ViewActions()
		{
            SecondPage = new List<T>();
        }
        #endregion


        #region Properties
        internal abstract long CheckedToken {get;}

        #endregion

        #region Methods
        internal abstract ViewActions<T> InflateMembers();

		/// <summary>
		/// Keeps every entry except those named id, invalid, refreshOnLoad or upgradeOnRefresh.
		/// With IsSecure set, an entry built from "invalid" and "true" is put first, so the flag
		/// comes from IsSecure rather than from the source.
		/// </summary>
		protected void SchedulePurge(ScopedCode KeyVals, bool IsSecure)
		{
			List<SeatQuantity> l = new List<SeatQuantity>();
			if (IsSecure)
			{
				l.Add(new SeatQuantity("", "invalid", "true", ""));
			}

			foreach (SeatQuantity vx in KeyVals.AppendToString())
			{
				if (vx.RegisterSingle != "id" && vx.RegisterSingle != "invalid" && vx.RegisterSingle != "refreshOnLoad" && vx.RegisterSingle != "upgradeOnRefresh")
				{
					l.Add(vx);
				}
			}

            IsCachePublic = l.ToArray();
        }

        /// <summary>
        /// Writes nothing when no attributes were captured. Otherwise the output sits between
        /// GetRecordCount and VerifyNotRegex: captured attributes first, then the two refresh flags
        /// when ArrayLength is set, then each child in list order.
        /// </summary>
        internal void ToNullableType(TypeParser TestProperty1, string WrappedNode, bool ArrayLength)
		{
			if (IsCachePublic == null) return;

            TestProperty1.GetRecordCount(WrappedNode, true);
			foreach (SeatQuantity vx in IsCachePublic)
			{
                // Namespace declarations are skipped, and cacheId is written from the current
                // CheckedToken rather than the captured value.
                if (vx.IsLoop != "http://www.w3.org/2000/xmlns/")
                {
                    if (vx.RegisterSingle == "cacheId")
                    {
                        TestProperty1.MDCTest2("cacheId", this.CheckedToken);
                    }
                    else
                    {
                        TestProperty1.Backslashes(vx.FolderErrors, vx.IsLoop, vx.RegisterSingle, vx.ClassPattern);
                    }
                }
			}

			if (ArrayLength)
			{
				TestProperty1.ApplyToAll("refreshOnLoad", true);
				TestProperty1.ApplyToAll("upgradeOnRefresh", true);
			}

            foreach (T ann in SecondPage)
			{
                ann.SetStrictMode(TestProperty1);
			}
            TestProperty1.VerifyNotRegex();
        }

        internal void TestBoolean(TXlsCellRange HasError, int Partitions, int CaretBlinkTime, JsonPosition DebugModule)
		{
            for (int i = 0; i < SecondPage.Count; i++)
			{
                T ann = SecondPage[i];

				if (ann == null) continue;

				ann.ProcessExtends(HasError, Partitions, CaretBlinkTime, DebugModule);
			}
		}

        internal void ResolveUrl(TXlsCellRange ReadAs, int MoreBlarg, int Business, JsonPosition OpenWindows)
		{
            for (int i = 0; i < SecondPage.Count; i++)
			{
                T ann = SecondPage[i];

				if (ann == null) continue;

				ann.AddHeaders(ReadAs, MoreBlarg, Business, OpenWindows);
			}
		}

        internal void TryDequeue(int FireTimestamp, int NotBetween, TPaneSelectionList BestFriend)
		{
            for (int i = 0; i < SecondPage.Count; i++)
			{
                T ann = SecondPage[i];

				if (ann == null) continue;

				ann.GetIndent(FireTimestamp, NotBetween, BestFriend);
			}
		}

        /// <summary>
        /// Clones through InflateMembers. Each non-null child is converted with
        /// FileFormat.GetTheType and added, so null entries are dropped from the copy. The
        /// attribute array is copied into a new array, so later changes to either array's slots do
        /// not affect the other.
        /// </summary>
        internal virtual ViewActions<T> Logical4(JsonPosition Relations)
        {
            ViewActions<T> IsContextItemUsed = this.InflateMembers();
            for (int i = 0; i < this.SecondPage.Count; i++)
            {
                T ann = this.SecondPage[i];

                if (ann == null) continue;

                IsContextItemUsed.SecondPage.Add((T)FileFormat.GetTheType(ann, Relations));
            }

            if (this.IsCachePublic != null)
            {
                IsContextItemUsed.IsCachePublic = new SeatQuantity[this.IsCachePublic.Length];
                for (int i = 0; i < this.IsCachePublic.Length; i++)
                {
                    IsContextItemUsed.IsCachePublic[i] = this.IsCachePublic[i];
                }
            }

            return IsContextItemUsed;
        }
        #endregion
    }
}
