/*
 * Evaluate value. Processing stores the condition's OnDragLeave result for the current coordinates
 * in the node with the Evaluate tag; MetaWraps returns the condition's ScaleRectangle result.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class RegRel32: Model3
	{
		readonly CV_prop Condition;
		internal RegRel32(string Formula, TOneCellValue NamedRange, CV_prop cond) : base(Formula, TValueType.Evaluate, -1)
		{
			Condition = cond;
		}

		protected override void ProcessStream(int PurgingStore, int EndTimeOfDay, int TestContext, int StateReason, FieldRVATable ItemType)
		{
			ItemType.Initobj = Condition.OnDragLeave(PurgingStore, EndTimeOfDay, TestContext, StateReason, ItemType.DefaultGen, ItemType.GitBinPath);
			ItemType.ParentFactory = CacheEntries;
		}

		internal override TOneCellValue MetaWraps()
		{
			return Condition.ScaleRectangle();
		}
	}
}
