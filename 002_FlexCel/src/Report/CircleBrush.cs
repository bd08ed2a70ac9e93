/*
 * Builds an include entry. TestHsl reads up to five tag arguments and evaluates the first three
 * when they hold expressions. It asks the report's OnGetInclude handler for the data and falls
 * back to _Child.DoAssert when the handler supplies none, then checks the static/dynamic and
 * row/column copy options. At fill time AppendLabel registers a ListLayoutAuto holding the child
 * and the copy flags with Registration. Dispose releases the child.
 */
#region Using directives

using System;
using System.Globalization;
using FlexCel.Core;


#endregion

namespace FlexCel.Report
{
    internal class CircleBrush : EnumSerializer
    {
        #region Private
        /// <summary>
        /// Left writable so Dispose can drop the reference after disposing it.
        /// </summary>
        internal _Child SourceStep;
        private readonly bool CurrentLo;
        private readonly bool FrameIndex;
        #endregion

        internal CircleBrush(string MessagesSent, TOneCellValue ExampleUrl, _Child CorEval2, bool FillSelection, bool Humidity)
            : base(MessagesSent, TValueType.Include, -1)
        {
            SourceStep = CorEval2;
            CurrentLo = FillSelection;
            FrameIndex = Humidity;
        }

        internal static CircleBrush TestHsl(ExcelFile DoNewLine, MetroImage UseRegexText, Charge Utilities, FlexCelReport LBracketToken, TOneCellValue ValueString, TRichString Markdown, TRichString FirstExtent)
        {
            TRichString[] text = new TRichString[5];

            PanoramaGroup.CancelAsync(Markdown, FirstExtent, text, true);
            // Only the first three arguments are required; the fourth and fifth may be missing and
            // are then treated as empty.
            for (int i = 0; i < 3; i++)
            {
                if (text[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");
                // When the argument text yields a cell value, it is evaluated once with all four
                // position arguments zero into a fresh JsonScanner. Its result, formatted with the
                // current culture, then replaces the text.
                TOneCellValue test = PanoramaGroup.StringifyHtml(text[i].ToString(), DoNewLine, UseRegexText, -1, Utilities, LBracketToken);
                if (test != null) 
                { 
                    JsonScanner res = new JsonScanner(); 
                    test.FlushTest(0, 0, 0, 0, res); 
                    if (res != null) text[i] = new TRichString( Convert.ToString(res.TestLogger, CultureInfo.CurrentCulture)); 
                }
            }

            GetIncludeEventArgs includedData = new GetIncludeEventArgs(DoNewLine, text[0].ToString(), null); 
            LBracketToken.OnGetInclude(includedData);
            // No handler supplied data, so it is loaded through DoAssert; when a handler did
            // supply it, FileName is cleared instead.
            if (includedData.IncludeData == null)
            {
                includedData.IncludeData = _Child.DoAssert(includedData, DoNewLine);
            }
            else
            {
                includedData.FileName = string.Empty;
            }

            string staticInclude = text[3] == null ? string.Empty : text[3].ToString(CultureInfo.InvariantCulture);
            bool include = string.Equals(staticInclude, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
            // An empty option counts as dynamic, so only the explicit static keyword sets include,
            // and any other text is rejected below.
            bool dynamicInclude = staticInclude.Length == 0 || string.Equals(staticInclude, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);

            if (!include && !dynamicInclude) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, staticInclude, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

            string changeBeh = text[4] == null ? string.Empty : text[4].ToString(CultureInfo.InvariantCulture);
            bool copyRows = string.Equals(changeBeh, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
            bool copyCols = string.Equals(changeBeh, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
            bool copyRowsColumns = string.Equals(changeBeh, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);

            // Empty means no copying; otherwise the option must be one of the three keywords. The
            // rows-and-columns keyword sets both flags passed to the constructor below.
            if (changeBeh.Length > 0 && !copyRows && !copyCols && !copyRowsColumns) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, changeBeh, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

            return new CircleBrush(Markdown.ToString(), ValueString, new _Child(includedData.IncludeData,
                text[1].ToString(), 
                PanoramaGroup.TryRead(text[2].ToString(), Markdown.ToString()),
                Utilities,
                FirstExtent.ToString(),
                LBracketToken.BuiltInClient +1,
                LBracketToken.OnNavigatedTo(),
                includedData.FileName,
                include, LBracketToken
                ),copyRows || copyRowsColumns, copyCols || copyRowsColumns);

        }

        protected override void Dispose(bool IsStartTag)
        {
            try
            {
                if (IsStartTag)
                {
                    if (SourceStep != null) SourceStep.Dispose();
                    SourceStep = null;
                }
            }
            finally
            {
                base.Dispose(IsStartTag);
            }
        }

        protected override void AppendLabel(int RetryText, int TildeToken, int CurrentPolicy, int MemberProvider, JsonScanner IsParams)
        {
            base.AppendLabel(RetryText, TildeToken, CurrentPolicy, MemberProvider, IsParams);
            // Positions are passed one greater than the current ones, and nothing is registered
            // when Registration is null.
            if (IsParams.Registration != null) IsParams.Registration.WillFireOn(new ListLayoutAuto(SourceStep, RetryText + 1, TildeToken + 1, CurrentLo, FrameIndex));
        } 
    }
    
}
