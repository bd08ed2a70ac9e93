/*
 * Six integer offsets handed to report actions: row and column shifts, plus a threshold row and
 * column past which the extra shifts SingleInstance and Opcode also apply.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
 internal class ValidateResult
{
	#region Properties
	internal int ReceivePort;
	internal int Native;
	internal int SingleInstance;
	internal int Opcode;
	internal int RvaTarget;
	internal int UsersColumns;
	#endregion

	internal ValidateResult(int States, int ItemChanging, int MaxEvents, int IsCancel, int PixelGrid, int Sublocation)
	{
		ReceivePort = States;
		Native = ItemChanging;
		SingleInstance = MaxEvents;
		Opcode = IsCancel;
		RvaTarget = PixelGrid;
		UsersColumns = Sublocation;
	}

}
}
