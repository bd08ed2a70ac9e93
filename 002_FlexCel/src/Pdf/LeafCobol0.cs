using System.Collections.Generic;
#if(FRAMEWORK40)
#if (MONOTOUCH || MONOMAC || ANDROID)
using ShouldBeReadOnlyAttribute = System.Runtime.CompilerServices.IsReadOnlyAttribute;
#else
using ShouldBeReadOnlyAttribute = System.Diagnostics.CodeAnalysis.SuppressMessageAttribute;
#endif

#endif

namespace FlexCel.Pdf
{
	internal sealed class LeafCobol0 : Dictionary<uint, int>
	{
	}
}
