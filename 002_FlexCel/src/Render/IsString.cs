/*
 * Holds two public long values with no behavior of its own.
 */
namespace FlexCel.Render
{
    internal class IsString
    {
        public long TitleBar;
        public long TextResource;
    }
}
