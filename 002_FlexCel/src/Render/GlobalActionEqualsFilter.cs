/*
 * Declares two internal enumerations, each with three members valued 0, 1 and 2 in order.
 */
namespace FlexCel.Render
{
	internal enum ResourceName
	{
		XamlCodeBehind,
		TestEvents,
		Checksum
		}

	internal enum UpdateQuery
	{
		Statement,
		GetOrPost,
		GotoStatements
	}
}
