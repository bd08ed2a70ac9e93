/*
 * Reduces one column or expression of a data source to a single number using Sum, Average, Max,
 * Min or Count. RemoveChild splits the tag text into four arguments: the first is mapped to an
 * aggregate kind, the second is split by GetFirst into data source, member and condition, and
 * blank third or fourth arguments are treated as absent. PercentEncode walks every record of the
 * resolved source and skips records that GetStringIndex rejects. It accumulates a double, stores
 * it in the MvxStoreSetup and hands it to EncryptMessage. When neither optional expression exists,
 * the source's CreatePointer may supply the result without iterating.
 */
using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.Report
{
    internal class HashedSet: TImageVAlign
    {
        /// <summary>
        /// Aggregate kind chosen by ConvertChar; it decides both whether a value is read per record
        /// (everything except Count) and how values are combined.
        /// </summary>
        private readonly TAggregateType UselessOption1;

        private HashedSet(string Ethnicity, TOneCellValue CastType, PanoramaTile ContentVisible, int CanSet, Authority IconSize, Authority OldPassword, string ParentControls, TAggregateType OutputFile, TValueType Partitions, bool AllowEmpty)
            :base(Ethnicity, CastType, ContentVisible, CanSet, IconSize, OldPassword, ParentControls, Partitions)
        {
            UselessOption1 = OutputFile;
            ColumnJobName = AllowEmpty;
        }


        /// <summary>
        /// Set from the workbook's OptionsDates1904 flag and passed to HistoryPad.CreateQuery
        /// whenever a record value is converted to a number.
        /// </summary>
        private readonly bool ColumnJobName;
        internal static OAuthStrings RemoveChild(ExcelFile Verifier, MouseHover IsChildContext, int FriendlyName, TOneCellValue Unlucky, TRichString BundleInit, TRichString MoreData, PanoramaTile Subtotal, FlexCelReport LastTag)
        {
            TRichString[] Args = new TRichString[4];
            AtomController.GetComplete(BundleInit, MoreData, Args, true);

            TAggregateType Function = ConvertChar(Args[0].TestOneTwo());
            string DataSource, Member;
            TRichString Condition;
            CecilLoader.GetFirst(Args[1], out DataSource, out Member, out Condition, Args[2] != null);
            PanoramaTile Morning = LastTag.GeoNearAs(Subtotal, DataSource, BundleInit);

            Authority Where1 = null;
            // Null, empty and whitespace-only arguments all leave the expression null, so a
            // trailing blank argument behaves as if it was not written.
            if (Args[2] != null && Args[2].ToString().Trim().Length > 0)
            {
                Where1 = new Authority(Args[2].ToString(), Verifier, Morning, LastTag, IsChildContext);
            }

            Authority Where2 = null;
            if (Args[3] != null && Args[3].ToString().Trim().Length > 0)
            {
                Where2 = new Authority(Args[3].ToString(), Verifier, Morning, LastTag, IsChildContext);
            }

            // The member's column index is looked up only when there is no first expression;
            // otherwise it stays -1.
            int MemberIndex = -1;
            if (Where1 == null) MemberIndex = Morning.Morning.FetchChildren(Member);

            // The raw third-argument text is passed on alongside the compiled expressions, and the
            // workbook's 1904 flag becomes ColumnJobName.
            return new HashedSet(Convert.ToString(BundleInit, CultureInfo.CurrentCulture), Unlucky, Morning,  MemberIndex, Where1, Where2, Args[2] == null ? null : Args[2].TestOneTwo(), Function, TValueType.Aggregate, Verifier.OptionsDates1904);
        }

        /// <summary>
        /// Matching ignores case; any name other than the five aggregate keywords raises
        /// ErrInvalidAggParameter with the offending text.
        /// </summary>
        private static TAggregateType ConvertChar(string RawImage)
        {
            if (string.Equals(RawImage, ReportTag.StrAggSum, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Sum;
            if (string.Equals(RawImage, ReportTag.StrAggAvg, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Average;
            if (string.Equals(RawImage, ReportTag.StrAggMax, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Max;
            if (string.Equals(RawImage, ReportTag.StrAggMin, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Min;
            if (string.Equals(RawImage, ReportTag.StrAggCount, StringComparison.OrdinalIgnoreCase)) return TAggregateType.Count;
            FlxMessages.ThrowException(FlxErr.ErrInvalidAggParameter, RawImage.TestOneTwo());
            return TAggregateType.Sum;
        }

        protected override void PercentEncode(int IsSecondary, int BindingCreator, int Values4, int NewNode, MvxStoreSetup Lastname)
        {
            Lastname.GatewayTimeout = InternalIpCmd;
            if (Reparse())
            {
                Lastname.VarianceMask = GeneratedDate;
                return;
            }

            FakeContext Roles = DefaultShards.Morning;
            object Local;

            // The shortcut applies only when no expression was given and CreatePointer reports
            // success for this aggregate kind; its value is stored without walking the records.
            if (Uncommitted == null && FdReservedMask == null
                && Roles.CreatePointer(UselessOption1, EnumToString(Lastname), out Local))
            {
                Lastname.VarianceMask = Local;
                EncryptMessage(Lastname.VarianceMask);
                return;
            }

            double ResultValue = 0;

            Roles.MakeRed();
            Roles.ToRoute();
            int NumValues = 0;
            bool First = true;
            // AliasesAre sits in the finally, so the per-record step after each pass still happens
            // when a record is skipped with continue or when an exception leaves the loop.
            while (!Roles.NoContinuation())
            {
                try
                {
                    if (GetStringIndex(Roles, IsSecondary, BindingCreator, Values4, NewNode, Lastname)) continue;
                    double Num = 0;
                    // Count never reads a value, so it counts every record that GetStringIndex
                    // accepts. Other kinds skip values flagged by GetTokenName without counting
                    // them, and a value CreateQuery cannot convert aborts the whole aggregate with
                    // #NUM!.
                    if (UselessOption1 != TAggregateType.Count)
                    {
                        object Value = WriteTypeID(Roles, IsSecondary, BindingCreator, Values4, NewNode, Lastname);
                        if (CopyDataStruct.GetTokenName(Value)) continue;
                        if (!HistoryPad.CreateQuery(Value, out Num, ColumnJobName))
                        {
                            Lastname.VarianceMask = TFlxFormulaErrorValue.ErrNum;
                            return;
                        }
                    }

                    NumValues++;
                    switch (UselessOption1)
                    {
                        case TAggregateType.Count:
                            ResultValue += 1;
                            break;

                        case TAggregateType.Min:
                            // First seeds the result with the first number so that 0 does not take
                            // part in the comparison: for 5, 3, 8, Min gives 3 and Max gives 8,
                            // while seeding with 0 would make Min 0.
                            if (First) { ResultValue = Num; First = false; }
                            if (Num < ResultValue) ResultValue = Num;
                            break;

                        case TAggregateType.Max:
                            if (First) { ResultValue = Num; First = false; }
                            if (Num > ResultValue) ResultValue = Num;
                            break;

                        case TAggregateType.Sum:
                        case TAggregateType.Average:
                            ResultValue += Num;
                            break;
                    }
                }
                finally
                {
                    Roles.AliasesAre();
                }
            }

            // Average divides the running sum by the number of values taken: 2, 4 and 9 give 15 /
            // 3 = 5. With no values it yields #DIV/0!, whereas Sum, Count, Max and Min with no
            // values keep 0.
            if (UselessOption1 == TAggregateType.Average)
            {
                if (NumValues <= 0)
                {
                    Lastname.VarianceMask = TFlxFormulaErrorValue.ErrDiv0;
                    EncryptMessage(Lastname.VarianceMask);
                    return;
                }
                ResultValue /= NumValues;
            }

            Lastname.VarianceMask = ResultValue;
            EncryptMessage(Lastname.VarianceMask);
        }

        private object GeneratedDate;
        private bool LineText;

        private bool Reparse() //it should always return false
        {
            if (LineText) return false;
            return false;
        }

        /// <summary>
        /// Keeps the last produced value in GeneratedDate and marks it as available through
        /// LineText.
        /// </summary>
        private void EncryptMessage(object RefundAmount)
        {
            GeneratedDate = RefundAmount; //so later we can retrieve the same value again.
            LineText = true;
        }
    }
}
