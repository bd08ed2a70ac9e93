/*
 * Holds the settings for automatic page breaks: a break percent with a default of 20 and a page
 * scale with a default of 95, both limited to 0..100. BehaviorToEnd splits the tag arguments into
 * at most two parameters, and each missing one becomes an empty string that takes its default.
 * MarkAsChanged runs the base logic first and then writes both numbers into the result.
 */
using System;
using FlexCel.Core;
using System.Globalization;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class NameMatcher: NodeList
    {
        private readonly int PageScale;
        private readonly int BreakPercent;

        internal NameMatcher(string name, TOneCellValue valueList, string sBreaks, string sScale)
            : base(name, TValueType.AutoPageBreaks, -1)
        {
            this.BreakPercent = ParsePercent(sBreaks, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
            this.PageScale = ParsePercent(sScale, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);

        }

        /// <summary>
        /// Parses with the invariant culture and casts toward zero, so "12.7" gives 12 and "150"
        /// fails the range check. The 0..100 check also covers the default, and a value beyond int
        /// range overflows in the checked cast.
        /// </summary>
        private static int ParsePercent(string text, int defaultValue, FlxErr error)
        {
            int iResult = -1;
            if (text == null || text.Length == 0)
                iResult = defaultValue;
            else
            {
                double dResult;
                if (TypeIcon.SimpleField(text, CultureInfo.InvariantCulture, out dResult))
                    iResult = checked((int)dResult);
                else
                    FlxMessages.ThrowException(error, text);
            }

            if (iResult < 0 || iResult > 100)
                FlxMessages.ThrowException(error, text);

            return iResult;
        }

        internal static NameMatcher BehaviorToEnd(TRichString value, TOneCellValue valueList, TRichString arguments)
        {
            List<TRichString> paramList = new List<TRichString>();
            MvxAppStart.MakeLevelsAuto(value, arguments, paramList);

            // Zero, one or two arguments are accepted; a third is an error.
            if (paramList.Count > 2)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, value);

            string sBreaks;
            if (paramList.Count < 1)
                sBreaks = "";
            else
                sBreaks = Anchor.LoadLayout(paramList[0]);

            string sScale;
            if (paramList.Count < 2)
                sScale = "";
            else
                sScale = Anchor.LoadLayout(paramList[1]);


            return new NameMatcher(value.ToString(), valueList, sBreaks, sScale);
        }

        protected override void MarkAsChanged(int row, int col, int rowOffset, int colOffset, IndexedNode result)
        {
            // Base runs first, so these two assignments override anything it set in the same
            // fields.
            base.MarkAsChanged(row, col, rowOffset, colOffset, result);
            result.TableTriggers = BreakPercent;
            result.IpLeft = PageScale;
        }
    }
}
