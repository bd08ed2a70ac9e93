using FlexCel.Core;
using System.Runtime.InteropServices;
#if(FRAMEWORK40)
#if (MONOTOUCH || MONOMAC || ANDROID)
using ShouldBeReadOnlyAttribute = System.Runtime.CompilerServices.IsReadOnlyAttribute;
#else
using ShouldBeReadOnlyAttribute = System.Diagnostics.CodeAnalysis.SuppressMessageAttribute;
#endif

#endif

namespace FlexCel.Pdf
{
    /// <summary>
    /// A struct to optimize memory used by our internal code. A offset in the file may be expressed like a Uint32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]

    internal struct TextMarkerType
    {
        internal uint StartedDialog;
        internal uint TheFactory;
        internal TextMarkerType(uint StartsAtMinval, uint DestructorProcess)
        {
            StartedDialog = StartsAtMinval;
            TheFactory = DestructorProcess;
        }


    }
}
