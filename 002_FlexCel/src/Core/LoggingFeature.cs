/*
 * Evaluates an operand into an EventReference and returns the value of its longest run of adjacent
 * equal items. Errors from the evaluation are passed through unchanged, and any other
 * non-EventReference result gives ErrNA.
 */
namespace FlexCel.Core
{
    internal sealed class LoggingFeature: RootAuto 
    {
        internal LoggingFeature(int InnerScheduler, SessionTypes TypeElements, SparkleConfig HtmlAttributes)
            : base(InnerScheduler, TypeElements, HtmlAttributes) { }

        internal override object VerifyMembers(ComplexEntity MarshalInfo, Subscriptions TimedOut, FrameRelSym ActiveElements, RegExNode RoutePrefixUrl, LeafBArray ReadPreference)
        {
            return AddActionFor(Pipelines, MarshalInfo, TimedOut, RoutePrefixUrl, ReadPreference);
        }

        internal static object AddActionFor(int Updated, ComplexEntity AreaUrl, Subscriptions IsTableEntity, RegExNode Highlight, LeafBArray StrictMode)
        {
            object p2 = Protocol.OnConnection(AreaUrl, IsTableEntity, Highlight, StrictMode, Updated);
            if (p2 is TFlxFormulaErrorValue) return p2;
            EventReference ReadPosition = p2 as EventReference;
            if (ReadPosition == null) return TFlxFormulaErrorValue.ErrNA;

            return DateHeader(ReadPosition);
        }

        private static object DateHeader(EventReference FastModInsert)
        {
            // Fewer than two items cannot hold a repeated value, so they give ErrNA.
            if (FastModInsert.ConferenceId <= 1) return TFlxFormulaErrorValue.ErrNA;
            
            int Actual = 0;
            double ActualValue = 0;

            int i = 0;
            while (i < FastModInsert.ConferenceId)
            {
                int n = 1;

                // Only adjacent items are compared. For 1, 2, 2, 3, 3, 3 the runs are 1, 2 and 3
                // long, so 3 is returned. For 2, 1, 2 no run is longer than 1, so the result is
                // ErrNA.
                while (i + n < FastModInsert.ConferenceId && FastModInsert[i + n] == FastModInsert[i])
                {
                    n++;
                }

                // The strict greater-than keeps the earlier run on a tie, so 5, 5, 7, 7 returns 5.
                if (n > Actual)
                {
                    Actual = n;
                    ActualValue = FastModInsert[i];
                }

                i += n;
            }

            if (Actual <= 1) return TFlxFormulaErrorValue.ErrNA;

            return ActualValue;

        }
    }
}
