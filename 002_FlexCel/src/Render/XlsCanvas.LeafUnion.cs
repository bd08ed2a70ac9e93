/*
 * Holds a CV_PMFR32_NVMA together with a THtmlImageFormat, both set by the constructor.
 */
using FlexCel.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
	#region LeafUnion
	internal class LeafUnion
	{
		internal CV_PMFR32_NVMA Loaded;
		internal THtmlImageFormat Locked;

		internal LeafUnion(CV_PMFR32_NVMA MacKey, THtmlImageFormat InlineElement)
		{
			Loaded = MacKey;
			Locked = InlineElement;
		} 
	}
	#endregion
}
