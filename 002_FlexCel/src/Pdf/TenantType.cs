using System.Collections.Generic;
using System.IO;
using System.Diagnostics.CodeAnalysis;

#if (MONOTOUCH || MONODROID || WINDOWS_PHONE || (METRO && !XAMARIN_FORMS))
using NullTextWriter = System.IO.TextWriter;
#else
#endif

namespace FlexCel.Pdf
{
    sealed class TenantType : List<MvxSetupState>
    {
    }
}
