/*
 * Declares a static method that takes a byte array and a MailTarget and has an empty body.
 */
namespace FlexCel.Render
{
	internal static class FieldBinder
	{
		public static void PostEvents(byte[] ExceptionCode, FlexCel.Core.MailTarget LogDate)
		{
		}
    }
}
