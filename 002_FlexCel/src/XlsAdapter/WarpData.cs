/*
 * Keeps a doubly linked list of ToolManager nodes that is stored in the nodes themselves:
 * LocalVars points to the previous node and ThisName to the next, with mFirstElement and
 * mLastElement as the ends. Most methods walk from the head and pass one operation to each node.
 * StringEmpty evaluates every node in order and collects the nodes whose evaluation flags a
 * circular reference. It then re-evaluates those nodes until their numeric values settle within
 * the allowed change or the iteration limit runs out. SendPlotPoints replaces mRecalcMode with its
 * FileUrl() result, and when that result equals 1 it resets every node.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class WarpData
    {
        [Borrower]
        private ToolManager mFirstElement;
        [Borrower]
        private ToolManager mLastElement;
        #region Properties
        public ByteArrayClass IsPointer
        {
            get
            {
                return mRecalcMode;
            }
        }

        /// <summary>
        /// Starts at 1, the value that SendPlotPoints compares against before resetting nodes.
        /// </summary>
        private ByteArrayClass mRecalcMode = (ByteArrayClass)1;

        #endregion

        #region Methods
        internal WarpData()
        {
            mFirstElement = null;
            mLastElement = null;
        }

        public void UpdateClient(ToolManager guard)
        {
            // Appends at the tail. The new node's previous link is the old tail and its next link
            // is cleared; the old tail, if any, links forward to it, and an empty list also makes
            // it the head.
            guard.LocalVars = mLastElement;
            guard.ThisName = null;
            if (mFirstElement == null) mFirstElement = guard;
            if (mLastElement != null) mLastElement.ThisName = guard;
            mLastElement = guard;
        }

        public void ThrowFrozen(ToolManager guard)
        {
            // Unlinks guard by joining its neighbours: with no previous node the head moves to its
            // next, and with no next node the tail moves to its previous. guard's own links are
            // left as they were.
            if (guard.LocalVars == null) 
                mFirstElement = guard.ThisName;
            else 
                guard.LocalVars.ThisName = guard.ThisName;

            if (guard.ThisName == null)
                mLastElement = guard.LocalVars;
            else 
                guard.ThisName.LocalVars = guard.LocalVars;
        }


        public void PageLeft()
        {
            // Clears only the two ends; the nodes keep their links to each other.
            mFirstElement = null;
            mLastElement = null;
        }
        #endregion

        #region Copy
        internal void CompoundTest(TXlsCellRange range, int incX, OperatorCast copyMode)
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                // incX goes in the first offset argument and 0 in the second; GetRange passes them
                // the other way round.
                g.WriteSByte(g.CartIdReprompt, range, incX, 0, copyMode);
            }
        }
        #endregion

        public TCellAddress[] OnOrderPlaced()
        {
            List<TCellAddress> result = new List<TCellAddress>();
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                // Lists only nodes with a ToolBar and adds one to each stored coordinate, so a
                // node at 0 and 2 yields the address (1, 3).
                if (g.ToolBar != null) result.Add(new TCellAddress(g.CartIdReprompt + 1, g.GuidString + 1));
            }
            return result.ToArray();
        }

        #region Cut
        internal void GetRange(TXlsCellRange range, int incX, OperatorCast cutMode)
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                g.WriteSByte(g.CartIdReprompt, range, 0, incX, cutMode);
            }
        }
        #endregion

        #region CellArray
        internal void BlockCreate(TXlsCellRange destCellRange, int incX, int incY, OperatorCast mode)
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                g.AddArgs(destCellRange, incX, incY, mode);
            }
        }

        #endregion

        #region Expand
        internal void CreateSibling(OperatorCast mode)
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                g.ProduceEvents(mode);
            }
        }

        #endregion


        #region InsertAndCopyRangeToRight
        internal void LoadDefault(string sheetName, string range)
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                g.NormalizeCase(sheetName, range);
            }
        }
        #endregion

        #region Recalc
        public void StringEmpty(VimUtil evalCount, ExcelFile xls, int sheet)
        {
            // SkillModeAuth is set for the whole recalculation and cleared in the outer finally,
            // even when evaluation throws. The inner try pairs TemplateId with JTokenToString in
            // the same way.
            xls.SkillModeAuth = new RunStrategy();
            try
            {
                xls.IsOnlyOneWord.TemplateId();
                try
                {
                    List<ToolManager> circularReferences = null;
                    // Circular references are collected only when the workbook's
                    // circular-reference option is on; otherwise the list stays null and no
                    // iteration pass runs.
                    if (xls.OptionsRecalcCircularReferences) circularReferences = new List<ToolManager>();
                    ToolManager g = mFirstElement;

                    SQLiteCommand modified = new SQLiteCommand();
                    for (; g != null; g = g.ThisName)
                    {
                        // When SetMargins() is true, the node's sheet and address, each coordinate
                        // plus one, are passed to GetGacPaths before evaluation.
                        if (xls.SetMargins()) xls.GetGacPaths(new TCellAddress(xls.GetSheetName(sheet), g.CartIdReprompt + 1, g.GuidString + 1, false, false));
                        modified.SetScope();
                        // The previous node is saved because evaluating g may unlink it.
                        // Continuing from oldG.ThisName, or from the head when g was first, picks
                        // up whichever node follows now.
                        ToolManager oldG = g.LocalVars;
                        g.Without(evalCount, xls, sheet, modified, new SimpleObject(), mRecalcMode);
                        // modified is reset by SetScope before each node, so ABSTRACT reflects
                        // only this node's evaluation.
                        if (modified.ABSTRACT && circularReferences != null) circularReferences.Add(g);

                        if (oldG == null)
                            g = mFirstElement;
                        else
                            g = oldG.ThisName;

                        if (g == null) break;
                    }

                    if (circularReferences != null && circularReferences.Count != 0)
                    {
                        int maxIters = xls.OptionsRecalcMaxIterations;
                        double maxChange = xls.OptionsRecalcMaxChange;

                        // The first pass counts as one iteration, so at most maxIters minus 1
                        // extra passes run; maxIters 100 gives 99.
                        for (int i = 0; i < maxIters - 1; i++)
                        {
                            bool equal = true;
                            for (int j = 0; j < circularReferences.Count; j++)
                            {
                                modified.SetScope();
                                object old = circularReferences[j].RecursionDepth;
                                // Updates mRecalcMode, which may reset every node, before each
                                // re-evaluation.
                                SendPlotPoints();
                                circularReferences[j].Without(evalCount, xls, sheet, modified, new SimpleObject(), mRecalcMode);
                                double d1, d2;
                                // Convergence is checked only when both the old and new values are
                                // doubles, so a non-numeric value never clears equal. With
                                // maxChange 0.001, moving from 1.0 to 1.0005 still counts as
                                // equal.
                                if (FlxUtils.IsValType<double>(old, out d1) && FlxUtils.IsValType<double>(circularReferences[j].RecursionDepth, out d2))
                                {
                                    if (Math.Abs(d2 - d1) > maxChange) equal = false;
                                }
                            }
                            // Stops as soon as a full pass leaves every circular node within
                            // maxChange.
                            if (equal) return;
                        }
                    }
                    return;
                }
                finally
                {
                    xls.IsOnlyOneWord.JTokenToString();
                }
            }
            finally
            {
                xls.SkillModeAuth = null;
            }
        }
        #endregion

        #region DisableCalculation
        public void DisableLogging()
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                g.TestOneNull();
            }
        }
        #endregion

        #region RecalcMode4
        public void LineUp2()
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                g.ReadSymbols();
            }
        }

        #endregion

        #region Recalculate
        public void SendPlotPoints()
        {
            mRecalcMode = mRecalcMode.FileUrl();
            if (mRecalcMode == (ByteArrayClass)1)
            {
                for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
                {
                    g.OnDelete();
                    g.FloatToInteger();
                }
            }
        }
        #endregion

        #region NeedsRecalc
        public bool AddType()
        {
            // True whenever at least one node is linked in.
            return mFirstElement != null;
        }
        #endregion

        #region Rename
        internal void IsSimpleEvent(FLOAT10 downVotes)
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                g.IsInRole(downVotes);
            }
        }

        #endregion

        #region Nullize
        internal void MediaBubbling7()
        {
            for (ToolManager g = mFirstElement; g != null; g = g.ThisName)
            {
                g.DoDelete();
            }
        }
        #endregion


    }
}
