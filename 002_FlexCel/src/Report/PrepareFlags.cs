/*
 * Inserts a horizontal page break when the report writes this tag's cell, if the state has a
 * target sheet, and then continues with the base output.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	#region HPageBreak
	internal class PrepareFlags: ResolveOptions 
	{
		#region Private
		internal PrepareFlags(string fieldName, TOneCellValue columnExpresion)
            : base(fieldName, TValueType.HPageBreak, -1)
        {
        }
		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
            if (state.EndTimeOfDay != null)
            {
                // Row offset: x 2 with top 3 passes 6.
                state.EndTimeOfDay.InsertHPageBreak(x + 1 + top, true);
            }
			base.DumpOptions(x, y, top, right, state);
		}

	}
	#endregion

}
