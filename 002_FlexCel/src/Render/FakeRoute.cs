/*
 * Holds one static method whose body is empty, so calling it has no effect.
 */
namespace FlexCel.Render
{
	using FlexCel.Core;
	using FlexCel.XlsAdapter;

	internal static class FakeRoute
	{
		public static void HasParameters(byte[] data, CV_CFL_DATA record)
		{
		}
	}
}
