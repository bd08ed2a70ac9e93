/*
 * Single shared RequireJs token, IsAggregate, created through a private constructor; GetUsername
 * returns that same instance.
 */
namespace FlexCel.Core
{
    internal sealed class WriteOperation : RequireJs
    {
        internal static readonly WriteOperation IsAggregate = new WriteOperation();

        private WriteOperation()
            : base(0)
        {
        }


        internal override Client3 GetUsername()
        {
            return this;
        }
    }
}
