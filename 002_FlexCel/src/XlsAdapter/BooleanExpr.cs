/*
 * Stores border records by index, maps each distinct value to one index, and counts how many users
 * share each slot. ReadTrimLock appends loaded records, OnCollapsing reuses or adds a shared
 * entry, ReadFromQueue replaces a slot's value, and TestFloor moves a user onto the index the
 * dictionary holds for an equal value. The list and the counts must stay index-aligned.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class will remove duplicated borders from the border list.
    /// </summary>
    internal class BooleanExpr
    {
        private readonly CallStackPanel UsageCount;
        private readonly List<TFlxBorders> BorderList;
        private readonly Dictionary<TFlxBorders, int> BorderIndex;
        #region Ctor

        internal BooleanExpr()
        {
            BorderList = new List<TFlxBorders>(1000);
            BorderIndex = new Dictionary<TFlxBorders, int>(1000);
            UsageCount = new CallStackPanel();
        }

        #endregion

        #region Privates
        /// <summary>
        /// A slot used at most once is overwritten in place. Its dictionary entry moves only if
        /// this slot owned the old value, since another equal slot may be the owner.
        /// </summary>
        internal int ReadFromQueue(int Index, TFlxBorders NewBorders)
        {
            if (UsageCount[Index] <= 1)
            {
                int Owner;
                if (BorderIndex.TryGetValue(BorderList[Index], out Owner) && Owner == Index)
                {
                    BorderIndex.Remove(BorderList[Index]);
                    BorderIndex[NewBorders] = Index;
                }

                BorderList[Index] = NewBorders;
                UsageCount[Index] = 1;
                return Index;            
            }
            else
            {
                // For a shared slot, say with count 2 at Index 3, if OnCollapsing returns 5 then
                // slot 3 drops to 1 and keeps its value for its other user.
                int NewIndex = OnCollapsing(NewBorders);

                if (NewIndex != Index) UsageCount[Index]--;
                return NewIndex;
            }
        }




        #endregion

        internal TFlxBorders this[int Index] { get { return BorderList[Index]; } }


        public int TitleCaps { get { return BorderList.Count; } }


        public void ReadTrimLock(TFlxBorders Borders)
        {
            BorderList.Add(Borders);
            // A later equal value overwrites the dictionary entry, so the last index wins.
            BorderIndex[Borders] = BorderList.Count - 1;
            UsageCount.Add(1);
        }

        public int OnCollapsing(TFlxBorders Borders)
        {
            int existingIndex;
            
            if (BorderIndex.TryGetValue(Borders, out existingIndex))
            {
                UsageCount[existingIndex]++;
                return existingIndex;
            }

            // A clone is stored, so later changes to the caller's object leave the stored entry
            // and its key intact.
            TFlxBorders newBrd = (TFlxBorders)Borders.Clone();
            BorderList.Add(newBrd);
            BorderIndex[newBrd] = BorderList.Count - 1;
            UsageCount.Add(1);
            return BorderList.Count - 1;
        }
            
        internal int TestFloor(int Index)
        {
            // Index 0 and below are returned unchanged.
            if (Index <= 0) return Index;
            int existingIndex;

            TFlxBorders key = BorderList[Index];
            if (!BorderIndex.TryGetValue(key, out existingIndex)) return Index;

            if (existingIndex == Index) return Index;

            if (UsageCount[Index] > 0) UsageCount[Index]--;
            UsageCount[existingIndex]++;

            return existingIndex;
        }

    }
}
