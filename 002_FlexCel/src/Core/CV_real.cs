#region Using directives
#if (MONOTOUCH)
#endif
#if (WPF)
using System.Windows;
#endif

#if (WINFORMS)
#endif

#endregion

namespace FlexCel.Core
{
	internal enum CV_real
	{
		CopyIdMismatch,
		GotIndexes,
		CustomList,
		Offset,
		Iterator,
		InKeywordRole
	}
}
