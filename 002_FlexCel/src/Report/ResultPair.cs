/*
 * Token that stands for the content of another cell. PurgeDocuments reads a reference and compiles
 * that cell's value into an inner token; evaluation and GenCode both hand off to that inner token.
 * The workbook's active sheet is switched while reading a sheet-qualified reference and restored
 * afterwards. A depth counter in ViewType.CheckPeriodMs stops chains of references deeper than
 * ExpressionRecursionLimit.
 */
using System;

namespace FlexCel.Report
{
	internal class ResultPair: Endpoint
	{
		private readonly TOneCellValue ClusterSizeEnv;

		internal ResultPair(string SelectionPath, TOneCellValue MinLevel, TOneCellValue AllFoldings, int ThreeSection)
			: base(SelectionPath, TValueType.Equal, ThreeSection)
		{
			ClusterSizeEnv = AllFoldings;
		}

		internal static ResultPair PurgeDocuments(FlexCel.Core.ExcelFile FooValue, Enable ViewType, int SegmentsCount, SeatUnassigned ViewState,
			FlexCelReport IndentLengths, string UploadDate, TOneCellValue UsageTypes, FlexCel.Core.TRichString IsSized, int Value4)
		{
			String sSheet = IsSized.ToString();

			int activeSheet=FooValue.ActiveSheet;

			try
			{
				//Gets sheet name.
				string sSep = FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmExternalRef);
				// Text before the first external-reference separator becomes the active sheet and
				// the rest is read as the cell reference; without a separator the current active
				// sheet is used.
				int exclPos=sSheet.IndexOf(sSep, StringComparison.Ordinal);
				if (exclPos >= 0)
				{
					FooValue.ActiveSheetByName = sSheet.Substring(0, exclPos);
					sSheet = sSheet.Substring(exclPos + 1);
				}

				//Gets Cell Ref
				FlexCel.Core.TCellAddress ca = new FlexCel.Core.TCellAddress(sSheet);

				// Check recursion limit
				ViewType.CheckPeriodMs++;
				// Each nested reference raises the counter, so a cell that refers back to itself
				// keeps raising it until it passes the limit. ErrCircularReference is then thrown
				// with the sheet name in upper case.
				if (ViewType.CheckPeriodMs > IndentLengths.ExpressionRecursionLimit)
				{
					string sRef = FooValue.SheetName.ToUpperInvariant() + sSep + ca.CellRef;
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrCircularReference, sRef);
				}				

				var f = new ResultPair(UploadDate, UsageTypes, DefaultImpl.NameConflict(FooValue.GetCellValue(ca.Row, ca.Col), FooValue, ViewType, SegmentsCount, ViewState, IndentLengths), Value4);
				// Lowered once the nested compile returns, so references that sit side by side do
				// not add to each other's depth.
				ViewType.CheckPeriodMs--;
				return f;
			}
			finally
			{
				// Restores the sheet that was active on entry, even when parsing or the recursion
				// check throws.
				FooValue.ActiveSheet = activeSheet;
			}
		}

		#region Overrides of BaseFormula
		protected override void Dispose(bool ReadOnlyProxy)
		{
			try
			{
				if (ReadOnlyProxy && ClusterSizeEnv != null)
				{
					// Only the inner token is disposed here; the base class then disposes its own
					// part.
					ClusterSizeEnv.Dispose();
				}
			}
			finally
			{
				base.Dispose(ReadOnlyProxy);
			}
		}		

		#endregion
		
		#region Overrides of BaseFormula
        protected override void CtorNullStore(int DeletedSize, int SpaRoom14, int Int16Property, int IoTHubDeviceId, FieldGetter StateReason) {
            StateReason.Function = CurrentStatus;

            ClusterSizeEnv.VisitNewLine(DeletedSize, SpaRoom14, Int16Property, IoTHubDeviceId, StateReason);
        }

		internal override TOneCellValue GenCode(int EmailHash, int MergePolicy, int OpenMethods, int Surname, FlexCel.Core.ParamModel SnapshotTime, int Binding)
		{
			return ClusterSizeEnv;
		}
		#endregion
	}

}
