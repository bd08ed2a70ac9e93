/*
 * Column counterpart of the row-setting tag: unhides, hides, marks for autofit, or sets a fixed
 * width on the output column chosen by YOffset, and then runs the base evaluation.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Report
{
	internal class InstallBuilder : SubSubSubDest
	{
        internal InstallBuilder(string SourceReference, TOneCellValue AllFunctions, TRichString[] Postorder)
            :base(SourceReference, AllFunctions, TValueType.ColumnWidth, Postorder)
        {
        }

        protected override void ConvertTypeAs(int ContainsLoss, int Callbacks, int NodeCallbacks, int EmptiesCallbacks, BsonString SelectedText)
		{
            if (SelectedText.NamespaceStack != null)
			{
				switch (YOffset)
				{
					case FileExtensions.GetProperty:
                        // The column is the zero-based column plus the column offset plus one; for
                        // example, Callbacks 2 and EmptiesCallbacks 3 give column 6.
                        SelectedText.NamespaceStack.SetColHidden(Callbacks + 1 + EmptiesCallbacks, false);
						break;
					case FileExtensions.StartColumnKey:
                        SelectedText.NamespaceStack.SetColHidden(Callbacks + 1 + EmptiesCallbacks, true);
						break;
					case FileExtensions.EventPosition:
						HandleChanged(SelectedText.NamespaceStack);
						// Merged bounds of the tag cell are cached in EmptyParams after the first
						// lookup. A merge wider than one column is passed to autofit as merged.
						if (EmptyParams == null) EmptyParams = SelectedText.NamespaceStack.CellMergedBounds(ContainsLoss + 1, Callbacks + 1);
						bool HasMergedCells = EmptyParams.ColCount > 1;
						// Both autofit size limits are scaled by 256 and rounded before they are
						// passed on.
						SelectedText.NamespaceStack.MarkColForAutofit(Callbacks + 1 + EmptiesCallbacks, true, Sublocation, JoinType, (int)Math.Round(DataStrategy * 256), (int)Math.Round(SummaryTypes * 256), HasMergedCells);
						// Switches the shared autofit request to StartingTime only when it still
						// holds the value 0.
						if (SelectedText.DefaultHeight != null && (int)SelectedText.DefaultHeight.NewSizeRequest == 0) SelectedText.DefaultHeight.NewSizeRequest = HoganSettings.StartingTime;
						break;
					default:
                        // Width is Sublocation times 256, rounded; a Sublocation of 10 gives 2560.
                        SelectedText.NamespaceStack.SetColWidth(Callbacks + 1 + EmptiesCallbacks, (int)Math.Round(Sublocation * 256));
						break;
				}
			}

			base.ConvertTypeAs(ContainsLoss, Callbacks, NodeCallbacks, EmptiesCallbacks, SelectedText);
		}
	}
}
