/*
 * Handles an include tag that inserts another report's content. DockTarget splits the tag into up
 * to five parts. The first three are required, and each may be an expression evaluated once at
 * build time. It then raises OnGetInclude so a handler can supply the data, or else loads it
 * through KeyFrame. It validates the static/dynamic and copy-rows/columns keywords and builds a
 * TWaitingCoords. MatchStloc runs the base evaluation, then queues an UpdateWrapper at the current
 * position on ForceOneLine.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class StreamResponse : WhitespaceNode
    {
        #region Tokens
        internal TWaitingCoords ReturnVariable;
        private bool QueueDisabled;
		private bool DynInitHelper;
        #endregion

        internal StreamResponse(string Palette, TOneCellValue IsCLSCompliant, TWaitingCoords DoToken, bool ResultString, bool ResponseNonce)
            : base(Palette, TValueType.Include, -1)
        {
            this.ReturnVariable = DoToken;

            this.QueueDisabled = ResultString;
			this.DynInitHelper = ResponseNonce;
        }

        internal static StreamResponse DockTarget(ExcelFile AddingSnapshot, RESTCommand RedoStack, Snippet FakeContainer, FlexCelReport IsSentinel, TOneCellValue EventCategory, TRichString HasCreatorMaps, TRichString ServiceCtor)
        {
            TRichString[] Src = new TRichString[5];
			GenericContext.BindSetMember(HasCreatorMaps, ServiceCtor, Src, true);

            // Only the first three parts are required; a missing one throws ErrNullParameter
            // naming "<#include>[i]".
            for (int i = 0; i < 3; i++)
            {
                if (Src[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
                TOneCellValue getanyvalue = GenericContext.LowestSetBit(Src[i].ToString(), AddingSnapshot, RedoStack, -1, FakeContainer, IsSentinel);
                if (getanyvalue != null)
                {
                    ErrorDialog getcontext = new ErrorDialog();
                    // The expression is evaluated with all coordinates 0 and a fresh dialog, and
                    // its value replaces the part's text.
                    getanyvalue.ApiAsync(0, 0, 0, 0, getcontext);
                    if (getcontext != null) Src[i] = new TRichString(Convert.ToString(getcontext.GenericExecute, CultureInfo.CurrentCulture));
                }
            }

            // The event receives the first part as the file name; a handler may set IncludeData
            // itself.
            GetIncludeEventArgs e = new GetIncludeEventArgs(AddingSnapshot, Src[0].ToString(), null);
			IsSentinel.OnGetInclude(e);


            if (e.IncludeData == null)
            {
				// With no data from the handler, KeyFrame loads it; data supplied by the handler
				// clears FileName instead.
				e.IncludeData = TWaitingCoords.KeyFrame(e, AddingSnapshot);
            }
            else
            {
				e.FileName = string.Empty;
            }

            string s3 = (Src[3] == null) ? string.Empty : Src[3].ToString(CultureInfo.InvariantCulture);
            bool PageBreakBefore = String.Equals(s3, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
            // An empty fourth part counts as dynamic. Only the static or dynamic keywords are
            // accepted, ignoring case; anything else throws ErrInvalidIncludeStatic.
            bool PageBreakAfter = s3.Length == 0 || String.Equals(s3, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
            if (!PageBreakBefore && !PageBreakAfter) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, s3, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

            string s4 = (Src[4] == null) ? string.Empty : Src[4].ToString(CultureInfo.InvariantCulture);
            bool CopyRows = String.Equals(s4, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
            bool CopyColumns = String.Equals(s4, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
            bool CopyRowsAndColumns = String.Equals(s4, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
            // An empty fifth part is allowed and sets neither copy flag; any other unrecognised
            // text throws ErrInvalidIncludeRowCol.
            if (s4.Length > 0 && !CopyRows && !CopyColumns && !CopyRowsAndColumns) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, s4, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

			// The rows-and-columns keyword turns on both copy flags. Typename + 1 is passed on.
			return new StreamResponse(HasCreatorMaps.ToString(), EventCategory, new TWaitingCoords(e.IncludeData, Src[1].ToString(), GenericContext.NestedArray(Src[2].ToString(), HasCreatorMaps.ToString()), FakeContainer, ServiceCtor.ToString(), IsSentinel.Typename + 1, IsSentinel.ValidateObject(), e.FileName, PageBreakBefore, IsSentinel), CopyRows || CopyRowsAndColumns, CopyColumns || CopyRowsAndColumns);
        }
        protected override void Dispose(bool WhileToken)
        {
            try
            {
                if (WhileToken)
                {
                    if (this.ReturnVariable != null) this.ReturnVariable.Dispose();
                    // The field is cleared after disposal, so a second Dispose call does not
                    // dispose it again.
                    this.ReturnVariable = null;
                }
            }
            finally
            {
                base.Dispose(WhileToken);
            }
        }

		protected override void MatchStloc(int Flags32, int BuildInfo, int NewRangeStop, int TotalAmount, ErrorDialog Repeatcount) //result should not be used.
        {
			base.MatchStloc(Flags32, BuildInfo, NewRangeStop, TotalAmount, Repeatcount);
            if (Repeatcount.ForceOneLine != null)
            {
				// The position is passed as Flags32 + 1 and BuildInfo + 1, so 0 and 0 become 1 and
				// 1.
				Repeatcount.ForceOneLine.EnsureState(new FlexCel.Core.UpdateWrapper(ReturnVariable, Flags32 + 1, BuildInfo + 1, this.QueueDisabled, DynInitHelper));
            }
        }
    }
}
