/*
 * Keeps a list of merged-cell rectangles in ComputedPropertyString and a lookup index over them in
 * ShouldNever, and writes them out as MERGECELLS records. Any edit to the list sets FlowNext, and
 * every query path first calls DestroyCore, which rebuilds the index from the list and renumbers
 * each range's IsDisposed to its list position. Queries go through ShouldNever.RemoveInstance,
 * which runs a callback for each range it reports; removals use the IsDisposed positions collected
 * in those callbacks. Adding, removing, copying and shifting ranges all change the list. Writing
 * first counts the ranges inside a filter, then emits headers and blocks in a second pass.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CielFixture
    {
        /// <summary>
        /// Lookup index over the ranges; it matches ComputedPropertyString only while FlowNext is
        /// false.
        /// </summary>
        private readonly SomethingA<ReturnStrings> ShouldNever = new SomethingA<ReturnStrings>();
        /// <summary>
        /// The list's constructor and Run's record split both use this value, so they agree on 513.
        /// </summary>
        private const int AutoSort = 513;
        private readonly BehaviorGraph ComputedPropertyString = new BehaviorGraph(AutoSort, false, false, false, false);
        /// <summary>
        /// True when the index may not match the list; it starts true so the first query builds the
        /// index.
        /// </summary>
        private bool FlowNext = true;

        /// <summary>
        /// Appends without touching the index and marks it stale; the new range gets its IsDisposed
        /// on the next rebuild.
        /// </summary>
        internal void CreateBaseName(ReturnStrings ContainerName)
        {
            ComputedPropertyString.TrySetValue3(ContainerName);
            FlowNext = true;
        }
        /// <summary>
        /// Ignores ranges outside 0..Max_Rows and 0..Max_Columns, ranges with reversed ends, and
        /// single cells: Top=Bottom=2 with Left=Right=3 adds nothing, while rows 2..3 by column 3
        /// is kept.
        /// </summary>
        internal void PerformDown(TXlsCellRange DestroyList)
        {
            if (DestroyList.Top < 0 || DestroyList.Bottom < DestroyList.Top || DestroyList.Bottom > FlxConsts.Max_Rows ||
                DestroyList.Left < 0 || DestroyList.Right < DestroyList.Left || DestroyList.Right > FlxConsts.Max_Columns) return;
            if (DestroyList.Top == DestroyList.Bottom && DestroyList.Left == DestroyList.Right) return;
                var Local_CellRange = new ReturnStrings
                {
                    Unchanged = DestroyList.Top,
                    AsymmetricKey = DestroyList.Bottom,
                    IfPossible = DestroyList.Left,
                    Roles = DestroyList.Right
                };

            CreateBaseName(Local_CellRange);
        }

        /// <summary>
        /// Must run before any RemoveInstance query, because the index is rebuilt only here.
        /// </summary>
        internal void DestroyCore()
        {
            if (FlowNext)
            {
                ToNativeColor();
                FlowNext = false;
            }
        }

        /// <summary>
        /// Setting IsDisposed to the list position lets the query callbacks hand list indices to
        /// DoKeyPress for removal.
        /// </summary>
        internal void ToNativeColor()
        {
            ShouldNever.SimpleEdit1();
            for (int i = 0; i < ComputedPropertyString.TotalSize; i++)
            {
                var Result = (ReturnStrings)ComputedPropertyString[i];
                Result.IsDisposed = i;
                ShouldNever.AsArraySegment(Result);
            }
        }

        /// <summary>
        /// Widens Local_destroyRange in place to cover every stored range, and the caller sees the
        /// change on its own object. A Left of -1 counts as unset. Right is compared with Roles+1,
        /// so a range ending at Roles=4 pushes Right to at least 5. Top and Bottom have no unset
        /// value and only grow outward.
        /// </summary>
        internal void HasOutput(TXlsCellRange Local_destroyRange)
        {
            int Local_Count = ComputedPropertyString.TotalSize;
            for (int i = 0; i < Local_Count; i++)
            {
                var Local_cr = ComputedPropertyString[i];
                int Col1 = Local_cr.IfPossible;
                int Col2 = Local_cr.Roles + 1;
                if (Local_destroyRange.Left == -1 || Col1 < Local_destroyRange.Left) Local_destroyRange.Left = Col1;
                if (Col2 > Local_destroyRange.Right) Local_destroyRange.Right = Col2;

                int Row1 = Local_cr.Unchanged;
                int Row2 = Local_cr.AsymmetricKey;

                if (Row1 < Local_destroyRange.Top) Local_destroyRange.Top = Row1;
                if (Row2 > Local_destroyRange.Bottom) Local_destroyRange.Bottom = Row2;
            }
        }

        /// <summary>
        /// Returns the one-cell range at the given cell, or the range the index reports over that
        /// cell. For cell (5,2) inside rows 4..6 and columns 1..3, the result is 4..6 by 1..3. If
        /// several ranges are reported, the last one wins.
        /// </summary>
        internal TXlsCellRange GuidTest(int Local_Row1, int Local_Col1)
        {
            DestroyCore();
            var Local_Result = new TXlsCellRange{Left = Local_Col1, Right = Local_Col1, Top = Local_Row1, Bottom = Local_Row1};

            ShouldNever.RemoveInstance(Local_Row1, Local_Col1, Local_Row1, Local_Col1, false,
                delegate(ReturnStrings Local_SavedClipRect)
                {
                    Local_Result.Top = Local_SavedClipRect.Unchanged;
                    Local_Result.Bottom = Local_SavedClipRect.AsymmetricKey;
                    Local_Result.Left = Local_SavedClipRect.IfPossible;
                    Local_Result.Right = Local_SavedClipRect.Roles;
                }
                );

            return Local_Result;
        }

        /// <summary>
        /// Adds 1 to each stored coordinate, so stored rows 0..1 and columns 0..2 come back as 1..2
        /// and 1..3. Arguments go in the order Unchanged, IfPossible, AsymmetricKey, Roles.
        /// </summary>
        internal TXlsCellRange EndOfLine3(int Local_index)
        {
            var Local_CellRange = ComputedPropertyString[Local_index];
            return new TXlsCellRange(Local_CellRange.Unchanged + 1, Local_CellRange.IfPossible + 1, Local_CellRange.AsymmetricKey + 1, Local_CellRange.Roles + 1);
        }

        internal int Unindent()
        {
            return ComputedPropertyString.TotalSize;
        }

        /// <summary>
        /// Enumerates with a counter the caller keeps. With two ranges, Counters 0 returns index 0
        /// and becomes 1, then index 1 is returned, then null with Counters left at 2.
        /// </summary>
        internal TXlsCellRange ToStream(ref TCellMergedState Local_State)
        {
            if (Local_State.Counters >= ComputedPropertyString.TotalSize) return null;

            Local_State.Counters++;

            return EndOfLine3(Local_State.Counters - 1);
        }

        /// <summary>
        /// The list changes through DependsOnMsmq, so the index is marked stale.
        /// </summary>
        internal void SetTables()
        {
            ComputedPropertyString.DependsOnMsmq();
            FlowNext = true;
        }

        /// <summary>
        /// Appends the DoCallback result of each of Local_sf's ranges after this list's own ranges.
        /// </summary>
        internal void TestRawValues(CielFixture Local_sf, YamlParseUtil Local_History)
        {
            if (Local_sf.ComputedPropertyString == ComputedPropertyString) ClientType.NewObjectId(XlsErr.ErrInternal); //cannot copy a list to itself.

            int Local_Count = Local_sf.Unindent();
            for (int i = 0; i < Local_Count; i++)
            {
                ComputedPropertyString.TrySetValue3((ReturnStrings)Local_sf.ComputedPropertyString[i].DoCallback());
            }

            FlowNext = true;
        }

        /// <summary>
        /// Adds the rectangle. When Local_IsChanged is true, it first grows the rectangle to cover
        /// every stored range the index reports over it, repeating until a pass grows nothing,
        /// because a larger rectangle can reach ranges the smaller one missed.
        /// </summary>
        internal void GetInt16(int Local_Row1, int Local_Col1, int Local_Row2, int Local_Col2, bool Local_IsChanged)
        {
            DestroyCore();

            int Local_ar1 = Local_Row1;
            int Local_ar2 = Local_Row2;
            int Local_ac1 = Local_Col1;
            int Local_ac2 = Local_Col2;

            bool Local_Expanded = false;
            List<int> Local_ToRemove = null;

            if (Local_IsChanged)
            {
                // Example: adding rows 1..2 by column 1 over a stored 2..4 by 0..1 grows the
                // rectangle to 1..4 by 0..1, and the next pass queries that larger area.
                do
                {
                    Local_Expanded = false;

                    ShouldNever.RemoveInstance(Local_ar1, Local_ac1, Local_ar2, Local_ac2, false, delegate(ReturnStrings Local_CRs)
                    {
                        if (Local_CRs.Unchanged < Local_ar1)
                        {
                            Local_ar1 = Local_CRs.Unchanged;
                            Local_Expanded = true;
                        }

                        if (Local_CRs.AsymmetricKey > Local_ar2)
                        {
                            Local_ar2 = Local_CRs.AsymmetricKey;
                            Local_Expanded = true;
                        }

                        if (Local_CRs.IfPossible < Local_ac1)
                        {
                            Local_ac1 = Local_CRs.IfPossible;
                            Local_Expanded = true;
                        }

                        if (Local_CRs.Roles > Local_ac2)
                        {
                            Local_ac2 = Local_CRs.Roles;
                            Local_Expanded = true;
                        }

                        // Each reported range is marked for removal; a later pass may report it
                        // again, and Combine skips the repeat.
                        DoKeyPress(ref Local_ToRemove, Local_CRs.IsDisposed);

                    });

                } while (Local_Expanded);
            }

            // IsDisposed is set to the list size before the add, which is the position the new
            // range will take.
            var Local_CellRange = new ReturnStrings
                {
                    Unchanged = Local_ar1,
                    AsymmetricKey = Local_ar2,
                    IfPossible = Local_ac1,
                    Roles = Local_ac2,
                    IsDisposed = ComputedPropertyString.TotalSize
                };

            ComputedPropertyString.TrySetValue3(Local_CellRange);

            // When nothing was absorbed, the index can take the new range directly. Otherwise
            // positions will shift, so the index is dropped and left stale for the next query.
            if (Local_ToRemove == null)
            {
                ShouldNever.AsArraySegment(Local_CellRange);
            }
            else
            {
                ShouldNever.SimpleEdit1();
                FlowNext = true;
                Combine(Local_ToRemove);
            }
        }
        /// <summary>
        /// Sorting and then walking down removes the highest index first, so each OnChanged leaves
        /// the lower indices still to remove in place. Duplicates sit next to each other after
        /// sorting and are skipped. Example: [3,1,3] sorts to [1,3,3] and removes 3, then 1.
        /// </summary>
        private void Combine(List<int> Local_Param)
        {
            FlowNext = true;

            Local_Param.Sort();

            int Local_last = -1;
            for (int i = Local_Param.Count - 1; i >= 0; i--)
            {
                if (Local_Param[i] == Local_last) continue;

                Local_last = Local_Param[i];
                ComputedPropertyString.OnChanged(Local_last);
            }
        }

        /// <summary>
        /// Creates the list on first use, so a null list tells the caller that nothing was
        /// reported.
        /// </summary>
        private void DoKeyPress(ref List<int> Local_toRemove, int Local_cr_index)
        {
            if (Local_toRemove == null) Local_toRemove = new List<int>();
            Local_toRemove.Add(Local_cr_index);
        }

        /// <summary>
        /// Removes every range with exactly these coordinates, walking backwards so that removing
        /// index i does not shift ranges not yet checked.
        /// </summary>
        internal void ProcessError(int Local_Row1, int Local_Col1, int Local_Row2, int Local_Col2)
        {
            for (int i = ComputedPropertyString.TotalSize - 1; i >= 0; i--)
            {
                if ((ComputedPropertyString[i].Unchanged == Local_Row1) &&
                    (ComputedPropertyString[i].AsymmetricKey == Local_Row2) &&
                    (ComputedPropertyString[i].IfPossible == Local_Col1) &&
                    (ComputedPropertyString[i].Roles == Local_Col2))
                {
                    ComputedPropertyString.OnChanged(i);
                    FlowNext = true;
                }
            }
        }

        /// <summary>
        /// Removes each range the index reports for the rectangle; Local_ToRemoveAll is passed to
        /// the query unchanged.
        /// </summary>
        internal void BuildMap(int Local_Row1, int Local_Col1, int Local_Row2, int Local_Col2, bool Local_ToRemoveAll)
        {
            DestroyCore();
            List<int> Local_toRemove = null;

            ShouldNever.RemoveInstance(Local_Row1, Local_Col1, Local_Row2, Local_Col2, Local_ToRemoveAll,
                delegate(ReturnStrings Local_cr)
                {
                    DoKeyPress(ref Local_toRemove, Local_cr.IsDisposed);
                }
            );

            if (Local_toRemove != null)
            {
                Combine(Local_toRemove);
            }
        }

        /// <summary>
        /// Passes the negated offsets to VerifyReplace, then marks the index stale.
        /// </summary>
        internal void ByName(TXlsCellRange Local_CR, int Local_drow, int Local_dcol, YamlParseUtil Local_Param)
        {
            ComputedPropertyString.VerifyReplace(Local_CR, -Local_drow, -Local_dcol, Local_Param);
            FlowNext = true;
        }

        /// <summary>
        /// VerifyReplace is skipped for the NoneDown and NoneRight modes; the range it receives is
        /// built by ConcatLines from the source range, offsets and mode.
        /// </summary>
        internal void TestLightness(TXlsCellRange Local_sourceCR, int Local_dRow, int Local_dCol, int Local_ResultKind, int Local_prow2, TRangeCopyMode Local_RangeCpyMode, TFlxInsertMode Local_InsertMode, YamlParseUtil Local_Param)
        {
            if (Local_InsertMode != TFlxInsertMode.NoneDown && Local_InsertMode != TFlxInsertMode.NoneRight)
            {
                ComputedPropertyString.VerifyReplace(Local_sourceCR.ConcatLines(Local_dRow, Local_dCol, Local_InsertMode), Local_ResultKind, Local_prow2, Local_Param);
            }

            if (Local_RangeCpyMode != TRangeCopyMode.None)
            {
                //we need to add here because VerifyInsert could have add things that are not in the range (for xlCopyShiftDown for example)
                ComputedPropertyString.ConvertToList(Local_sourceCR, Local_dRow, Local_dCol, Local_ResultKind, Local_prow2);
            }
            // Either step may have changed the list, so the index is marked stale.
            FlowNext = true;
        }

        internal void TestGroupJoin(TXlsCellRange Local_sourceCR, int Local_dRow, int Local_dCol, YamlParseUtil Local_Param)
        {
            ComputedPropertyString.Input4(Local_sourceCR, Local_dRow, Local_dCol, Local_Param);
            FlowNext = true;
        }

        /// <summary>
        /// A null range writes every stored range; otherwise only blocks within Local_CR are
        /// written.
        /// </summary>
        internal void ApplyWithAlpha(SparkleRepo Local_Sheet, Consts Local_RecordClass, TXlsCellRange Local_CR)
        {
            if (Local_CR == null)
            {
                ReadEndArray(Local_Sheet, Local_RecordClass);
                return;
            }

            Run(Local_Sheet, Local_RecordClass, Local_CR);
        }

        /// <summary>
        /// Writes only blocks inside Local_CR. A MERGECELLS header is written before the first
        /// block and again whenever the counter reaches AutoSort. The counter goes to 0 after the 513th
        /// block, so each record holds at most AutoSort blocks.
        /// </summary>
        private void Run(SparkleRepo Local_Sheet, Consts Local_RecordClass, TXlsCellRange Local_CR)
        {
            DestroyCore();

            // Create2 runs the same query arguments as the pass below, and its count feeds
            // GetResultData and RemoveText; a count of zero returns before any header is written.
            int Local_count = Create2(Local_CR);
            if (Local_count == 0) return;

            int Local_line = 0;
            int Local_pos = 0;
            ShouldNever.RemoveInstance(Local_CR.Top, Local_CR.Left, Local_CR.Bottom, Local_CR.Right, true, delegate(ReturnStrings Local_CRs)
            {
                if (Local_pos == 0)
                {
                    // Local_line counts the headers written so far and goes into both sizing calls
                    // along with the total count.
                    Local_Sheet.EvalNested(XlsBiff.BIFFRECORDTYPE.MERGECELLS, (ushort)ComputedPropertyString.GetResultData(Local_line, Local_count, 0));
                    ushort Local_Offset = (ushort)ComputedPropertyString.RemoveText(Local_line, Local_count);
                    Local_Sheet.UpdateTestPlan(Local_Offset);
                    Local_line++;
                }

                Local_pos++;
                if (Local_pos >= AutoSort) Local_pos = 0;
                Local_Sheet.SetContent(Local_CRs.ChildSelector(false), AlphaFixture.ILRanges);
            });

        }

        /// <summary>
        /// Counts the ranges reported for the rectangle with the flag set to true, the same
        /// arguments Run uses.
        /// </summary>
        private int Create2(TXlsCellRange Local_cr)
        {
            int Local_Result = 0;
            DestroyCore();
            ShouldNever.RemoveInstance
                (
                    Local_cr.Top,
                    Local_cr.Left,
                    Local_cr.Bottom,
                    Local_cr.Right,
                    true,
                    delegate
                    {
                        Local_Result++;
                    }
                );

            return Local_Result;
        }

        /// <summary>
        /// SetAssigned gives the number of records for the whole list. Each record gets a header
        /// sized from its record number and the total, then UrlRequired writes record i.
        /// </summary>
        private void ReadEndArray(SparkleRepo Local_Sheet, Consts Local_RecordClass)
        {
            if (ComputedPropertyString.TotalSize == 0) return;

            int Local_count = ComputedPropertyString.SetAssigned(ComputedPropertyString.TotalSize);

            for (int i = 0; i < Local_count; i++)
            {
                Local_Sheet.EvalNested(XlsBiff.BIFFRECORDTYPE.MERGECELLS, (ushort)ComputedPropertyString.GetResultData(i, ComputedPropertyString.TotalSize, 0));

                ComputedPropertyString.UrlRequired(Local_Sheet, Local_RecordClass, i);
            }
        }

        /// <summary>
        /// Uses the same null split as ApplyWithAlpha: null sizes the whole list, otherwise only
        /// the ranges reported inside Local_CR. Both paths return 0 when the list is empty.
        /// </summary>
        internal long AlterUrl(TXlsCellRange Local_CR)
        {
            if (Local_CR == null) return CreateGeometry();
            else return TestHsla(Local_CR);
        }

        private long TestHsla(TXlsCellRange Local_CR)
        {
            if (ComputedPropertyString.TotalSize == 0) return 0;

            int Local_count = Create2(Local_CR);
            return ComputedPropertyString.IsLabel(Local_count, 0);
        }

        private long CreateGeometry()
        {
            if (ComputedPropertyString.TotalSize == 0) return 0;

            return ComputedPropertyString.IsLabel(ComputedPropertyString.TotalSize, 0);
        }

        /// <summary>
        /// True when no ranges are stored.
        /// </summary>
        internal bool ExpandUrls()
        {
            return ComputedPropertyString.TotalSize == 0;
        }

        /// <summary>
        /// Copies the ranges of Local_f that lie over Local_CopyRange into this list, clipped to
        /// the copy range and moved so its top-left lands at (Local_dr, Local_dc). Example: with
        /// copy range top 10 and left 2, stored rows 8..12 by columns 3..4 clip to 10..12 by 3..4.
        /// With dr=20 and dc=5, they land at 20..22 by 6..7.
        /// </summary>
        internal void NextInternal(CielFixture Local_f, TXlsCellRange Local_CopyRange, int Local_dr, int Local_dc)
        {
            Local_f.DestroyCore();
            bool Local_SameList = Local_f == this;
            var Local_DelayedMerge = Local_SameList? new List<AlphaFixture>():null;

            Local_f.ShouldNever.RemoveInstance(Local_CopyRange.Top, Local_CopyRange.Left, Local_CopyRange.Bottom, Local_CopyRange.Right, false, delegate (ReturnStrings CR)
            {
                int r1 = CR.Unchanged;
                int r2 = CR.AsymmetricKey;
                int c1 = CR.IfPossible;
                int c2 = CR.Roles;
                if (r1 < Local_CopyRange.Top) r1 = Local_CopyRange.Top;
                if (c1 < Local_CopyRange.Left) c1 = Local_CopyRange.Left;
                if (c2 > Local_CopyRange.Right) c2 = Local_CopyRange.Right;
                if (r2 > Local_CopyRange.Bottom) r2 = Local_CopyRange.Bottom;

                // Clipping can leave a single cell, which is not copied.
                if (r2 > r1 || c2 > c1)
                {
                    // When copying within one list, the adds wait until the query finishes,
                    // because GetInt16 changes the list and the index being queried.
                    if (Local_SameList)
                    {
                        Local_DelayedMerge.Add(new AlphaFixture(r1 + Local_dr - Local_CopyRange.Top, c1 + Local_dc - Local_CopyRange.Left, r2 + Local_dr - Local_CopyRange.Top, c2 + Local_dc - Local_CopyRange.Left));
                    }
                    else
                    {
                        // Adding with Local_IsChanged set to true merges the copy with any range
                        // already at the destination.
                        GetInt16(r1 + Local_dr - Local_CopyRange.Top, c1 + Local_dc - Local_CopyRange.Left, r2 + Local_dr - Local_CopyRange.Top, c2 + Local_dc - Local_CopyRange.Left, true);
                    }
                }

            });

            if (Local_SameList)
            {
                for (int i = 0; i < Local_DelayedMerge.Count; i++)
                {
                    AlphaFixture CR = Local_DelayedMerge[i];
                    GetInt16(CR.Unchanged, CR.IfPossible, CR.AsymmetricKey, CR.Roles, true);
                }
            }

        }
    }
}
