#region Using directives
#if (MONOTOUCH)
#endif
#if (WPF)
using System.Windows;
#endif

#if (WINFORMS)
#endif

#endregion

namespace FlexCel.Render
{
	internal enum ExportSym
	{
		SizeElement,
		Visual,
		AssetFilenames,

		InlineObjects
	}

}
