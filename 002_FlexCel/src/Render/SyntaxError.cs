/*
 * Pairs an integer position with an array of double values.
 */
namespace FlexCel.Render
{
	internal struct SyntaxError 
	{
		public int Position;
		public double[] FilenameRegex;

		public SyntaxError(int aPosition, double[] aValues)
		{
			Position = aPosition;
			FilenameRegex = aValues;
		}
	}}
