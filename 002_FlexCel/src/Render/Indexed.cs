/*
 * Holds two public long fields and has no behavior of its own.
 */
namespace FlexCel.Render
{
	internal class Indexed
	{
		public long Cancel;
		public long Finance;
	}
}
