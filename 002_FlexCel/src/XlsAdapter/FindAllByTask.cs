/*
 * Keeps a list of conditional format rules and forwards range and rename operations to each rule
 * in list order. It also tracks two flags: Continuous is set by every change, and PocoChild
 * records that ListFiles sorted the list, being cleared again only by ReadLines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A list of items that passes range operations on to each of its items.
    /// </summary>
    /// <typeparam name="T">The type of the items in the list.</typeparam>
    internal class FindAllByTask<T>
        where T : TCondFmtRule
    {
        protected List<T> SendsEnqueued;
        protected IComparer<T> MoveAllBack;

        /// <summary>
        /// True after ListFiles sorts. ReadLines resets it, while DeleteDB, the indexer setter and
        /// the removal methods leave it unchanged.
        /// </summary>
        protected bool PocoChild;
        /// <summary>
        /// Continuous is set by every change to the list.
        /// </summary>
        protected bool Continuous;

        internal FindAllByTask()
        {
            PocoChild = false;
            SendsEnqueued = new List<T>();
        }

        internal void ReadLines(T Remaining)
        {
            SendsEnqueued.Add(Remaining);
            PocoChild = false;
            Continuous = true;
        }

        internal void DeleteDB(int DataUri, T HasValues)
        {
            SendsEnqueued.Insert(DataUri, HasValues);
            Continuous = true;
        }

        protected void CreateOutput(T LeaseId, int FauxHomePath)
        {
            SendsEnqueued[FauxHomePath] = LeaseId;
            Continuous = true;
        }

        /// <summary>
        /// Setting through the indexer goes through CreateOutput, so it also marks the list as
        /// changed.
        /// </summary>
        internal T this[int LogUserName]
        {
            get { return SendsEnqueued[LogUserName]; }
            set { CreateOutput(value, LogUserName); }
        }

        internal int UnixEpoch
        {
            get { return SendsEnqueued.Count; }
        }

        /// <summary>
        /// Passes the range change to every rule in order. Rules are not removed or reordered here.
        /// </summary>
        internal void GetValue(TXlsCellRange FavoriteNumber, int AllVariables, int IsoDateUtc, TwistEffect AnotherInt, bool EntityId)
        {
            for (int i = 0; i < UnixEpoch; i++)
            {
                this[i].EventProcessed(FavoriteNumber, AllVariables, IsoDateUtc, AnotherInt, EntityId);
            }
        }

        internal void VisitTag(TXlsCellRange AnythingElse, int KeyString, int SourceBarValue, TwistEffect InToken)
        {
            for (int i = 0; i < UnixEpoch; i++)
            {
                this[i].CreateMultiple(AnythingElse, KeyString, SourceBarValue, InToken);
            }
        }

        internal void ParseBuffer(string PagePos, string NamespaceName)
        {
            for (int i = 0; i < UnixEpoch; i++)
            {
                this[i].CacheFileInfo(PagePos, NamespaceName);
            }
        }

        /// <summary>
        /// Sorts with MoveAllBack; if that is null, List.Sort uses the default comparer for T.
        /// </summary>
        internal void ListFiles()
        {
            SendsEnqueued.Sort(MoveAllBack);
            PocoChild = true;
            Continuous = true;
        }

        internal void FlushCallback(int WholeWords)
        {
            SendsEnqueued.RemoveAt(WholeWords);
            Continuous = true;
        }

        /// <summary>
        /// Continuous is set only when the rule was actually found and removed.
        /// </summary>
        internal void ResetTitle(T FaqBlank)
        {
            if (SendsEnqueued.Remove(FaqBlank)) Continuous = true;
        }
    }
}
