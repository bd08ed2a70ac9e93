/*
 * Holds one rectangle fixed at construction and returns it from GetPacks whatever the arguments
 * are; OpenBrace does nothing.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal class OutputVisitor: DefaultMaker
	{
		private TUIRectangle Completion;

		public OutputVisitor(TUIRectangle SourceRange, double ScaleFactor)
		{
			if (ScaleFactor == 1)
			{
				this.Completion = SourceRange;
				return;
			}

			// Only the size scales, not the position: factor 2 turns width 10 and height 5 into 20
			// by 10 at the same X and Y.
			this.Completion = new TUIRectangle(SourceRange.X, SourceRange.Y, SourceRange.Width * ScaleFactor, SourceRange.Height * ScaleFactor);
		}

		public TUIRectangle GetPacks(TXlsCellRange PrivateBinPath, TUIRectangle OutputPath, TClientAnchor Anchor) {
			return Completion;
		}

	    public void OpenBrace(int nestingLevel, int lineNumber, DestinationDto any, TrieUriRouter oldToNewPaths, ref TUIRectangle currentIndentation, ref TUIRectangle prefixBuilder) {
		}
	}
}
