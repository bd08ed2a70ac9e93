/*
 * Gives a Monday-based week number for a date serial, and negative serials yield ErrNum before any
 * conversion.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal sealed class TraceConfig: AuthDialog
    {
        internal TraceConfig(TParsedTokenKind conditionType, TFunctionAndCache eventReaderEof):
            base(conditionType, eventReaderEof)
        { }

        protected override object IsFixed(double RecoveryResult, bool TypeNames)
        {
            if (RecoveryResult < 0) return TFlxFormulaErrorValue.ErrNum;

            DateTime date = FlxDateTime.FromOADate(RecoveryResult, TypeNames);
            return CreateGeneric(date);
        }

        private object CreateGeneric(DateTime date)
        {
            // This is January 1 of the date's year, and the next line gives December 31.
            DateTime firstDayOfWeek = date.AddDays(-date.Day + 1).AddMonths(-date.Month + 1);
            DateTime LastDayOfWeek = firstDayOfWeek.AddYears(1).AddDays(-1);

            // Indexed by January 1's weekday: Thursday adds 10, so (0+10)/7 puts January 1 in week
            // 1, while Friday adds 4, giving week 0.
            int[] compensation = new int[] { 6, 7, 8, 9, 10, 4, 5 };
            int w = (((date.Subtract(firstDayOfWeek)).Days + compensation[(int)firstDayOfWeek.DayOfWeek]) / 7);
            switch (w)
            {
                // Week 0 recurses on the previous December 31.
                case 0:
                    return CreateGeneric(firstDayOfWeek.AddDays(-1));
                case 53:
                    // Week 53 becomes 1 when December 31 is Sunday to Wednesday.
                    if ((int)LastDayOfWeek.DayOfWeek < (int)DayOfWeek.Thursday) return 1;
                    return w;
                default:
                    return w;
            }
        }
    }
}
