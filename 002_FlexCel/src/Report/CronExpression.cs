/*
 * Resolves a reference to a single cell, optionally on another sheet, into a report node that
 * evaluates whatever that cell contains. GetHostName parses the reference and temporarily switches
 * the workbook's active sheet. It guards against circular references through the shared
 * functions.TypeConverters set, and parses the cell's value with ErrorDialog.FindTypeOrNull,
 * keeping the resulting node in Frames. FindPreferred sets LeaveImport and then delegates to that
 * stored node, and TestMaxLocal returns it directly.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CronExpression: ThemeManager
	{
		#region Variables

		private TOneCellValue Frames;
        #endregion

		#region Private
        internal CronExpression(string TVN, TOneCellValue TemplateName, TOneCellValue NoContent, int Key1Pos) : base(TVN, TValueType.Equal, Key1Pos)
		{
			Frames = NoContent;
		}

        internal static CronExpression GetHostName(ExcelFile DescriptionID, MisfireHandler functions, int mSize, MsfDirectory DataType, FlexCelReport ENameMap, string ModuleName, TOneCellValue AdLinked, TRichString RtdString, int scCaller)
		{
			string field = RtdString.ToString();

			#region Analyze field range
            int actSh = DescriptionID.ActiveSheet;
            try
            {
                
                string sheetSeparator = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				int externalIndex = field.IndexOf(sheetSeparator, StringComparison.Ordinal);
				// Text made of a sheet name, the separator and a cell reference selects the named
				// sheet and leaves only the cell part to parse; the outer finally restores the
				// original active sheet even when parsing throws.
				if (externalIndex >= 0)
				{
                    DescriptionID.ActiveSheetByName = field.Substring(0, externalIndex);
                    field = field.Substring(externalIndex + 1);
                }
                
				TCellAddress cType = new TCellAddress(field);
				// The key uses the upper-cased sheet name, so the same cell reached through
				// differently cased sheet names is still detected as a cycle.
				string cTs = DescriptionID.SheetName.ToUpperInvariant() + sheetSeparator + cType.CellRef;

				//This takes care of circular references.
				if (functions.TypeConverters.ContainsKey(cTs))
				{
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, new object[]{cTs});
				}
				// The key stays in the set only while this cell's contents are parsed, so a nested
				// reference back to the same cell throws, while later independent references to it
				// are allowed.
				functions.TypeConverters.Add(cTs, cTs);
				try
				{
					return new CronExpression(ModuleName, AdLinked, ErrorDialog.FindTypeOrNull(DescriptionID.GetCellValue(cType.Row, cType.Col), DescriptionID, functions, mSize, DataType, ENameMap), scCaller);
				}
				finally
				{
					functions.TypeConverters.Remove(cTs);
				}
                
			#endregion
			}
			finally
            {
                DescriptionID.ActiveSheet = actSh;
            }
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
                if (disposing)
                {
                    if (Frames != null)
                    {
                        Frames.Dispose();
                    }
                }
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

        protected override void FindPreferred( int mAppDomainConstructionMask,  int mBaseColumnCount,  int WrapData,  int mColKey2, ReaderStrategy mDColKey2)
		{
            mDColKey2.LeaveImport = ORDERBY;
			Frames.TestFindModulo(mAppDomainConstructionMask, mBaseColumnCount, WrapData, mColKey2, mDColKey2);
		}
        internal override FlexCel.Report.TOneCellValue TestMaxLocal(int AppDomainFlags, int mAppDomainConstructionMask, int mBaseColumnCount,  int mColKey2, FlexCel.Core.InstanceOption ColSpan, int mIsSparse)
		{
			return Frames;
		}
	}
}
