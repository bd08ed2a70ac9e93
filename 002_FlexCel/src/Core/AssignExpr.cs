/*
 * Sums the second value squared minus the first value squared over two arguments. The seed negates
 * x² and the combine adds y², so 3 and 4 give −9 + 16 = 7.
 */
namespace FlexCel.Core
{
    internal sealed class AssignExpr : NewLineNode
    {

        internal AssignExpr(TParsedTokenKind DefaultSize, TFunctionAndCache IsSkip) : 
            base(2, DefaultSize, IsSkip, true)
        {
           }

        protected override double GetUserAsync(double MappingStore)
        {
            return - MappingStore * MappingStore;
        }

        protected override double ToByte(double Queries, double LastExtent)
        {
            return Queries + LastExtent * LastExtent;
        }
    }
}
