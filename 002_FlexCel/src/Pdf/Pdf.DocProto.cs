using FlexCel.Core;
#if (COREFX)
using FlexCel.Image;
#elif (COMPACTFRAMEWORK)
using FlexCel.Core.PocketPC;
#else
#endif

namespace FlexCel.Pdf
{
	internal class DocProto
	{
	}
}
