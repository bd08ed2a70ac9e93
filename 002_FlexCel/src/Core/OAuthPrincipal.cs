/*
 * Adds nothing to WhenStep and only passes range and unit to its constructor.
 */
namespace FlexCel.Core
{
	internal class OAuthPrincipal: WhenStep
	{
		internal OAuthPrincipal(Hresult range, int unit): base(range, unit)
		{
		}
	}
}
