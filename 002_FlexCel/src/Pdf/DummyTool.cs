using System.Collections.Generic;
#if (MONOTOUCH || MONODROID || WINDOWS_PHONE || (METRO && !XAMARIN_FORMS))
using NullTextWriter = System.IO.TextWriter;
#else
#endif

namespace FlexCel.Pdf
{
    sealed class DummyTool : Dictionary<int, int>
    {
        internal DummyTool(int AssemblyList)
            : base(AssemblyList)
        {
        }
    }
}
