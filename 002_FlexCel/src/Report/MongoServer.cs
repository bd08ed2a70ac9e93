/*
 * Deletes one row span from the target sheet at the position moved by the ValidateResult offsets,
 * then passes a row count of -1 to the Charge object and decrements its Filter3.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
 internal class MongoServer: BufferPage
{
	#region Private Fields
	internal int Composer;
	private readonly bool IpDescr;
	#endregion

	internal MongoServer(int Confidence, int OffsetWidth, int BehaviorType, int Firstname)
		:base(FragmentEffect.Collapsed, Confidence, OffsetWidth, Confidence, Firstname)
	{
		Composer = BehaviorType;
		// IpDescr is set when OffsetWidth is at most 1 and the end column is at or past
		// MaxColCount; in that case the whole row width is deleted.
		IpDescr = OffsetWidth <= 1 && !(BehaviorType < FlxConsts.MaxColCount);
	}

	internal override void ToString2(ExcelFile Concierge, ValidateResult DateWithAllDay, Charge IsDefined)
	{
		int top = AddToDo;
		top += DateWithAllDay.ReceivePort;
		// A position past the threshold row or column also gets the extra shift, so top 10 with
		// threshold 8 and extra 5 becomes 15.
		if (top > DateWithAllDay.RvaTarget) top += DateWithAllDay.SingleInstance;

		int left = RatingSignals;
		left += DateWithAllDay.Native;
		if (left > DateWithAllDay.UsersColumns) left += DateWithAllDay.Opcode;

		int right = Composer;
		right += DateWithAllDay.Native;
		if (right > DateWithAllDay.UsersColumns) right += DateWithAllDay.Opcode;

		if (IpDescr || left < 1) left = 1;
		if (IpDescr || right > FlxConsts.MaxColCount) right = FlxConsts.MaxColCount;
		Concierge.DeleteRange(new TXlsCellRange(top, left, top, right), TFlxInsertMode.ShiftRangeDown);
		IsDefined.SetContentType(-1, RatingSignals + DateWithAllDay.Native, Composer + DateWithAllDay.Native, DateWithAllDay.Native);
		IsDefined.Filter3--;
	}
}
}
