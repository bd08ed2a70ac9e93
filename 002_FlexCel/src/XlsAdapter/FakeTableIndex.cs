/*
 * Wraps a list of items and sets RUNNING to 1 whenever the list or its items are changed; nothing
 * here resets it. Writing and size queries treat a null range as every item and otherwise pass the
 * range on to each item. Bulk row or column updates are forwarded to every item in list order. The
 * write passes, the size queries and OnMouseClick leave RUNNING alone.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    #region FakeTableIndex
    internal class FakeTableIndex<T> where T: CV_methodprop
    {

        #region Variables
        protected List<T> CUShort;
        /// <summary>
        /// Set to 1 by every mutating method and never cleared in this class.
        /// </summary>
        internal int RUNNING;


        #endregion
        #region Constructor

        internal FakeTableIndex()
        {
            CUShort = new List<T>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        internal T this[int Relatives]
        {
            get { return CUShort[Relatives]; }
            set { EnterStopping(value, Relatives); }
        }

        internal int IsExpired
        {
            get { return CUShort.Count; }
        }


        #endregion

        #region Internal Methods

        internal void EmitLeave(T RequestedSeats)
        {
            RUNNING = 1;
            CUShort.Add(RequestedSeats);
        }

        internal void WriteReference(int CaretOffset, T InMemory)
        {
            RUNNING = 1;
            CUShort.Insert(CaretOffset, InMemory);
        }

        internal void CreateWithName()
        {
            RUNNING = 1;
            CUShort.Clear();
        }

        internal void IgnoreRequest(int IssueDate)
        {
            RUNNING = 1;
            CUShort.RemoveAt(IssueDate);
        }

        /// <summary>
        /// Appends converted copies of every item of LanguageParser without clearing this list
        /// first. Copying a list into itself is reported as an internal error, because with one
        /// shared list the loop, which re-reads the source count, would keep meeting the items it
        /// appends.
        /// </summary>
        internal void ShouldExist(FakeTableIndex<T> LanguageParser, JsonPosition AccessorFirst)
        {
            if (LanguageParser.CUShort == this.CUShort)
            {
                Shortie.GetSearchPath(XlsErr.ErrInternal);
            }
            RUNNING = 1;
            for (int i = 0; i < LanguageParser.IsExpired; i++)
            {
                this.EmitLeave((T)CV_methodprop.AddFormatter(LanguageParser[i], AccessorFirst));
            }
        }

        internal void ValidateHex(GetResult RotatorParent, ReadProcessor Deleted, TXlsCellRange LastFinished)
        {
            if (LastFinished == null)
            {
                OnRender(RotatorParent, Deleted);
            }
            else
            {
                this.GetKeys(RotatorParent, Deleted, LastFinished);
            }

        }

        private void OnRender(GetResult PrivateData, ReadProcessor SecretLength)
        {
            // The count is read once, before the loop starts.
            for (int i = 0, count=IsExpired; i < count; i++) this[i].SetBuiltinType(PrivateData, SecretLength);
        }

        private void GetKeys(GetResult SomeValuefff, ReadProcessor PersistIfNull, TXlsCellRange OpenTime)
        {
            for (int i = 0, count=IsExpired; i < count; i++) this[i].AddBookmark(SomeValuefff, PersistIfNull, OpenTime);
        }

        /// <summary>
        /// Total size summed over every item, either whole when the range is null or limited to the
        /// range.
        /// </summary>
        internal long IndexOf(TXlsCellRange Queries)
        {
            if (Queries == null) return this.IsTask();
            

            return this.EditHsl(Queries);
        }

        private long IsTask()
        {
            long memory = 0;
			for (int i = 0, count=IsExpired; i < count; i++) 
			{
                memory += this[i].SetRhc();
			}
			return memory;
        }

        private long EditHsl(TXlsCellRange HasEquals)
        {
            long memory = 0;
			for (int i = 0, count=IsExpired; i < count; i++) 
			{
                memory += this[i].GetStart(HasEquals);
			}
			return memory;
        }

        /// <summary>
        /// Forwards a range copy or insert to every item and marks the list as changed.
        /// </summary>
        internal void IsDuplicate(TXlsCellRange StockCount, int CompletionList, int HttpResponse, int LineId, int PathInfo, TRangeCopyMode ExpirationTime, TFlxInsertMode StatusLine, JsonPosition AuthorSummary)
        {
            RUNNING = 1;
            for (int i = 0, count=IsExpired; i < count; i++) this[i].AddUrlAcl(StockCount, CompletionList, HttpResponse, LineId, PathInfo, ExpirationTime, StatusLine, AuthorSummary);
        }

        /// <summary>
        /// Forwards the range update to every item and marks the list as changed.
        /// </summary>
        internal void OnDetaching(TXlsCellRange Counter2, int SmtpPort, int Insertions, JsonPosition Values2)
        {
            RUNNING = 1;
            for (int i = 0, count=IsExpired; i < count; i++) this[i].TestWhereB(Counter2, SmtpPort, Insertions, Values2);
        }

        /// <summary>
        /// Forwards the range update to every item and marks the list as changed.
        /// </summary>
        internal void BindDistinct(TXlsCellRange IsBsonDocument, int SubName, int Personal, JsonPosition UnderlyingType)
        {
            RUNNING = 1;
            for (int i = 0, count=IsExpired; i < count; i++) this[i].VerifyFileHash(IsBsonDocument, SubName, Personal, UnderlyingType);
        }


        /// <summary>
        /// Passes the selection list to every item without setting RUNNING.
        /// </summary>
        internal void OnMouseClick(TPaneSelectionList InMainThread)
        {
            for (int i = 0, count=IsExpired; i < count; i++) this[i].TestNullKey(InMainThread);
        }

        #endregion
        #region Protected Methods

        protected void EnterStopping(T Balance, int CodeValue1)
        {
            CUShort[CodeValue1] = Balance;
            RUNNING = 1;
        }
        #endregion
    }
    #endregion
}
