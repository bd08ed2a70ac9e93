/*
 * RootAuto is an abstract surface-chart node that keeps a flag, an array of TabTextElement and a
 * LeafVFuncTab list of MvxSetup items. ReadPosMap copies all three into another RootAuto,
 * duplicating each element. The overrides expose that list by count, index, append and removal.
 * LeafVFuncTab is a thin wrapper over List<T> that adds an item-by-item copy.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region Friend Class RootAuto
    internal abstract class RootAuto : QueriesSample
    {
        #region Constructors
        protected RootAuto()
            : base(TChartType.Surface)
        {
        }
        #endregion

        #region Public Methods
        public TabTextElement[] Mutate(TabTextElement[] InfoLink)
        {
            // A null array maps to null. Otherwise each element is replaced by its TestFloat
            // result at the same index.
            if (InfoLink == null) return null;

            TabTextElement[] Mutate = new TabTextElement[InfoLink.Length];
            for (int i = 0; i < InfoLink.Length; i++)
            {
                Mutate[i] = InfoLink[i].TestFloat();
            }

            return Mutate;
        }

        public void ReadPosMap(RootAuto PreviousPage)
        {
            // Copies from this node into PreviousPage, not the other way round. A null YySindex
            // leaves the target's list as it was.
            HandleChanged(PreviousPage);
            PreviousPage.LeftRole = LeftRole;
            if (YySindex != null) PreviousPage.YySindex = YySindex.ActiveBuffer2();
            PreviousPage.RootLocations = Mutate(RootLocations);
        }
        #endregion

        #region Internal Members

        internal bool LeftRole;
        internal LeafVFuncTab<MvxSetup> YySindex;
        internal TabTextElement[] RootLocations;

        #endregion
        #region PatternAbstract Members

        public override int ParseNull()
        {
            // A missing list reports zero items.
            if (YySindex==null) return 0;
            return YySindex.RetryText;
        }

        public override void InheritTypes()
        {
            // The list is created on first use, and each call appends one new MvxSetup.
            if (YySindex == null) YySindex = new LeafVFuncTab<MvxSetup>();
            YySindex.ToDocument(new MvxSetup());
        }

        public override void PointInPolygon(int SomeInt)
        {
            // An index at or past the count is ignored rather than removed; for example, index 3
            // with three items does nothing.
            if (YySindex != null && YySindex.RetryText > SomeInt)
                YySindex.LoadGeometry(SomeInt);
        }

        public override FixedBufferPtr ReadFromStream(int BufferedOutput)
        {
            return YySindex[BufferedOutput];
        }
        #endregion
    }
    #endregion
    #region Friend Class LeafVFuncTab<T>
    internal class LeafVFuncTab<T> where T : FixedBufferPtr
    {
        internal List<T> DoubleOBjNull = new List<T>();
        #region Class Properties
        public int RetryText
        {
            get
            {
                return DoubleOBjNull.Count;
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Each item is copied through SendEof and cast back to T, in the same order.
        /// </summary>
        public LeafVFuncTab<T> ActiveBuffer2()
        {
            LeafVFuncTab<T> FlipKb = new LeafVFuncTab<T>();

            if (DoubleOBjNull != null)
            {
                for (int Cnt = 0; Cnt < DoubleOBjNull.Count; Cnt++)
                    FlipKb.DoubleOBjNull.Add((T)DoubleOBjNull[Cnt].SendEof());
            }

            return FlipKb;
        }

        public T this[int TravelTime]
        {
            get
            {
                return DoubleOBjNull[TravelTime];
            }

        }

        /// <summary>
        /// Returns the item it appended, so the caller can keep working with it.
        /// </summary>
        public T ToDocument(T SelectedThread)
        {
            DoubleOBjNull.Add(SelectedThread);
            return SelectedThread;
        }

        public void LoadGeometry(int FieldsToSend)
        {
            DoubleOBjNull.RemoveAt(FieldsToSend);
        }
        #endregion
    }
    #endregion
}
