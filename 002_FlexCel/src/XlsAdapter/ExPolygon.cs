/*
 * Plain data record whose constructor sets the int to -1, the uint to 0 and creates a new
 * MvxSourceStep.
 */
namespace FlexCel.XlsAdapter
{
	#region ShortClassReference

	internal class ExPolygon
	{
		internal int RequestPathKey;
		internal uint ABSTRACT;
		internal MvxSourceStep InEqualityRole;


		internal ExPolygon()
		{
			RequestPathKey = -1;
			ABSTRACT = 0;
			InEqualityRole = new MvxSourceStep();
		}
	}

	#endregion
}
