/*
 * Holds a list of MyEndpoint objects in a RegisterModel and sends bulk operations to each of them.
 * Some operations go through each endpoint's FindAlongRoute member, while range and rename changes
 * go through the list's own per-item loops. For AddTarget it also keeps a lazily built dictionary
 * from UrlPrefix to endpoint. The dictionary is filled in steps: indexedCount records how many
 * leading items are already indexed, so appended endpoints are picked up on the next lookup.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal struct OutputReport
    {
        public MyEndpoint SkipWhile;
        public List<MyEndpoint> XmlCData;

        public OutputReport(MyEndpoint current)
        {
            this.SkipWhile = current;
            this.XmlCData = new List<MyEndpoint>();
        }
    }

    internal class NativeMD5
    {
        private Dictionary<int, MyEndpoint> byId;
        private readonly RegisterModel<MyEndpoint> endpoints;
        private int indexedCount;
        private readonly object lockObject = new object();

        internal NativeMD5()
        {
            endpoints = new RegisterModel<MyEndpoint>();
        }

        internal void KeptRecords(MyEndpoint endpoint)
        {
            // Only appends; the id index is brought up to date lazily by the next AddTarget call.
            endpoints.TryReadNext( endpoint);
        }

        internal void FromServiceXml()
        {
            for (int i = 0; i < endpoints.AStringArray; i++)
            {
                endpoints[i].FindAlongRoute.HasEvents();
            }
        }

        internal void Cancel1(OperatorCast mode)
        {
            for (int i = 0; i < endpoints.AStringArray; i++)
            {
                endpoints[i].FindAlongRoute.UpdateJobData( mode);
            }
        }

        internal void UnitToString(FLOAT10 value)
        {
            for (int i = 0; i < endpoints.AStringArray; i++)
            {
                endpoints[i].FindAlongRoute.AddPart(value);
            }
        }

        #region Properties
        public int LearnMoreLink
        {
            get { return endpoints.AStringArray; }
        }
        #endregion

        internal void IsSymbolFont(TXlsCellRange range, int incX, int incY, OperatorCast mode, bool option)
        {
            endpoints.CreateForIL(range, incX, incY, mode, option);
        }

        internal void GetTuple(TXlsCellRange range, int incX, int incY, OperatorCast mode)
        {
            endpoints.CreateMethod(range, incX, incY, mode);
        }

        internal void ReadFrom(string oldName, string newName)
        {
            endpoints.Teardown(oldName, newName);
        }

        internal void SameContents(MyEndpoint endpoint)
        {
            if (endpoint == null) return;
            endpoints.CheckStreamEnd(endpoint);
            // Also drops the id from the index and lowers indexedCount by one, keeping it in step
            // with a list that is now one item shorter.
            if (byId != null) byId.Remove(endpoint.UrlPrefix);
            if (indexedCount > 0) indexedCount--;
        }

        #region Properties
        internal MyEndpoint this[int index]
        {
            get
            {
                return endpoints[index];
            }
        }
        #endregion

        internal MyEndpoint AddTarget(int id)
        {
            MyEndpoint result;
            // The lock guards creating and extending the index; the lookup after it runs without
            // the lock.
            lock (lockObject)
            {
                if (byId == null) byId = new Dictionary<int, MyEndpoint>();
                // Indexes only the items added since the last call. Walking from the end downward
                // means that when two new endpoints share an id, the earlier one in the list is
                // written last and wins.
                for (int i = endpoints.AStringArray - 1; i >= indexedCount; i--)
                {
                    byId[endpoints[i].UrlPrefix] = endpoints[i];
                }
                indexedCount = endpoints.AStringArray;
            }
            if (byId.TryGetValue(id, out result))
            {
                return result;
            }
            return null;
        }
    }
}
