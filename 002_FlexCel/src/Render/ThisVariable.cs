/*
 * Four exclusive values, 0 to 3; BufferStream is the default.
 */
namespace FlexCel.Render
{
	internal enum ThisVariable
	{
		BufferStream,
		Bottom,
		ConsumerKey,
		Cookietype
	}
}
