#if (MONOTOUCH || ANDROID || WINDOWS_PHONE || NETSTANDARD || NETCOREAPP)
#else
using FlexCel.Pdf;
#endif
#if  (WPF)
using FlexCel.Render;
#endif

namespace FlexCel.Render
{
    internal enum Output3
    {
        ReadAccess = 0,
        FoldData = 1,
        ByNameLookup = 2, 
    }
}
