/*
 * Pairs one string with one boolean flag in a small struct.
 */
namespace FlexCel.XlsAdapter
{
	internal struct NewsClient
	{
		internal string IsScavenged;
		internal bool CancelPrompt;
	}
}
