/*
 * Holds automatic page break settings for a report: a percent and a page scale, each read from an
 * optional tag parameter, defaulting to 20 and 95 and limited to 0 through 100. WrapNotHandled
 * splits the tag's parameters and builds the instance; evaluation copies both numbers into the
 * report value after the base evaluation.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class LineCurveTool: TTagValue
    {
        private readonly int PagePercent;
        private readonly int PageScale;

        internal LineCurveTool(string headerText, TOneCellValue footerText, string maxPages, string maxPagesScale):
            base(headerText, TValueType.AutoPageBreaks, -1)
        {
            PagePercent = ParsePercent(maxPages, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
            PageScale = ParsePercent(maxPagesScale, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
        }   

        /// <summary>
        /// Null or empty gives the default; a number is truncated toward zero by the checked cast,
        /// so "33.9" becomes 33, and a value too large for int throws; anything outside 0 to 100
        /// throws with the given error.
        /// </summary>
        private static int ParsePercent(string s, int defaultValue, FlxErr msg)
        {
            int v = -1;

            if (s == null || s.Length == 0)
            {
                v = defaultValue;
            }
            else
            {
                double d = 0;
                if (BaseType.TryParseNumber(s, CultureInfo.InvariantCulture, out d))
                    v = checked((int)d);
                else
                    FlxMessages.ThrowException(msg, s);
            }

            if (v < 0 || v > 100)
                FlxMessages.ThrowException(msg, s);

            return v;
        }

        internal static LineCurveTool WrapNotHandled(TRichString headerText, TOneCellValue footerText, TRichString s)
        {
            List<TRichString> parms = new List<TRichString>();
            TTagParser.RuleTypeFor(headerText, s, parms);
           
            // At most two parameters are allowed; absent ones become empty strings so ParsePercent
            // falls back to its defaults.
            if (parms.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, headerText);

            string maxPages;
            if (parms.Count < 1) maxPages = ""; else maxPages = FlexCel.Core.ReactiveList.ValueToText(parms[0]);

            string maxPagesScale;
            if (parms.Count < 2) maxPagesScale = ""; else maxPagesScale = FlexCel.Core.ReactiveList.ValueToText(parms[1]);

            return new LineCurveTool(headerText.ToString(), footerText, maxPages, maxPagesScale);
        }


        protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue values)
        {
            base.DoEvaluate(row, col, rowOffset, colOffset, values);
            values.AutoPageBreaksPercent = PagePercent;
            values.AutoPageBreaksScale = PageScale;
        }

    }
}
