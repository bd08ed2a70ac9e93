/*
 * Int-based enum with one member, ItemIndex, equal to zero.
 */
namespace FlexCel.Render
{
	internal enum CommandB : int
	{
		ItemIndex = 0
	}
}
