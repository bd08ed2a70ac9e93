/*
 * Defines a three-value mode enum and an interface whose SetDocumentId takes that mode along with
 * a row and column.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	enum UnassignSeat : int
	{
		Authorization = 0,
		ReadForStage = 1,
		ReceivingLock = 2
	}


	interface WindowsLive
	{
		TUIRectangle ReadRoles(TXlsCellRange cellRange, TUIRectangle bounds, TClientAnchor anchor);
		/// <summary>
		/// Both rectangles are passed by ref, so an implementation may overwrite the caller's
		/// values.
		/// </summary>
		void SetDocumentId(int row, int col, BehaviorSearch search, UnassignSeat mode, ref TUIRectangle sourceRect, ref TUIRectangle targetRect);
	}
}
