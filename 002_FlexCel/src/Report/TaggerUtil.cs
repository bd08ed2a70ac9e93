/*
 * Builds an array value from a list of sub-expressions. GetFreeMemory parses each argument into a
 * child expression. PercentEncode evaluates them in order and stores the object array as the
 * result.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class TaggerUtil : OAuthStrings
    {
        internal TOneCellValue[] AnsiClass;

        internal TaggerUtil(string BookMeeting, TOneCellValue Queues, TOneCellValue[] BodyString) : base(BookMeeting, TValueType.Array, -1)
        {
            AnsiClass = BodyString;
        }

        internal static TaggerUtil GetFreeMemory(ExcelFile HasClrType, MouseHover EventId, PanoramaTile OrderType, FlexCelReport ValidationData, TOneCellValue MatchCase, TRichString CredentialData, TRichString AddToDo)
        {
            var Args = new List<TRichString>();
            // One position variable, starting at -1, is shared by ref across every argument parse.
            int LengthData = -1;
            AtomController.OnFileActivity(CredentialData, AddToDo, Args);
            var Children = new TOneCellValue[Args.Count];
            for (int i = 0; i < Children.Length; i++)
            {
                Children[i] = AtomController.TestEndArray(AtomController.DoneAsync(HasClrType, Args[i], ref LengthData), HasClrType, EventId, LengthData, OrderType, ValidationData);
            }

            return new TaggerUtil(CredentialData.ToString(), MatchCase, Children);
        }

        protected override void PercentEncode(int JustAInt32, int OrderbyToken, int LocalFileName, int OverflowAction, MvxStoreSetup OpenImpl)
        {
            object[] Args = new object[AnsiClass.Length];
            // The scratch object is reused for every element and gets only the caller's MD5Hash.
            // ModifierMask and Vshape are neither passed in nor written back.
            MvxStoreSetup Ident2 = new MvxStoreSetup();
            for (int i = 0; i < Args.Length; i++)
            {
                Ident2.TestQRTZNET152();
                Ident2.MD5Hash = OpenImpl.MD5Hash;
                AnsiClass[i].GetFakeEvents(JustAInt32, OrderbyToken, LocalFileName, OverflowAction, Ident2);
                Args[i] = Ident2.VarianceMask;
            }

            OpenImpl.VarianceMask = Args;
            OpenImpl.GatewayTimeout = InternalIpCmd;
        }
    }
}
