/*
 * Declares an interface with two members: one maps a cell range, rectangle and anchor to a
 * rectangle, the other updates two caller-owned rectangles through ref parameters.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal interface Model5
    {
		TUIRectangle MDCTest2(TXlsCellRange IsPublic, TUIRectangle CallbackHash, TClientAnchor RequestData);

		void ReceiveAsync(int WriteState, int WindowIsOpen, AnyNode OrderVersion, ModelDto2 MapReduce, ref TUIRectangle HttpOnly, ref TUIRectangle TotalIndexSize);
	}
}
