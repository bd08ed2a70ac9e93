/*
 * Works out which group box each option-button object belongs to. ToGdkPoint queues OptionButton
 * objects and opens a group for each GroupBox, and SetMemberName undoes either. RewriteMethod
 * places the queued objects, first by following Studio links from existing groups and then by
 * anchor containment, and ClaimedIdLabel maps each placed object's LightColor to its group.
 * Members of a group are linked through Studio into a ring. GetBlobName, TestCopy and CloneToken
 * rebuild the groups first (CloneToken unless resuming) before reading them; TestCopy checks the
 * member whose 1-based position matches a number read from a linked cell.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class ToDoSkillState
{
    /// <summary>
    /// Maps an object's LightColor to the group it was placed in; DirectoryCopy and TraceWindow
    /// fill it, and GetBlobName and CloneToken read it.
    /// </summary>
    private readonly Dictionary<int, BehaviorSpec> ClaimedIdLabel;
    /// <summary>
    /// Groups in creation order. Each entry after index 0 is created from a GroupBox object, which
    /// SetMemberName matches through BlendOp, and index 0 receives placed objects that fit no box.
    /// </summary>
    private readonly List<BehaviorSpec> InternalCorrId;

    /// <summary>
    /// OptionButton objects queued with CanInput false; TraceWindow may attach them to existing
    /// groups through Studio links before any containment check.
    /// </summary>
    private readonly List<CV_LABEL_TYPE> Required1;
    /// <summary>
    /// OptionButton objects queued with CanInput true, plus members returned when their GroupBox is
    /// removed; these are placed only by containment, never through chain links.
    /// </summary>
    private readonly List<CV_LABEL_TYPE> SubFactories;

    public ToDoSkillState()
    {
        ClaimedIdLabel = new Dictionary<int, BehaviorSpec>();

        InternalCorrId = new List<BehaviorSpec>();
        InternalCorrId.Add(new BehaviorSpec(cf: null)); //top level objects and objects not groupped.
        Required1 = new List<CV_LABEL_TYPE>();
        SubFactories = new List<CV_LABEL_TYPE>();
    }

    internal void SetMemberName(CV_LABEL_TYPE ClassOrder)
    {
        // Objects whose LineDown is not a BlockStatement are never queued, so there is nothing to
        // undo for them.
        if (ClassOrder.LineDown is not BlockStatement)
        {
            return;
        }

        switch (((BlockStatement)ClassOrder.LineDown).IsInMemberBody)
        {
            case TObjectType.OptionButton:
                {
                    // The object is looked for in both queues first and then in its group; each
                    // search runs from the end, and the map entry is dropped even if the group
                    // list no longer holds the object.
                    for (int i = Required1.Count - 1; i >= 0; i--)
                    {
                        if (Required1[i] == ClassOrder)
                        {
                            Required1.RemoveAt(i);
                            return;
                        }
                    }

                    for (int i = SubFactories.Count - 1; i >= 0; i--)
                    {
                        if (SubFactories[i] == ClassOrder)
                        {
                            SubFactories.RemoveAt(i);
                            return;
                        }
                    }

                    if (!ClaimedIdLabel.TryGetValue(ClassOrder.LightColor, out BehaviorSpec grp))
                    {
                        return;
                    }

                    ClaimedIdLabel.Remove(ClassOrder.LightColor);
                    for (int i = grp.RepeatInterval.Count - 1; i >= 0; i--)
                    {
                        if (grp.RepeatInterval[i] == ClassOrder)
                        {
                            grp.RepeatInterval.RemoveAt(i);
                            return;
                        }
                    }

                    return;
                }
            case TObjectType.GroupBox:
                {
                    // The loop stops at 1 because group 0 is not tied to any GroupBox.
                    for (int i = InternalCorrId.Count - 1; i >= 1; i--)
                    {
                        if (InternalCorrId[i].BlendOp == ClassOrder)
                        {
                            for (int j = 0; j < InternalCorrId[i].RepeatInterval.Count; j++)
                            {
                                ClaimedIdLabel.Remove(InternalCorrId[i].RepeatInterval[j].LightColor); //remove from group
                                SubFactories.Add(InternalCorrId[i].RepeatInterval[j]); //send it back to move it.
                            }

                            InternalCorrId.RemoveAt(i);
                            return;
                        }
                    }
                    return;
                }
        }
    }

    internal void ToGdkPoint(CV_LABEL_TYPE Point, bool CanInput)
    {
        // LineDown is cast without a check, so only BlockStatement objects may be passed; object
        // types other than these two are ignored.
        switch (((BlockStatement)Point.LineDown).IsInMemberBody)
        {
            case TObjectType.OptionButton:
                (CanInput ? SubFactories : Required1).Add(Point);
                break;
            case TObjectType.GroupBox:
                BehaviorSpec laGroup = new(obj: Point);
                InternalCorrId.Add(laGroup);
                break;
        }
    }

    internal void RewriteMethod(IRowColSize RowCol)
    {
        // TraceWindow runs first so that queued objects continuing an existing chain join that
        // group before the rest are placed by containment.
        TraceWindow(RowCol);
        SortUsedForFill(Required1, RowCol);
        SortUsedForFill(SubFactories, RowCol);
    }

    private void SortUsedForFill(List<CV_LABEL_TYPE> List, IRowColSize FlxProperties)
    {
        for (int i = 0; i < List.Count; i++)
        {
            CV_LABEL_TYPE SaSpIdx = List[i];
            // With IsCount true every group is a candidate, so each queued object ends up in a
            // containing group or in group 0.
            IsAccessibleAs(SaSpIdx, IsCount: true, FlxProperties);
        }

        // After the queue is cleared, placed objects are reachable only through the groups and
        // ClaimedIdLabel.
        List.Clear();
    }

    /// <summary>
    /// Search for a selected objects if it is inside a group, but not selected as a group.
    /// </summary>
    /// <param name="AutoRecords"></param>
    private void TraceWindow(IRowColSize AutoRecords)
    {
        // Holds queued objects without ReadWindow, keyed by LightColor, as candidates for the
        // chain walk below; a duplicate LightColor makes Add throw.
        Dictionary<int, CV_LABEL_TYPE> Search = new();
        for (int i = Required1.Count - 1; i >= 0; i--)
        {
            CV_LABEL_TYPE Obj1 = Required1[i];

            if (!Obj1.ReadWindow)
            {
                Search.Add(Obj1.LightColor, Obj1);
                continue;
            }

            // A ReadWindow object is placed only into an empty group whose anchor contains it, or
            // into group 0 while that group is empty; otherwise it stays queued for
            // SortUsedForFill.
            if (!IsAccessibleAs(Obj1, IsCount: false, AutoRecords))
            {
                continue;
            }

            Required1.RemoveAt(i);
        }

        for (int i = 0; i < InternalCorrId.Count; i++)
        {
            if (InternalCorrId[i].RepeatInterval.Count != 1) //Must have only one obj to check.
            {
                continue;
            }

            CV_LABEL_TYPE Obj = InternalCorrId[i].RepeatInterval[0];
            //Selected objects will be added in order, so this loop will generate groups in order.

            while (true)
            {
                // Walks Studio links from the group's single member, moving each linked object out
                // of Search and the queue and into the group. A zero link or an id not in Search
                // ends the walk; the first member was never put in Search, so a ring that closes
                // on it stops there.
                int Prev = Obj.Studio;
                if (Prev == 0 || !Search.TryGetValue(Prev, out Obj))
                {
                    break;
                }

                Search.Remove(Prev);
                Required1.Remove(Obj);

                InternalCorrId[i].RepeatInterval.Add(Obj);
                ClaimedIdLabel[Prev] = InternalCorrId[i];
            }
        }
    }

    private bool IsAccessibleAs(CV_LABEL_TYPE Obj, bool IsCount, IRowColSize FlxProperties)
    {
        // Anchors come from HandlerEnvStack.CommentHeader; groups are tried in list order and the
        // first one that contains the object wins.
        TClientAnchor ObjAnchor = HandlerEnvStack.CommentHeader(Obj.HasPath.ScrollToOrSelect<MatchUtil>(), FlxProperties);

        for (int i = 1; i < InternalCorrId.Count; i++) //Group 0 is always objects that do not belong to any group
        {
            TClientAnchor GrpAnchor = HandlerEnvStack.CommentHeader(InternalCorrId[i].BlendOp.HasPath.ScrollToOrSelect<MatchUtil>(), FlxProperties);
            // With IsCount false, only empty groups are candidates.
            if (!(IsCount || InternalCorrId[i].RepeatInterval.Count == 0))
            {
                continue;
            }

            {
                if (!GrpAnchor.Contains(ObjAnchor))
                {
                    continue;
                }

                //Try to add last in case the object is already inside the group.
                DirectoryCopy(Obj, i);
                return true;
            }
        }

        //Store it in the 0 group if does not fit inside a group.
        if (IsCount || InternalCorrId[0].RepeatInterval.Count == 0)
        {
            //Try to add last in case the object is already inside the group.
            DirectoryCopy(Obj, 0);
            return true;
        }

        return false;
    }

    private void DirectoryCopy(CV_LABEL_TYPE Obj, int Index)
    {
        Obj.ReadWindow = InternalCorrId[Index].RepeatInterval.Count == 0; //Groups that are hidden will be all selected and cannot be resized, so they better not be root groups.

        // Example: a group holds A (LightColor 5) and B (7); adding C (9) sets B.Studio to 9 and
        // C.Studio to 5, closing the ring, and EndCreate links C's block to A's.
        if (InternalCorrId[Index].RepeatInterval.Count > 0)
        {
            InternalCorrId[Index].RepeatInterval[InternalCorrId[Index].RepeatInterval.Count - 1].Studio = Obj.LightColor;
            ((BlockStatement)Obj.LineDown).EndCreate(PintaCore.LessCompiler, (BlockStatement)InternalCorrId[Index].RepeatInterval[0].LineDown);
        }

        InternalCorrId[Index].RepeatInterval.Add(Obj);
        Obj.Studio = InternalCorrId[Index].RepeatInterval[0].LightColor;
        this.ClaimedIdLabel[Obj.LightColor] = InternalCorrId[Index];
    }

    internal bool GetBlobName(PdbLines? Pair, out List<CV_LABEL_TYPE>? GrpCtrl, IRowColSize FlxProperties)
    {
        GrpCtrl = null;
        if (Pair == null)
        {
            return false;
        }

        // Pair is cast to LinearClamped without a check.
        CV_LABEL_TYPE? Obj = ((LinearClamped)Pair).ScrollToOrSelect<CV_LABEL_TYPE>();
        if (Obj == null)
        {
            return false;
        }

        // The groups are rebuilt before the lookup so that queued objects are already placed.
        this.RewriteMethod(FlxProperties);

        if (!ClaimedIdLabel.TryGetValue(Obj.LightColor, out BehaviorSpec? grp))
        {
            return false;
        }

        // The group's own list is returned, not a copy, so changing it changes the group.
        GrpCtrl = grp.RepeatInterval;
        return true;
    }

    internal void TestCopy(ExcelFile xls, int selectedCell)
    {
        RewriteMethod(xls);
        for (int i = 0; i < InternalCorrId.Count; i++)
        {
            if (InternalCorrId[i].RepeatInterval.Count <= 0)
            {
                continue;
            }

            // Only the group's first member is asked for a linked cell, through IsWordBorder.
            if (InternalCorrId[i].RepeatInterval[0].LineDown is not BlockStatement cmd)
            {
                continue;
            }

            {
                TCellAddress? addr = cmd.IsWordBorder(xls);
                if (addr != null)
                {
                    GetMessageById(xls, selectedCell, i, addr);
                }
            }
        }
    }

    private void GetMessageById(ExcelFile xls, int selectedCell, int index, TCellAddress addr)
    {
        // selectedCell is treated as zero-based: when the address names no sheet, 0 selects sheet
        // 1.
        int sheetIndex = selectedCell + 1;

        if (!string.IsNullOrEmpty(addr.Sheet))
        {
            sheetIndex = xls.GetSheetIndex(addr.Sheet, false);
        }

        // A sheet index of 0 or less leaves the group's states unchanged.
        if (sheetIndex <= 0)
        {
            return;
        }

        int cellType = 1;
        object? cellValue = xls.GetCellValue(sheetIndex, addr.Row, addr.Col, ref cellType);

        if (cellValue == null)
        {
            //maybe we don't recalc correctly.
            NoGrouping(index, 0);
            return;
        }

        // Only #N/A unchecks the group; other error values leave it unchanged, as does a value
        // that SetHint cannot turn into a number.
        if (FlxUtils.IsValType<TFlxFormulaErrorValue>(cellValue, out TFlxFormulaErrorValue type))
        {
            if (type == TFlxFormulaErrorValue.ErrNA)
            {
                NoGrouping(index, 0);
            }
            return;
        }

        if (!CheckIdWindow.SetHint(cellValue, out double num, xls.OptionsDates1904))
        {
            return;
        }

        //Only integer values are valid.
        if (num is <= 0 or >= int.MaxValue)
        {
            NoGrouping(index, 0);
            return;
        }

        // The cast truncates, so 2.7 gives 2 and checks the second member.
        int macroNum = (int)num;
        NoGrouping(index, macroNum);
    }

    private void NoGrouping(int index, int macroNum)
    {
        // Member j is checked when j + 1 equals macroNum, so the number is 1-based; 0, or a number
        // past the member count, unchecks every member.
        for (int j = 0; j < InternalCorrId[index].RepeatInterval.Count; j++)
        {
            ((BlockStatement)InternalCorrId[index].RepeatInterval[j].LineDown).IsLeapYear((j + 1 == macroNum) ? TCheckboxState.Checked : TCheckboxState.Unchecked);
        }
    }

    internal void CloneToken(ExcelFile Excess, CV_LABEL_TYPE Token,TCellAddress Allocated, BaseClass PaShape, bool IsResume)
    {
        // IsResume skips the rebuild, so the groups are used as they were left.
        if (!IsResume)
        {
            RewriteMethod(Excess);
        }

        // A grouped object registers through its group's first member instead of itself; an
        // ungrouped object registers itself.
        if (!ClaimedIdLabel.TryGetValue(Token.LightColor, out BehaviorSpec? grp))
        {
            ((BlockStatement)Token.LineDown).RegisterMember(Excess, Allocated, PaShape);
            return;
        }

        ((BlockStatement)grp.RepeatInterval[0].LineDown).RegisterMember(Excess, Allocated, PaShape);
    }
}
