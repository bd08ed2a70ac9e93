namespace FlexCel.Core
{
    internal sealed class Subscriber: InstallBuilder
    {
        internal Subscriber(TParsedTokenKind Inventory, TFunctionAndCache ValidationData): base(Inventory, ValidationData)
        {
        }

        protected override bool UpdateSubject(double StockCount)
        {
            // The remainder is taken in decimal after the fraction is cut off, so 4.5 counts as 4.
            return System.Math.Truncate(System.Convert.ToDecimal(StockCount)) % 2 == 0;
        }
    }
}
