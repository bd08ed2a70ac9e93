/*
 * Wraps a list of Wrapper2 items. Every method that changes the list, including the bulk range
 * operations, sets JobName to 1. No code here resets it, so the flag stays set until a caller
 * clears it. Bulk calls loop over the items and forward to the matching Wrapper2 method. The write
 * and size calls choose a whole-list variant when the range is null and a range variant otherwise.
 * Teardown appends to this list copies of another list's items, made by Wrapper2.CombineFilters.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///A list of objects that derive from Wrapper2.
	///</summary>
	internal class MisfireJob<T> where T: Wrapper2
	{
		#region Private
		protected List<T> Openid;
	
		#endregion
        /// <summary>
        /// Set to 1 whenever the list is modified.
        /// </summary>
        internal int JobName;

        internal MisfireJob()
        {
            Openid = new List<T>();
        }

        internal void EnumWindows(T StrokeColor)
        {
            JobName = 1;
            Openid.Add(StrokeColor);
        }

        /// <summary>
        /// Valid indexes run from 0 to ClientPassword inclusive; the top value appends.
        /// </summary>
        internal void GetCORVersion(int EndRegexType, T Listeners)
        {
            JobName = 1;
            Openid.Insert(EndRegexType, Listeners);
        }

        /// <summary>
        /// Replaces an existing entry, so the index must be below ClientPassword.
        /// </summary>
        protected void TestDistinct(T BehaviorId, int IncludeDeleted)
        {
            Openid[IncludeDeleted] = BehaviorId;
            JobName = 1;
        }

        internal T this[int RunningVersion]
        {
            get { return Openid[RunningVersion]; }
            set { TestDistinct(value, RunningVersion); }
        }

        internal int ClientPassword => Openid.Count;

        /// <summary>
        /// Empties the list, and flags it changed even when it was already empty.
        /// </summary>
        internal void AddParameter()
        {
            JobName = 1;
            Openid.Clear();
        }


        /// <summary>
        /// Removes the entry at the index, shifting later entries down by one.
        /// </summary>
        internal void VisitBinary(int InvalidXri)
        {
            JobName = 1;
            Openid.RemoveAt(InvalidXri);
		}

        #region IXlsRecord Members

        /// <summary>
        /// Appends a CombineFilters copy of each item in Opacity, cast back to T, and keeps the
        /// existing entries. Opacity's count is re-read on every pass, so a list sharing this
        /// backing store would keep growing. That case is reported as ErrInternal first.
        /// </summary>
        internal void Teardown(MisfireJob<T> Opacity, MongoDefaults MaxSideLength)
        {
            if (Opacity.Openid == Openid)
                Int16Enum.PointIsVertex(XlsErr.ErrInternal);
            JobName = 1;

            for (int i = 0; i < Opacity.ClientPassword; i++)
                EnumWindows((T)Wrapper2.CombineFilters(Opacity[i], MaxSideLength));

        }

        #endregion

        /// <summary>
        /// Writes every item, through ReadAsString when no range is given or through HandleWShown
        /// with the range.
        /// </summary>
        internal void TestSetWrapped(TXFRecordFields PolicyUrl, ClientStrings Member1, FlexCel.Core.TXlsCellRange ServiceClient)
        {
            if (ServiceClient == null)
            {
                EndRemoval(PolicyUrl, Member1);
                return;
            }
            CompileImpl(PolicyUrl, Member1, ServiceClient);
        }

        private void EndRemoval(TXFRecordFields ShowModifiers, ClientStrings RootUrl)
        {
            int Count = ClientPassword;
            for (int i = 0; i < Count; i++)
            {
                T o = this[i];
                o.ReadAsString(ShowModifiers, RootUrl);
            }
        }

        private void CompileImpl(TXFRecordFields NotIgnored, ClientStrings CopiedFiles, FlexCel.Core.TXlsCellRange CorILFrame)
		{
			int Count = ClientPassword;
			for (int i = 0; i < Count; i++)
			{
				T o = this[i];
                o.HandleWShown(NotIgnored, CopiedFiles, CorILFrame);
            }
        }

        /// <summary>
        /// Byte size of the matching write: the sum of each item's PlusRegister2 without a range,
        /// or of NextInternal for the range. An empty list gives 0.
        /// </summary>
        internal long Continuation(FlexCel.Core.TXlsCellRange PaintBrushes)
        {
            if (PaintBrushes == null) return PaintBinary();
            return TransferTo(PaintBrushes);
        }

        private long PaintBinary()
        {
            long rc = 0;
            int Count = ClientPassword;
            for (int i = 0; i < Count; i++)
            {
                T o = this[i];
                rc += o.PlusRegister2();
            }
            return rc;
        }

        private long TransferTo(FlexCel.Core.TXlsCellRange Iterations)
        {
            long rc = 0;
            int Count = ClientPassword;
            for (int i = 0; i < Count; i++)
            {
                T o = this[i];
                rc += o.NextInternal(Iterations);
            }
            return rc;
        }

        /// <summary>
        /// Passes the range operation, with its copy and insert modes, to every item. The list is
        /// flagged changed even if no item alters anything.
        /// </summary>
        internal void TryGetResult(FlexCel.Core.TXlsCellRange JobRunTime, int LogOnToolTip, int ExternAlias, int CreatedOnUtc, int SupportsMeta, 
            FlexCel.Core.TRangeCopyMode Shortened, FlexCel.Core.TFlxInsertMode ViewDispatcher, MongoDefaults OpenConnection)
        {
            JobName = 1;
            int Count = ClientPassword;
            for (int i = 0; i < Count; i++)
            {
                T o = this[i];
                o.TestDeepClone(JobRunTime, LogOnToolTip, ExternAlias, CreatedOnUtc, SupportsMeta, Shortened, ViewDispatcher, OpenConnection);
            }
        }

        /// <summary>
        /// Forwards to each item's TestFromUrl and flags the list changed.
        /// </summary>
        internal void SetJSMode(FlexCel.Core.TXlsCellRange IsoDateLocal, int RuntimeValue, int NormalizedUri, MongoDefaults MessageLength)
        {
            JobName = 1;
            int Count = ClientPassword;
            for (int i = 0; i < Count; i++)
            {
                T o = this[i];
                o.TestFromUrl(IsoDateLocal, RuntimeValue, NormalizedUri, MessageLength);
            }
        }

        /// <summary>
        /// Forwards to each item's AsWithEndCount and flags the list changed.
        /// </summary>
        internal void CreateTarget(FlexCel.Core.TXlsCellRange ShouldIgnore, int RequiresSSL, int IsUnpausing, MongoDefaults OnSerializing)
        {
            JobName = 1;
            int Count = ClientPassword;
            for (int i = 0; i < Count; i++)
            {
                T o = this[i];
                o.AsWithEndCount(ShouldIgnore, RequiresSSL, IsUnpausing, OnSerializing);
            }
        }

        /// <summary>
        /// Forwards to each item's GetGetMethod and, unlike the range operations, leaves JobName
        /// untouched.
        /// </summary>
        internal void FatalFormat(SqlBlobStorage IsString)
        {
            int Count = ClientPassword;
            for (int i = 0; i < Count; i++)
            {
                T o = this[i];
                o.GetGetMethod(IsString);
            }
        }
    }
}
