/*
 * Contract with two members: one builds a TUIRectangle from a cell range, a rectangle and an
 * anchor; the other adjusts two rectangles.
 */
using FlexCel.Core;

#pragma warning disable 109

namespace FlexCel.Render
{
	interface DefaultMaker
	{
		TUIRectangle GetPacks(TXlsCellRange Persistence, TUIRectangle InvalidEmail, TClientAnchor OmitRootObject);
		/// <summary>
		/// The implementer may overwrite both rectangles passed by ref.
		/// </summary>
		void OpenBrace(int AccessorAdd, int HasUsers, DestinationDto PersistCommit, TrieUriRouter ColorOutHigh, ref TUIRectangle ContextInfo, ref TUIRectangle Logging);
	} ; // DefaultMaker
} // namespace FlexCel.Render
