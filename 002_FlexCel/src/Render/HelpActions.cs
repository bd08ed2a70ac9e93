/*
 * Plain value holder pairing an integer Id with an array of doubles.
 */
namespace FlexCel.Render
{
	internal struct HelpActions
	{
		public int Id;
		public double[] Matrix;

		public HelpActions(int Id, double[] Matrix)
		{
			this.Id = Id;
			this.Matrix = Matrix;
		}
	}
}
