/*
 * A report value that, when executed, sets the result's RoomTypeName flag and otherwise behaves
 * like its base class, which receives the tag text and TValueType.Formula.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class StubActivator: SkipException
	{

		internal StubActivator(string TagText, TOneCellValue DefaultValue):
			base(TagText, TValueType.Formula)
		{

		}


		protected override void ExecuteResult(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			Result.RoomTypeName = true;
			base.ExecuteResult(RowBase, ColBase, RowOffset, ColOffset, Result);
		}

	}
}
