/*
 * Computes a sum, average, maximum, minimum or count over the rows of a dataset range for a report
 * aggregate tag. GetConvention splits the tag into four arguments: the aggregate name, the
 * dataset-and-expression part, an optional filter and an optional second expression. It builds
 * ActionQueue objects only for the optional arguments that are not blank. When there is no filter,
 * the where part is turned into an index once, at build time. ToLineRange first tries a direct
 * computation through Rows.SetParameters, and otherwise walks the rows, evaluating the expression
 * and accumulating into one double.
 */
using FlexCel.Core;


using System;
using System.Globalization;


namespace FlexCel.Report
{
    internal class MvxColor: FlexCel.Core.CloudBlockBlob
    {
        private readonly TAggregateType FForwarder;
        private object OrdersRepo;
        private bool Tests;
        /// <summary>
        /// Taken from the workbook's 1904 date option and passed to SetRequisition when each value
        /// is converted to a double.
        /// </summary>
        private readonly bool TypeLoadHelper;

        private MvxColor(string StaticProperty, TOneCellValue SnapshotAge, UpdateResult RawContent, int SerializedData, ActionQueue MsDateLocal, ActionQueue AnotherInt,
            string RootUrl, TAggregateType FilteredItems, TValueType AllLanguages, bool ExecutingQuery):
            base(StaticProperty, SnapshotAge, RawContent, SerializedData, MsDateLocal, AnotherInt, RootUrl, AllLanguages)
        {
            FForwarder = FilteredItems;
            TypeLoadHelper = ExecutingQuery;
        }

        internal static ProcSym32 GetConvention(ExcelFile ChannelType, UIRequestTools FalseExpr, int IgnoreAreaUrl,
            TOneCellValue Notnull, TRichString Metrics, TRichString ActualPolicies, UpdateResult SimpleProperty, FlexCelReport HasArglist)
        {
            TRichString[] CurrHandler = new TRichString[4];
            // Slot 0 names the aggregate and slot 1 holds the dataset and expression text that
            // StopService divides. Slots 2 and 3 stay null when the tag omits them.
            ActionManager.ExecuteAction(Metrics, ActualPolicies, CurrHandler, true);

            TAggregateType Type = CreateTestCase(FlexCel.Core.ExplainPlan.ResolveForIL(CurrHandler[0]));

            string expressionExpr, whereExpr;
            TRichString sorting;
            // The last flag lets StopService accept text with no dataset separator when a filter
            // argument is present, instead of raising ErrMemberNotFound.
            RouteConfig.StopService(CurrHandler[1], out expressionExpr, out whereExpr, out sorting, CurrHandler[2] != null);

            UpdateResult Rows = HasArglist.ExecuteAfter(SimpleProperty, expressionExpr, (string)Metrics);
            ActionQueue Wh = null;

            if (CurrHandler[2] != null && CurrHandler[2].ToString().Trim().Length > 0)
            {
                Wh = new ActionQueue(CurrHandler[2].ToString(), ChannelType, Rows, HasArglist, FalseExpr);
            }

            ActionQueue Someone = null;
            if (CurrHandler[3] != null && CurrHandler[3].ToString().Trim().Length > 0)
            {
                Someone = new ActionQueue(CurrHandler[3].ToString(), ChannelType, Rows, HasArglist, FalseExpr);
            }

            // -1 means there is no precomputed index, and it stays -1 whenever a filter expression
            // exists.
            int Indexes = -1;
            if (Wh == null)
            {
                Indexes = Rows.JobStore.HomogenizeImpl(whereExpr);
            }

            return new MvxColor(Convert.ToString(Metrics, CultureInfo.CurrentCulture), Notnull, Rows, Indexes, Wh, Someone, FlexCel.Core.ExplainPlan.ResolveForIL(CurrHandler[2]), Type, TValueType.Aggregate, ChannelType.OptionsDates1904);
        }

        /// <summary>
        /// Matches the aggregate name against the five report tag names, ignoring case. Any other
        /// name raises ErrInvalidAggParameter.
        /// </summary>
        private static TAggregateType CreateTestCase(string Battery)
        {
            if (string.Equals(Battery, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase))
            {
                return TAggregateType.Sum;
            }

            if (string.Equals(Battery, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase))
            {
                return TAggregateType.Average;
            }

            if (string.Equals(Battery, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase))
            {
                return TAggregateType.Max;
            }

            if (string.Equals(Battery, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase))
            {
                return TAggregateType.Min;
            }

            if (string.Equals(Battery, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase))
            {
                return TAggregateType.Count;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, FlexCel.Core.ExplainPlan.ResolveForIL(Battery));
            return TAggregateType.Sum;
        }

        protected override void ToLineRange(int ResizeWithGrip, int AddDupTask, int RunningVersion, int LastTag, RootModule Street)
        {
            Street.Misuse = NeedsRelayout;

            if (DoResolveCore())
            {
                Street.ObjectDef = OrdersRepo;
                return;
            }

            ClassWithArray
            Rows = ClauseRole.JobStore;

            object Obj;
            // The shortcut is tried only when neither base expression member is set. If
            // SetParameters declines, the row loop below computes the value.
            if (MotionUtil == null && GroupDecrease == null && Rows.SetParameters(FForwarder, CancelDragDrop(Street), out Obj))
            {
                Street.ObjectDef = Obj;
                ZoomOut(Street.ObjectDef);
                return;
            }

            double tmp = 0;

            // Insert and SeqReturnsSelf run before the loop. OnMouseUp in the finally block runs
            // after every row, including rows left early through continue.
            Rows.Insert();
            Rows.SeqReturnsSelf();
            int cnt = 0;
            bool asm = true;
            while (!Rows.GetCertificate())
            {
                try
                {
                    // Rows rejected here are skipped entirely and do not add to cnt.
                    if (JValueAddition(Rows, ResizeWithGrip, AddDupTask, RunningVersion, LastTag, Street))
                    {
                        continue;
                    }

                    double d1 = 0;
                    // Count never evaluates the expression, so it counts every row that passes the
                    // check above, whatever that row's value is.
                    if (FForwarder != TAggregateType.Count)
                    {
                        object eval = CloneStream(Rows, ResizeWithGrip, AddDupTask, RunningVersion, LastTag, Street);

                        // Values flagged as empty are skipped before cnt is incremented, so they
                        // do not count toward the average's divisor.
                        if (FlexCel.Core.ActionCallBase.ClearValues(eval))
                        {
                            continue;
                        }

                        // A value that cannot be turned into a number stops the whole aggregate
                        // with ErrNum; it is not skipped.
                        if (!Matcher.SetRequisition(eval, out d1, TypeLoadHelper))
                        {
                            Street.ObjectDef = TFlxFormulaErrorValue.ErrNum;
                            return;
                        }
                    }

                    cnt++;
                    switch (FForwarder)
                    {
                        case TAggregateType.Count:
                            tmp++;
                            break;

                        case TAggregateType.Sum:
                        case TAggregateType.Average:
                            tmp += d1;
                            break;

                        // asm marks the first counted value, so Min and Max start from real data.
                        // For 3, 1, 2, Min sets tmp to 3, then to 1, and keeps 1.
                        case TAggregateType.Min:
                            if (asm)
                            {
                                tmp = d1;
                                asm = false;
                            }
                            if (d1 < tmp)
                            {
                                tmp = d1;
                            }
                            break;

                        case TAggregateType.Max:
                            if (asm)
                            {
                                tmp = d1;
                                asm = false;
                            }
                            if (d1 > tmp)
                            {
                                tmp = d1;
                            }
                            break;
                    }
                }
                finally
                {
                    Rows.OnMouseUp();
                }
            }

            // Sum, Min and Max return 0 when no row was counted; only Average reports ErrDiv0.
            // With values 2, 4 and 9, cnt is 3 and the average is 15 / 3 = 5.
            if (FForwarder == TAggregateType.Average)
            {
                if (cnt <= 0)
                {
                    Street.ObjectDef = TFlxFormulaErrorValue.ErrDiv0;
                    ZoomOut(Street.ObjectDef);
                    return;
                }

                tmp /= cnt;
            }

            Street.ObjectDef = tmp;
            ZoomOut(Street.ObjectDef);
        }
        private bool DoResolveCore()
        {
            if (Tests)
            {
                return false;
            }

            return false;
        }

        private void ZoomOut(object UsingScopes)
        {
            OrdersRepo = UsingScopes;
            Tests = true;
        }
    }
}
