/*
 * Base for actions whose target is a cell range written inside a cell value. ScanAssembly
 * evaluates that value to text and tries it first as a named range, looking on the active sheet
 * and then on any sheet. If no name matches, it reads the text as a one-part or two-part cell
 * reference. It stores the corners, the sheet indices and a flag per coordinate that marks it
 * absolute. ShowText moves the stored range into output coordinates using a JoinCondition, and
 * Dispose releases the cell value kept for later evaluation.
 */
#region Using directives

using System;
using FlexCel.Core;

#endregion

namespace FlexCel.Report {
#region FooResolver
	/// <summary>
	/// An action usually consisting of one cell range, that can be repeated (auto indent, sum, formula, etc).
	/// </summary>
	internal abstract class FooResolver : DoubleParser, IDisposable
	{
        internal FooResolver(TOneCellValue cellValue, AnalysisMode mode, int tagRow, int tagCol)
            : base(mode, 0, 0, tagRow, tagCol)
		{
            if (cellValue != null)
            {
                // If Weather is 1 and the first entry's TfPosition is 0, the reference is resolved
                // once, here. Otherwise the value is kept in StubFullUrl and resolved again on
                // every ShowText call. A null cellValue leaves every corner at 0.
                if (cellValue.Weather == 1 && cellValue[0].TfPosition == 0)
                {
                    ScanAssembly(cellValue);
                }
                else
                {
                    this.StubFullUrl = cellValue;
                }
            }
		}

        protected void ScanAssembly(TOneCellValue cv)
        {
            ByLengthHasher tc = new ByLengthHasher();
            tc.Starting = cv.Patterns;
            // The tag position minus one is passed in, and the evaluated reference text comes back
            // in tc.TimesTriggered.
            cv.NotOperator(TypeElement - 1, AcceptHeader - 1, 0, 0, tc);

            TXlsNamedRange mr = tc.Starting.GetNamedRange(PersonList.AcceptJson(tc.TimesTriggered), -1, tc.Starting.ActiveSheet);
            if (mr == null) mr = tc.Starting.GetNamedRange(PersonList.AcceptJson(tc.TimesTriggered), -1, 0); //Don't care for sheet.
            // A named range gets all four absolute flags cleared, so ShowText shifts each of its
            // corners by the offsets.
            if (mr != null)
            {
                this.Overlay = mr.Top;
                this.SuperRadix =mr.Left;
                this.VbDemo1 = mr.Bottom;
                this.WebmasterTools = mr.Right;
                // The sheet index is kept only when the name is on a sheet other than the active
                // one; otherwise both indices are -1.
                if (mr.SheetIndex != tc.Starting.ActiveSheet) this.DesaturateOp = this.FAddrTaken = mr.SheetIndex; else this.DesaturateOp = this.FAddrTaken = -1;

                TheTracedNode = false;
                Employees = false;
                SELECT = false;
                YRepeat = false;
            }
            else
            {
                string[] split = PersonList.AcceptJson(tc.TimesTriggered).Split(new char[] {TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep)});
                // Only one part or two parts are accepted; anything else throws ErrInvalidRef with
                // the evaluated text.
                if (split == null || (split.Length != 2 && split.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, PersonList.AcceptJson(tc.TimesTriggered));

                TCellAddress ca = new TCellAddress(split[0]);
                if (ca.Sheet == null || ca.Sheet.Length == 0) this.DesaturateOp = -1; else this.DesaturateOp = cv.Patterns.GetSheetIndex(ca.Sheet);
                this.Overlay = ca.Row;
                this.SuperRadix = ca.Col;
                this.TheTracedNode = ca.RowAbsolute;
                this.Employees = ca.ColAbsolute; 

                // With a single part, ca is reused, so the bottom-right corner equals the top-left
                // and the range is one cell.
                if (split.Length > 1) ca = new TCellAddress(split[1]);
                // A second part written without a sheet takes the first part's sheet index.
                if (ca.Sheet == null || ca.Sheet.Length == 0) FAddrTaken = DesaturateOp;  else FAddrTaken = cv.Patterns.GetSheetIndex(ca.Sheet);
                this.VbDemo1 = ca.Row;
                this.WebmasterTools = ca.Col;
                this.SELECT = ca.RowAbsolute;
                this.YRepeat = ca.ColAbsolute;
            }
        }

        /// <summary>
        /// Each coordinate not marked absolute gets the row or column offset added. If the result
        /// then lies past CONTINUE or PtrType, the extra offset is added too. Example: VbDemo1 5,
        /// Users 2, CONTINUE 6, FdPublic 3 gives 7, which is past 6, so r2 is 10.
        /// </summary>
        protected void ShowText(JoinCondition offRect, out int r1, out int c1, out int r2, out int c2)
        {
            if (StubFullUrl != null) ScanAssembly(StubFullUrl);

            r1 = this.CodeSize;
            if (!TheTracedNode)
            {
                r1 = r1 + offRect.Users;
                if (r1 > offRect.CONTINUE) r1 = r1 + offRect.FdPublic;
            }


            r2 = this.VbDemo1;
            if (!SELECT)
            {
                r2 = r2 + offRect.Users;
                if (r2 > offRect.CONTINUE) r2 = r2 + offRect.FdPublic;
            }
            
            c1 = this.IsSecondary;
            if (!Employees)
            {
                c1 = c1 + offRect.ServerLock;
                if (c1 > offRect.PtrType) c1 = c1 + offRect.IsIdentity;
            }

            c2 = this.WebmasterTools;
            if (!YRepeat)
            {
                c2 = c2 + offRect.ServerLock;
                if (c2 >  offRect.PtrType) c2 = c2 + offRect.IsIdentity;
            }
        }


        /// <summary>
        /// Only the kept cell value is released here; the resolved coordinates stay valid.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (StubFullUrl != null) StubFullUrl.Dispose();
                StubFullUrl = null;
            }
        }

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

        #region Members
        /// <summary>
        /// When this is non-null, the range is evaluated again on each ShowText call.
        /// </summary>
        protected TOneCellValue StubFullUrl;
        protected int VbDemo1;
        protected int WebmasterTools;
        protected int DesaturateOp;
        protected int FAddrTaken;

        /// <summary>
        /// These four flags are true when the matching coordinate is absolute, so ShowText leaves
        /// it unshifted.
        /// </summary>
        protected bool TheTracedNode;
        protected bool Employees;
        protected bool SELECT;
        protected bool YRepeat;
        #endregion
    }
	#endregion
}
