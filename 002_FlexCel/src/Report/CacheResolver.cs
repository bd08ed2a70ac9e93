/*
 * Builds an image-fit tag from its parameter text. FindConference splits WidthCol and HeightCol
 * into up to four arguments. The first two become width and height options, and the last two are
 * compiled into cell values. The private constructor bundles all four into one CronExpression.
 * AfterScenario attaches it to the result holder before the base evaluation runs.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Resize and image and maintain aspect ratio.
	/// </summary>
	internal class CacheResolver: DateFormat
	{
        /// <summary>
        /// Created once per tag; every evaluation assigns this same object to the result holder.
        /// </summary>
        internal CronExpression RequestToken;

		private CacheResolver(string TagText, TOneCellValue NextOne, TcpMessage WidthOptions, TcpMessage HeightOptions, TOneCellValue Col1, TOneCellValue Col2):
            base(TagText, TValueType.ImgFit, -1)
		{
			RequestToken = new CronExpression(WidthOptions, HeightOptions, Col1, Col2);
		}

		internal static CacheResolver FindConference(ExcelFile ActiveWindow, AzureADGraph Tags, NameVariables Bands, FlexCelReport Report, TOneCellValue NextOne, TRichString WidthCol, TRichString HeightCol)
		{
            // These defaults are kept whenever an argument is absent, and they match what a blank
            // argument maps to.
            TcpMessage WidthOptions = TcpMessage.Chosen;
            TcpMessage HeightOptions = TcpMessage.Chosen;
			TOneCellValue col1 = null;
			TOneCellValue col2 = null;

			// Entries that MultiFileWrite leaves null are skipped below, so each argument is
			// optional.
			TRichString[] args = new TRichString[4];
			ObjectDef.MultiFileWrite(WidthCol, HeightCol, args, true);
			if (args[0] != null) 
				WidthOptions = FindMethod(args[0].ToString());

			if (args[1] != null) 
				HeightOptions = AsRedirect(args[1].ToString());

			// Each column argument gets its own index variable, because IsInterface writes it back
			// through ref before GetAdapters reads it.
			int gcIndex = -1;
			int maxIndex = -1;

            if (args[2] != null) 
				col1 = ObjectDef.GetAdapters(ObjectDef.IsInterface(ActiveWindow, args[2], ref gcIndex), ActiveWindow, Tags, gcIndex, Bands, Report);

			if (args[3] != null) 
				col2 = ObjectDef.GetAdapters(ObjectDef.IsInterface(ActiveWindow, args[3], ref maxIndex), ActiveWindow, Tags, maxIndex, Bands, Report);

			return new CacheResolver(WidthCol.ToString(), NextOne, WidthOptions, HeightOptions, col1, col2);
		}

		/// <summary>
		/// Maps the width argument, ignoring case: blank gives Chosen, the in-row keyword gives
		/// Answer, the don't-grow keyword gives DwHighDateTime and the don't-shrink keyword gives
		/// Embedded. Any other text raises ErrInvalidImgFitParameter with the in-row keyword in the
		/// message.
		/// </summary>
		private static TcpMessage FindMethod(string BytesRequested)
		{
			if (BytesRequested == null || BytesRequested.Trim().Length == 0)
                return TcpMessage.Chosen;

			if (string.Equals(BytesRequested, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase))
                return TcpMessage.Answer;

			if (string.Equals(BytesRequested, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                return TcpMessage.DwHighDateTime;
			
			if (string.Equals(BytesRequested, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
                return TcpMessage.Embedded;

			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, BytesRequested, ReportTag.StrInRow);
			return TcpMessage.Chosen;
		}

		/// <summary>
		/// Same mapping as the width argument, except that the accepted directional keyword is the
		/// in-column one rather than the in-row one.
		/// </summary>
		private static TcpMessage AsRedirect(string KwConflictMsg)
		{
			if (KwConflictMsg == null || KwConflictMsg.Trim().Length == 0)
                return TcpMessage.Chosen;

			if (string.Equals(KwConflictMsg, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase))
                return TcpMessage.Answer;

			if (string.Equals(KwConflictMsg, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                return TcpMessage.DwHighDateTime;
			
			if (string.Equals(KwConflictMsg, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
				return TcpMessage.Embedded;
			
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, KwConflictMsg, ReportTag.StrInCol);
			return TcpMessage.Chosen;
		}

		protected override void AfterScenario(int QuotedValue, int NonceStrength, int InitLocals, int CurrentPC, CanAssignArray Artist)
		{
			// Stored on the result before the base evaluation runs, so the options are already
			// present when it does.
			Artist.StatementStart = RequestToken;
			base.AfterScenario(QuotedValue, NonceStrength, InitLocals, CurrentPC, Artist);
		}
	}
}
