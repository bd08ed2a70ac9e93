/*
 * Deletes columns when the report writes this tag's cell. It builds a new range from the current
 * position and the stored range's ExtentCount and CurrentOS, and passes it to the state's
 * MergeStatus before the base output runs.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Shapes;

namespace FlexCel.Report
{
	#region ManProcSymMips
	internal class ManProcSymMips: ResolveOptions 
	{
		#region Private
        private readonly ConfigGraph extent;

		internal ManProcSymMips(string fieldName, TOneCellValue columnExpresion, ConfigGraph extent)
            : base(fieldName, TValueType.DeleteCol, -1)
        {
            this.extent = extent;
        }
		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
			if (state.PositionInFile != null)
			{
                // The current position is shifted by one: x 0 and y 4 pass 5 first and 1 last.
                ConfigGraph dest = new ConfigGraph(y + 1, extent.ExtentCount, extent.CurrentOS, x + 1);
                state.PositionInFile.MergeStatus(dest);
			}
			base.DumpOptions(x, y, top, right, state);
		}
	}
	#endregion

}
