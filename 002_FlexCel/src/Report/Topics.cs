/*
 * Merges a range of cells for each band it is used in. The range comes from a named range found
 * when the tag is built or from an expression evaluated at run time. AppendLabel resolves the
 * expression, if there is one, into the four corner fields. It then merges them after shifting
 * down and right by CountRow and CountCol.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;

#endregion

namespace FlexCel.Report
{
	internal class Topics: EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation

		/// <summary>
		/// Top, left, bottom and right of the range to merge, before the band offset is added.
		/// </summary>
		int Registries;
		int FaultedReason;
		int AcquireResult;
		int HasThis;

		/// <summary>
		/// Set only when RangeText is not a named range of the template, and then evaluated on each
		/// call to AppendLabel.
		/// </summary>
		readonly TOneCellValue AppVirtualPath = null;
		internal Topics(ExcelFile xls, MetroImage TimerFile, Charge ds, FlexCelReport report, string OptionValue /*not null*/, TOneCellValue PanoramaRange, string RangeText /*not null*/):base(OptionValue, TValueType.MergeRange, -1)
		{
			if (ResolveAlias(xls, RangeText)) return;

			int charsparsed = -1;			
			TOneCellValue fx = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(xls, new TRichString(RangeText), ref charsparsed), xls, TimerFile, charsparsed, ds, report);
			AppVirtualPath = fx;
		}

		/// <summary>
		/// Looks in the active sheet first and then at workbook level (sheet 0). On a match it
		/// copies the four corners and returns true; otherwise it leaves the fields unchanged.
		/// </summary>
		bool ResolveAlias(ExcelFile workbook, string s)
		{
			TXlsNamedRange nr = workbook.GetNamedRange(s, -1, workbook.ActiveSheet); //try to find in the current sheet.
			if (nr == null) nr = workbook.GetNamedRange(s, -1, 0); //try to find it in the workbook.

			if (nr != null)
			{
				Registries = nr.Top;
				FaultedReason = nr.Left;
				AcquireResult = nr.Bottom;
				HasThis = nr.Right;

				return true;
			}
			return false;
		}

		/// <summary>
		/// The expression is evaluated with zero counts. Its text is tried as a named range of the
		/// output file, and if that fails it is split at the range separator into one or two cell
		/// addresses.
		/// </summary>
		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{            
			//Calculate on runtime.
			if (AppVirtualPath != null)
			{
				JsonScanner task = new JsonScanner();
				AppVirtualPath.FlushTest(RowOffset, ColOffset, 0, 0, task);

				string range = FlexCel.Core.RavenSnapshot.AssertHelper(task.TestLogger);

				if (proc.OutputModel != null && !ResolveAlias(proc.OutputModel, range)) //could be a named range that is evaluated in run time.
				{
					string[] pParams = range.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
					if (pParams != null && (pParams.Length == 2 || pParams.Length == 1))
					{
						TCellAddress range1 = new TCellAddress(pParams[0]);

						Registries = range1.Row;
						FaultedReason = range1.Col;

						// With a single address, both corners are the same cell.
						if (pParams.Length > 1) range1 = new TCellAddress(pParams[1]);
						//else make the same range.

						AcquireResult = range1.Row;
						HasThis = range1.Col;
					}
					else
						FlxMessages.ThrowException(FlxErr.ErrInvalidRef, range);
				}
			}

			// The corners are shifted by CountRow and CountCol. For example, top and bottom rows 1
			// and 2 with CountRow 3 merge rows 4 to 5.
			if (proc.OutputModel != null) proc.OutputModel.MergeCells(Registries + CountRow, FaultedReason + CountCol, AcquireResult + CountRow, HasThis + CountCol);
			base.AppendLabel(RowOffset, ColOffset, CountRow, CountCol, proc);
		}
		#endregion

	}
}
