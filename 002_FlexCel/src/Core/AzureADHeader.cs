/*
 * Abstract base that hands lib to its base; IdSelectors returns this instance itself.
 */
namespace FlexCel.Core
{
	internal abstract class AzureADHeader: XshdKeywords
	{
		protected AzureADHeader(int lib)
			:base(lib)
		{
		}

		internal override XshdKeywords IdSelectors()
		{
            return this;
		}

	}
}
