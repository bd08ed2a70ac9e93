/*
 * An ImgDelete node with no state of its own. ToLineRange only sets HasRepeat on the RootModule
 * before running the base evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report 
{
	#region OpenQasmDriver
	internal class OpenQasmDriver: ProcSym32
	{
		internal OpenQasmDriver(string IsFamily, TOneCellValue ImportFromFile)
			: base(IsFamily, TValueType.ImgDelete, -1)
		{
		}

		#region Overrides
		protected override void ToLineRange(int LinesRenderer, int BufferedEvents, int NIndexesWas, int Customer, RootModule CustomerId)
		{
			CustomerId.HasRepeat = true;
			base.ToLineRange(LinesRenderer, BufferedEvents, NIndexesWas, Customer, CustomerId);
		}
		#endregion
	}
	#endregion
}
