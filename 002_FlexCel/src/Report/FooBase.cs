/*
 * Applies a row height statement when its cell is evaluated. CheckType picks between showing the
 * row, hiding it, marking it for autofit between a minimum and a maximum height, or setting a
 * fixed height. Every action targets row EolMarker + 1 + OriginalName, and nothing happens when
 * ModeImpl is null.
 */
using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Combines autofit with a row height or column width statement.
	/// </summary>
	internal class FooBase : FuncUtil
	{
		internal FooBase(string ToolWindow, TOneCellValue AssetsDir, FlexCel.Core.TRichString[] Logging, FlexCel.Core.ExcelFile RedoStack, Enable Multiline, SeatUnassigned BsonArray, FlexCelReport VimBuffer) : base(ToolWindow, AssetsDir, TValueType.RowHeight, Logging, RedoStack, Multiline, BsonArray, VimBuffer)
		{
		}

		protected override void CtorNullStore(int EolMarker, int IsoDateLocal, int OriginalName, int UrlData, FieldGetter ThirdItem)
		{
			if (ThirdItem.ModeImpl != null)
			{
				switch (CheckType(EolMarker, IsoDateLocal, OriginalName, UrlData))
				{
					case StopOption.RuntimeMode:
						ThirdItem.ModeImpl.SetRowHidden(EolMarker + 1 + OriginalName, false);
						break;
					case StopOption.Isunaligned:
						ThirdItem.ModeImpl.SetRowHidden(EolMarker + 1 + OriginalName, true);
						break;
					case StopOption.Conditionals:
					{
						// Merged bounds are looked up once and reused by later evaluations of this
						// instance.
						if (Variant10 == null) Variant10 = ThirdItem.ModeImpl.CellMergedBounds(EolMarker + 1, IsoDateLocal + 1);

						// A merge spanning several rows is passed to the autofit as overflowing.
						bool IsOverflown = Variant10.RowCount > 1;
						double MinWidth;
						double MaxWidth;
							
						CanBeCloned(EolMarker, IsoDateLocal, OriginalName, UrlData, out MinWidth, out MaxWidth);
						// Heights are multiplied by 20 and rounded, so 15 becomes 300 and 12.34
						// becomes 247.
						ThirdItem.ModeImpl.MarkRowForAutofit(EolMarker + 1 + OriginalName, true, GetMaxPosition(EolMarker, IsoDateLocal, OriginalName, UrlData), IsEmptyColor(EolMarker, IsoDateLocal, OriginalName, UrlData), (int)Math.Round(MinWidth * 20), (int)Math.Round(MaxWidth * 20), IsOverflown);
						// An autofit row upgrades a Default setting to TpSize and leaves other
						// settings as they are.
						if (ThirdItem.Forwarder != null && ThirdItem.Forwarder.GitHub == AfterPipeline.Default)
							ThirdItem.Forwarder.GitHub = AfterPipeline.TpSize;
						break;
					}
					default:
						ThirdItem.ModeImpl.SetRowHeight(EolMarker + 1 + OriginalName, (int)Math.Round(GetNextWidth(EolMarker, IsoDateLocal, OriginalName, UrlData) * 20));
						break;
				}
			}

			base.CtorNullStore(EolMarker, IsoDateLocal, OriginalName, UrlData, ThirdItem);
		}
	}
}
