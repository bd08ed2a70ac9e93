/*
 * Evaluates its stored expression at each cell and passes the value through Snippet.Randomize to
 * the band list's Protect check. It stores that boolean as the result, with FnDo13 as its
 * allocation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region PageBreakFct
	internal class ProjectionTask : TFormatDictionaries
	{
		private TOneCellValue TimeSpanField;
		private TBandList Antialias;
		private ProjectionTask(string Mappings, TOneCellValue LogOnText, TOneCellValue MaxBatchSize, TBandList AddReferences) :
			base(Mappings, TValueType.DefinedFormat, -1)
		{
			TimeSpanField = MaxBatchSize;
			Antialias = AddReferences;
		}

		internal static ProjectionTask ImportModule(string Disallow, TOneCellValue Deselect, TOneCellValue NotNullTwo, TBandList Flags32)
		{
			return new ProjectionTask(Disallow, Deselect, NotNullTwo, Flags32);
		}

		protected override void Described(int ChildRules, int SecondId, int ChangeSets, int IsGenericTask, SingletonCache HasNext)
		{
			// A separate holder keeps the intermediate value out of the caller's result, which
			// receives only the boolean.
			SingletonCache Rs = new SingletonCache();
			TimeSpanField.UnclosedTest(ChildRules, SecondId, ChangeSets, IsGenericTask, Rs);

			bool NewHasNext = Antialias.Protect(Snippet.Randomize(Rs.ShouldHandle)); 

			HasNext.Allocation = FnDo13;
			HasNext.ShouldHandle = NewHasNext;
		}
	}
	#endregion

}
