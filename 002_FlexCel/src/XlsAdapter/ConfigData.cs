/*
 * Rewrites the row and column references held by tokens, name records, ranges and two kinds of
 * anchored objects when a block of places at DeadLetter moves. The signed row and column factors
 * times DeadLetter's size give how many places move, and Sentinel and CopyIdHeader give an extra
 * offset applied afterwards. Substitute6 decides per item whether to remap both its name index
 * (GetRelease) and its LineEnding (LocalListener), or to hand both to EmptyIndexer. ToDictionary
 * and AskListType turn relative coordinates into absolute places using the first cell, move them,
 * then apply the extra offset through GetSymbols. Most paths that change a coordinate report the
 * result to ThirdEventId when one was given.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ConfigData : EscalateDialog
    {
        /// <summary>
        /// Range whose Top and Left mark where movement starts; its RowCount and ColCount scale
        /// MethCallConv and KillCursors into place counts.
        /// </summary>
        private readonly TXlsCellRange DeadLetter;
        /// <summary>
        /// Row and column of the first cell; relative anchor coordinates are offsets from these,
        /// and they are added before any range test.
        /// </summary>
        private readonly int Threading;
        private readonly int RefreshButton;

        /// <summary>
        /// Signed multipliers of DeadLetter.RowCount and ColCount; in AskListType a negative value
        /// takes the delete path, a positive one the SwitchMode7 path, and zero neither.
        /// </summary>
        private readonly int MethCallConv;
        private readonly int KillCursors;
        private readonly int CopyIdHeader;
        /// <summary>
        /// Extra row offset (Sentinel) and column offset (CopyIdHeader) applied after the block
        /// move, through GetSymbols, Licensing, ParseIf and StartNewNode.
        /// </summary>
        private readonly int Sentinel;
        [Borrower] private readonly TCopyContext BindingType;
        /// <summary>
        /// When true, StartNewNode always takes the AmIHealthyFork path and StackAlloc returns
        /// early; LocalListener and GetRelease only do their LoginButton handling when it is true.
        /// </summary>
        private readonly bool TypesGoHere;
        /// <summary>
        /// Read only by GetSymbols: when true, a fixed coordinate outside the visible range is left
        /// unshifted.
        /// </summary>
        private readonly bool NodeSize;
        [Borrower] private readonly TFormulaReferences ThirdEventId;

        private readonly bool ResourceMan;

        internal ConfigData(TXlsCellRange insertRange, int rowFactor, int colFactor, int rowShift, int colShift, TCopyContext workflow, bool typesGoHere, bool nodeSize, int firstRow, int firstCol, TFormulaReferences tracker)
        {
            DeadLetter = insertRange;
            Threading = firstRow;
            RefreshButton = firstCol;
            MethCallConv = rowFactor;
            KillCursors = colFactor;
            Sentinel = rowShift;
            CopyIdHeader = colShift;
            BindingType = workflow;
            TypesGoHere = typesGoHere;
            NodeSize = nodeSize;

            // Cached once from the context; it gates every isVisible test in ToDictionary and
            // AskListType.
            ResourceMan = workflow.ValuesOnlyMask;

            ThirdEventId = tracker;
        }

        protected override void LocalListener(FlexCel.Core.TParsedToken target,
            out bool matched)
        {
            // Only the branch where lfe14998be3e2459bbee2517c50380a99 and
            // e02d9cff117d940958c4c046289b5015f are the same object can set matched, and there
            // only when CreateEval returns GotoRemoval.
            matched = false;
            if (BindingType.e02d9cff117d940958c4c046289b5015f != null)
            {
                if (BindingType.lfe14998be3e2459bbee2517c50380a99 != BindingType.e02d9cff117d940958c4c046289b5015f)
                {
                    int endInt = BindingType.lfe14998be3e2459bbee2517c50380a99.ReadXml(target.LineEnding,
                        BindingType);
                    // A negative result from ReadXml is replaced by
                    // OnDestroyed(ScssOption.SheetCount, ushort.MaxValue), and the method returns
                    // before the tracker is told.
                    if (endInt < 0)
                    {
                        target.LineEnding = BindingType.lfe14998be3e2459bbee2517c50380a99
                            .OnDestroyed(BindingType.ScssOption.SheetCount, ushort.MaxValue);
                        return;
                    }

                    // A result of exactly ushort.MaxValue is stored as is but, unlike other
                    // values, is not reported to the tracker.
                    if (endInt == ushort.MaxValue)
                    {
                        target.LineEnding = endInt;
                        return;
                    }

                    target.LineEnding = endInt;
                    if (ThirdEventId != null)
                    {
                        ThirdEventId.OnInlineNone(BindingType.lfe14998be3e2459bbee2517c50380a99
                            .CreateInsert(endInt));
                    }
                }
                else
                {
                    var retVal = BindingType.e02d9cff117d940958c4c046289b5015f.CreateEval(target.LineEnding);
                    matched = retVal == BindingType.GotoRemoval;
                    // Only with TypesGoHere set is a LoginButton result rewritten, using
                    // Conditional.SheetCount and GotoRemoval.
                    if (TypesGoHere && retVal == BindingType.LoginButton)
                    {
                        target.LineEnding = BindingType.e02d9cff117d940958c4c046289b5015f.OnDestroyed(BindingType.Conditional.SheetCount,
                            BindingType.GotoRemoval);
                    }

                    // The tracker gets CreateInsert of the final LineEnding, whether or not the
                    // line above rewrote it.
                    if (ThirdEventId != null)
                    {
                        ThirdEventId.OnInlineNone(BindingType.lfe14998be3e2459bbee2517c50380a99
                            .CreateInsert(target.LineEnding));
                    }
                }
            }
        }

        /// <summary>
        /// Scans the z24c9c4c424354235ad4f0dab432f6b6a list from its last entry to its first, so
        /// the highest matching index wins; the match is written one-based, so a hit at i = 4 gives
        /// Ldflda 5, and a miss leaves Ldflda untouched.
        /// </summary>
        private bool ReadLines(int hash, FlexCel.Core.NullableValues values,
            TNameRecord state)
        {
            for (int i = BindingType.z24c9c4c424354235ad4f0dab432f6b6a.h3afd4e0c73584368a0ef42f3ce351f21 - 1; i >= 0; i--)
            {
                TNameRecord template = BindingType.z24c9c4c424354235ad4f0dab432f6b6a[i];
                // The hash must match exactly, while names compare ordinally ignoring case, so
                // "Data" and "DATA" match.
                if (template.MachineHash == hash && string.Equals(template.Name, state.Name, StringComparison.OrdinalIgnoreCase))
                {
                    values.Ldflda = i + 1;
                    return true;
                }
            }

            return false;
        }

        protected override void GetRelease(FlexCel.Core.NullableValues values)
        {
            if (BindingType.e02d9cff117d940958c4c046289b5015f != null &&
                BindingType.xba0229abe7a247a3b9024dc983bfe8eb != null)
            {
                // Ldflda is treated as one-based here, so it must be at least 1 when this line
                // runs.
                TNameRecord nameRecord = BindingType.xba0229abe7a247a3b9024dc983bfe8eb[values.Ldflda - 1];
                var startInputSize = nameRecord.MachineHash;
                // When the two context objects differ, the name is found or built in the
                // z24c9c4c424354235ad4f0dab432f6b6a list; when they are the same, it is only
                // redirected, and only with TypesGoHere set.
                if (BindingType.e02d9cff117d940958c4c046289b5015f != BindingType.lfe14998be3e2459bbee2517c50380a99)
                {
                    // If an entry with hash InlineSig and the same name already exists, ReadLines
                    // has set Ldflda and nothing more is done.
                    if (!ReadLines(BindingType.InlineSig, values, nameRecord))
                    {
                        int decoderState = BindingType.InlineSig;
                        // A negative hash is kept only when bb11599936ab64487b4dfc8c2200d4379 is
                        // set or RefKeywordRole is empty; for example hash -1 with an empty
                        // RefKeywordRole gives decoderState -1, otherwise InlineSig is used.
                        if (nameRecord.MachineHash < 0)
                        {
                            if (nameRecord.bb11599936ab64487b4dfc8c2200d4379 ||
                                nameRecord.RefKeywordRole.Count == 0)
                            {
                                decoderState = nameRecord.MachineHash;
                            }
                        }

                        TNameRecord template = TNameRecord.GetTemplate(nameRecord.Name, decoderState);
                        // When CloseLayout returns true, the slot receives the ParseIf copy built
                        // with the row and column shifts; Ldflda is set from templateIndex whether
                        // or not it returned true.
                        if (BindingType.z24c9c4c424354235ad4f0dab432f6b6a.CloseLayout(template,
                            out var templateIndex))
                        {
                            BindingType
                                    .z24c9c4c424354235ad4f0dab432f6b6a[templateIndex] =
                                nameRecord.ParseIf(decoderState, Sentinel, CopyIdHeader, BindingType);
                        }

                        values.Ldflda = templateIndex + 1;
                        return;
                    }
                }
                else if (TypesGoHere)
                {
                    // A hash equal to LoginButton or below zero is redirected to the GotoRemoval
                    // entry of the same name if one exists; otherwise Ldflda stays as it was.
                    if (startInputSize == BindingType.LoginButton || startInputSize < 0)
                    {
                        ReadLines(BindingType.GotoRemoval, values, nameRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the two context objects differ; ParseAsset receives the value and, by
        /// ref, the index, and both results are written back to the item.
        /// </summary>
        private void EmptyIndexer(Authorize item)
        {
            if (BindingType.e02d9cff117d940958c4c046289b5015f != null &&
                BindingType.e02d9cff117d940958c4c046289b5015f != BindingType.lfe14998be3e2459bbee2517c50380a99)
            {
                int index = item.Ldflda;
                item.LineEnding = BindingType.lfe14998be3e2459bbee2517c50380a99.ParseAsset(
                    item.LineEnding, ref index, BindingType);
                item.Ldflda = index;
            }
        }

        protected override void Substitute6(Authorize item)
        {
            // The value is captured before anything rewrites it, so IsChangeIntent judges the
            // original LineEnding.
            int intentType = item.LineEnding;
            if (BindingType.e02d9cff117d940958c4c046289b5015f != null)
            {
                // The same item is passed as NullableValues and as TParsedToken: GetRelease
                // resolves its name index first, then LocalListener rewrites its LineEnding.
                if (BindingType.e02d9cff117d940958c4c046289b5015f.IsChangeIntent(intentType))
                {
                    GetRelease(item);
                    LocalListener(item, out var listenerResult);
                }
                else
                {
                    EmptyIndexer(item);
                }
            }
        }

        protected override void StartNewNode(FlexCel.Core.AsyncAction action)
        {
            // With TypesGoHere set or IoDispatcher not being UsersStream, ToolItem goes through
            // AmIHealthyFork and no offset is applied.
            if (TypesGoHere || BindingType.IoDispatcher != BindingType.UsersStream)
            {
                action.ToolItem = BindingType.IoDispatcher.InvalidRequest.AmIHealthyFork(action.ToolItem);
                return;
            }

            if (BindingType.GotoRemoval == BindingType.InlineSig)
            {
                // A shift is only applied when at least one offset is non-zero. A zero
                // shift leaves the value unchanged.
                if (Sentinel != 0 || CopyIdHeader != 0)
                {
                    // Example: Top 4, Left 2, Sentinel 3 and CopyIdHeader 0 offset the range to
                    // start at row 7, column 2.
                    action.ToolItem = BindingType.IoDispatcher.InvalidRequest.ThunkName(action.ToolItem,
                        DeadLetter.Offset(DeadLetter.Top + Sentinel, DeadLetter.Left + CopyIdHeader));
                }
            }
        }

        /// <summary>
        /// Applies the extra offset to one coordinate; it is skipped when the anchor has
        /// LayoutProperty and the coordinate is not fixed, or when NodeSize is set, the coordinate
        /// is fixed and the anchor is not visible.
        /// </summary>
        private void GetSymbols(CastExpression anchor, ref int position, int offset,
            int maxValue, bool fixedAnchor, bool isVisible)
        {
            if (anchor.LayoutProperty && !fixedAnchor)
            {
                return;
            }

            // Reaching this test with fixedAnchor false means LayoutProperty is false, so such
            // coordinates are always shifted.
            if (!NodeSize || !fixedAnchor || isVisible)
            {
                anchor.GetIntensity(ref position, -1, offset, maxValue, true);
            }
        }

        protected override void ToDictionary(PropertyGetter anchor, bool moveAnchors)
        {
            int iStart = anchor.Restart;
            int jStart = anchor.TextViewList;

            if (moveAnchors)
            {
                // A coordinate counts as relative when LayoutProperty is set and its fixed flag is
                // clear; for example Threading 10 and Restart 2 give place 12 through Test2Keys.
                bool anchorHStart = anchor.LayoutProperty && !anchor.CodeTypeMask;
                bool anchorVStart = anchor.LayoutProperty && !anchor.AllLower;
                if (anchorHStart) iStart = CastExpression.Test2Keys(Threading + iStart, AtomController.Descriptor);
                if (anchorVStart) jStart = CastExpression.SetBatchSize(RefreshButton + jStart, AtomController.Descriptor);

                // The H flags describe the first cell and the V flags the computed anchor place;
                // SwitchMode7 receives both for each axis.
                bool iOutputAnchorH = this.Threading >= DeadLetter.Top && DeadLetter.HasCol(this.RefreshButton);
                bool jOutputAnchorH = this.RefreshButton >= DeadLetter.Left && DeadLetter.HasRow(this.Threading);

                bool iOutputAnchorV = iStart >= DeadLetter.Top && DeadLetter.HasCol(jStart);
                bool jOutputAnchorV = jStart >= DeadLetter.Left && DeadLetter.HasRow(iStart);

                // Restart is passed by ref directly, while TextViewList is held as a short and
                // goes through an int copy that is cast back; the row count is MethCallConv *
                // RowCount, so 2 * 3 moves 6 places.
                iStart = SwitchMode7(anchor, ref anchor.Restart, iStart,
                    DeadLetter.Top, MethCallConv * DeadLetter.RowCount, Threading, anchorHStart, iOutputAnchorV, iOutputAnchorH,
                    FlxConsts.Max_Rows, true);

                int tmpJStart = anchor.TextViewList;
                jStart = SwitchMode7(anchor, ref tmpJStart, jStart,
                    DeadLetter.Left, KillCursors * DeadLetter.ColCount, RefreshButton, anchorVStart, jOutputAnchorV, jOutputAnchorH,
                    FlxConsts.Max_Columns, true);
                anchor.TextViewList = (short)tmpJStart;
            }

            // With moveAnchors set, the test uses the places SwitchMode7 returned; otherwise it
            // uses the raw stored values.
            bool isVisible = ResourceMan && DeadLetter.HasRow(iStart) && DeadLetter.HasCol(jStart);

            GetSymbols(anchor, ref anchor.Restart, this.Sentinel, FlxConsts.Max_Rows, anchor.CodeTypeMask, isVisible);
            int tmpJPos = anchor.TextViewList;
            GetSymbols(anchor, ref tmpJPos, this.CopyIdHeader, FlxConsts.Max_Columns, anchor.AllLower, isVisible);
            anchor.TextViewList = (short)tmpJPos;

            // The tracker is told the final row and column after both offsets.
            if (ThirdEventId != null)
            {
                ThirdEventId.TestWriteByte(anchor.Restart);
                ThirdEventId.GetDocument(anchor.TextViewList);
            }
        }

        /// <summary>
        /// Count rows (or columns) at start are deleted under an area with a corner kept as an offset from the first cell
        /// firstCell (AskForEmail and OutputNode move places only): firstPlace and lastPlace are the corners' places. An area
        /// inside the band is deleted; a corner inside it moves to the band's edge, one after it moves back by count, and a
        /// relative corner is kept as the offset from the first cell's new place (back by count when it is after the band and
        /// cellMoves, the first cell being in the deleted cells' columns or rows). When the first cell is deleted too, the
        /// offsets hold for the cells left and stay.
        /// </summary>
        private static void DeleteFromRelativeArea(JsonSerializer anchor, ref int first, ref int last, int firstPlace, int lastPlace, bool firstAbsolute, bool lastAbsolute, int start, int count, int firstCell, bool cellMoves)
        {
            // A first cell inside the deleted band leaves first and last as they were, since the
            // offsets still hold for the cells left.
            if (cellMoves && firstCell >= start && firstCell < start + count) return;
            if (firstPlace >= start && lastPlace < start + count)
            {
                anchor.DeleteAsync();
                return;
            }
            // Example: start 5, count 3, firstPlace 6, lastPlace 12, firstCell 2: newCell 2,
            // newFirst min(6, 5) = 5, newLast 12 - 3 = 9, so relative first becomes 3 and relative
            // last 7.
            int newCell = cellMoves && firstCell >= start + count ? firstCell - count : firstCell;
            int newFirst = firstPlace >= start + count ? firstPlace - count : Math.Min(firstPlace, start);
            int newLast = lastPlace >= start + count ? lastPlace - count : Math.Min(lastPlace, start - 1);
            first = firstAbsolute ? newFirst : newFirst - newCell;
            last = lastAbsolute ? newLast : newLast - newCell;
        }

        protected override void AskListType(JsonSerializer anchor, bool moveAnchors)
        {
            // height and heightRightTop are the start and end rows, width and widthRightTop the
            // start and end columns.
            int height = anchor.Escalate;
            int heightRightTop = anchor.BottomFiller;
            int width = anchor.MethodMapKey;
            int widthRightTop = anchor.CONTINUE;

            if (moveAnchors)
            {

                // Each corner axis is relative when LayoutProperty is set and its own fixed flag
                // is clear; relative ones are made absolute below.
                bool startLeftAnchorHorizontal = anchor.LayoutProperty && !anchor.WriteLine;
                bool startLeftAnchorVertical = anchor.LayoutProperty && !anchor.InsertModeImpl;
                bool endRightAnchorHorizontal = anchor.LayoutProperty && !anchor.CbRange;
                bool endRightAnchorVertical = anchor.LayoutProperty && !anchor.Pushr8;


                if (startLeftAnchorHorizontal) height = CastExpression.Test2Keys(Threading + height, AtomController.Descriptor);
                if (startLeftAnchorVertical) width = CastExpression.SetBatchSize(RefreshButton + width, AtomController.Descriptor);

                if (endRightAnchorHorizontal) heightRightTop = CastExpression.Test2Keys(Threading + heightRightTop, AtomController.Descriptor);
                if (endRightAnchorVertical) widthRightTop = CastExpression.SetBatchSize(RefreshButton + widthRightTop, AtomController.Descriptor);

                // Rows are deleted only when both corner columns lie inside DeadLetter's columns.
                bool isStartRightVisible = DeadLetter.HasCol(width) && DeadLetter.HasCol(widthRightTop);
                if (isStartRightVisible && MethCallConv < 0)
                {
                    // DeleteFromRelativeArea needs at least one relative row corner and Threading
                    // at or above zero, otherwise AskForEmail handles it; the count is positive,
                    // e.g. MethCallConv -2 with 3 rows gives 6.
                    if ((startLeftAnchorHorizontal || endRightAnchorHorizontal) && Threading >= 0)
                        DeleteFromRelativeArea(anchor, ref anchor.Escalate, ref anchor.BottomFiller, height, heightRightTop, !startLeftAnchorHorizontal, !endRightAnchorHorizontal,
                            DeadLetter.Top, -MethCallConv * DeadLetter.RowCount, Threading, DeadLetter.HasCol(RefreshButton));
                    else anchor.AskForEmail(Threading, MethCallConv, DeadLetter);
                }

                if (MethCallConv > 0)
                {
                    bool iOutputAnchorHeight = this.Threading >= DeadLetter.Top && DeadLetter.HasCol(this.RefreshButton);
                    // A whole column (rows 0 to Max_Rows) does not move at all; otherwise a right or bottom
                    // edge at Max_Rows counts as unbounded and is not moved.
                    bool jOutputAnchorHeight = height >= DeadLetter.Top && isStartRightVisible && (height > 0 || heightRightTop != FlxConsts.Max_Rows);
                    bool jOutputAnchorHeightRightTop = (heightRightTop >= DeadLetter.Top && heightRightTop != FlxConsts.Max_Rows) && isStartRightVisible;

                    // Each row corner is moved separately with its own flags, while both share the
                    // first-cell flag.
                    height = SwitchMode7(anchor, ref anchor.Escalate, height,
                        DeadLetter.Top, MethCallConv * DeadLetter.RowCount, Threading,
                        startLeftAnchorHorizontal, jOutputAnchorHeight, iOutputAnchorHeight,
                        FlxConsts.Max_Rows, true);

                    heightRightTop = SwitchMode7(anchor, ref anchor.BottomFiller, heightRightTop,
                        DeadLetter.Top, MethCallConv * DeadLetter.RowCount, Threading,
                        endRightAnchorHorizontal, jOutputAnchorHeightRightTop, iOutputAnchorHeight,
                        FlxConsts.Max_Rows, true);
                }

                // After an insert, height and heightRightTop hold the moved rows, so the column
                // test uses them.
                bool isStartBottomVisible = DeadLetter.HasRow(height) && DeadLetter.HasRow(heightRightTop);
                if (isStartBottomVisible && KillCursors < 0)
                {
                    if ((startLeftAnchorVertical || endRightAnchorVertical) && RefreshButton >= 0)
                    {
                        // MethodMapKey and CONTINUE are held as shorts, so they go through int
                        // copies that are cast back after the call.
                        int first = anchor.MethodMapKey, last = anchor.CONTINUE;
                        DeleteFromRelativeArea(anchor, ref first, ref last, width, widthRightTop, !startLeftAnchorVertical, !endRightAnchorVertical,
                            DeadLetter.Left, -KillCursors * DeadLetter.ColCount, RefreshButton, DeadLetter.HasRow(Threading));
                        anchor.MethodMapKey = (short)first;
                        anchor.CONTINUE = (short)last;
                    }
                    else anchor.OutputNode(RefreshButton, KillCursors, DeadLetter);
                }

                if (KillCursors > 0)
                {
                    bool iOutputAnchorWidth = this.RefreshButton >= DeadLetter.Left && DeadLetter.HasRow(this.Threading);
                    // As for rows, a full-width span or an end at Max_Columns is not moved.
                    bool jOutputAnchorWidth = width >= DeadLetter.Left && isStartBottomVisible && (width > 0 || widthRightTop != FlxConsts.Max_Columns);
                    bool jOutputAnchorWidthRightTop = (widthRightTop >= DeadLetter.Left && widthRightTop != FlxConsts.Max_Columns)  && isStartBottomVisible;

                    int tmpWidth = anchor.MethodMapKey;
                    width = SwitchMode7(anchor, ref tmpWidth, width,
                        DeadLetter.Left, KillCursors * DeadLetter.ColCount, RefreshButton,
                        startLeftAnchorVertical, jOutputAnchorWidth, iOutputAnchorWidth,
                        FlxConsts.Max_Columns, true);

                    anchor.MethodMapKey = (short)tmpWidth;

                    int tmpWidthRightTop = anchor.CONTINUE;
                    widthRightTop = SwitchMode7(anchor, ref tmpWidthRightTop, widthRightTop,
                        DeadLetter.Left, KillCursors * DeadLetter.ColCount, RefreshButton, endRightAnchorVertical, jOutputAnchorWidthRightTop,
                        iOutputAnchorWidth, FlxConsts.Max_Columns, true);

                    anchor.CONTINUE = (short)tmpWidthRightTop;
                }
            }

            // Each corner's visibility is tested on its own, so one corner can be shifted while
            // the other is not.
            bool isVisibleLeft = ResourceMan && DeadLetter.HasRow(height) && DeadLetter.HasCol(width);
            bool isVisibleRight = ResourceMan && DeadLetter.HasRow(heightRightTop) && DeadLetter.HasCol(widthRightTop);

            // The four calls pair each coordinate with its own fixed flag and its corner's
            // visibility.
            GetSymbols(anchor, ref anchor.Escalate, Sentinel, FlxConsts.Max_Rows, anchor.WriteLine, isVisibleLeft);

            int tmpW = anchor.MethodMapKey;
            GetSymbols(anchor, ref tmpW, CopyIdHeader, FlxConsts.Max_Columns, anchor.InsertModeImpl, isVisibleLeft);
            anchor.MethodMapKey = (short)tmpW;

            GetSymbols(anchor, ref anchor.BottomFiller, Sentinel, FlxConsts.Max_Rows, anchor.CbRange, isVisibleRight);
            int tmpWr = anchor.CONTINUE;
            GetSymbols(anchor, ref tmpWr, CopyIdHeader, FlxConsts.Max_Columns, anchor.Pushr8, isVisibleRight);
            anchor.CONTINUE = (short)tmpWr;

            // The tracker is told both rows and both columns.
            if (ThirdEventId != null)
            {
                ThirdEventId.TestWriteByte(anchor.Escalate);
                ThirdEventId.TestWriteByte(anchor.BottomFiller);
                ThirdEventId.GetDocument(anchor.MethodMapKey);
                ThirdEventId.GetDocument(anchor.CONTINUE);
            }
        }

        protected override void TestInstances(TParsedTokenList target, SspiPackage package,
            bool flag)
        {
            target.SkipWhitespace();
            target.ComposeEmail();
        }

        protected override void GenerateDocker(FlexCel.Core.MockDbFactory item)
        {
            // GenerateDocker and PlusEq hand their row and column fields by ref to StackAlloc.
            StackAlloc(ref item.OutVar, ref item.PopAll);
        }

        protected override void PlusEq(FlexCel.Core.WeatherInfo item)
        {
            StackAlloc(ref item.DelegateRemove,
                ref item.Closing);
        }

        private void StackAlloc(ref int row,
            ref int col)
        {
            if (ThirdEventId != null)
            {
                // ExitTime is set to -2 whenever a tracker exists, even if the method returns on
                // the next test.
                ThirdEventId.ExitTime = -2;
            }

            // Movement only happens when LoginButton equals GotoRemoval and TypesGoHere is clear.
            if (BindingType.LoginButton != BindingType.GotoRemoval || TypesGoHere)
                return;
            // The row moves only when it is at or after Top and the column lies inside the range's
            // columns; MethCallConv 3 with RowCount 2 passes a count of 6.
            if (row >= DeadLetter.Top &&
                DeadLetter.HasCol(col))
            {
                Licensing(ref row, this.DeadLetter.Top,
                    this.MethCallConv * this.DeadLetter.RowCount, FlxConsts.Max_Rows, true);
            }

            // The extra row offset is applied whether or not the row was inside the range.
            Licensing(ref row, -1, this.Sentinel, FlxConsts.Max_Rows, true);
            // The column test uses the row already moved above, so the order of the two axes
            // matters.
            if (col >= this.DeadLetter.Left &&
                DeadLetter.HasRow(row))
            {
                Licensing(ref col, this.DeadLetter.Left,
                    this.KillCursors * this.DeadLetter.ColCount, FlxConsts.Max_Columns, true);
            }

            Licensing(ref col, -1, this.CopyIdHeader,
                FlxConsts.Max_Columns, true);
        }
    }
}
