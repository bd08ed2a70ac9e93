using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

#if(MONOTOUCH)
#endif

namespace FlexCel.Render
{
	internal enum Company 
	{
		PicasaWeb,
		Program,
		Model
	}
}
