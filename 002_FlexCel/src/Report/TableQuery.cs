/*
 * Calls a user-defined function from a report expression. InsertEntity splits the argument text
 * into a list and parses each entry into a child expression. PercentEncode evaluates the children
 * in order into an object array and passes it to the function's Evaluate, which produces the
 * result.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class TableQuery : OAuthStrings
    {

        [Borrower]
        internal TFlexCelUserFunction StatsPeriodCmd;

        internal TOneCellValue[] Private;

        internal TableQuery(string DataTypeId, TOneCellValue IsDeferred, TFlexCelUserFunction Sparkplugs, TOneCellValue[] Sensors, int IsPartial)
            : base(DataTypeId, TValueType.Array, IsPartial)
        {
            // A null function raises ErrUndefinedUserFunction when the node is built, so an
            // unknown function fails while the template is parsed, not during evaluation.
            if (Sparkplugs == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
            StatsPeriodCmd = Sparkplugs;
            Private = Sensors;
        }

        internal static TableQuery InsertEntity(ExcelFile AllMemberMaps, MouseHover KeyRemapMode, PanoramaTile DataUri, FlexCelReport Cronexpression, TFlexCelUserFunction BaseDeleteTask, TOneCellValue ByteCount, TRichString AsBsonMaxKey, TRichString IsEditing, int CompareToValue)
        {
            var Args = new List<TRichString>();
            // One position variable, starting at -1, is shared by ref across all argument parses
            // and is not reset between them.
            int Ptgs = -1;
            AtomController.OnFileActivity(AsBsonMaxKey, IsEditing, Args);
            var Children = new TOneCellValue[Args.Count];
            for (int i = 0; i < Children.Length; i++)
            {
                Children[i] = AtomController.TestEndArray(AtomController.DoneAsync(AllMemberMaps, Args[i], ref Ptgs), AllMemberMaps, KeyRemapMode, Ptgs, DataUri, Cronexpression);
            }

            return new TableQuery(AsBsonMaxKey.ToString(), ByteCount, BaseDeleteTask, Children, CompareToValue);
        }

        protected override void Dispose(bool Escalate)
        {
            try
            {
                if (Escalate)
                {
                    foreach (var Tokens in Private)
                    {
                        if (Tokens != null) Tokens.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(Escalate);
            }
        }

        protected override void PercentEncode(int OptionalList, int IsLast, int AdjustLocation, int Member1, MvxStoreSetup BookName)
        {
            object[] Args = new object[Private.Length];
            // A single scratch MvxStoreSetup is reused for all arguments. TestQRTZNET152 runs on
            // it before each one, and the caller's ModifierMask, Vshape and MD5Hash are copied in.
            MvxStoreSetup Tag2 = new MvxStoreSetup();
            for (int i = 0; i<Args.Length; i++)
            {
                Tag2.TestQRTZNET152();
                Tag2.ModifierMask = BookName.ModifierMask;
                Tag2.Vshape = BookName.Vshape;
                Tag2.MD5Hash = BookName.MD5Hash;
                Private[i].GetFakeEvents(OptionalList, IsLast, AdjustLocation, Member1, Tag2);
                Args[i] = Tag2.VarianceMask;
                // A positive ModifierMask from an argument is written back to the caller with its
                // Vshape. Later arguments copy from the caller again, so they start from the
                // updated values.
                if (Tag2.ModifierMask > 0)
                {
                    BookName.ModifierMask = Tag2.ModifierMask;
                    BookName.Vshape = Tag2.Vshape;
                }
            }
            BookName.VarianceMask = StatsPeriodCmd.Evaluate(Args);
            BookName.GatewayTimeout = InternalIpCmd;
        }
    }
}
