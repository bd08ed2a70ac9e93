/*
 * Holds one rectangle, sized once when built, and returns it unchanged from OnConnection whatever
 * cell range, rectangle or anchor is passed in.
 */
namespace FlexCel.Render
{
	internal class EntryAuto: XriIdentifier
	{
		private readonly FlexCel.Core.TUIRectangle ExportIgnoreRect ;
		public EntryAuto(FlexCel.Core.TUIRectangle NavigateButton, double TcpPort)
		{
			// A factor of exactly 1 keeps the given rectangle; any other factor scales width and
			// height but keeps the position, e.g. 10x20 at 1.5 becomes 15x30.
			if (TcpPort == 1)
			{
				ExportIgnoreRect = NavigateButton;
				return;
			}

			ExportIgnoreRect = new FlexCel.Core.TUIRectangle(NavigateButton.X, NavigateButton.Y, NavigateButton.Width * TcpPort, NavigateButton.Height * TcpPort);
		}

		public FlexCel.Core.TUIRectangle OnConnection(FlexCel.Core.TXlsCellRange RouteError, FlexCel.Core.TUIRectangle OcXItem, FlexCel.Core.TClientAnchor InfofromXxx)
		{
			return ExportIgnoreRect;
		}

		public void AddInternal(int Bufferson, int FSZipW, SkipClause AttributeInAssociationNumber, FlashTarget WorkspaceStateId, ref FlexCel.Core.TUIRectangle OtherWordGermanSeeLinks, ref FlexCel.Core.TUIRectangle TransactionBanks)
		{
		}
	}
}
