/*
 * Inserts a vertical page break when the report writes this tag's cell, if the state has a target
 * sheet, and then continues with the base output.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	#region VPageBreak
	internal class FieldTreeNode: ResolveOptions 
	{
		#region Private
        internal FieldTreeNode(string fieldName, TOneCellValue columnExpresion)
            : base(fieldName, TValueType.VPageBreak, -1)
        {
        }
		#endregion
		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
			if (state.EndTimeOfDay != null)
			{
                // Column offset: y 2 with right 3 passes 6.
                state.EndTimeOfDay.InsertVPageBreak(y + 1 + right, true);
			}
			base.DumpOptions(x, y, top, right, state);
		}
	}
	#endregion

}
