using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Report;
using FlexCel.Core;
using System.Threading;

#if (MONOTOUCH || WINDOWS_PHONE || XAMARINMAC) && !FULLYMANAGED
using PointF = System.Drawing.PointF;
#else
using PointF = System.Drawing.PointF; using System.Drawing;
#endif

namespace FlexCel.Report
{
    internal class ProxyBehavior: MarshalInfo
    {
        private readonly int AllLower;
        private readonly int ZeroPosition;
        private readonly TCellAddress[] InitMap;
        private readonly String TheData;
        private readonly Boolean CallNum;
        private readonly Boolean WaitTimeout;
        private readonly TOneCellValue[] WorkStream;


        internal ProxyBehavior(ExcelFile Xls, FileActions Assert, ConstantCast RefVal, FlexCelReport Pages, TOneCellValue Db, string SuccessMessage, List<TRichString> Values)
            : base(SuccessMessage, TValueType.Ref, -1)
        {
            if (Values.Count <= 0)
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, SuccessMessage);

            if (Values.Count > 3)
                FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, SuccessMessage);


            AllLower = 0;
            ZeroPosition = 0;
            InitMap = null;
            TheData = string.Empty;

            if (ReadRegex(Values))
            {
                WorkStream = NullLoggerTest(Xls, Assert, RefVal, Pages, Values);
                return;
            }


            if (Values.Count == 1 || Values.Count == 3)
            {
                TheData = JsonException.IdentityTest1(Values[0]);
                InitMap = new TCellAddress[Xls.SheetCount + 1];
                bool TextHelp = false;
                for (int i = 1; i <= Xls.NamedRangeCount; i++)
                {
                    TXlsNamedRange nr = Xls.GetNamedRange(i);
                    if (string.Equals(TheData, nr.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        InitMap[nr.NameSheetIndex] = new TCellAddress(Xls.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
                        TextHelp = true;
                    }
                }

                if (!TextHelp)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, TheData);

                if (Values.Count == 3)
                {
                    String s2 = JsonException.IdentityTest1(Values[1]);
                    CallNum = ApplyBindings(s2);

                    String s3 = JsonException.IdentityTest1(Values[2]);
                    WaitTimeout = ApplyBindings(s3);
                }
                return;
            }

            if (Values.Count == 2)
            {
                double Value;


                if (!UrlNewTarget.SimplifyMacros(JsonException.IdentityTest1(Values[0]).Trim(), CultureInfo.InvariantCulture, out Value))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, JsonException.IdentityTest1(Values[0]));

                AllLower = (int)Math.Floor(Value);

                double double1;

                if (!UrlNewTarget.SimplifyMacros(JsonException.IdentityTest1(Values[1]).Trim(), CultureInfo.InvariantCulture, out double1))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, JsonException.IdentityTest1(Values[1]));

                ZeroPosition = (int)Math.Floor(double1);
                return;
            }
        }

        private TOneCellValue[] NullLoggerTest(ExcelFile Option, FileActions ErrorMessages, ConstantCast Minute, FlexCelReport Number, List<TRichString> Timeout)
        {
            TOneCellValue[] Days = new TOneCellValue[Timeout.Count];
            for (int i = 0; i < Timeout.Count; i++)
            {
                int charsWritten = -1;
                Days[i] = Js1Exception.Schedule((Js1Exception.BalanceLeftDel(Option, Timeout[i], ref charsWritten)), Option, ErrorMessages, charsWritten, Minute, Number);
            }
            return Days;
        }


        private static bool ReadRegex(List<TRichString> Items)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Items[i].Value.Contains(ReportTag.StrOpen)) return true;
            return false;
        }


        protected override void TestPolygon3D(int PreviousIIValue, int MessagesFullName, int RefreshName, int ContentName, CaseStatement Lock)
        {
            TraceTest(PreviousIIValue, MessagesFullName, RefreshName, ContentName, Lock);
        }

        protected override void TraceTest(int PreviousLevel, int ShortValue, int SalePrice, int PipelineItems, CaseStatement MessagesSent)
        {
            MessagesSent.TakeWhile = Event3;

            if (WorkStream != null)
            {
                GenLetFnInits(PreviousLevel, ShortValue, SalePrice, PipelineItems, MessagesSent);
                return;
            }

            TCellAddress ca;

            if (InitMap == null)
            {
                ca = new TCellAddress(PreviousLevel + SalePrice + AllLower + 1, ShortValue + PipelineItems + ZeroPosition + 1);
            }
            else
            {
                TCellAddress cIn = InitMap[MessagesSent.InsertMarker.ActiveSheet];
                if (cIn == null) cIn = InitMap[0];
                if (cIn == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, TheData);

                string Sheet = string.Empty;
                if (!string.Equals(cIn.Sheet, MessagesSent.InsertMarker.SheetName, StringComparison.OrdinalIgnoreCase))
                    Sheet = cIn.Sheet;

                int currentPos = CallNum ? 0 : SalePrice;
                int currentCol = WaitTimeout ? 0 : PipelineItems;
                ca = new TCellAddress(Sheet, currentPos + cIn.Row, currentCol + cIn.Col, CallNum, WaitTimeout);
            }

            MessagesSent.ToolbarTop = ca;
        }

        private void GenLetFnInits(int PreviousLevel, int ShortValue, int SalePrice, int PipelineItems, CaseStatement MessagesSent)
        {
            if (WorkStream.Length == 1 || WorkStream.Length == 3)
                AlternateText(WorkStream, PreviousLevel, ShortValue, SalePrice, PipelineItems, MessagesSent);
            else
                UnexpectedEnd(PreviousLevel, ShortValue, SalePrice, PipelineItems, MessagesSent);
        }

        private void UnexpectedEnd(int PreviousLevel, int ShortValue, int SalePrice, int PipelineItems, CaseStatement MessagesSent)
        {
            int heightDifference = UseNancy(WorkStream[0], PreviousLevel, ShortValue, SalePrice, PipelineItems, MessagesSent);
            int heightDifference1 = UseNancy(WorkStream[1], PreviousLevel, ShortValue, SalePrice, PipelineItems, MessagesSent);

            MessagesSent.ToolbarTop = new TCellAddress(PreviousLevel + SalePrice + heightDifference + 1, ShortValue + PipelineItems + heightDifference1 + 1);
        }

        private static int UseNancy(TOneCellValue Item, int InDex, int ThreadsEx, int Panel, int ProtocolException, CaseStatement MessagesSent)
        {
            double Value;
            var cs = new CaseStatement(MessagesSent.ShowNextEvent);
            Item.LoadModules(InDex, ThreadsEx, Panel, ProtocolException, cs);

            double height;
            if (FlxUtils.IsValType(cs.ToolbarTop, out Value))
            {
                height = Value;
            }
            else if (!UrlNewTarget.SimplifyMacros(JsonException.IdentityTest1(cs.ToolbarTop).Trim(), CultureInfo.InvariantCulture, out height))
                FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, JsonException.IdentityTest1(JsonException.IdentityTest1(cs.ToolbarTop).Trim()));
            return (int)Math.Floor(height);
        }

        private static void AlternateText(TOneCellValue[] Items, int PreviousLevel, int ShortValue, int SalePrice, int PipelineItems, CaseStatement MessagesSent)
        {
            var cs = new CaseStatement(MessagesSent.ShowNextEvent);
            Items[0].LoadModules(PreviousLevel, ShortValue, SalePrice, PipelineItems, cs);

            TXlsNamedRange nr = MessagesSent.InsertMarker.GetNamedRange(JsonException.IdentityTest1(cs.ToolbarTop), -1, MessagesSent.InsertMarker.ActiveSheet);
            if (nr == null)
                nr = MessagesSent.InsertMarker.GetNamedRange(JsonException.IdentityTest1(cs.ToolbarTop), -1, 0);

            if (nr == null)
                FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, JsonException.IdentityTest1(cs.ToolbarTop));

            bool CallNum = false;
            bool WaitTimeout = false;

            if (Items.Length == 3)
            {
                CallNum = RunCRAWorker(Items[1], PreviousLevel, ShortValue, SalePrice, PipelineItems, MessagesSent);
                WaitTimeout = RunCRAWorker(Items[2], PreviousLevel, ShortValue, SalePrice, PipelineItems, MessagesSent);
            }

            var ca = new TCellAddress(MessagesSent.InsertMarker.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
            string Sheet = string.Empty;
            if (!string.Equals(ca.Sheet, MessagesSent.InsertMarker.SheetName, StringComparison.OrdinalIgnoreCase))
                Sheet = ca.Sheet;

            int currentPos = CallNum ? 0 : SalePrice;
            int currentCol = WaitTimeout ? 0 : PipelineItems;

            MessagesSent.ToolbarTop = new TCellAddress(Sheet, currentPos + ca.Row, currentCol + ca.Col, CallNum, WaitTimeout);
        }

        private static bool RunCRAWorker(TOneCellValue Item, int InDex, int ThreadsEx, int Panel, int ProtocolException, CaseStatement MessagesSent)
        {
            var cs = new CaseStatement(MessagesSent.ShowNextEvent);
            Item.LoadModules(InDex, ThreadsEx, Panel, ProtocolException, cs);
            return ApplyBindings(JsonException.IdentityTest1(cs.ToolbarTop));
        }

        private static bool ApplyBindings(string S2)
        {
            if (string.Equals(S2.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                return true;

            if (!string.Equals(S2.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3,
                    S2, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && WorkStream != null)
                    for (int i = 0; i < WorkStream.Length; i++)
                    {
                        if (WorkStream[i] != null)
                            WorkStream[i].Dispose();
                    }
            }
            finally { base.Dispose(disposing); }
        }
    }
}
