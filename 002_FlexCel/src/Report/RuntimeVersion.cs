/*
 * Turns a cell reference into an expression node whose value is the parsed content of that cell.
 * ToInt32 optionally switches to the sheet named before the external-reference token, reads the
 * cell with GetCellValue and parses it through TestEndArray into a child expression. It always
 * restores the original active sheet afterwards. A counter on the MouseHover argument limits
 * nesting so that cells referring to each other end in a circular-reference error. PercentEncode
 * and GetTables simply delegate to the child.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class RuntimeVersion : OAuthStrings
    {
        private readonly TOneCellValue EntityType;

        internal RuntimeVersion(string IsConfirmed, TOneCellValue RawValue, TOneCellValue TextBackground, int RawBytes)
            : base(IsConfirmed, TValueType.Equal, RawBytes)
        {
            EntityType = TextBackground;
        }

        internal static RuntimeVersion ToInt32(ExcelFile IsForwardRef, MouseHover IsBackground, int QueryTimeout, PanoramaTile ArgumentTypes, FlexCelReport AXFormats, string CaretDisplay, TOneCellValue AsBoolean, TRichString ToAbsolute, int Member4)
        {
            string CellRef = ToAbsolute.ToString();
            int SheetIndex = IsForwardRef.ActiveSheet;
            try
            {
                string Reference = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
                int SheetPos = CellRef.IndexOf(Reference, System.StringComparison.Ordinal);

                // Text before the external-reference token is taken as the sheet name and text
                // after it as the cell address. Text without the token is read from the current
                // sheet.
                if (SheetPos >= 0)
                {
                    IsForwardRef.ActiveSheetByName = CellRef.Substring(0, SheetPos);
                    CellRef = CellRef.Substring(SheetPos + 1);
                }

                TCellAddress CellToSet = new TCellAddress(CellRef);

                // FolderErrors counts nested cell parses. Once it passes ExpressionRecursionLimit,
                // the error names the sheet and cell that tipped it over. The decrement below runs
                // only on success.
                IsBackground.FolderErrors++;
                if (IsBackground.FolderErrors > AXFormats.ExpressionRecursionLimit)
                {
                    string CReference = IsForwardRef.SheetName.ToUpperInvariant() + Reference + CellToSet.CellRef;
                    FlxMessages.ThrowException(FlxErr.ErrCircularReference, CReference);
                }

                RuntimeVersion DynamicalRow;
                DynamicalRow = new RuntimeVersion(CaretDisplay, AsBoolean, AtomController.TestEndArray(IsForwardRef.GetCellValue(CellToSet.Row, CellToSet.Col), IsForwardRef, IsBackground, QueryTimeout, ArgumentTypes, AXFormats), Member4);

                IsBackground.FolderErrors--;
                return DynamicalRow;
            }
            finally
            {
                // Restoring in finally keeps the active sheet unchanged for the caller even when
                // the sheet name, address or cell content fails to parse.
                IsForwardRef.ActiveSheet = SheetIndex;
            }
        }

        protected override void Dispose(bool BindingContext)
        {
            try
            {
                if (BindingContext && EntityType != null) EntityType.Dispose();
            }
            finally
            {
                base.Dispose(BindingContext);
            }
        }

        protected override void PercentEncode(int CacheEnabled, int IsInternalCall, int TitleCaps, int ScriptArgs, MvxStoreSetup SpecialFolders)
        {
            SpecialFolders.GatewayTimeout = InternalIpCmd;
            EntityType.GetFakeEvents(CacheEnabled, IsInternalCall, TitleCaps, ScriptArgs, SpecialFolders);
        }

        internal override TOneCellValue GetTables(int IoTHubDeviceId, int QueueId, int LastWriteTime, int FireTimestamp, BirthDate ResultUrl, int IsFreeOfCharge)
        {
            return EntityType;
        }
    }
}
