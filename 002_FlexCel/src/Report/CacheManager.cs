/*
 * Marks a range for deletion when the report writes this tag's cell. The range given at
 * construction goes to the execution state's MergeStatus, if that target exists, and then the base
 * output runs.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	#region CacheManager
	internal class CacheManager: ResolveOptions 
	{
		#region Private
		internal NotAService RangeToDelete;

		internal CacheManager(string fieldName, TOneCellValue columnExpresion, NotAService rangeToDelete)
            : base(fieldName, TValueType.DeleteRange, -1)
        {
            this.RangeToDelete = rangeToDelete;
        }
		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
			if (state.PositionInFile != null)
			{
                state.PositionInFile.MergeStatus(RangeToDelete);
			}
			base.DumpOptions(x, y, top, right, state);
		}
	}
	#endregion


}
