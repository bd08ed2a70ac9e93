/*
 * Three small data holders with fixed starting values. ObjChain1 starts its two integers at -1 and
 * creates its own CacheHelpers. CacheHelpers starts with a factor of 1, a true flag and autofit on
 * the last cell of merged ranges.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
#pragma warning disable 1591
    internal class CacheHelpers
    {
        internal AllUsersReader Transactional;
        internal double RequestBodyKey;
        internal int MachineHash;
        internal bool MinFlushDelay;
        internal TAutofitMerged Alteration;

        /// <summary>
        /// These defaults apply to every new instance. Callers that want other settings must change
        /// the fields after construction.
        /// </summary>
        internal CacheHelpers()
        {
            Transactional = AllUsersReader.PackagingWrite;
            RequestBodyKey = 1;
            MinFlushDelay = true;
            Alteration = TAutofitMerged.OnLastCell;
        }
    }

    internal class EFCollections
    {
        internal int CachedLength;
        internal int JobExecDates;
        internal int AddToCatalog;

        internal EFCollections(int first, int second, int third)
        {
            this.CachedLength = first;
            this.JobExecDates = second;
            this.AddToCatalog = third;
        }
    }

    internal class ObjChain1
    {
        internal int ChannelTypeTcp;
        internal int ShortInlineI;
        internal CacheHelpers StdErrWriter;

        /// <summary>
        /// Each ObjChain1 gets its own CacheHelpers, so changing the settings of one instance never
        /// affects another.
        /// </summary>
        internal ObjChain1()
        {
            ChannelTypeTcp = -1;
            ShortInlineI = -1;
            StdErrWriter = new CacheHelpers();
        }
    }
}
