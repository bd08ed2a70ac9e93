/*
 * Sums the products of corresponding cells across its arguments, and shapes must match exactly.
 * For example, {2,3} and {4,5} give 8 + 15 = 23.
 */
namespace FlexCel.Core
{
    internal sealed class DynamicUtils : NewLineNode
    {

        internal DynamicUtils(int BindingParser, TParsedTokenKind TokenGenerator, TFunctionAndCache ExcludePaths)
            : base(BindingParser, TokenGenerator, ExcludePaths, false)
        {
        }


        protected override double GetUserAsync(double DateType)
        {
            return DateType;
        }

        protected override double ToByte(double BufferSize, double WrappedNode)
        {
            return BufferSize * WrappedNode;
        }

    }
}
