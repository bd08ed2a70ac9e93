/*
 * Holds three font event handlers, each null until a caller assigns it.
 */
namespace FlexCel.Pdf
{
	internal class EmptyCast
	{
		internal GetFontDataEventHandler Textview;
		internal GetFontFolderEventHandler Behaviors;
		internal FontEmbedEventHandler Failed;

		internal EmptyCast()
		{
			Textview = null;
			Behaviors = null;
			Failed = null;
		}
	}
}
