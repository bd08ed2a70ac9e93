/*
 * Holds up to five optional parts, any of which may be null. CheckToken sums the int that each
 * present part's WriteAsJson returns. GetExpires calls BuildAttribute with 0 on each present part,
 * in the same field order. Both methods skip the same null fields, so the sum covers only the
 * parts that get written.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Logger
    {
        internal ProcessRunner MockAdapter;
        internal TaskEntry UserId;
		internal CryptoUtility Schedulers;
		internal JsonController Entity;
		internal CsvQuotingMode IsAbstract;

        internal int CheckToken()
        {
            int SynchronizedEvents = 0;

            if (MockAdapter != null) SynchronizedEvents += MockAdapter.WriteAsJson();
            if (UserId != null) SynchronizedEvents += UserId.WriteAsJson(); 
            if (Schedulers != null) SynchronizedEvents += Schedulers.WriteAsJson(); 
            if (Entity != null) SynchronizedEvents += Entity.WriteAsJson(); 
            if (IsAbstract != null) SynchronizedEvents += IsAbstract.WriteAsJson();
            return SynchronizedEvents;
        }

        /// <summary>
        /// The order of these calls sets the order in which the parts are emitted.
        /// </summary>
        internal void GetExpires(DailyCalendar QueueId, HttpHeader ControllerName)
        {
            if (MockAdapter != null) MockAdapter.BuildAttribute(QueueId, ControllerName, 0);
            if (UserId != null) UserId.BuildAttribute(QueueId, ControllerName, 0); 
            if (Schedulers != null) Schedulers.BuildAttribute(QueueId, ControllerName, 0);
            if (Entity != null) Entity.BuildAttribute(QueueId, ControllerName, 0);
            if (IsAbstract != null) IsAbstract.BuildAttribute(QueueId, ControllerName, 0);
        }
    }
}
