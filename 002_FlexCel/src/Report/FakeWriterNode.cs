/*
 * A range-deletion node that passes its stored CSharp779 unchanged to TheParent.GetByIndex when
 * TheParent is set, before the base step, applying no offsets.
 */
namespace FlexCel.Report
{
	internal class FakeWriterNode : FileParameter
	{
		internal CSharp779 Effect;
		internal FakeWriterNode(string MapReduce, TOneCellValue FieldCount, CSharp779 HasThis): base(MapReduce, TValueType.DeleteRange, -1)
		{
			this.Effect = HasThis;
		}

        protected override void RunProcess(int CallLocation, int AnotherInt, int RequestId, int SelectedNodes, PersonTwo WindowTitle)
		{
			if (WindowTitle.TheParent != null) WindowTitle.TheParent.GetByIndex(this.Effect);
			base.RunProcess(CallLocation, AnotherInt, RequestId, SelectedNodes, WindowTitle);
		}
	}
}
