/*
 * Holds six workbook calculation settings with their defaults and passes each one, with the same
 * MessageOpcode, to its own static helper; a static method adds up six counts taken from other
 * helpers.
 */
using System.Drawing.Drawing2D;

namespace FlexCel.XlsAdapter
{
	#region MaxRendererBox

	internal class GraphVizGraph
	{
		#region DefaultValues

		public FlexCel.Core.TSheetCalcMode ResolveButton;
		public int IsSubscribed;
		public bool Static;
		public bool ToDoTask;
		public double MustOverride;
		public bool VS2010Project;
		internal GraphVizGraph()
		{
			ResolveButton = FlexCel.Core.TSheetCalcMode.Automatic;
			IsSubscribed = 100;
			Static = true;
			MustOverride = 0.001;
			VS2010Project = true;
		}
		#endregion

		internal void CheckExponent(MessageOpcode CaseLabels)
		{
			LinearRetry.PopPosition(CaseLabels, ResolveButton);
			WagePerson.CreateMany(CaseLabels, IsSubscribed);
			CommentReader.TestOneClause(CaseLabels, Static);
			GotoCase.CheckTimeout(CaseLabels, ToDoTask);
			Geometry.DefineLabel(CaseLabels, MustOverride);
            SomeEndpoint.DrawGrid(CaseLabels, VS2010Project);
		}

		internal static int Uncollapse()
		{
			// checked makes an overflowing sum throw OverflowException instead of wrapping;
			// FulfillAsync is counted twice and ParseGitConfig three times.
			return checked(TypeTuple.FulfillAsync() + TypeTuple.FulfillAsync() + 
				TextSegment.ParseGitConfig() + TextSegment.ParseGitConfig() + Geometry.IsJobStateful() +
				TextSegment.ParseGitConfig());
		}
	}

	#endregion
}
