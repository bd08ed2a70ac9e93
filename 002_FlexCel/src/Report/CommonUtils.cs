/*
 * Applies a row setting to the output workbook for a report tag: unhide, hide, mark for autofit,
 * or set a fixed height, chosen by YOffset. It does nothing to the sheet when NamespaceStack has
 * no workbook, and it runs the base evaluation afterwards.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Report
{
	internal class CommonUtils : SubSubSubDest
	{
		internal CommonUtils(string Configure, TOneCellValue EndX, TRichString[] RichBorder)
			:base(Configure, EndX, TValueType.RowHeight, RichBorder)
		{
		}

		protected override void ConvertTypeAs(int ExcStart, int SupplExt, int NodeSupply, int MemberNamed, BsonString SelectedText)
		{
			if (SelectedText.NamespaceStack != null)
			{
				switch (YOffset)
				{
					case FileExtensions.GetProperty:
                        // Turns the zero-based row plus the row offset into a 1-based sheet row;
                        // for example, ExcStart 4 and NodeSupply 2 give row 7.
                        SelectedText.NamespaceStack.SetRowHidden(ExcStart + 1 + NodeSupply, false);
						break;
					case FileExtensions.StartColumnKey:
                        SelectedText.NamespaceStack.SetRowHidden(ExcStart + 1 + NodeSupply, true);
						break;      
					case FileExtensions.EventPosition:
						HandleChanged(SelectedText.NamespaceStack);
						// Merged bounds are looked up once and cached in EmptyParams. A merge
						// spanning more than one row is reported to autofit as merged.
						if (EmptyParams == null)  EmptyParams = SelectedText.NamespaceStack.CellMergedBounds(ExcStart + 1, SupplExt + 1);
						bool HasMergedCells =  EmptyParams.RowCount > 1;

						SelectedText.NamespaceStack.MarkRowForAutofit(ExcStart + 1 + NodeSupply, true, Sublocation, JoinType, (int)Math.Round(DataStrategy * 20), (int)Math.Round(SummaryTypes * 20), HasMergedCells);
                        // If the shared autofit settings still hold a request value of 0, autofit
                        // is switched on with StartingTime.
                        if (SelectedText.DefaultHeight != null && (int)SelectedText.DefaultHeight.NewSizeRequest == 0) SelectedText.DefaultHeight.NewSizeRequest = HoganSettings.StartingTime;
						break;
					default:
                        // Height is scaled by 20 and rounded, so a Sublocation of 15.5 becomes
                        // 310.
                        SelectedText.NamespaceStack.SetRowHeight(ExcStart + 1 + NodeSupply, (int)Math.Round(Sublocation*20));
						break;
				}
			}

			base.ConvertTypeAs(ExcStart, SupplExt, NodeSupply, MemberNamed, SelectedText);
		}
	}
}
