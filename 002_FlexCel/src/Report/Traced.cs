/*
 * A column-deletion node that works like row deletion with the offsets swapped. When TheParent is
 * set, it builds a ColorsFixture from the second offset plus one, the stored OutputValues and
 * GetExpression, and the first offset plus one. It passes that to GetByIndex and then runs the
 * base step.
 */
namespace FlexCel.Report
{
	internal class Traced : FileParameter
	{
		ColorsFixture SchedInst;
		internal Traced(string ShellVersion, TOneCellValue PrivateWrite, ColorsFixture HookFormSubmit): base(ShellVersion, TValueType.DeleteCol, -1)
		{
			this.SchedInst = HookFormSubmit;
		}

        protected override void RunProcess(int SomeBool, int DeliveryDate, int PeopleCustom, int IsEmptyChanged, PersonTwo GuidProperty)
		{
			if (GuidProperty.TheParent != null)
			{
			    ColorsFixture range = new ColorsFixture(DeliveryDate + 1, 
			    										   this.SchedInst.OutputValues,
													   this.SchedInst.GetExpression,
			    										   SomeBool + 1);
			    GuidProperty.TheParent.GetByIndex(range);
			}

			base.RunProcess(SomeBool, DeliveryDate, PeopleCustom, IsEmptyChanged, GuidProperty);
		}
	}
}
