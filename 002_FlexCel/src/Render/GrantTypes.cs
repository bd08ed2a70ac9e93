/*
 * Holds two public long values; ContinueOrigin.ShrinkWrap is of this type.
 */
namespace FlexCel.Render
{
    internal class GrantTypes
    {
        public long Centered;
        public long EventsRate;
    }
}
