/*
 * Declares an internal enumeration of four members valued zero through three.
 */
namespace FlexCel.Render
{
    internal enum StubQueryPager
    {
        ContainerJobs,
        AssertVar,
        IndexHint,
        PRIME1,
    }
}
