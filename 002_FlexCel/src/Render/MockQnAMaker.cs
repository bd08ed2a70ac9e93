/*
 * TokenProvider's explicit 3 matches the value it would get implicitly anyway.
 */
namespace FlexCel.Render
{
	internal enum MockQnAMaker
	{
		Ptable,
		LastValueSent,
		Tabbed,
		TokenProvider = 3,
	}
}
