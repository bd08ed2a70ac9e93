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
	internal enum SimpleNames
	{
		LoadingState,
		UrlModifier,
		AssignmentsId,
		PwcsName,
		LastPayload,
		SourcePathVar,
		ProbeType,
		VisitedNodes,
		Scales,
		Outlining,
		InputModelOnly,
		LineUp

	}
}
