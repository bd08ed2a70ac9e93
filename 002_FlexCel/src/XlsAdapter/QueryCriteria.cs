/*
 * Holds an ordered list of nodes of type T and forwards bulk operations to each node in turn.
 * Every method that changes which items are held sets CtorCache to 1. So do the three bulk methods
 * FindFunction, IndexerOnly and StopRunner. The other bulk methods loop over the items without
 * touching the flag. ReadMaxKey fills this list from another one by converting each source node
 * through NullAstNode.TestHelp. TestUnixEpoch adds up a long value from every node, using a
 * range-limited call when a range is given.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents a generic list of nodes for XlsFiles.
	/// </summary>
	internal class QueryCriteria<T> where T: NullAstNode
	{
		/// <summary>
		/// Backing store; items keep insertion order unless MovePosition places one at a chosen
		/// index.
		/// </summary>
		protected List<T> ValidTypes;
		/// <summary>
		/// Set to 1 by each membership change, by the indexer setter and by the three bulk update
		/// methods; nothing shown here sets it back to 0.
		/// </summary>
		internal int CtorCache;

		internal QueryCriteria()
		{
			ValidTypes = new List<T>();
		}


		internal void IncrementTest(T ParentControls)
		{
			CtorCache = 1;
			ValidTypes.Add(ParentControls);
		}

		/// <summary>
		/// List&lt;T&gt;.Insert shifts later items up by one; an index equal to the count appends,
		/// and an index below zero or above the count throws ArgumentOutOfRangeException.
		/// </summary>
		internal void MovePosition(int IsBsonDateTime, T Subdomain)
		{
			CtorCache = 1;
			ValidTypes.Insert(IsBsonDateTime, Subdomain);
		}

		/// <summary>
		/// Sets an element in the list so the list always knows it must produce a new view in next recalculation.
		/// </summary>
		protected void GetDoubleValue(T GitCommitId, int IsToken)
		{
			ValidTypes[IsToken] = GitCommitId;
			CtorCache = 1;
		}

		/// <summary>
		/// Gets or sets an item in the list.
		/// </summary>
		internal T this[int CreatedOn]
		{
			get
			{
				return ValidTypes[CreatedOn];
			}
			set
			{
				GetDoubleValue(value, CreatedOn);
			}
		}

		/// <summary>
		/// Gets the count of the items in the list.
		/// </summary>
		internal int FullyTrusted
		{
			get
			{
				return ValidTypes.Count;
			}
		}

		/// <summary>
		/// Clears the contents in the list.
		/// </summary>
		internal void GenArgArray()
		{
			CtorCache = 1;
			ValidTypes.Clear();
		}


		/// <summary>
		/// Removes the item at the specified index from the list.
		/// </summary>
		internal void RotateLeft(int MaxValueCount)
		{
			CtorCache = 1;
			ValidTypes.RemoveAt(MaxValueCount);
		}

		internal void ReadMaxKey(QueryCriteria<T> IsDouble, Murmur2Unsafe Authority)
		{
			// Copying a list into itself is reported as an internal error, because appending to
			// the same backing list raises FullyTrusted on every pass and the loop below would
			// never reach its end.
			if (IsDouble.ValidTypes == ValidTypes)
				PersonElement.SetWindowPos(XlsErr.ErrInternal);

			CtorCache = 1;
			// The count is read again on each pass here, unlike the loops below, which capture it
			// once before starting.
			for (int i = 0; i < IsDouble.FullyTrusted; i++)
			{
                // The result of TestHelp is cast back to T, so a node of another type would throw
                // InvalidCastException; items already in this list are kept and the new ones are
                // appended after them.
                var itemTest = NullAstNode.TestHelp(IsDouble[i], Authority);
                IncrementTest((T)itemTest);
			}
		}

		/// <summary>
		/// A non-null range sends TestAndWithAll to every item; a null range sends AddSeparators
		/// instead.
		/// </summary>
		internal void IsEndStmtAhead(NetworkUser RecoveryResult, ResourceServer Reverse, TXlsCellRange FaultedMessage)
		{
			if (FaultedMessage != null)
                ProcessDefault(RecoveryResult, Reverse, FaultedMessage);
            else
                VisitField(RecoveryResult, Reverse);
		}

        private void VisitField(NetworkUser CastType, ResourceServer InterfaceName)
        {
            // The count is captured once, so the loop covers the items that were present when it
            // started.
            int resizableTypeInfos = FullyTrusted;
            for (int i = 0; i < resizableTypeInfos; i++)
            {
                this[i].AddSeparators(CastType, InterfaceName);
            }
        }

        private void ProcessDefault(NetworkUser ManagedType, ResourceServer ScrollViewer, TXlsCellRange DeleteRole)
        {
            int resizableTypeInfos = FullyTrusted;
            for (int i = 0; i < resizableTypeInfos; i++)
            {
                this[i].TestAndWithAll(ManagedType, ScrollViewer, DeleteRole);
            }
        }

        /// <summary>
        /// Example: three items returning 2, 0 and 5 give 7, and an empty list gives 0; a null
        /// range uses SimpleTest2, otherwise UpdateJobData.
        /// </summary>
        internal long TestUnixEpoch(TXlsCellRange Object1)
		{
			if (Object1 == null)
				return WriteEnd();

			return AppendToStream(Object1);
		}

		private long WriteEnd()
		{
			long RidCount = 0L;

			int resizableTypeInfos = FullyTrusted;
			for (int i = 0; i < resizableTypeInfos; i++)
			{
				RidCount += this[i].SimpleTest2();
			}
			return RidCount;
		}

        private long AppendToStream(TXlsCellRange NamespaceUri)
        {
            long CalendarId = 0L;

            int resizableTypeInfos = FullyTrusted;
            for (int i = 0; i < resizableTypeInfos; i++)
            {
                CalendarId += this[i].UpdateJobData(NamespaceUri);
            }
            return CalendarId;
        }

        internal void FindFunction(TXlsCellRange RecentData, int TrueBool, int VersionMajor, int SourceIds, int WebRootUrl, TRangeCopyMode Reputation, TFlxInsertMode Surrounding, Murmur2Unsafe InitCount)
		{
			// The list is marked even when it is empty and no item receives the call.
			CtorCache = 1;

			int resizableTypeInfos = FullyTrusted;
			for (int i = 0; i < resizableTypeInfos; i++)
			{
                this[i].TrickyCast3(RecentData, TrueBool, VersionMajor, SourceIds, WebRootUrl, Reputation, Surrounding, InitCount);
            }
		}

		internal void IndexerOnly(TXlsCellRange DisplayText, int TypeElements, int StatusLine, Murmur2Unsafe TestMember)
		{
			CtorCache = 1;

			int resizableTypeInfos = FullyTrusted;
			for (int i = 0; i < resizableTypeInfos; i++)
			{
                this[i].ScanProperties(DisplayText, TypeElements, StatusLine, TestMember);
            }
		}

		internal void StopRunner(TXlsCellRange BadExtension, int NextChar, int AddinManager, Murmur2Unsafe Unique)
		{
			CtorCache = 1;

			int resizableTypeInfos = FullyTrusted;
			for (int i = 0; i < resizableTypeInfos; i++)
			{
                this[i].RunItemFunc(BadExtension, NextChar, AddinManager, Unique);
            }
		}

        /// <summary>
        /// Unlike the three bulk updates above, this pass leaves CtorCache unchanged.
        /// </summary>
        internal void YahooFinance(LessServices UrlReferrer)
        {
            int resizableTypeInfos = FullyTrusted;
            for (int i = 0; i < resizableTypeInfos; i++)
            {
                this[i].AddNewJoin(UrlReferrer);
            }
        }
    }
}
