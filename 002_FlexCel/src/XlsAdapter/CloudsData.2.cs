/*
 * Wraps a list of DockFrame-derived items and fans calls out to each of them. The add, insert,
 * replace, clear and remove methods, and the bulk update passes, set LoopLocals to 1 after any
 * change. The other methods are loops that call the same member on every item and pass the
 * arguments through. When a TXlsCellRange is given, the item methods that take a range are chosen
 * over the ones that don't. The size query adds the per-item values into a long.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class CloudsData<T> where T : DockFrame
    {
        #region Variables
        protected List<T> Hashtag;
        /// <summary>
        /// Set to 1 by every method that changes the list and by the PutSetting, ResolveBase and
        /// NoTimeout passes. This class never sets it back to another value.
        /// </summary>
        internal int LoopLocals;
        #endregion

        #region Constructors
        internal CloudsData()
        {
            this.Hashtag = new List<T>();
        }
        #endregion

        /// <summary>
        /// Appends at the end with List.Add. Nothing checks for duplicates, so the same item can be
        /// stored twice.
        /// </summary>
        internal void AddChildUnsafe(T RestCMD)
        {	LoopLocals = 1;
			this.Hashtag.Add(RestCMD);
		}

        /// <summary>
        /// ExcludePaths must be between 0 and the current count. A value equal to the count
        /// appends.
        /// </summary>
        internal void EmitArrayNew(int ExcludePaths, T IndentBlocks)
        {
            LoopLocals = 1;
            this.Hashtag.Insert(ExcludePaths, IndentBlocks);
        }

        /// <summary>
        /// The indexer setter calls this method, so writing through the indexer also sets
        /// LoopLocals.
        /// </summary>
        protected void GetCurrentDate(T ConnectionId, int ImplAttributes)
        {
            this.Hashtag[ImplAttributes] = ConnectionId;
            LoopLocals = 1;
        }
		internal T this[int StrokeColor]
		{
			get
			{
                return this.Hashtag[StrokeColor];
			}
			set
            {
                this.GetCurrentDate(value, StrokeColor);
			}
		}

        /// <summary>
        /// Gives the live item count, so a loop that reads it on each pass also sees items added
        /// while it runs.
        /// </summary>
        internal int IsNative
        {
            get { return this.Hashtag.Count; }
        }

        internal void AddArgs()
        {
			LoopLocals = 1;
			this.Hashtag.Clear();
		}
        internal void WriteConstant(int MinusOne)
        {
            LoopLocals = 1;
            this.Hashtag.RemoveAt(MinusOne);
        }

        /// <summary>
        /// Each source item goes through DockFrame.LevelTest with SelectedThread, and the result is
        /// cast to T and appended. The same-list check matters because the loop reads
        /// ContinueToken.IsNative again on each pass, so copying a list into itself would keep
        /// growing it.
        /// </summary>
        internal void GenArgArray(CloudsData<T> ContinueToken, StreamMetadata SelectedThread)
        {
            if (ContinueToken.Hashtag == this.Hashtag) SomeClass.SubtractTest(XlsErr.ErrInternal);
            LoopLocals = 1;
            for (int Count = 0; Count < ContinueToken.IsNative; Count++) AddChildUnsafe((T)DockFrame.LevelTest(ContinueToken[Count], SelectedThread));
        }

        /// <summary>
        /// A null range sends the call to GetOverlap on each item; otherwise it goes to
        /// GetMeanColor with the range.
        /// </summary>
        internal void ElementSizeOf(CsrfToken MoveLayerUp, NameContainer Param1, FlexCel.Core.TXlsCellRange SmtpServer)
        {
            if (SmtpServer == null)
                MinusKey2(MoveLayerUp, Param1);
            else
                RegisterPing(MoveLayerUp, Param1, SmtpServer);
        }

        void MinusKey2(CsrfToken RedirectUrl, NameContainer OnFound)
        {
            int iC = this.IsNative; //This is important because when calling GetOverlap recursively, this.Count may change.
            for (int i = 0; i < iC; i++)
            {
                T SheetAsChild = this[i];
                SheetAsChild.GetOverlap(RedirectUrl, OnFound);
            }
        }

        void RegisterPing(CsrfToken TypeProperty, NameContainer IsInReplace, FlexCel.Core.TXlsCellRange CanSplit)
        {
            int iC = this.IsNative; //This is important because when calling GetOverlap recursively, this.Count may change.
            for (int i = 0; i < iC; i++)
            {
                T SheetAsChild = this[i];
                SheetAsChild.GetMeanColor(TypeProperty, IsInReplace, CanSplit);
            }
        }

        /// <summary>
        /// For example, with three items that return 10, 20 and 5, the result is 35. A null range
        /// uses EndSetMetadata and a non-null range uses GetMetaObject. An empty list gives 0.
        /// </summary>
        internal long SetWindowLong(FlexCel.Core.TXlsCellRange MovedItems)
        {
            if (MovedItems == null) return GetColumnsTest();
            return IsChildChainOf(MovedItems);
        }

        private long GetColumnsTest()
        {
            long Result = 0;
            int iC = this.IsNative;
            for (int i = 0; i < iC; i++)
                Result += this[i].EndSetMetadata();
            return Result;
        }

        private long IsChildChainOf(FlexCel.Core.TXlsCellRange SpaceAsPlus)
        {
            long Result = 0;
            int iC = this.IsNative;
            for (int i = 0; i < iC; i++)
                Result += this[i].GetMetaObject(SpaceAsPlus);
            return Result;
        }

        /// <summary>
        /// Passes all eight arguments unchanged to Precalculate on each item. The count is read
        /// once, so items added during the pass are skipped.
        /// </summary>
        internal void PutSetting(FlexCel.Core.TXlsCellRange BeepCount, int RotateCCW, int AllEvents1, int CodeColumn, int IsBinary, FlexCel.Core.TRangeCopyMode Touched, FlexCel.Core.TFlxInsertMode DigitsValue, StreamMetadata Accuracy)
        {
            LoopLocals = 1;
            int iC = this.IsNative;
            for (int i = 0; i < iC; i++)
            {
                T SheetAsChild = this[i];
                SheetAsChild.Precalculate(BeepCount, RotateCCW, AllEvents1, CodeColumn, IsBinary, Touched, DigitsValue, Accuracy);
            }
        }
        internal void ResolveBase(FlexCel.Core.TXlsCellRange ResultUrl, int GenericList, int NotMapped2, StreamMetadata Inline)
        {
            LoopLocals = 1;
            int iC = this.IsNative;
            for (int i = 0; i < iC; i++)
            {
                T SheetAsChild = this[i];
                SheetAsChild.GetLong(ResultUrl, GenericList, NotMapped2, Inline);
            }
        }

        internal void NoTimeout(FlexCel.Core.TXlsCellRange WhenEmpty, int XapFile, int IsUserDefined, StreamMetadata EntityId)
        {
            LoopLocals = 1;
            int iC = this.IsNative;
            for (int i = 0; i < iC; i++)
            {
                T SheetAsChild = this[i];
                SheetAsChild.Reconnect(WhenEmpty, XapFile, IsUserDefined, EntityId);
            }
        }

        /// <summary>
        /// Unlike the other passes, this one does not set LoopLocals.
        /// </summary>
        internal void PopulateList(SubDest2 ServerHi)
        {
            int iC = this.IsNative;
            for (int i = 0; i < iC; i++)
            {
                T SheetAsChild = this[i];
                SheetAsChild.ImportType(ServerHi);
            }
        }

    }
}
