/*
 * Plain holder for two long values, with no behavior.
 */
namespace FlexCel.Render
{
    internal class TryStatement
    {
        public long NotAuthorized;
        public long NotRole;
    }
}
