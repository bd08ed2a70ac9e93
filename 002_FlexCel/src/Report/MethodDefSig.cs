/*
 * Implements a two-way conditional tag. AsOperator splits the tag into a condition, a true value
 * and a false value. The condition is compiled into a GetFreshStats, and each value into a
 * TOneCellValue. On evaluation, OnClicked tests the condition and picks one value. TraceTest
 * reports that choice to ShowNextEvent when one is present, then lets only the chosen value write
 * the result. Dispose releases both values.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region Conditionals
    internal class MethodDefSig : MarshalInfo
    {
        readonly string ChunksLocker;
        /// <summary>
        /// The compiled condition tested by OnClicked.
        /// </summary>
        readonly GetFreshStats Padding;
        readonly TOneCellValue GreenLevels;
        readonly TOneCellValue ReadLong;

        internal MethodDefSig(string MovedItems, TOneCellValue IsAcquired, string TestContext, GetFreshStats VerifiedEmail, TOneCellValue EndRegex, TOneCellValue OnCommitted)
            : base(MovedItems, TValueType.IF, -1)
        {
            Padding = VerifiedEmail;
            GreenLevels = EndRegex;
            ReadLong = OnCommitted;
            ChunksLocker = TestContext;
        }

        internal static MethodDefSig AsOperator(ExcelFile ReadEncoding, FileActions Relatives, int EndpointFilter, ConstantCast OpenConnection, FlexCelReport PrefixText, TOneCellValue DaysFormat, TRichString DeleteAllTasks, TRichString ThreadStack)
        {
            TRichString[] parts = new TRichString[3];
            Js1Exception.NotJson1(DeleteAllTasks, ThreadStack, parts, true);

            // Only the condition is checked as required here.
            if (parts[0] == null || string.IsNullOrEmpty(parts[0].ToString().Trim()))
            {
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, DeleteAllTasks.ToString());
            }

            // Each value gets its own copy of the position because BalanceLeftDel updates it by
            // ref; a shared variable would let parsing the true value shift where the false value
            // starts.
            int varPosTrue = EndpointFilter;
            int varPosFalse = EndpointFilter;

            return new MethodDefSig(DeleteAllTasks.ToString(), DaysFormat, parts[0].ToString(), new GetFreshStats(parts[0].ToString(), ReadEncoding, OpenConnection, PrefixText, Relatives),
                Js1Exception.Schedule(Js1Exception.BalanceLeftDel(ReadEncoding, parts[1], ref varPosTrue), ReadEncoding, Relatives, varPosTrue, OpenConnection, PrefixText),
                Js1Exception.Schedule(Js1Exception.BalanceLeftDel(ReadEncoding, parts[2], ref varPosFalse), ReadEncoding, Relatives, varPosFalse, OpenConnection, PrefixText));
        }

        protected override void Dispose(bool SpaRoom7)
        {
            try
            {
                if (SpaRoom7)
                {
                    // Both values are owned by this object and released here; the condition is not
                    // released here.
                    if (GreenLevels != null) GreenLevels.Dispose();
                    if (ReadLong != null) ReadLong.Dispose();
                }
            }
            finally
            {
                base.Dispose(SpaRoom7);
            }
        }

        protected override void TraceTest(int PrivateBinPath, int MaxServerCount, int Indices, int IsExtracted, CaseStatement Sprites)
        {
            base.TraceTest(PrivateBinPath, MaxServerCount, Indices, IsExtracted, Sprites);

            TOneCellValue r = OnClicked(PrivateBinPath, MaxServerCount, Indices, IsExtracted, Sprites.ShowNextEvent, Sprites.CallbackSwitch);
            // Passes on the condition text and whether the true value was chosen.
            if (Sprites.ShowNextEvent != null) Sprites.ShowNextEvent.DispatchCommit(ChunksLocker, r == GreenLevels);
            // The chosen value writes straight into Sprites; the other value is not evaluated.
            r.LoadModules(PrivateBinPath, MaxServerCount, Indices, IsExtracted, Sprites);

        }

        /// <summary>
        /// Chooses a value without evaluating it: the true value when RunGateCount succeeds, the
        /// false value otherwise.
        /// </summary>
        internal override TOneCellValue OnClicked(int CurrentValue, int Postfixes, int HasUsers, int IndexValue, FlexCel.Core.GuyWithService IsMasterResult, int DateTimeLocal)
        {
            if (Padding.RunGateCount(CurrentValue, Postfixes, HasUsers, IndexValue, IsMasterResult, DateTimeLocal))
            {
                return GreenLevels;
            }
            else
            {
                return ReadLong;
            }
        }
    }
    #endregion
}
