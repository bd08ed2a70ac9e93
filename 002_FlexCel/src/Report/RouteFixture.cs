/*
 * Evaluates every argument of an array tag and returns their results as an object array in
 * argument order. GetNextReply compiles each argument into a TOneCellValue. TraceTest evaluates
 * the arguments one by one through a single reused scratch CaseStatement and then stores the array
 * on the caller's state.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class RouteFixture : MarshalInfo
    {
        internal TOneCellValue[] TfPos;

        internal RouteFixture(string Param1, TOneCellValue SpecialChars, TOneCellValue[] AdjustTime)
            : base(Param1, TValueType.Array, -1)
        {
            TfPos = AdjustTime;
        }

        internal static RouteFixture GetNextReply(ExcelFile LongValue, FileActions MaxDistance, ConstantCast LetKeyword, FlexCelReport RequestLimit, TOneCellValue LineId, TRichString FixedToken, TRichString SasToken)
        {
            List<TRichString> l = new List<TRichString>();
            // One position is shared across all arguments and updated by ref, so each argument is
            // parsed from where the previous one left it.
            int structEnd = -1;
            Js1Exception.CreateComplete(FixedToken, SasToken, l);

            TOneCellValue[] pa = new TOneCellValue[l.Count];
            for (int i = 0; i < pa.Length; i++)
            {
                pa[i] = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(LongValue, l[i], ref structEnd), LongValue, MaxDistance, structEnd, LetKeyword, RequestLimit);
            }

            return new RouteFixture(FixedToken.ToString(), LineId, pa);
        }

        protected override void TraceTest(int ExtraMembers, int LastEventId, int GeneratedCss, int RequestHeaders, CaseStatement ReadEmailIndex)
        {
            object[] values = new object[TfPos.Length];
            // One scratch state is reused for every element instead of writing into the caller's
            // state.
            CaseStatement tempCs = new CaseStatement();
            for (int i = 0; i < values.Length; i++)
            {
                // Only ShowNextEvent is copied from the caller before each element; DoDeleteTask
                // and CallbackSwitch are not copied, unlike StatsContainer.
                tempCs.KeySet();
                tempCs.ShowNextEvent = ReadEmailIndex.ShowNextEvent;
                TfPos[i].LoadModules(ExtraMembers, LastEventId, GeneratedCss, RequestHeaders, tempCs);
                // The result is read straight after each call, because the next element reuses
                // tempCs.
                values[i] = tempCs.ToolbarTop;               
            }
            
            ReadEmailIndex.ToolbarTop = values;
            ReadEmailIndex.TakeWhile = Event3;
        }
    }
}
