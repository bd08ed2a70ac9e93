/*
 * Declares three members over cell ranges, screen rectangles and anchors, with no code of their
 * own: one returns a rectangle, one returns a nullable point, and one returns nothing.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal interface PinnedType
    {
		TUIRectangle TestRoundtrip(TXlsCellRange LinesRenderer, TUIRectangle FoldersPath, TClientAnchor PadCharacter);
		TPointF? FindMemberRef(TXlsCellRange IsNested, TUIRectangle Authority, int IsConnected, int VirtualPaths);
		/// <summary>
		/// Both rectangles are passed by ref, so an implementation can read them and replace them
		/// for the caller.
		/// </summary>
		void OnFirstStart(int ShippingCode, int ExpirationDate, TcpStats HasText, Controller1 ItemsRemoved, ref TUIRectangle PreviewLink, ref TUIRectangle TokenId);
    }
}
