using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A sorted list of non-overlapping intervals.
    /// </summary>
    internal class UrlFixture<T> where T: LeaseAction, new()
    {
        #region Declarations

        /// <summary>
        /// Intervals kept sorted by start (Evaluated) and non-overlapping; every lookup relies on
        /// this order.
        /// </summary>
        private List<T> NextQueueNum;

        /// <summary>
        /// Largest valid position; positions above it are treated as outside the working range.
        /// </summary>
        private int MongoDefault = 0;

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="UrlFixture{T}">UrlFixture</see> class, using the given value as the largest value available.
        /// </summary>
        /// <param name="FooDependency">Largest value of the class.</param>
        public UrlFixture(int FooDependency)
        {
            MongoDefault = FooDependency;
            NextQueueNum = new List<T>();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Binary search on interval starts; returns the index on an exact match, otherwise
        /// -(insertion point + 1), so ~result is the insertion point.
        /// </summary>
        private int OutputNode(int LockTime)
        {
            int Xt = 0;
            int Xt3 = NextQueueNum.Count - 1;
            while (Xt <= Xt3)
            {
                // Example: Xt=0, Xt3=5 gives medadd=2.
                int medadd = (Xt + Xt3) / 2;
                int medval = NextQueueNum[medadd].Evaluated;
                if (medval < LockTime) { Xt = medadd + 1;}
                else if (medval > LockTime) { Xt3 = medadd - 1;}
                else
                {
                    return medadd;
                }
            }
            //While not found.
            return -(Xt + 1);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the number of intervals in the list.
        /// </summary>
        internal int FullNames
        {
            get
            {
                return NextQueueNum.Count;
            }
        }

        #endregion

        #region Members
        /// <summary>
        /// Finds the first interval that contains a given value in the list and returns it.
        /// </summary>
        /// <param name="OriginalObject">Value to look for.</param>
        /// <param name="FixedToken">Index where the interval containing Pos starts.</param>
        /// <returns>The Interval that contains Pos or Nil if not found.</returns>
        /// <remarks>If Pos is not in the list, GetIntervalIndex will assume it's on its preceding interval. 
        /// For example, if you have 10-20,30,40, and call GetIntervalIndex(22), the function will return the index where 
        /// the interval 10-20 starts.
        /// </remarks>
        internal T InferWithType(int OriginalObject, out int FixedToken)
        {
            FixedToken = 0;
            // Out-of-range values return null with FixedToken left at 0.
            if (OriginalObject < 0 || OriginalObject > MongoDefault) return null;

            //the position can be in any of the intervals;
            //or it can be in none. Or it can be outside the working section. Or before any interval...

            FixedToken = OutputNode(OriginalObject);
            if (FixedToken >= 0)
            {
                return NextQueueNum[FixedToken];
            }
            else
            {
                // ~FixedToken is the insertion point; minus one picks the interval starting just
                // before the value, which may or may not reach it.
                FixedToken = ~FixedToken - 1;
                // Only returned if that preceding interval's end (DumpResponse2) actually covers
                // the value; otherwise the value sits in a hole.
                if (FixedToken >= 0 && FixedToken < NextQueueNum.Count && NextQueueNum[FixedToken].Evaluated <= OriginalObject && NextQueueNum[FixedToken].DumpResponse2 >= OriginalObject)
                    return NextQueueNum[FixedToken];
                else return null;
            }
        }

        /// <summary>
        /// Adds an Interval to the list. If there is another interval that CanJoin this one, they will be joined in a single interval. 
        /// If not, it will be inserted and all other intervals after it will be shifted to the right.
        /// </summary>
        /// <param name="PreProperty">The value to add.</param>
        internal void AsInt32(T PreProperty)
        {
            // Clamp the new interval to 0..MongoDefault before searching, since InferWithType
            // rejects out-of-range starts.
            if (PreProperty.Evaluated < 0) PreProperty.Evaluated = 0;
            if (PreProperty.DumpResponse2 > MongoDefault) PreProperty.DumpResponse2 = MongoDefault;

            //Add the interval
            int Where = 0;
            T Next = InferWithType(PreProperty.Evaluated, out Where);
            // An interval ending exactly one before the new start is adjacent, so it can absorb
            // the new one if ExistsById allows it.
            if (Where >= 0 && NextQueueNum[Where].DumpResponse2 == PreProperty.Evaluated - 1 && NextQueueNum[Where].ExistsById(PreProperty))
                Next = NextQueueNum[Where];
            // Also try the previous slot, because for an unmatched start Where may point past the
            // adjacent interval.
            if (Where >= 1 && NextQueueNum[Where - 1].DumpResponse2 == PreProperty.Evaluated - 1 && NextQueueNum[Where - 1].ExistsById(PreProperty))
            {
                Where -= 1;
                Next = NextQueueNum[Where];
            }

            // Joinable: widen the existing interval instead of inserting, then reuse it as the
            // reference for the cleanup loop below.
            if (PreProperty.ExistsById(Next))
            {
                Next.DumpResponse2 = Math.Max(Next.DumpResponse2, PreProperty.DumpResponse2);
                PreProperty = Next;
            }
            else
            {
                //Here where = position before the new one or the intersecting one.
                if (Next != null)
                {
                    // Cuts the overlapping part out of Next and may move Where back by one, so the
                    // Where++ below lands after whatever remains.
                    SaveEditText(Next, ref Where, PreProperty.Evaluated, PreProperty.DumpResponse2);
                }
                Where++;
                NextQueueNum.Insert(Where, PreProperty);
            }

            //Here where is the first one before PreProperty
            //We have to remove everything thats over MyInterval.End and see if we need a join. 
            int hmerge = Where + 1;
            // Later intervals fully covered by the new end are dropped; a joinable neighbour is
            // merged; a partly overlapping one is trimmed to start after the end.
            while (hmerge < FullNames)
            {
                // Removing at hmerge moves the next interval into the same index, so hmerge is not
                // advanced.
                if (NextQueueNum[hmerge].DumpResponse2 <= PreProperty.DumpResponse2) NextQueueNum.RemoveAt(hmerge);
                else if (NextQueueNum[hmerge].Evaluated > PreProperty.DumpResponse2 + 1) break; //no need to merge
                else if (NextQueueNum[hmerge].ExistsById(PreProperty))
                {
                    PreProperty.DumpResponse2 = NextQueueNum[hmerge].DumpResponse2;
                    NextQueueNum.RemoveAt(hmerge);
                    return;
                }
                else
                {
                    //we have an intersection, change the intersected interval, we know it doesn't CanJoin him so he also does not intersect the newly added one.
                    NextQueueNum[hmerge].Evaluated = PreProperty.DumpResponse2 + 1;
                    // Trimmed interval still non-empty: keep it and stop.
                    if (NextQueueNum[hmerge].DumpResponse2 >= NextQueueNum[hmerge].Evaluated) break;
                    NextQueueNum.RemoveAt(hmerge);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns an Interval object from the list given a position
        /// </summary>
        /// <param name="DefaultCursor">Position on the interval we want</param>
        /// <returns>The Interval that contains Pos or Nil if not found.</returns>
        internal T Route1(int DefaultCursor)
        {
            int Where;
            return InferWithType(DefaultCursor, out Where);
        }


        /// <summary>
        /// Returns the Interval at a given index.
        /// </summary>
        /// <param name="TitleBar">Index on the list where the interval is.</param>
        /// <returns>The Interval at TitleBar.</returns>
        internal T ResolveIndexer(int TitleBar)
        {
            return NextQueueNum[TitleBar];
        }


        /// <summary>
        /// Clears the contents of the Interval list.
        /// </summary>
        internal void GetBlockList()
        {
            NextQueueNum.Clear();
        }

        /// <summary>
        /// Removes a given interval from the list. All intervals that are after that interval, will be shifted to the left and their positions changed.
        /// </summary>
        /// <param name="FilteredItems">Start of the interval to remove.</param>
        /// <param name="Manifest">End of the interval to remove.</param>
        internal void ArrangeCore(int FilteredItems, int Manifest)
        {
            // Pos is the last removed position; example: start 10, count 3 gives Pos 12.
            int Pos = FilteredItems + Manifest - 1;
            //Remove the interval
            int Where;
            T Next = InferWithType(FilteredItems, out Where);
            if (Next != null)
            {
                SaveEditText(Next, ref Where, FilteredItems, Pos);
            }
            int Kill = 0;
            //Now Where is the index of the element of the list after the one I modified (or delete)
            for (int i = Where + 1; i < NextQueueNum.Count; i++)
            {
                // Intervals lying completely inside the removed block are counted and deleted
                // after the loop.
                if (NextQueueNum[i].DumpResponse2 <= Pos) { Kill++; continue; } //all within the interval I'm removing is deleted

                //now I know FromInterval.End>Pos

                //no changes if the interval is after all the working sets. FromInterval.Begin<MongoDefault;
                
                if (NextQueueNum[i].Evaluated <= MongoDefault)
                    NextQueueNum[i].Evaluated -= Manifest;

                // A shifted interval that straddled the removed block starts at the block start.
                if (NextQueueNum[i].Evaluated < FilteredItems) NextQueueNum[i].Evaluated = FilteredItems;

                // Ends at MongoDefault - 1 or above are kept, so intervals reaching the end of the
                // range stay anchored there.
                if (NextQueueNum[i].DumpResponse2 < MongoDefault - 1)
                    NextQueueNum[i].DumpResponse2 -= Manifest;
            }

            if (Kill > 0)
            {
                //delete all intervals that got lost. 
                NextQueueNum.RemoveRange(Where + 1, Kill);
            }
            //see if with moving from his position he can now be joined on the left.
            if (Where >= 0 && Where + 1 < NextQueueNum.Count && NextQueueNum[Where].DumpResponse2 + 1 == NextQueueNum[Where + 1].Evaluated
                && NextQueueNum[Where].ExistsById(NextQueueNum[Where + 1]))
            {
                NextQueueNum[Where].DumpResponse2 = NextQueueNum[Where + 1].DumpResponse2;
                NextQueueNum.RemoveAt(Where + 1);
            }
        }

        /// <summary>
        /// Inserts a range in the list, all intervals that are after that interval, will be shifted to the right and their positions changed.
        /// </summary>
        /// <param name="NetworkWrites">Position where to insert the range.</param>
        /// <param name="ViewState">Size of the inserted range.</param>
        internal void ArrayMarshaler(int NetworkWrites, int ViewState)
        {
            int Where;
            T Prev = InferWithType(NetworkWrites, out Where);

            if (Prev != null)
            {
                //Now Where is the index of the element of the list before the one I modified (or delete) 
                if (Prev.Evaluated < NetworkWrites)
                {
                    T Aux = (T)Prev.TestPullAll();
                    Aux.Evaluated = NetworkWrites;
                    NextQueueNum.Insert(Where + 1, Aux);
                    Prev.DumpResponse2 = NetworkWrites - 1;
                }
                else
                {
                    // The found interval starts exactly at the insertion point, so it is shifted
                    // along with the rest.
                    Where--;
                }
            }

            // Every interval after Where moves right by ViewState.
            for (int i = NextQueueNum.Count - 1; i > Where; i--)
            {
                NextQueueNum[i].Evaluated += ViewState;
                NextQueueNum[i].DumpResponse2 += ViewState;
            }
        }
        #endregion

        #region Misc
        /// <summary>
        /// Clones the list.
        /// </summary>
        /// <param name="Extrainfo">List to clone from.</param>
        internal void DoDecode(UrlFixture<T> Extrainfo)
        {
            for (int i = 0; i < Extrainfo.FullNames; i++)
            {
                // Entries are copied through TestPullAll so the two lists do not share interval
                // objects.
                NextQueueNum.Add((T)Extrainfo.ResolveIndexer(i).TestPullAll());
            }

        }

        /// <summary>
        /// Makes a list of a given interval, using the original list as a blueprint.
        /// MapInterval will only use those intervals (full or clipped) that are inside From-To.
        /// If a location is inside a hole in the original list, NewValue will be called. 
        /// </summary>
        /// <param name="OnceProperties">Start of the range to map.</param>
        /// <param name="InnerScheduler">End of the range to map.</param>
        /// <param name="ProvenancePath">Action to call on each interval.</param>
        /// <param name="NumberToReturn">Function to call for intervals not in the source.</param>
        internal void AnalyzeNode(int OnceProperties, int InnerScheduler, Action<T> ProvenancePath, Func<int, int, T> NumberToReturn)
        {
            //The Range I'm working on is From..To. 
            //The slot I'm working on is [medval...medVT2], I'm assuming medval>=From and medVT2<=To
            //At the beginning of the function medval and medVT2 are storage variables that will be changed in the initializer
            //At the end of the cycle, I have to movo medval and medVT2 to the next interval.
            int SourceSlot;
            T SourceSlotInterval = InferWithType(OnceProperties, out SourceSlot);

            // medval jumps to medVT2 each pass, so the loop steps over whole slots, not single
            // positions.
            for (int medval = OnceProperties; medval <= InnerScheduler; medval++)
            {
                int medVT2;
                T AuxItem;
                if (SourceSlotInterval == null)
                {
                    // A hole reaches up to one before the next source interval, or up to
                    // InnerScheduler if none follows.
                    if (SourceSlot + 1 < FullNames)
                        medVT2 = Math.Min(NextQueueNum[SourceSlot + 1].Evaluated - 1, InnerScheduler); //one before next one.
                    else
                        medVT2 = InnerScheduler;

                    // NumberToReturn may return null, which leaves the hole empty.
                    AuxItem = NumberToReturn(medval, medVT2);
                }
                else
                {
                    medVT2 = Math.Min(SourceSlotInterval.DumpResponse2, InnerScheduler);
                    AuxItem = (T)SourceSlotInterval.TestPullAll();
                    AuxItem.Evaluated = medval;
                    AuxItem.DumpResponse2 = medVT2;
                }

                if (AuxItem != null)
                {
                    ProvenancePath(AuxItem);

                    // Adding into this same list changes its indices, so SourceSlot is pulled back
                    // into range and moved back until its start is not past medval.
                    AsInt32(AuxItem);

                    //Find next interval in the source
                    if (SourceSlot >= NextQueueNum.Count) SourceSlot = NextQueueNum.Count - 1;
                    while (SourceSlot > 0 && NextQueueNum[SourceSlot].Evaluated > medval) SourceSlot--; //sometimes we need to go a little back for it to work.
                    while (SourceSlot + 1 < NextQueueNum.Count && NextQueueNum[SourceSlot + 1].Evaluated <= medval) SourceSlot++;
                }

                medval = medVT2;
                if (SourceSlot + 1 < NextQueueNum.Count && medval + 1 >= NextQueueNum[SourceSlot + 1].Evaluated)
                {
                    SourceSlot++;
                    SourceSlotInterval = NextQueueNum[SourceSlot];
                }
                else SourceSlotInterval = null;
            }

        }
        
        #endregion

        #region Added by me
        /// <summary>
        /// Clears positions DotLocation..ClrType: splits or trims the interval at the start,
        /// deletes intervals ending inside, and trims the first one that extends past ClrType.
        /// </summary>
        internal void RepeatTest2(int DotLocation, int ClrType)
        {
            int Where;
            T Current = InferWithType(DotLocation, out Where);

            if (Current != null)
            {
                SaveEditText(Current, ref Where, DotLocation, ClrType);
            }
            Where++;
            int Kill = 0;
            for (int i = Where; i < NextQueueNum.Count; i++)
            {
                if (NextQueueNum[i].DumpResponse2 > ClrType) break;
                Kill++;
            }

            //Delete all intervals that got lost. 

            if (Kill > 0) NextQueueNum.RemoveRange(Where, Kill);

            if (Where >= NextQueueNum.Count) return;
            //Now fix the interval at Where.
            Current = NextQueueNum[Where];
            // The surviving interval must start after the cleared block.
            if (Current.Evaluated < ClrType + 1) Current.Evaluated = ClrType + 1;
        }

        /// <summary>
        /// Cuts RouteUrl..ImageLinks out of ExplicitHeight. NormalizedUri is decremented when the
        /// interval is trimmed from the front or removed, so callers insert after the right index.
        /// </summary>
        private void SaveEditText(T ExplicitHeight, ref int NormalizedUri, int RouteUrl, int ImageLinks)
        {
            if (ExplicitHeight.Evaluated < RouteUrl)
            {
                if (ExplicitHeight.DumpResponse2 > ImageLinks)
                {
                    //I'm splitting an interval in the middle
                    T Aux = (T)ExplicitHeight.TestPullAll();
                    // The tail after the cut becomes a separate copy placed right after the
                    // original.
                    Aux.Evaluated = ImageLinks + 1;
                    NextQueueNum.Insert(NormalizedUri + 1, Aux);
                }
                ExplicitHeight.DumpResponse2 = RouteUrl - 1;
            }
            else
            {
                if (ExplicitHeight.DumpResponse2 > ImageLinks) ExplicitHeight.Evaluated = ImageLinks + 1;
                else NextQueueNum.RemoveAt(NormalizedUri); //will become empty
                NormalizedUri--;
            }
        }


        /// <summary>
        /// Moves the interval at a position to another position, clearing the original position.
        /// </summary>
        /// <param name="TypeFormat">Original interval index.</param>
        /// <param name="TitleCaps">New Interval index.</param>
        internal void AcceptsAny(int TypeFormat, int TitleCaps)
        {
            // The destination is written before the source is cleared.
            if (TypeFormat == TitleCaps) return;
            T iCur = Route1(TypeFormat);

            if (TitleCaps >= 0 && TitleCaps <= MongoDefault)
            {
                if (iCur == null)
                {
                    RepeatTest2(TitleCaps, TitleCaps);
                }
                else
                {
                    T aux = (T)iCur.TestPullAll();
                    aux.Evaluated = TitleCaps;
                    aux.DumpResponse2 = TitleCaps;
                    AsInt32(aux);
                }
            }
            RepeatTest2(TypeFormat, TypeFormat);
        }

        /// <summary>
        /// Copies the interval at a position into another position. If there is no interval at the source, the destination is cleared.
        /// Destinations outside the working range are ignored.
        /// </summary>
        /// <param name="HandlerFactory">Source position.</param>
        /// <param name="JobStoreType">Destination position.</param>
        internal void ExistsImpl(int HandlerFactory, int JobStoreType)
        {
            T iCur = Route1(HandlerFactory);
            // The source is looked up before this range check; only the destination is checked.
            if (JobStoreType < 0 || JobStoreType > MongoDefault) return;

            if (iCur == null)
            {
                RepeatTest2(JobStoreType, JobStoreType);
            }
            else
            {
                T aux = (T)iCur.TestPullAll();
                aux.Evaluated = JobStoreType;
                aux.DumpResponse2 = JobStoreType;
                AsInt32(aux);
            }
        }

        #endregion
    }
}
