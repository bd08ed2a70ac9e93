/*
 * Applies a column width statement when its cell is evaluated. CheckType picks one of four
 * actions: show the column, hide it, mark it for autofit between a minimum and a maximum width, or
 * set a fixed width. Every action targets column OptionName + 1 + YesterdayLower, and nothing
 * happens when ModeImpl is null. The base evaluation always runs afterwards.
 */
using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Combines autofit with a row height or column width statement.
	/// </summary>
	internal class EnumMember : FuncUtil
	{
		internal EnumMember(string ShouldReset, TOneCellValue CountryType, FlexCel.Core.TRichString[] ByNameLookup, FlexCel.Core.ExcelFile ExcludedDates, Enable UriElements, SeatUnassigned TwitterSearch, FlexCelReport Component1) : base(ShouldReset, CountryType, TValueType.ColumnWidth, ByNameLookup, ExcludedDates, UriElements, TwitterSearch, Component1)
		{
		}

		protected override void CtorNullStore(int ArrayRank, int OptionName, int Languages, int YesterdayLower, FieldGetter IsUnknownBang)
		{
			if (IsUnknownBang.ModeImpl != null)
			{
				switch (CheckType(ArrayRank, OptionName, Languages, YesterdayLower))
				{
					case StopOption.RuntimeMode:
						IsUnknownBang.ModeImpl.SetColHidden(OptionName + 1 + YesterdayLower, false);
						break;
					case StopOption.Isunaligned:
						IsUnknownBang.ModeImpl.SetColHidden(OptionName + 1 + YesterdayLower, true);
						break;
					case StopOption.Conditionals:
					{
						// The cell's merged bounds are read once and cached in Variant10 for later
						// evaluations of this instance.
						if (Variant10 == null) Variant10 = IsUnknownBang.ModeImpl.CellMergedBounds(ArrayRank + 1, OptionName + 1);

						// A merge spanning more than one column is passed to the autofit as
						// overflowing.
						bool IsOverflown = Variant10.ColCount > 1;
						double MinWidth;
						double MaxWidth;
							
						CanBeCloned(ArrayRank, OptionName, Languages, YesterdayLower, out MinWidth, out MaxWidth);
						// Widths are multiplied by 256 and rounded, so 12.5 becomes 3200.
						IsUnknownBang.ModeImpl.MarkColForAutofit(OptionName + 1 + YesterdayLower, true, GetMaxPosition(ArrayRank, OptionName, Languages, YesterdayLower), IsEmptyColor(ArrayRank, OptionName, Languages, YesterdayLower), (int)Math.Round(MinWidth * 256), (int)Math.Round(MaxWidth * 256), IsOverflown);
						// Marking a column for autofit upgrades a Default setting to TpSize; any
						// other setting is left unchanged.
						if (IsUnknownBang.Forwarder != null && IsUnknownBang.Forwarder.GitHub == AfterPipeline.Default)
							IsUnknownBang.Forwarder.GitHub = AfterPipeline.TpSize;
						break;
					}
					default:
						IsUnknownBang.ModeImpl.SetColWidth(OptionName + 1 + YesterdayLower, (int)Math.Round(GetNextWidth(ArrayRank, OptionName, Languages, YesterdayLower) * 256));
						break;
				}
			}
			base.CtorNullStore(ArrayRank, OptionName, Languages, YesterdayLower, IsUnknownBang);
		}
	}
}
