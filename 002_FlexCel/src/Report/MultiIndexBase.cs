/*
 * A constant node named "Constant". Its ToLineRange writes the stored object into
 * RootModule.ObjectDef and NeedsRelayout into Misuse, and does not call the base evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region MultiIndexBase
	internal class MultiIndexBase: ProcSym32
	{
		[ToDoLU("TCellValue")]
		internal object ConfirmDelete;

		internal MultiIndexBase(TOneCellValue DataTypeId, object IsInt64): base("Constant", TValueType.Const, -1)
		{
			ConfirmDelete = IsInt64;
		}

		#region Overrides
		protected override void ToLineRange(int InfoMessages, int ItemsInflight, int UseDBLocks, int ReplayFrom, RootModule SpaRoom9)
		{
			SpaRoom9.ObjectDef = ConfirmDelete;
			SpaRoom9.Misuse = NeedsRelayout;
		}
		#endregion
	}
	#endregion
}
