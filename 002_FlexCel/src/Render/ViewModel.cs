/*
 * Pairs a writer with an integer, each stored exactly as passed to the constructor.
 */
namespace FlexCel.Render
{
	internal class ViewModel
	{
        internal GenericWriter Timestamp;
        internal int Accuracy;

        internal ViewModel(GenericWriter width, int height)
		{
            Timestamp = width;
            Accuracy = height;
		}
	}
}
