/*
 * A FindByTask variant whose ParseBoolean always returns true, whose AddPolicies does nothing, and
 * whose series options are built from ReceiverMock with index -1.
 */
namespace FlexCel.XlsAdapter
{
    internal class MyEnum : FindByTask
    {
        public MyEnum GetMonthNumber()
        {
            MyEnum res = new MyEnum();
            SwapPoints(res);
            return res;
        }

        public override FakeActions CloneSlice()
        {
            // Returns a plain new instance, unlike GetMonthNumber, which also passes it to
            // SwapPoints.
            return new MyEnum();
        }

        protected override FlexCel.Core.ChartSeriesOptions GetTPForType()
        {
            return FlexCel.Core.ChartSeriesOptions.SetItem(-1, IsObject(ReceiverMock, false), AtomDollar4(ReceiverMock), null, null, null, true);
        }

        protected override bool ParseBoolean()
        {
            return true;
        }

        protected override void AddPolicies(bool MetaWriteRole)
        {
        }
    }
}
