/*
 * Carries two public long values and has no behaviour.
 */
namespace FlexCel.Render
{
	internal class StringEmitter
	{
		public long NoNamespace;
		public long RandomPart;
	}
}
