/*
 * Small value struct holding two flags and an integer. TestHexData and IsDigit2 never modify the
 * current value; each returns a new one with either the last flag replaced or the integer raised
 * by one.
 */
namespace FlexCel.Core
{
	internal struct BytesFormatter
    {
        /// <summary>
        /// This is the only field that is not readonly, so it can still be changed in place on a
        /// variable.
        /// </summary>
        internal bool WorkerThreads;
        internal readonly int TheRouteValues;
        internal readonly bool DefaultPooled;

        internal BytesFormatter(bool NewProxy, int OnCommitted, bool UpdateObject)
        {
            WorkerThreads = NewProxy;
            TheRouteValues = OnCommitted;
            DefaultPooled = UpdateObject;
        }

        internal BytesFormatter TestHexData(bool Breakpoints)
        {
            return new BytesFormatter(WorkerThreads, TheRouteValues, Breakpoints);
        }

        internal BytesFormatter IsDigit2()
        {
            return new BytesFormatter(WorkerThreads, TheRouteValues + 1, DefaultPooled);
        }
    }
}
