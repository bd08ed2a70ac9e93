using FlexCel.Core;
using FlexCel.XlsAdapter;

#if FRAMEWORK30
#endif

namespace FlexCel.XlsAdapter
{
	internal class ArgumentSource
	{
		public ArgumentSource BaseImplements()
		{
			return new ArgumentSource();
		}
	}
}
