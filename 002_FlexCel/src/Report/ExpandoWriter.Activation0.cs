/*
 * Classifies how two inclusive cell rectangles relate: identical, disjoint, target containing
 * precedents, precedents containing target, or partial overlap. Identical ranges also pass both
 * containment tests, so the equality check must come first.
 */
namespace FlexCel.Report
{
	internal static class SessionFixture
	{
		internal static SparkleSpinner ScheduleJobs(FlexCel.Core.TXlsCellRange ATarget, FlexCel.Core.TXlsCellRange APrecedents)
		{
			if (ATarget.Left == APrecedents.Left &&
				ATarget.Right == APrecedents.Right &&
				ATarget.Top == APrecedents.Top &&
				ATarget.Bottom == APrecedents.Bottom) return SparkleSpinner.TheData; //Completely overlap

			// Edges are inclusive, so target columns 1-3 against precedent columns 4-6 are
			// disjoint, while 1-4 against 4-6 share column 4 and fall through.
			if (ATarget.Right < APrecedents.Left || ATarget.Left > APrecedents.Right || ATarget.Bottom < APrecedents.Top || ATarget.Top > APrecedents.Bottom) return SparkleSpinner.EndColumnKey; //Completely not overlap.

            if (ATarget.Left <= APrecedents.Left &&
				ATarget.Right >= APrecedents.Right &&
				ATarget.Top <= APrecedents.Top &&
				ATarget.Bottom >= APrecedents.Bottom) return SparkleSpinner.BoundRoutes; //Target contains precedent.

            if (APrecedents.Left <= ATarget.Left && 
				APrecedents.Right >= ATarget.Right &&
				APrecedents.Top <= ATarget.Top && 
				APrecedents.Bottom >= ATarget.Bottom) return SparkleSpinner.ModFlags; //Precedent contains target

            return SparkleSpinner.AllTypes; //Partially contains
		}
	}
}
