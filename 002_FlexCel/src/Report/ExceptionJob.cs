/*
 * A row-deletion node. When TheParent is set, it builds a CompatMixins from the first two offsets,
 * each plus one, and the stored LogOnText and MfcIndex. It hands that to GetByIndex and then runs
 * the base step.
 */
namespace FlexCel.Report
{
	internal class ExceptionJob : FileParameter
	{
		CompatMixins ConstantField;
		internal ExceptionJob(string SpaceAsPlus, TOneCellValue CacheHits, CompatMixins UnitPrice): base(SpaceAsPlus, TValueType.DeleteRow, -1)
		{
			this.ConstantField = UnitPrice;
		}

        protected override void RunProcess(int InferenceScore, int CatchBlocks, int Distinct, int LayoutName, PersonTwo AttributeCount)
		{
			if (AttributeCount.TheParent != null)
			{
			    CompatMixins range = new CompatMixins(InferenceScore + 1, 
			    										   this.ConstantField.LogOnText,
													   this.ConstantField.MfcIndex,
			    										   CatchBlocks + 1);
			    AttributeCount.TheParent.GetByIndex(range);
			}

			base.RunProcess(InferenceScore, CatchBlocks, Distinct, LayoutName, AttributeCount);
		}
	}
}
