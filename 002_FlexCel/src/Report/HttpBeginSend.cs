/*
 * Describes where an image sits in its cell. MediaBubbling1 splits the tag text into up to four
 * parts. The first two are keywords converted by OnPoolDisposed and CommentHeader into a vertical
 * and a horizontal alignment, and the last two are compiled into expressions. The results go into
 * one ArrayIndexCast, which MatchStloc places on the dialog's DestroyEvent before the base
 * evaluation.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
	internal class HttpBeginSend : WhitespaceNode
    {
        #region Tokens
        internal ArrayIndexCast Noinherit;
        #endregion

        private HttpBeginSend(string RealMethodName, TOneCellValue ClosingBracket, LongParser ReleaseDate, DerivedNew TextVersion, TOneCellValue JoinConditions, TOneCellValue NewToken)
			: base(RealMethodName, TValueType.ImgPos, -1)
        {
			this.Noinherit = new ArrayIndexCast(ReleaseDate, TextVersion, JoinConditions, NewToken);
        }

        internal static HttpBeginSend MediaBubbling1(ExcelFile LogToConsole, RESTCommand Easting, Snippet ItemId, FlexCelReport IsConnecting, TOneCellValue MaxServerCount, TRichString Asserted, TRichString Resident)
        {
			// These defaults remain whenever the matching argument is missing.
			LongParser MoreCache = LongParser.Authors;
            DerivedNew Validated = DerivedNew.RequestTokens;
            TOneCellValue ItemCount = null;
            TOneCellValue DetachOnDrop = null;

            TRichString[] Src = new TRichString[4];
			GenericContext.BindSetMember(Asserted, Resident, Src, true);
            if (Src[0] != null) MoreCache = OnPoolDisposed(Src[0].ToString());
            if (Src[1] != null) Validated = CommentHeader(Src[1].ToString());
            int Piptoken1Pos = -1;
            int Piptoken2Pos = -1;
            // Each optional expression gets its own position counter starting at -1, so parsing
            // one does not shift the other.
            if (Src[2] != null) ItemCount = GenericContext.LowestSetBit(GenericContext.ReadBinaryData(LogToConsole, Src[2], ref Piptoken1Pos), LogToConsole, Easting, Piptoken1Pos, ItemId, IsConnecting);
            if (Src[3] != null) DetachOnDrop = GenericContext.LowestSetBit(GenericContext.ReadBinaryData(LogToConsole, Src[3], ref Piptoken2Pos), LogToConsole, Easting, Piptoken2Pos, ItemId, IsConnecting);
            return new HttpBeginSend(Asserted.ToString(), MaxServerCount, MoreCache, Validated, ItemCount, DetachOnDrop);
        }

		/// <summary>
		/// Null or whitespace-only text yields Authors. Other text is compared as given, ignoring
		/// case, against the top, center and bottom tags. Anything else throws
		/// ErrInvalidImgPosParameter listing the three accepted words.
		/// </summary>
		private static LongParser OnPoolDisposed(string CloseInput)
		{
			if (CloseInput == null || CloseInput.Trim().Length == 0) return LongParser.Authors;
            if (String.Equals(CloseInput, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return LongParser.Subsystems;
            if (String.Equals(CloseInput, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return LongParser.PrintDupVar;
            if (String.Equals(CloseInput, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return LongParser.EventA;
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, CloseInput, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
            // The throw above always leaves the method; this return only satisfies the compiler.
            return LongParser.Authors; //never reached
        }

        /// <summary>
        /// Null or whitespace-only text yields RequestTokens; otherwise left, center or right are
        /// matched ignoring case, and other text throws ErrInvalidImgPosParameter.
        /// </summary>
        private static DerivedNew CommentHeader(string Runner)
        {
            if (Runner == null || Runner.Trim().Length == 0) return DerivedNew.RequestTokens;
            if (String.Equals(Runner, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return DerivedNew.Adress;
            if (String.Equals(Runner, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return DerivedNew.AdminPass;
            if (String.Equals(Runner, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return DerivedNew.Response;
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Runner, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
            return DerivedNew.RequestTokens; //never reached
        }
        protected override void MatchStloc(int RedirectUrl, int BehaviorType, int Importer, int IsCool, ErrorDialog RememberMe) //result should not be used.
        {
			RememberMe.DestroyEvent = this.Noinherit;
			base.MatchStloc(RedirectUrl, BehaviorType, Importer, IsCool, RememberMe);
        }
    }
}
