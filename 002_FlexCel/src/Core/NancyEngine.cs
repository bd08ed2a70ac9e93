using FlexCel.Pdf;
#if (WPF)
using SysFont = FlexCel.Pdf.TFontFactoryWpf;
#else
using System.Drawing;
using SysFont = System.Drawing.Font;
#endif

namespace FlexCel.Core
{
	internal struct NancyEngine
	{
		public XmlSerializer[,] DetailsString;
		public TextSourceView PropertyMap;
	}
}
