/*
 * Calls a user-defined function with the evaluated results of its arguments. GetRouteData compiles
 * each argument, and the constructor rejects a null function with ErrUndefinedUserFunction.
 * TraceTest evaluates the arguments in order through a scratch CaseStatement seeded from the
 * caller's state. It passes the resulting array to Evaluate. Dispose releases the argument values
 * but not the function.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class StatsContainer: MarshalInfo
    {
        [Borrower]
        internal TFlexCelUserFunction LengthTable;
        internal TOneCellValue[] Bipart;

        internal StatsContainer(string NIndexesWas, TOneCellValue IsAnonymous, TFlexCelUserFunction HasBeenFlushed, TOneCellValue[] MoreBlarg, int APIToken)
           : base(NIndexesWas, TValueType.Array, APIToken)
        {
            if (HasBeenFlushed == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
            LengthTable = HasBeenFlushed;
            Bipart = MoreBlarg; 
        }

        internal static StatsContainer GetRouteData(ExcelFile ButtonText, FileActions BaseString, ConstantCast SafeMode, FlexCelReport IsWarning, TFlexCelUserFunction DisableCaches, TOneCellValue QueueId, TRichString RequestDate, TRichString ExpectedTag, int OwnerType)
        {
            List<TRichString> l = new List<TRichString>();
            int structEnd = -1;
            // Arguments are split into a list; one shared position, updated by ref, carries from
            // each argument to the next.
            Js1Exception.CreateComplete(RequestDate, ExpectedTag, l);

            TOneCellValue[] pa = new TOneCellValue[l.Count];
            for (int i = 0; i < pa.Length; i++)
            {
                pa[i] = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(ButtonText, l[i], ref structEnd), ButtonText, BaseString, structEnd, SafeMode, IsWarning);
            }


            return new StatsContainer(RequestDate.ToString(), QueueId, DisableCaches, pa, OwnerType);
        }

        protected override void Dispose(bool ArrayProperty)
        {
            try
            {
                if (ArrayProperty)
                {
                    // Releases each compiled argument, skipping null entries.
                    foreach (TOneCellValue oneCell in Bipart)
                    {
                        if (oneCell != null) oneCell.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(ArrayProperty);
            }
        }

        protected override void TraceTest(int AliasToken, int IsLcid, int ActualName, int CommandNames, CaseStatement AutoIndexId)
        {
            object[] values = new object[Bipart.Length];
            CaseStatement tempCs = new CaseStatement();
            for (int i = 0; i < values.Length; i++)
            {
                tempCs.KeySet();
                // The scratch state is reseeded from the caller before every argument, so each one
                // sees the caller's current DoDeleteTask, CallbackSwitch and ShowNextEvent.
                tempCs.DoDeleteTask = AutoIndexId.DoDeleteTask;
                tempCs.CallbackSwitch = AutoIndexId.CallbackSwitch;
                tempCs.ShowNextEvent = AutoIndexId.ShowNextEvent;
                 
                Bipart[i].LoadModules(AliasToken, IsLcid, ActualName, CommandNames, tempCs);
                values[i] = tempCs.ToolbarTop;

                // A positive DoDeleteTask from an argument is copied back with its CallbackSwitch,
                // so later arguments start from it. For example, if argument 0 sets 4, argument 1
                // is seeded with 4; the last positive value wins.
                if (tempCs.DoDeleteTask > 0)
                {
                    AutoIndexId.DoDeleteTask = tempCs.DoDeleteTask;
                    AutoIndexId.CallbackSwitch = tempCs.CallbackSwitch;
                }
            }

            // Evaluate receives one value for each argument, in argument order, and its return
            // value becomes the result.
            AutoIndexId.ToolbarTop = LengthTable.Evaluate(values);
            AutoIndexId.TakeWhile = Event3;
        }
    }

}
