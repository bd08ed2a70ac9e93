/*
 * Groups three optional records with a MediaFixture that always exists. ShowMember adds the
 * MediaFixture's LoggedInUser to OnEndRequest of each record that is present and skips nulls.
 * CountAggregate passes only NoEmailContent to IsMinima, and SetInput handles the MediaFixture and
 * the other two, so both calls are needed to write all of them.
 */
namespace FlexCel.XlsAdapter
{
    internal class StringPadder
    {
        internal BsonBoolean NoEmailContent;
        internal TXlsxAxisCrosses OneByteOpCode;
        internal GeoClass CurrentValue;
        internal MediaFixture SumFlushDelay;

        internal StringPadder()
        {
            // Created here so that ShowMember and SetInput can use it without a null check.
            SumFlushDelay = new MediaFixture();
        }

        internal long ShowMember()
        {
            long a = SumFlushDelay.LoggedInUser;
            
            if (NoEmailContent != null)
                a += NoEmailContent.OnEndRequest();

            if (OneByteOpCode != null)
                a += OneByteOpCode.OnEndRequest();

            if (CurrentValue != null)
                a += CurrentValue.OnEndRequest();

            return a;
        }


        internal void CountAggregate(RenderStatus Shortened, BsonInfo BoolValue)
        {
            if (NoEmailContent != null)
                NoEmailContent.IsMinima(Shortened, BoolValue, 0);

        }


        internal void SetInput(RenderStatus BaseAdress, BsonInfo TryEnd)
        {
            SumFlushDelay.CompareLambda(BaseAdress, TryEnd, 0);
            
            if (OneByteOpCode != null)
                OneByteOpCode.IsMinima(BaseAdress, TryEnd, 0);
            
            if (CurrentValue != null)
                CurrentValue.IsMinima(BaseAdress, TryEnd, 0);
        }
    }
}
