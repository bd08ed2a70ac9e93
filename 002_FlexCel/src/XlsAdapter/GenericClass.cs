/*
 * Wraps a list of RavenCommit items and forwards range, calculation and size requests to each item
 * in list order. Members that can change the list or its items set LineDirty to 1: add, insert,
 * set, clear, remove, copying from another instance, and the three range-update loops. The size
 * sums, the two output loops and ReadMethodBody leave the flag alone. ShowUsing and GetReader
 * choose a whole-list path when the range is null and a range-restricted path otherwise. Nothing
 * here sets LineDirty back to 0.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;




namespace FlexCel.XlsAdapter
{
    internal class GenericClass<T> where T : RavenCommit
    {


        #region Fields
        protected List<T> InitProvided;


        /// <summary>
        /// Set to 1 by each mutating member, and no member of this class resets it.
        /// </summary>
        internal int LineDirty;
        #endregion

        #region Ctor
        internal GenericClass()
        {
            InitProvided = new List<T>();
        }
        #endregion

        #region add index methods
        internal void TestUtc(T ParentNode)
        {
            LineDirty = 1;
            InitProvided.Add(ParentNode);
        }

        /// <summary>
        /// The item will be inserted at the specified index.
        /// </summary>
        internal void MetadataHeaps(int CartSuppliers, T IsResuming)
        {
            LineDirty = 1;
            InitProvided.Insert(CartSuppliers, IsResuming);
        }

        /// <summary>
        /// The flag is set only after the store succeeds. An out-of-range index throws before
        /// LineDirty changes.
        /// </summary>
        protected void WriteElements(T ChildrenTokens, int ThreadLocks)
        {
            InitProvided[ThreadLocks] = ChildrenTokens;
            LineDirty = 1;
        }

        internal T this[int NewRangeStart]
        {
            get
            {
                return InitProvided[NewRangeStart];
            }
            set
            {
                WriteElements(value, NewRangeStart);
            }
        }
        #endregion

        #region delete methods
        internal int ShowWarnings
        {
            get
            {
                return InitProvided.Count;
            }
        }


        internal void Resize()
        {
            LineDirty = 1;
            InitProvided.Clear();
        }

        internal void VisitElementAt(int Partitions)
        {
            LineDirty = 1;
            InitProvided.RemoveAt(Partitions);
        }
        #endregion

        #region Calc Methods

        internal void GenerateValue(GenericClass<T> RequestDate, ParseMode Suspended)
        {
            // Copying from an instance that shares this list is rejected through
            // SparkleGitBin.EnumSamples. Otherwise the loop reads ShowWarnings afresh on each pass
            // while appending to that same list, so the list would keep growing.
            if (RequestDate.InitProvided == InitProvided) SparkleGitBin.EnumSamples(XlsErr.ErrInternal);
            LineDirty = 1;
            for (int i = 0; i < RequestDate.ShowWarnings; i++)
            {
                // Each source item is converted by RavenCommit.CheckIsFaulted with the parse mode
                // and appended through TestUtc. The copies therefore land after any items already
                // present.
                TestUtc((T)(object)RavenCommit.CheckIsFaulted(RequestDate[i], Suspended));
            }
        }

        /// <summary>
        /// A null range writes every item in full, while a non-null range asks each item to write
        /// only the part inside that range.
        /// </summary>
        internal void ShowUsing(WithClause IsFatalEnabled, OAuthHybrid PreviousPath, TXlsCellRange CatchToken)
        {
            if (CatchToken == null)
            {
                GetMetaData(IsFatalEnabled, PreviousPath);
            }
            else
            {
                ParseNumberNaN(IsFatalEnabled, PreviousPath, CatchToken);
            }
        }

        private void GetMetaData(WithClause CreatesType, OAuthHybrid HttpConflict)
        {
            // Count is read once, so any items added during the loop are not visited.
            int Count = ShowWarnings;
            for (int i = 0; i < Count; i++)
            {
                this[i].MyHandler(CreatesType, HttpConflict);
            }
        }

        private void ParseNumberNaN(WithClause IsBsonMinKey, OAuthHybrid IsTryCast, TXlsCellRange BrushWidth)
        {
            int Count = ShowWarnings;
            for (int i = 0; i < Count; i++)
            {
                this[i].RegisterArea(IsBsonMinKey, IsTryCast, BrushWidth);
            }
        }

        /// <summary>
        /// Returns the sum over all items. With a null range each item contributes its MaskGamma;
        /// otherwise it contributes its TestGetStats for the range. An empty list gives 0.
        /// </summary>
        internal long GetReader(TXlsCellRange OutputFiles)
        {
            if (OutputFiles == null) return Uninstall();
            return AllSettings1(OutputFiles);
        }

        private long Uninstall()
        {
            long Result = 0;
            int Count = ShowWarnings;
            for (int i = 0; i < Count; i++)
            {
                Result += this[i].MaskGamma();
            }

            return Result;
        }

        private long AllSettings1(TXlsCellRange StartTags)
        {
            long Result = 0;
            int Count = ShowWarnings;
            for (int i = 0; i < Count; i++)
            {
                Result += this[i].TestGetStats(StartTags);
            }

            return Result;
        }

        /// <summary>
        /// Marks the list dirty before the loop, even when the list is empty, then passes every
        /// argument unchanged to each item.
        /// </summary>
        internal void TearDownBase(TXlsCellRange ThisParam, int CairoColor, int IsNoMangle, int Pathname, int CommitStampEnd, TRangeCopyMode ProfileValues, TFlxInsertMode ExceptionText, ParseMode FontHeight)
        {
            LineDirty = 1;
            int Count = ShowWarnings;
            for (int i = 0; i < Count; i++)
            {
                this[i].AsUseSetting(ThisParam, CairoColor, IsNoMangle, Pathname, CommitStampEnd, ProfileValues, ExceptionText, FontHeight);
            }
        }

        internal void ScanAssembly(TXlsCellRange Between, int EffectData, int ContainerName, ParseMode PathInfo)
        {
            LineDirty = 1;
            int Count = ShowWarnings;
            for (int i = 0; i < Count; i++)
            {
                this[i].TriggerExists(Between, EffectData, ContainerName, PathInfo);
            }
        }


        internal void TryCacheChunk(TXlsCellRange InvertedList, int AInteger, int NumberScanned, ParseMode TheProperty)
        {
            LineDirty = 1;
            int Count = ShowWarnings;
            for (int i = 0; i < Count; i++)
            {
                this[i].OnBufferClosed(InvertedList, AInteger, NumberScanned, TheProperty);
            }
        }

        /// <summary>
        /// Unlike the other update loops, this one does not touch LineDirty.
        /// </summary>
        internal void ReadMethodBody(IdType AsBsonMaxKey)
        {
            int Count = ShowWarnings;
            for (int i = 0; i < Count; i++)
            {
                this[i].DelayBind(AsBsonMaxKey);
            }
        }
        #endregion


    }

}
