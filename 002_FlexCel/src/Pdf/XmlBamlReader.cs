using System.Drawing.Drawing2D;

using System.Xml.XPath;


#if (COMPACTFRAMEWORK)
using IMaskMode = FlexCel.Core.IDeclaringCodec;
#elif (SILVERLIGHT)
using IMaskMode = FlexCel.Core.IDeclaringCodec;
#elif (MONOTOUCH)
using IMaskMode = FlexCel.Core.IDeclaringCodec;
#else
using IMaskMode = System.Security.Cryptography.SymmetricAlgorithm;
#endif


namespace FlexCel.Pdf
{
	internal abstract class XmlBamlReader: ResourceHash
	{
		protected XmlBamlReader(int SelectedThread, TPdfToken GenderEnum):base(SelectedThread, GenderEnum)
		{
		}
	}
}
