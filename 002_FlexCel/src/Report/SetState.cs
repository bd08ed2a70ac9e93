/*
 * Produces a cell reference as text. The constructor accepts either a named range, which it
 * resolves into one anchor per sheet, or two numeric row and column offsets. The named-range form
 * may also take two true/false flags. AppendLabel then builds a TCellAddress relative to the
 * current cell and writes its CellRef.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;


#endregion

namespace FlexCel.Report
{
    internal class SetState : EnumSerializer
    {
        #region Private
        /// <summary>
        /// Row and column offsets for the two-argument form, left at zero otherwise.
        /// </summary>
        private readonly int Locations;

        private readonly int DefaultStatus;

        /// <summary>
        /// One anchor per sheet slot, null in the offset form. Slot 0 is the fallback when the
        /// active sheet has no anchor.
        /// </summary>
        private readonly TCellAddress[] NewInfoCard;

        private readonly string PageLocation;

        /// <summary>
        /// Fix the row and column at the named range's position and mark them as fixed in the
        /// produced address.
        /// </summary>
        private readonly bool NullRoleId;

        private readonly bool InRawPath;
        #endregion

        internal SetState(ExcelFile OutputCount, TOneCellValue HandlerName, string FindNextText, List<TRichString> WordNavigator)
            : base(FindNextText, TValueType.Ref, -1)
        {
            if (WordNavigator.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, FindNextText); 
            if (WordNavigator.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, FindNextText);

            Locations = 0;
            DefaultStatus = 0;
            NewInfoCard = null;
            PageLocation = string.Empty;

            if (WordNavigator.Count == 1 || WordNavigator.Count == 3)
            {
                PageLocation = FlexCel.Core.RavenSnapshot.AssertHelper(WordNavigator[0]);
                // Sized SheetCount + 1 so that both slot 0 and every sheet index fit.
                NewInfoCard = new TCellAddress[OutputCount.SheetCount + 1];
                bool found = false;
                // All ranges with this name are recorded, each under its own NameSheetIndex, so an
                // anchor can be picked per sheet later.
                for (int i = 1; i <= OutputCount.NamedRangeCount; i++)
                {
                    TXlsNamedRange nr = OutputCount.GetNamedRange(i);
                    if (!string.Equals(PageLocation, nr.Name, StringComparison.CurrentCultureIgnoreCase)) continue;

                    NewInfoCard[nr.NameSheetIndex] = new TCellAddress(OutputCount.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
                    found = true;
                }

                if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, PageLocation);

                if (WordNavigator.Count == 3)
                {
                    string text3 = FlexCel.Core.RavenSnapshot.AssertHelper(WordNavigator[1]).Trim();
                    // Only the true and false formula tokens are accepted, trimmed and compared
                    // case-insensitively; any other text is rejected.
                    if (string.Equals(text3, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) 
                        NullRoleId = true; 
                    else if (!string.Equals(text3, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) 
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, text3, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

                    text3 = FlexCel.Core.RavenSnapshot.AssertHelper(WordNavigator[2]).Trim();
                    if (string.Equals(text3, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) 
                        InRawPath = true; 
                    else if (!string.Equals(text3, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) 
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, text3, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
                }

            }

            if (WordNavigator.Count == 2)
            {
                double tmpValue = 0;
                if (!QSimReset.PointToPalette(FlexCel.Core.RavenSnapshot.AssertHelper(WordNavigator[0]).Trim(), CultureInfo.InvariantCulture, out tmpValue)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.RavenSnapshot.AssertHelper(WordNavigator[0]));
                // Math.Floor rounds toward minus infinity, so a parsed 2.9 gives 2 and -0.5 gives
                // -1.
                Locations = (int)Math.Floor(tmpValue);

                tmpValue = 0;
                if (!QSimReset.PointToPalette(FlexCel.Core.RavenSnapshot.AssertHelper(WordNavigator[1]).Trim(), CultureInfo.InvariantCulture, out tmpValue)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.RavenSnapshot.AssertHelper(WordNavigator[1]));
                DefaultStatus = (int)Math.Floor(tmpValue);
            }
        }

        protected override void AppendLabel(int ItemsMoved, int IsReplicaSet, int NetworkWrites, int IndexValue, JsonScanner IsVerbatim)
        {
            IsVerbatim.Insertion = CurrentTable;

            TCellAddress text1;
            if (NewInfoCard == null)
            {
                // Offset form: with the four position values all 0 and offsets 2 and 3, this
                // yields row 3, column 4.
                text1 = new TCellAddress(ItemsMoved + NetworkWrites + Locations + 1, IsReplicaSet + IndexValue + DefaultStatus + 1);
            }
            else
            {
                TCellAddress cr = NewInfoCard[IsVerbatim.OutputModel.ActiveSheet];
                if (cr == null) cr = NewInfoCard[0];
                
                if (cr == null)  FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, PageLocation);

                string sheet = string.Empty;
                // The sheet name is written only when the anchor lies on a sheet other than the
                // output's current one.
                if (!string.Equals(cr.Sheet, IsVerbatim.OutputModel.SheetName, StringComparison.CurrentCultureIgnoreCase)) sheet = cr.Sheet;

                // A fixed row ignores the current row offset, so only the range's own row is used.
                int row = NullRoleId ? 0 : NetworkWrites;
                int col = InRawPath ? 0 : IndexValue;

                text1 = new TCellAddress(sheet, row + cr.Row, col + cr.Col, NullRoleId, InRawPath);
            }
            
            IsVerbatim.TestLogger = text1.CellRef;
        }
    }
    
}
