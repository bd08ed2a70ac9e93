/*
 * An empty internal class with a constructor that does nothing.
 */
#pragma warning disable 1591 //Missing xml comments.

namespace FlexCel.Pdf
{
	internal class CommandHandler
	{
		public CommandHandler()
		{
		}
	}
}
#pragma warning restore 1591 //Missing xml comments.
