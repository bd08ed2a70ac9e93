/*
 * Sends the given text unchanged to GuidList.RShiftSByte for the stream.
 */
namespace FlexCel.Pdf
{
	internal static class TaskStrings
	{
		public static void OverrideMethod(Scanline DataStream, string Text)
		{
			GuidList.RShiftSByte(DataStream, Text);
		}
	}
}
