/*
 * Reads a formula from a cell named in the tag and uses it as this tag's value. OnEndRequest
 * splits an optional sheet prefix off the reference and switches to that sheet. It parses the
 * cell's content with ReadFieldType under a nesting counter, and always restores the active sheet.
 * ToLineRange and GetMatch both delegate to that parsed value.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class OneNoteService: ProcSym32
	{
        private readonly TOneCellValue Inclock;

        internal OneNoteService(string Navigate, TOneCellValue LogsDir, TOneCellValue DelegateToken, int RootVisual)
            : base(Navigate, TValueType.Equal, RootVisual)
		{
            Inclock = DelegateToken;
		}


        internal static OneNoteService OnEndRequest(ExcelFile ContentFormat, UIRequestTools LogFactory, int RecentData, UpdateResult AssignmentsId, FlexCelReport INCREASING, string ReceiveCalls, TOneCellValue LabelIndent, TRichString ViewBag, int ApprovedScope)
		{
            string MoveTokens = ViewBag.ToString();
            // Saved so the finally block can put the original sheet back even when parsing throws.
            int ModifierTokens = ContentFormat.ActiveSheet;

			try 
			{ 
				string ExternalToken =TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				// Text before the external-reference token names the sheet; the text after it is
				// the cell reference.
				int HasExternal = MoveTokens.IndexOf(ExternalToken, StringComparison.Ordinal);
				if (HasExternal >= 0)
				{
					ContentFormat.ActiveSheetByName = MoveTokens.Substring(0, HasExternal); 
					MoveTokens = MoveTokens.Substring(HasExternal + 1);
				}

				TCellAddress DynamicRoot = new TCellAddress(MoveTokens);
				// BlockMD5 counts nested lookups. Going above ExpressionRecursionLimit raises
				// ErrCircularReference, naming the upper-cased sheet and the cell.
				LogFactory.BlockMD5++;
				if (LogFactory.BlockMD5 > INCREASING.ExpressionRecursionLimit)
				{
					string FullInclude = ContentFormat.SheetName.ToUpperInvariant() + ExternalToken + DynamicRoot.CellRef;
					FlxMessages.ThrowException(FlxErr.ErrCircularReference, FullInclude);
				}
				OneNoteService SelectedImages = new OneNoteService(ReceiveCalls, LabelIndent, ActionManager.ReadFieldType(ContentFormat.GetCellValue(DynamicRoot.Row, DynamicRoot.Col),
                    ContentFormat ,LogFactory ,RecentData, AssignmentsId, INCREASING), ApprovedScope);

				// Decremented after the nested parse returns, so a later lookup at the same level
				// starts from the same depth.
				LogFactory.BlockMD5--; 
				return SelectedImages;
			} 
			finally 
			{
				ContentFormat.ActiveSheet = ModifierTokens; 
			}
		}

        protected override void Dispose(bool InheritsType)
        {
            try
            {
                if (InheritsType && Inclock != null) Inclock.Dispose();
            }
            finally
            {
                base.Dispose(InheritsType);
            }
        }


		protected override void ToLineRange(int BindByName, int IsCharSetAuto, int TopLeftPoint, int PictureUrl, RootModule OptionValue)
		{
            OptionValue.Misuse = this.NeedsRelayout;
            Inclock.LessOrEqual(BindByName, IsCharSetAuto, TopLeftPoint, PictureUrl, OptionValue);
		}

		internal override TOneCellValue GetMatch(int GuidProperty, int DataTypeValue, int Resize, int Param2, TextAnchorTree TraceOutput, int Fullscreen)
		{
            // Always returns the parsed cell content, whatever the coordinates.
            return Inclock;
		}
    }
}
