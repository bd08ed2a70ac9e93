using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;


#if (MONOTOUCH)
#elif (MSCOMPACT)
using System.Windows;
#endif

namespace FlexCel.Render
{
	internal enum InkSketchData
	{
		Noconstruct,
		VanityUriSsl,
		InheritedMaps,
		RESERVERD,
		DefaultShown,
		Clauses,
		Consumers,
		Writing,
		InvokeAccessor,
		ContentControl,
		DockablePane,
		ReturnLabel,
		PropertyMaps,
		Accelerometer,
		LogsDefault,
		CancelButton,
		Indices,
		TargetSize,
		ContextMock,
		Awaiters,
		VariableB,
	}
}
