/*
 * Two nested collection layers: BulkUpdater holds CachedRequest items, and each CachedRequest
 * holds DestinationDto elements. Each bulk call on the outer list is forwarded to every non-null
 * item, which forwards it to every non-null element. CachedRequest also keeps a filtered copy of
 * attributes taken from a CryptoUtility by BIDivide. TablesHeap writes those attributes out
 * through a LeafChar, then the elements, and closes with FrozenCopy. Until BIDivide has run,
 * TablesHeap writes nothing.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Outer list of items. Null entries are skipped by every forwarding method, so gaps in the
    /// list are tolerated.
    /// </summary>
    internal class BulkUpdater<K, T> where K: DestinationDto where  T: CachedRequest<K>
    {
        #region Private
        private List<T> BaseCommitRev;

        #endregion

        #region Constructors
        internal BulkUpdater()
        {
            BaseCommitRev = new List<T>();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Returns the backing list itself rather than a copy, so callers add and remove items on
        /// it directly.
        /// </summary>
        internal List<T> AlsoInPath => BaseCommitRev;

        #endregion

        /// <summary>
        /// Reaches every element's SetBucketSize through each item's EndOfLine4.
        /// </summary>
        internal void IsLockOwner(FlexCel.Core.TXlsCellRange Exists, int TheGuid1, int IsNestedPublic, MongoDefaults CapturedScopes)
        {
            for (int i = 0; i < AlsoInPath.Count; i++)
            {
                T o = AlsoInPath[i];
                if (o != null) o.EndOfLine4(Exists, TheGuid1, IsNestedPublic, CapturedScopes);
            }
        }

        /// <summary>
        /// Reaches every element's RunAction through each item's Redefine.
        /// </summary>
        internal void Switches(FlexCel.Core.TXlsCellRange AutoIndexId, int RegisterValue, int Boolean1, MongoDefaults CorProcess)
        {
            for (int i = 0; i < AlsoInPath.Count; i++)
            {
                T o = AlsoInPath[i];
                if (o != null) o.Redefine(AutoIndexId, RegisterValue, Boolean1, CorProcess);
            }
        }

        internal virtual void PutLCID(BulkUpdater<K, T> BlobName, AssemblyList HasEquals)
        {
            for (int i = 0; i < BaseCommitRev.Count; i++)
            {
            }
        }

        /// <summary>
        /// Reaches every element's IfHead through each item's DestroyIcon.
        /// </summary>
        internal void Substitute6(int HasReturnLabel, int WrappedMap, SqlBlobStorage AsBsonDocument)
        {
            for (int i = 0; i < AlsoInPath.Count; i++)
            {
                T o = AlsoInPath[i];
                if (o != null) o.DestroyIcon(HasReturnLabel, WrappedMap, AsBsonDocument);
            }
        }
    }

    /// <summary>
    /// Base for items owning an element list and a saved attribute set. Subclasses supply
    /// CustomMapper, the value written for the cacheId attribute.
    /// </summary>
    internal abstract class CachedRequest<T> where T: DestinationDto
    {
        #region Private

        /// <summary>
        /// Set only by BIDivide. While it is null, TablesHeap returns at once.
        /// </summary>
        private SourceWithList[] AllExpressions;

        protected List<T> EndpointOrder;
        #endregion

        #region Constructors
        protected CachedRequest()
        {
            EndpointOrder = new List<T>();
        }

        #endregion

        #region Properties

        internal abstract long CustomMapper { get; }

        #endregion

        /// <summary>
        /// Copies the attributes from DefaultLabel, dropping id, invalid, refreshOnLoad and
        /// upgradeOnRefresh. Because of this, TablesHeap's own refreshOnLoad and upgradeOnRefresh
        /// never duplicate copied ones. When GroupByAlias is true, an entry built from "invalid"
        /// and "true" is placed first, ahead of the copied attributes.
        /// </summary>
        protected void BIDivide(CryptoUtility DefaultLabel, bool GroupByAlias)
        {
            List<SourceWithList> list = new List<SourceWithList>();
            if (GroupByAlias)
                list.Add(new SourceWithList("", "invalid", "true", ""));

            SourceWithList[] atts = DefaultLabel.WithCookie();
            foreach (SourceWithList att in atts)
            {
                if (att.CreatedTables != "id" &&
                    att.CreatedTables != "invalid" &&
                    att.CreatedTables != "refreshOnLoad" &&
                    att.CreatedTables != "upgradeOnRefresh")
                    list.Add(att);
            }
            AllExpressions = list.ToArray();
        }

        /// <summary>
        /// Passes RetryToolTip to AddToEnd, then writes each saved attribute in order. It writes
        /// CustomMapper in place of any cacheId value, adds the two refresh flags when CommandName
        /// is set, lets every element write itself, and calls FrozenCopy last.
        /// </summary>
        internal void TablesHeap(LeafChar ImportFromFile, string RetryToolTip, bool CommandName)
        {
            if (AllExpressions == null) return;

            ImportFromFile.AddToEnd(RetryToolTip, true);

            foreach (SourceWithList att in AllExpressions)
            {
                // Skips attributes in the xmlns namespace, that is, namespace declarations copied
                // along with the others.
                if (att.DomainLength != @"http://www.w3.org/2000/xmlns/")
                {
                    if (att.CreatedTables == "cacheId")
                    {
                        ImportFromFile.MozTransform("cacheId", CustomMapper);
                    }
                    else
                    {
                        ImportFromFile.IsFalse(att.MoveAllBack, att.DomainLength, att.CreatedTables, att.PreActions);
                    }
                }
            }

            // These flags are written only here; BIDivide has already removed any earlier values
            // for them.
            if (CommandName) 
            {
                ImportFromFile.RouteWhatever("refreshOnLoad", true);
                ImportFromFile.RouteWhatever("upgradeOnRefresh", true);
            }



            // Elements write in list order after all attributes and before FrozenCopy. Unlike the
            // forwarding methods, this loop has no null check.
            foreach (T i in EndpointOrder)
            {
                var el = i;
                el.ToColor(ImportFromFile);
            }



            ImportFromFile.FrozenCopy();
        }

        /// <summary>
        /// Forwards to SetBucketSize on each non-null element, in list order.
        /// </summary>
        internal void EndOfLine4(FlexCel.Core.TXlsCellRange CreatedType, int IsBackground, int UnixEpoch, MongoDefaults TriggerFlags)
        {
            for (int i = 0; i < EndpointOrder.Count; i++)
            {
                T o = EndpointOrder[i];
                if (o != null) o.SetBucketSize(CreatedType, IsBackground, UnixEpoch, TriggerFlags);
            }
        }

        /// <summary>
        /// Forwards to RunAction on each non-null element.
        /// </summary>
        internal void Redefine(FlexCel.Core.TXlsCellRange Underscores, int HasRows, int Reputation, MongoDefaults Uppercase)
        {
            for (int i = 0; i < EndpointOrder.Count; i++)
            {
                T o = EndpointOrder[i];
                if (o != null) o.RunAction(Underscores, HasRows, Reputation, Uppercase);
            }
        }

        /// <summary>
        /// Forwards to IfHead on each non-null element.
        /// </summary>
        internal void DestroyIcon(int Association, int FollowUpDays, SqlBlobStorage TabsToSpaces)
        {
            for (int i = 0; i < EndpointOrder.Count; i++)
            {
                T o = EndpointOrder[i];
                if (o != null) o.IfHead(Association, FollowUpDays, TabsToSpaces);
            }
        }
    }
}
