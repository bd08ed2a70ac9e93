using FlexCel.Pdf;
#if (WPF)
using SysFont = FlexCel.Pdf.TFontFactoryWpf;
#else
using System.Drawing;
using SysFont = System.Drawing.Font;
#endif

namespace FlexCel.Core
{
	internal enum LeafFriendFcn
	{
		NsSymbol,
		UserStreamAcl,
		TextArea,
		Executors,
		Indices,
		CodeOnly,
	}
}
