/*
 * Keeps a list of PortableServer-derived entries that can be sorted and binary-searched, and
 * writes them out as one record, with a cap on how many entries are written. Any indexed set marks
 * the list unsorted, and it is sorted lazily before a search or a write. DrawTriangles writes the
 * whole list, while IsLoadLine writes a range chosen by FindTable. ArrayShort computes the byte
 * size those writes take under the same cap. Subclasses supply CreateValue and can override
 * FindTable to pick the first index and the count for a range.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///A sorted list of objects that derive from PortableServer, with a maximum number of entries that can be saved.
	///</summary>
	internal abstract class Assigner<T>: CharSerializer where T: PortableServer
    {
		#region Private

		///<summary>
		///Maximum number of entries that can be saved.
		///</summary>
		protected int DarkGoldenrod;
        /// <summary>
        /// Passed as a ushort, as the first argument to TestManyPoints, when entries are written.
        /// </summary>
        protected int Bytes; 
		///<summary>
		///True when the list is sorted.
		/// </summary>
        protected bool AttributeName; 
        /// <summary>
        /// Backing store, which is only known to be in sorted order while AttributeName is true.
        /// </summary>
        protected List<T> FCompGenx;
		#endregion

		#region Public
		public abstract void CreateValue(int JobStoreType, int Resident, int IsUnsafe, bool MergeLayerDown); 
		#endregion

        #region Properties

		#endregion

        /// <summary>
        /// Reused search key for AsInLastLine, which overwrites its DateTime1 on every call.
        /// </summary>
        protected T NativeColor = default(T);

		#region IXlsSerializable Members  

        #endregion

        /// <summary>
        /// Starts empty and flagged unsorted, with IdHack as the write cap.
        /// </summary>
        internal Assigner(int IdHack)
        {
            DarkGoldenrod = IdHack;
            AttributeName = false;
            FCompGenx = new List<T>();
        }

        /// <summary>
        /// Replaces an existing entry and clears the sorted flag, because the new value may break
        /// the order. The index must already be below the list count.
        /// </summary>
        protected void InitFromString(T AttributeCount, int MsDateUtc)
        {
            FCompGenx[MsDateUtc] = AttributeCount;

            AttributeName = false;
        }

        internal T this[int AddingSnapshot]
        {
            get { return FCompGenx[AddingSnapshot]; }
            set { InitFromString(value, AddingSnapshot); }
        }

        /// <summary>
        /// Same entry as the indexer getter, typed as the base PortableServer.
        /// </summary>
        public PortableServer GetAllRoutes(int Original) { return FCompGenx[Original]; }

        public int TypeListEquals()
        {
            return FCompGenx.Count; 
        }

        /// <summary>
        /// Count of entries a whole-list write emits: the list count, capped at DarkGoldenrod. For
        /// example, 1200 entries with a cap of 1000 give 1000.
        /// </summary>
        internal int IsAbstract
        {
            get
            {
                if (FCompGenx.Count >= DarkGoldenrod) return DarkGoldenrod;
                return FCompGenx.Count;
            }
        }

        internal void Tailoff()
        {
            FCompGenx.Clear();
        }

        /// <summary>
        /// Sorts with the entries' default comparer and marks the list sorted. Every write and
        /// search path goes through here first.
        /// </summary>
        internal void HandleChanged()
        {
            FCompGenx.Sort();
            AttributeName = true;
        }

        /// <summary>
        /// Binary-searches for an entry whose key equals IsReachable, sorting first if needed. On a
        /// hit, IsPublic receives its index. On a miss, BinarySearch returns the complement of the
        /// insertion point, which is turned back into that point (for example, -3 becomes 2), so a
        /// caller can insert there and keep the order.
        /// </summary>
        internal bool AsInLastLine(int IsReachable, ref int IsPublic)
        {
            if (!AttributeName) HandleChanged();
            NativeColor.DateTime1 = IsReachable;
            IsPublic = FCompGenx.BinarySearch(0, FCompGenx.Count, NativeColor, null);
            bool found = IsPublic >= 0;
            if (IsPublic < 0) IsPublic = ~IsPublic;
            return found;
        }

        /// <summary>
        /// Writes CurrentTab entries starting at BreakBefore in sorted order. It first emits a
        /// header whose size is 2 bytes for the count plus IsMultiline bytes per entry, then the
        /// count, then each entry's BuildKey output. A zero or negative count writes nothing.
        /// </summary>
        private void DrawShadow(TXFRecordFields NoEncryption, ClientStrings Exporter, int BreakBefore, int CurrentTab)
        {
            if (CurrentTab <= 0) return;
            HandleChanged(); 

             int sample = CurrentTab; 

            // For 3 entries the size field is 2 + 3 × IsMultiline.
            NoEncryption.TestManyPoints((ushort)Bytes, (ushort)(2 + (CurrentTab * PortableServer.IsMultiline)));
            NoEncryption.GetLong((ushort)sample); 

            for (int i = BreakBefore; i < BreakBefore + CurrentTab; i++)
            {
                TXFRecordFields f = NoEncryption;
                T a = FCompGenx[i]; f.ParseGlobal(a.BuildKey(), PortableServer.IsMultiline); 
            }


        }

        /// <summary>
        /// Default range lookup: sorts, sets IsChildContext to -1 and leaves the count as the
        /// caller's 0. As a result, IsLoadLine writes nothing and MatchNumber reports 0 unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual void FindTable(FlexCel.Core.TXlsCellRange SendCalls, ref int IsChildContext, ref int DefaultOffset)
        {
            HandleChanged();

            IsChildContext = -1;
        }
        
        /// <summary>
        /// Record size for an entry count: 0 for no entries, so an empty list adds nothing.
        /// Otherwise it is 6 plus IsMultiline per entry; for example, 2 entries give 6 + 2 ×
        /// IsMultiline.
        /// </summary>
        internal static long EmitArrayLoad(int RequestEmail)
        {
            if (RequestEmail == 0) return 0;

            return 6+RequestEmail*PortableServer.IsMultiline;
        }

        /// <summary>
        /// Without a range, the whole list is written; with one, only the entries FindTable selects
        /// are written.
        /// </summary>
        internal void AppendPolygon(TXFRecordFields LargeImage, ClientStrings AddNewLines, FlexCel.Core.TXlsCellRange TopBlock)
        {
            if (TopBlock == null)
            {
                DrawTriangles(LargeImage, AddNewLines);
                return;
            }

            IsLoadLine(LargeImage, AddNewLines, TopBlock);
        }

        /// <summary>
        /// When there are more entries than the cap, reports ErrTooManyPageBreaks through
        /// PointIsVertex if IsSpecialCss is set, and traces it when tracing is enabled. It then
        /// writes at most IsAbstract entries from the start.
        /// </summary>
        internal void DrawTriangles(TXFRecordFields HeaderView, ClientStrings ExpirationDate)
        {
            if (TypeListEquals() > DarkGoldenrod)
            {
                if (ExpirationDate.IsSpecialCss)
                    Int16Enum.PointIsVertex(XlsErr.ErrTooManyPageBreaks);

                if (FlexCel.Core.FlexCelTrace.Enabled)
                    FlexCel.Core.FlexCelTrace.TestOutReplace(new FlexCel.Core.TXlsTooManyPageBreaksError(Int16Enum.RemoveTrigger(XlsErr.ErrTooManyPageBreaks), HeaderView.IsPartial));
            }

            DrawShadow(HeaderView, ExpirationDate, 0, IsAbstract);
        }

        /// <summary>
        /// FindTable supplies the first index and the count. A count over the cap is reported when
        /// IsSpecialCss is set and clamped to the cap otherwise, and it is traced either way before
        /// writing.
        /// </summary>
        internal void IsLoadLine(TXFRecordFields SecureTcpPort, ClientStrings HttpResponse, FlexCel.Core.TXlsCellRange DummyDataTable)
        {
            int firstIdx = 0;
            int rc = 0;
            FindTable(DummyDataTable, ref firstIdx, ref rc);
            if (rc > DarkGoldenrod)
            {
                if (HttpResponse.IsSpecialCss)
                    Int16Enum.PointIsVertex(XlsErr.ErrTooManyPageBreaks);
                else
                    rc = DarkGoldenrod;

                if (FlexCel.Core.FlexCelTrace.Enabled)
                    FlexCel.Core.FlexCelTrace.TestOutReplace(new FlexCel.Core.TXlsTooManyPageBreaksError(Int16Enum.RemoveTrigger(XlsErr.ErrTooManyPageBreaks), SecureTcpPort.IsPartial));
            }
            DrawShadow(SecureTcpPort, HttpResponse, firstIdx, rc);
        }

        /// <summary>
        /// Size counterpart of AppendPolygon, using the same split between a null range and a given
        /// range.
        /// </summary>
        internal long ArrayShort(FlexCel.Core.TXlsCellRange Channels)
        {
            if (Channels == null) return Substitute8();
            return MatchNumber(Channels);
        }

        internal long Substitute8()
        {
            return EmitArrayLoad(IsAbstract);
        }

        /// <summary>
        /// Clamps the range count to DarkGoldenrod before sizing, so the result never covers more
        /// entries than the cap.
        /// </summary>
        internal long MatchNumber(FlexCel.Core.TXlsCellRange AutoShowDelay)
        {
            int firstIdx = 0;
            int rc = 0;

            FindTable(AutoShowDelay, ref firstIdx, ref rc);
            if (rc > DarkGoldenrod) rc = DarkGoldenrod;
            return EmitArrayLoad(rc);
        }
    }
}
