/*
 * Sums squared differences over two arguments, since the combine computes a² + b² − 2ab = (a −
 * b)². For example, 5 and 2 give 9, and shapes only need equal cell counts.
 */
namespace FlexCel.Core
{
    internal sealed class Override : NewLineNode
    {
        internal Override(TParsedTokenKind CloseAll, TFunctionAndCache Converters) : 
            base(2, CloseAll, Converters, true)
        {
        }

        protected override double GetUserAsync(double HasPInvokeInfo)
        {
            return HasPInvokeInfo;
        }

        protected override double ToByte(double IsFamily, double GroupName)
        {
            return IsFamily*IsFamily + GroupName * GroupName - 2 * IsFamily * GroupName;
        }
    }
}
