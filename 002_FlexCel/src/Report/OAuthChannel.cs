/*
 * Calls a user-defined function with values computed from its arguments. PrintMethods splits the
 * argument text into a list and parses each entry into its own value tree. Each evaluation
 * evaluates those trees in order, collects their results into an object array and passes the array
 * to the function's Evaluate. The argument values are owned and disposed here, while the function
 * itself is borrowed.
 */
using FlexCel.Core;


using System;
using System.Collections.Generic;


namespace FlexCel.Report
{
    internal class OAuthChannel: ProcSym32
    {
        [Borrower]
        internal TFlexCelUserFunction MasterColumns;
        internal TOneCellValue[] CsharpTreeView;
        /// <summary>
        /// A null function raises ErrUndefinedUserFunction before any field is set.
        /// </summary>
        internal OAuthChannel(string FloatRect, TOneCellValue Value5, TFlexCelUserFunction CacheDecorator, TOneCellValue[] ConsumerSecret, int AllowDropOrder):base(FloatRect, TValueType.Array, AllowDropOrder)
        {
            if (CacheDecorator == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
            }

            MasterColumns = CacheDecorator;
            CsharpTreeView = ConsumerSecret;
        }

        internal static OAuthChannel PrintMethods(ExcelFile CartIdPrompt, UIRequestTools Oridinal, UpdateResult Easting, FlexCelReport Extent,
            TFlexCelUserFunction ChunkNumber, TOneCellValue DifferentProp, TRichString IsRetryable, TRichString HasLoadError, int Department)
        {
            List<TRichString> Args = new List<TRichString>();
            int ind = -1;

            ActionManager.IsAltGr(IsRetryable, HasLoadError, Args);

            TOneCellValue[] Fns = new TOneCellValue[Args.Count];

            // All arguments share ind. WriteFlyweight updates it by reference, and ReadFieldType
            // receives it for each argument.
            for (int i = 0; i < Fns.Length; i++)
            {
                Fns[i] = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(CartIdPrompt, Args[i], ref ind), CartIdPrompt, Oridinal, ind, Easting, Extent);
            }
            return new OAuthChannel(IsRetryable.ToString(), DifferentProp, ChunkNumber, Fns, Department);
        }

        protected override void Dispose(bool Deployments)
        {
            try
            {
                if (Deployments)
                {
                    foreach (TOneCellValue CsharpImplicitUsing in CsharpTreeView)
                    {
                        if (CsharpImplicitUsing != null)
                        {
                            CsharpImplicitUsing.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(Deployments);
            }
        }

        protected override void ToLineRange(int CursorIds, int TheInt1, int ArchiveEvery, int SelectedText, RootModule Models)
        {
            object[] args = new object[CsharpTreeView.Length];
            // One RootModule is reused for every argument. GetNextNode is called on it before each
            // argument, and the caller's Level4, BadUri and StressTest are copied in each time.
            RootModule Arg = new RootModule();
            for (int i = 0; i < args.Length; i++)
            {
                Arg.GetNextNode();
                Arg.Level4 = Models.Level4;
                Arg.BadUri = Models.BadUri;
                Arg.StressTest = Models.StressTest;

                CsharpTreeView[i].LessOrEqual(CursorIds, TheInt1, ArchiveEvery, SelectedText, Arg);

                args[i] = Arg.ObjectDef;

                // An argument that reports Level4 above zero passes its Level4 and BadUri back to
                // the caller. If several arguments do, the last one wins.
                if (Arg.Level4 > 0)
                {
                    Models.Level4 = Arg.Level4;
                    Models.BadUri = Arg.BadUri;
                }
            }

            Models.ObjectDef = MasterColumns.Evaluate(args);
            Models.Misuse = NeedsRelayout;
        }
    }
}
