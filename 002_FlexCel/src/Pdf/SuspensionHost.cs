/*
 * Holds five uints and orders instances by ThreadRand alone.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class SuspensionHost : IComparable
    {
        internal UInt32 Customer; internal uint ThreadRand;
        internal uint MasTable; internal uint FindArticles;
        internal uint Waiting;
        /// <summary>
        /// The arguments do not follow field declaration order: the fourth goes to Waiting and the
        /// fifth to FindArticles.
        /// </summary>
        internal SuspensionHost(uint BooleanValue, uint HttpServer, uint IfMatchETag, uint RouteType, uint DefaultSchema)
        {
            this.Customer = BooleanValue;
            this.ThreadRand = HttpServer;
            this.MasTable = IfMatchETag;
            this.Waiting = RouteType;
            this.FindArticles = DefaultSchema;
        }

        #region IComparable Members

        public int CompareTo(object ConnectionType)
        {
            SuspensionHost Try1 = ConnectionType as SuspensionHost;
            // A null argument or one that is not a SuspensionHost compares as -1.
            if (Try1 == null) return -1;

            return ThreadRand.CompareTo(Try1.ThreadRand);
        }

        #endregion
    }
}
