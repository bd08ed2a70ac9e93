/*
 * Declares an internal class that has only an empty constructor and holds no state.
 */
namespace FlexCel.Pdf
{
	internal class CV_Line
	{
		public CV_Line()
		{
		}
	}
}
