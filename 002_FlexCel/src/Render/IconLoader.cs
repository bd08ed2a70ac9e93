using FlexCel.Core;
using FlexCel.Pdf;
#if (WPF)
using SysFont = FlexCel.Pdf.TFontFactoryWpf;
#else
using System.Drawing;
using SysFont = System.Drawing.Font;
#endif

namespace FlexCel.Render
{
	internal enum IconLoader
	{
		ReferenceId,
		TargetObject,
		Exited,
	}
}
