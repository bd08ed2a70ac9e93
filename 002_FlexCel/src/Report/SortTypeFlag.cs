/*
 * Merges a cell range given as a named range or as a reference. The constructor first looks for a
 * named range on the active sheet, then at workbook level, and stores its bounds when it finds
 * one. Otherwise the text is compiled as an expression. On evaluation, that expression is computed
 * with zero offsets. Its text is tried as a named range in the context's workbook, or else read as
 * one or two cell addresses split at the range separator. The stored bounds, shifted by the row
 * and column offsets, are then merged.
 */
using System;
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Merges a range of cells, given as a named range or as a cell reference.
	/// </summary>
	internal class SortTypeFlag: SpecialModel
	{
		/// <summary>
		/// Top, left, bottom and right of the range, before the evaluation offsets are added.
		/// </summary>
		private int RpElement;
		private int UnescapeIndex;
		private int LeftPadding;
		private int ScrollPause;

		private TOneCellValue StateExpanded;

		internal SortTypeFlag(ExcelFile xls, RouteAttribute shifts, SsaVariable ds, FlexCelReport fr, string ganttConfigObj, TOneCellValue assigned2, string range):
			base(ganttConfigObj, TValueType.MergeRange, -1)
		{
			// When the named range is found, StateExpanded stays null and ToSubdomain skips
			// evaluation.
			if (SetJMC(xls, range)) //Range=<namedrange>
				return;

			int stringLen = -1;
			StateExpanded = UserSource.Decompile(UserSource.ToMont(xls, new TRichString(range), ref stringLen), xls, shifts, stringLen, ds, fr);
		}

		private bool SetJMC(ExcelFile xls, string nRange) //Range=<namedrange>
		{
			TXlsNamedRange nr = xls.GetNamedRange(nRange, -1, xls.ActiveSheet);
			if (nr == null) 
				nr = xls.GetNamedRange(nRange, -1, 0); //try book

			if (nr != null)
			{
				RpElement = nr.Top;
				UnescapeIndex = nr.Left;
				LeftPadding = nr.Bottom;
				ScrollPause = nr.Right;
				return true;
			}
			return false;
		}

		protected override void ToSubdomain(int TheInt1, int SymbolFile, int UseExplict, int RequiredText, Controller1 AddinManager)
		{
			if (StateExpanded != null)
			{
				//this is slow, but we are only running it once, so we do it here so it doesn't clog the compilation.
				Controller1 context = new Controller1();
				StateExpanded.Success(TheInt1, SymbolFile, 0, 0, context);
				string range = JpegFormat.ReplyNotFound(context.TheSettings);
				if (AddinManager.Coarseness != null && !SetJMC(AddinManager.Coarseness, range)) //Range=<namedrange>
				{
					// One or two addresses are accepted; a single address such as B2 is used for
					// both corners, so the merge covers that one cell.
					string[] ads = range.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
					if (ads == null || (ads.Length != 2 && ads.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, range);
					TCellAddress cellAddress = new TCellAddress(ads[0]);
					RpElement = cellAddress.Row;
					UnescapeIndex = cellAddress.Col;
					if (ads.Length > 1)
					{
						cellAddress = new TCellAddress(ads[1]);
					}
					LeftPadding = cellAddress.Row;
					ScrollPause = cellAddress.Col;
				}
			}

			if (AddinManager.Coarseness != null)
				AddinManager.Coarseness.MergeCells(RpElement + UseExplict, UnescapeIndex + RequiredText, LeftPadding + UseExplict, ScrollPause + RequiredText);
			base.ToSubdomain(TheInt1, SymbolFile, UseExplict, RequiredText, AddinManager);
		}
	}

}
