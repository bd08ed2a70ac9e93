/*
 * Single shared instance, built with base argument 2, that reports kind Poly1Idx and treats zero
 * or negative values as members.
 */
namespace FlexCel.Core
{
    internal sealed class MyBehavior : NoOpLogger
    {
        internal static readonly MyBehavior NamedArguments = new MyBehavior();

        private MyBehavior() : base(2) {}

        internal override TComparisonToken DbType {
            get { return TComparisonToken.Poly1Idx; }
        }

        protected override bool IsMember(int ViewData)
        {
            return ViewData <= 0;
        }
    }
}
