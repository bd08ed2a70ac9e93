using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal abstract class Examples : GenderEncoder
	{
		internal PluginFixture TargetElement;
    }
}
