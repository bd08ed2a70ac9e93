using System.Collections.Generic;
using FlexCel.Core;
#if (MONOTOUCH || ANDROID)
using FlexCel.Mobile;

#else


#endif

#pragma warning disable 1591

namespace FlexCel.Render
{
	class DomainImplB : List<LessEngine>
	{
		public DomainImplB(): base()
		{
		}
	}
}
