#if (FRAMEWORK30 || COMPACTFRAMEWORK || WPF || NETCOREAPP)
#endif
namespace FlexCel.Core
{
    internal sealed class MvxContentType: BlobReader
    {
        internal MvxContentType(OAuthProvider Provider, TrampolineSym Symbol, int CountOffset)
            : base(Provider, Symbol, CountOffset)
        {
        }
    }
}
