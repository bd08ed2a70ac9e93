/*
 * Another IsPartial subclass whose constructor only forwards its three arguments to the base.
 */
namespace FlexCel.XlsAdapter

{
    internal class IsString : IsPartial

    {
        internal IsString(int LocalFileName, byte[] OpenRecent, Candidate CultureName)
            : base(LocalFileName, OpenRecent, CultureName)
        { }
    }
}
