using System.Xml.Schema;
#if (WPF)
using SysFont = FlexCel.Pdf.TFontFactoryWpf;
#else
using System.Drawing;
using SysFont = System.Drawing.Font;
#endif


namespace FlexCel.Core
{
	internal struct ForeignKey
	{
		internal string Virtual;
		internal int OrderTotal;
	}
}
