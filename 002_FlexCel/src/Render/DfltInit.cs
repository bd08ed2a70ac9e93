/*
 * Two small value types with read-only fields. MixinsFixture carries the number, the count and the
 * two options objects that BulkInserter.MergeTo returns, and ComposedCast pairs two integers.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct MixinsFixture
    {
        /// <summary>
        /// Gets either a data point index or a series number, depending on which branch of MergeTo
        /// built it.
        /// </summary>
        public readonly int Declare;
        public readonly int Editing;
        public readonly ChartSeriesOptions SelectForLock;
        public readonly ChartSeriesOptions AudioGreeting;
        public MixinsFixture(int PrivateSetter, int Configure, ChartSeriesOptions TaskQueue, ChartSeriesOptions TraceLevel)
        {
            Declare = PrivateSetter;
            Editing = Configure;
            SelectForLock = TaskQueue;
            AudioGreeting = TraceLevel;
        }
    }
    internal struct ComposedCast
    {
        internal readonly int MyClass;
        internal readonly int PositionStack;
        public ComposedCast(int DecimalRange, int Repositories)
        {
            MyClass = DecimalRange;
            PositionStack = Repositories;
        }
    }
}
