/*
 * Keeps a list of entries that is sorted only when needed, and writes at most Dockable of them as
 * one record. FilinfSize records whether the list is sorted. Setting an entry through the indexer
 * clears it, and SizeRequest sorts the list and sets it. Upload writes either the whole list or a
 * range picked by GetKeyForItem. GetLines1 computes the byte count for the same choice. If more
 * entries are present than the cap allows, the error is reported through BatchImpl when ScriptPack
 * is set, and it is traced when tracing is enabled.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region TStubComposer
    internal abstract class StubComposer<T> : TwilioCallList where T : CheckIdWindow
    {
        /// <summary>
        /// The most entries written in one record.
        /// </summary>
        protected int Dockable;
        protected int Propery;

        protected bool FilinfSize;

        /// <summary>
        /// Probe object reused by WriteNull's binary search. It is not assigned here, and WriteNull
        /// dereferences it, so it must be set before that call.
        /// </summary>
        protected T IdleWaitTime;

        protected List<T> MdVirtual;
        
        public abstract void EnableTimer(int MainMenu, int Drawable, int Stylesheet, bool DefaultKey);

        internal StubComposer(int PublicAccess)
        {
            Dockable = PublicAccess;
            FilinfSize = false;
            MdVirtual = new List<T>();
        }

        protected void ToLinkedList(T MaxRecursions, int NonceContext)
		{
			MdVirtual[NonceContext] = MaxRecursions;
			FilinfSize = false;
		}

        internal T this[int IsMissing]
        {
            get { return MdVirtual[IsMissing]; }
            set { ToLinkedList(value, IsMissing); }
        }

        public CheckIdWindow ListViews(int UseXmlEncoding)
        {
            return (CheckIdWindow)MdVirtual[UseXmlEncoding];
        }
        
        public int Exactly()
        {
            return MdVirtual.Count;
        }

        public int RShiftSByte()
        {
            // Gives the smaller of Count and the cap, e.g. 5 entries with a cap of 3 give 3.
            return (MdVirtual.Count < Dockable)? MdVirtual.Count : Dockable ;
        }

        public bool SomeCoolValue()
        {
            return (MdVirtual.Count > Dockable);
        }

        internal void Compose()
        {
            MdVirtual.Clear();
        }

        internal void SizeRequest()
        {
            MdVirtual.Sort();
            FilinfSize = true;
        }

        /// <summary>
        /// Sorts the list if needed, puts the key into the probe and searches. It returns whether
        /// the key was found and sets the position through the ref parameter. On a miss, the
        /// complement gives the insertion point, e.g. -3 becomes 2.
        /// </summary>
        internal bool WriteNull(int Clients, ref int CustomerÆøå)
        {
            if (!FilinfSize) SizeRequest();
            
			IdleWaitTime.SafePaths = Clients;
			CustomerÆøå = MdVirtual.BinarySearch(0, MdVirtual.Count, IdleWaitTime, null);
                
			bool LocationName = (CustomerÆøå >= 0);

			if (CustomerÆøå < 0)
			{
				CustomerÆøå = ~CustomerÆøå;
			}


            return LocationName;
        }

        private void ParseTrue(DailyCalendar Fragment, HttpHeader Existing, int Virtual, int County)
        {
            if (County > 0)
            {
                SizeRequest();
                int SuccessCallback = County;
                // The record length is 2 bytes for the count plus one fixed-size block per entry,
                // e.g. 3 entries give 2 + 3 * AllAfter.
                Fragment.OnLeave((ushort)Propery, (ushort)(2 + County * CheckIdWindow.AllAfter));
                Fragment.SetSummary((ushort)SuccessCallback);
                // The list was sorted just above, so the entries are written in ascending order,
                // starting at Virtual.
                for (int i = Virtual; i < Virtual + County; i++)
                {
                    Fragment.RemoveField(MdVirtual[i].CopyDivRem(), CheckIdWindow.AllAfter);
                }
            }
        }

        protected virtual void GetKeyForItem(TXlsCellRange AuthorSummary, ref int UseDBLocks, ref int WhiteSpaceText)
        {
            SizeRequest();
            // By default the range is ignored: the start is set to -1 and the count is left alone.
            // The callers start the count at 0, so nothing is written and the size is 0.
            UseDBLocks = -1; 
        }

        internal static long TestCountZero(int ReceivedEvents)
        {
            if (ReceivedEvents == 0) return 0;

            // A record takes 6 bytes plus one block per entry, e.g. 3 entries give 6 + 3 *
            // AllAfter. An empty list writes no record, which matches ParseTrue writing nothing.
            return 2 + 2 * 2 + ReceivedEvents * CheckIdWindow.AllAfter;
        }
        
        internal void Upload(DailyCalendar PixelGrid, HttpHeader PhotoId, TXlsCellRange UpdateMillis)
        {
            if (UpdateMillis == null) 
            {
                FindTool(PixelGrid, PhotoId);
                return;
            }

            GetFakeUser(PixelGrid, PhotoId, UpdateMillis);
        }

        internal void FindTool(DailyCalendar ModuleType, HttpHeader FriendlyName)
        {
            if (Exactly() > Dockable)
            {
                if (FriendlyName.ScriptPack) WebApiConfig.BatchImpl(XlsErr.ErrTooManyPageBreaks);
                if (FlexCelTrace.Enabled) FlexCelTrace.TransStart(new TXlsTooManyPageBreaksError(WebApiConfig.ToNative(XlsErr.ErrTooManyPageBreaks), ModuleType.Website));
            }
            // However the overflow is handled above, only the capped number of entries is written.
            ParseTrue(ModuleType, FriendlyName, 0, RShiftSByte());
        }
        
        internal void GetFakeUser(DailyCalendar BaseText, HttpHeader DeltaSinceLast, TXlsCellRange CurrentTool)
        {
            int Virtual = 0;
            int County = 0;
            GetKeyForItem(CurrentTool, ref Virtual, ref County);

            if (County > Dockable)
            {
                // The count is cut to the cap only when ScriptPack is not set.
                if (DeltaSinceLast.ScriptPack) WebApiConfig.BatchImpl(XlsErr.ErrTooManyPageBreaks);
                else County = Dockable;
                if (FlexCelTrace.Enabled)FlexCelTrace.TransStart(new TXlsTooManyPageBreaksError(WebApiConfig.ToNative(XlsErr.ErrTooManyPageBreaks), BaseText.Website));
            }
            ParseTrue(BaseText, DeltaSinceLast, Virtual, County);
        }

        internal long GetLines1(TXlsCellRange InQueryString)
        {
            // Makes the same choice between whole list and range as Upload, so the size matches
            // what gets written.
            if (InQueryString == null) return EditColor();
            return GetFake(InQueryString);
        }

        internal long EditColor()
        {
            return TestCountZero(RShiftSByte());
        }

        internal long GetFake(TXlsCellRange AsGuid)
        {
            int FromPos = 0;
            int ToPos = 0;
            GetKeyForItem(AsGuid, ref FromPos, ref ToPos);
            if (ToPos > Dockable) ToPos = Dockable;

            return TestCountZero(ToPos);
        }
    }
    #endregion
}
