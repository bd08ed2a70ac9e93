namespace FlexCel.Core
{
    internal sealed class Subscriber: InstallBuilder
    {
        internal Subscriber(TracedNode Inventory, AuthorityFake ValidationData): base(Inventory, ValidationData)
        {
        }

        protected override bool UpdateSubject(double StockCount)
        {
            // The remainder is taken in decimal, so a fraction is never even: 4.5 % 2 = 0.5.
            return System.Convert.ToDecimal(StockCount) % 2 == 0;
        }
    }
}
