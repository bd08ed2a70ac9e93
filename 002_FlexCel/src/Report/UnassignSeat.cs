/*
 * Implements a tag that refers to another cell. DoCommute reads the addressed cell's contents and
 * parses them into a value, and MediaMixin1 later delegates evaluation to that value. Parsing can
 * recurse into further cell references, so a key set shared through the block detects circular
 * chains. The workbook's active sheet is restored afterwards whatever happens.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class UnassignSeat : ComboBoxWidget
    {
        #region Private Fields
        TOneCellValue OpenIdProvider;
        #endregion

        #region Constructor

        internal UnassignSeat(string name, TOneCellValue Set, TOneCellValue Aggregate, int index2) :
            base(name, TValueType.Equal, index2)
        {
            OpenIdProvider = Aggregate;
        }

        internal static UnassignSeat DoCommute(ExcelFile xls, CsrfFixture Block, int eventId, IndexBased Dataset, FlexCelReport report, string onon, TOneCellValue map, TRichString name, int index2)
        {
            string s = name.ToString();

            int sheet = xls.ActiveSheet;
            try
            {
                string exRef = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
                int p = s.IndexOf(exRef, StringComparison.Ordinal);
                // A reference containing the external-reference token switches the active sheet to
                // the text before it, and the rest is parsed as the cell address.
                if (p >= 0)
                {
                    xls.ActiveSheetByName = s.Substring(0, p);
                    s = s.Substring(p + 1);
                }

                TCellAddress ca = new TCellAddress(s);
                // The key joins the upper-cased active sheet name with the cell address, so the
                // same address on different sheets gets different keys.
                string k = xls.SheetName.ToUpperInvariant() + exRef + ca.CellRef;
                if (Block.RelatedFinder.ContainsKey(k))
                {
                    FlxMessages.ThrowException(FlxErr.ErrCircularReference, k);
                }
                // The key is removed once the cell is parsed, so only a chain that loops back fails,
                // not a second reference to the same cell.
                Block.RelatedFinder.Add(k, k);
                try
                {
                    // The referenced cell's contents are parsed while the key is registered, so a
                    // reference back to this cell inside them hits the check above.
                    return new UnassignSeat(onon, map, Slink32.OnStateChange(xls.GetCellValue(ca.Row, ca.Col), xls, Block, eventId, Dataset, report), index2);
                }
                finally
                {
                    Block.RelatedFinder.Remove(k);
                }
            }
            finally
            {
                // Restoring the saved sheet in the outer finally undoes the switch above even when
                // the address is invalid or a circular reference throws.
                xls.ActiveSheet = sheet;
            }
        }
        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (OpenIdProvider != null) OpenIdProvider.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Calculates the value for the field.
        /// </summary>
        protected override void MediaMixin1(int Format, int Last, int Url4, int Body, RangeSlider Tag)
        {
            Tag.CheckRed = ColonAssign;
            OpenIdProvider.SeekRandomly(Format, Last, Url4, Body, Tag);
        }
        #endregion

        #region Overridables
        /// <summary>
        /// The referenced value is returned whatever the position arguments are.
        /// </summary>
        internal override TOneCellValue ExplicitUnsafe(int Contextual, int ChildrenIter, int Writer,
            int Index54, Model5 Identity, int PartName)
        {
            return OpenIdProvider;
        }
        #endregion
    }
}
