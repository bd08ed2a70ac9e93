using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// The delete counterpart of ConfigData: adjusts the references of a formula when the cells of
    /// a range are deleted and the cells below (or to the right) move back into their place.
    /// References wholly inside the deleted cells become #REF!, references after them move back by
    /// the deleted count, and areas that span the deleted cells shrink.
    /// </summary>
    internal class PencilTool : EscalateDialog
    {
        private readonly TXlsCellRange DeadLetter;
        private readonly int Threading;
        private readonly int RefreshButton;

        private readonly int MethCallConv;
        private readonly int KillCursors;
        [Borrower] private readonly OAuthWorkflow BindingType;
        [Borrower] private readonly Class1 ThirdEventId;

        /// <summary>
        /// Deletes rowFactor blocks of deleteRange.RowCount rows at deleteRange.Top (for the columns
        /// of deleteRange) and colFactor blocks of deleteRange.ColCount columns at deleteRange.Left
        /// (for its rows). firstRow and firstCol are the cell the formula belongs to, used to
        /// resolve relative references; -1 when the formula has no relative references.
        /// </summary>
        internal PencilTool(TXlsCellRange deleteRange, int firstRow, int firstCol, int rowFactor, int colFactor, OAuthWorkflow workflow, Class1 tracker)
        {
            DeadLetter = deleteRange;
            Threading = firstRow;
            RefreshButton = firstCol;
            MethCallConv = rowFactor;
            KillCursors = colFactor;
            BindingType = workflow;
            ThirdEventId = tracker;
        }

        /// <summary>
        /// A 3D reference moves only when it points to the sheet where the cells are deleted.
        /// Deleting cells happens inside one workbook, so the sheet list is never remapped.
        /// </summary>
        protected override void LocalListener(FlexCel.Core.IsTypeFunction target, out bool matched)
        {
            matched = false;
            if (BindingType.e02d9cff117d940958c4c046289b5015f != null)
            {
                matched = BindingType.e02d9cff117d940958c4c046289b5015f.CreateEval(target.LineEnding) == BindingType.GotoRemoval;
                if (ThirdEventId != null)
                {
                    ThirdEventId.OnInlineNone(BindingType.lfe14998be3e2459bbee2517c50380a99
                        .CreateInsert(target.LineEnding));
                }
            }
        }

        /// <summary>
        /// Names are not moved by a delete: the name itself is adjusted with the defined names.
        /// </summary>
        protected override void GetRelease(FlexCel.Core.NullableValues values)
        {
        }

        /// <summary>
        /// External names keep their index: the sheet list does not change when cells are deleted.
        /// </summary>
        protected override void Substitute6(FlexCel.Core.Authorize item)
        {
        }

        /// <summary>
        /// Table references point to the table by id, and tables are adjusted on their own.
        /// </summary>
        protected override void StartNewNode(FlexCel.Core.AsyncAction action)
        {
        }

        /// <summary>
        /// Moves one coordinate back by count when it lies after the deleted block, and turns the
        /// reference into #REF! when it lies inside it. A relative coordinate (anchorRelative) is
        /// an offset from the formula cell, so it changes only when exactly one of the reference
        /// and the formula cell moves. Returns the coordinate's new absolute position.
        /// </summary>
        private int DeleteCoord(FlexCel.Core.CastExpression anchor, ref int stored, int absolute, int start, int count, int formulaPos, bool anchorRelative, bool refMoves, bool formulaMoves, int maxValue)
        {
            if (count <= 0) return absolute;
            if (anchorRelative)
            {
                if (formulaPos < 0) return absolute;
                if (refMoves && absolute < checked(start + count))
                {
                    anchor.DeleteAsync();
                    return absolute;
                }
                SwitchMode7(anchor, ref stored, absolute, -1, -count, formulaPos, true, refMoves, formulaMoves, maxValue, true);
            }
            else
            {
                // GetIntensity makes the reference #REF! when it lies inside the deleted block.
                SwitchMode7(anchor, ref stored, absolute, start, -count, formulaPos, false, refMoves, formulaMoves, maxValue, true);
            }

            return refMoves ? absolute - count : absolute;
        }

        protected override void ToDictionary(FlexCel.Core.PropertyGetter anchor, bool moveAnchors)
        {
            if (moveAnchors)
            {
                int iStart = anchor.Restart;
                int jStart = anchor.TextViewList;

                bool anchorHStart = anchor.LayoutProperty && !anchor.CodeTypeMask;
                bool anchorVStart = anchor.LayoutProperty && !anchor.AllLower;
                if (anchorHStart) iStart = FlexCel.Core.CastExpression.Test2Keys(Threading + iStart, AtomController.Descriptor);
                if (anchorVStart) jStart = FlexCel.Core.CastExpression.SetBatchSize(RefreshButton + jStart, AtomController.Descriptor);

                // Rows first: the column test below uses the row after it has moved.
                bool iOutputAnchorH = this.Threading >= DeadLetter.Top && DeadLetter.HasCol(this.RefreshButton);
                bool iOutputAnchorV = iStart >= DeadLetter.Top && DeadLetter.HasCol(jStart);
                iStart = DeleteCoord(anchor, ref anchor.Restart, iStart, DeadLetter.Top, MethCallConv * DeadLetter.RowCount,
                    Threading, anchorHStart, iOutputAnchorV, iOutputAnchorH, FlxConsts.Max_Rows);

                bool jOutputAnchorH = this.RefreshButton >= DeadLetter.Left && DeadLetter.HasRow(this.Threading);
                bool jOutputAnchorV = jStart >= DeadLetter.Left && DeadLetter.HasRow(iStart);
                // TextViewList is a short, so it goes through an int for the ref call.
                int tmpJStart = anchor.TextViewList;
                DeleteCoord(anchor, ref tmpJStart, jStart, DeadLetter.Left, KillCursors * DeadLetter.ColCount,
                    RefreshButton, anchorVStart, jOutputAnchorV, jOutputAnchorH, FlxConsts.Max_Columns);
                anchor.TextViewList = (short)tmpJStart;
            }

            if (ThirdEventId != null)
            {
                ThirdEventId.TestWriteByte(anchor.Restart);
                ThirdEventId.GetDocument(anchor.TextViewList);
            }
        }

        protected override void AskListType(FlexCel.Core.JsonSerializer anchor, bool moveAnchors)
        {
            if (moveAnchors)
            {
                int height = anchor.Escalate;
                int heightRightTop = anchor.BottomFiller;
                int width = anchor.MethodMapKey;
                int widthRightTop = anchor.CONTINUE;

                if (anchor.LayoutProperty && !anchor.WriteLine) height = FlexCel.Core.CastExpression.Test2Keys(Threading + height, AtomController.Descriptor);
                if (anchor.LayoutProperty && !anchor.InsertModeImpl) width = FlexCel.Core.CastExpression.SetBatchSize(RefreshButton + width, AtomController.Descriptor);
                if (anchor.LayoutProperty && !anchor.CbRange) heightRightTop = FlexCel.Core.CastExpression.Test2Keys(Threading + heightRightTop, AtomController.Descriptor);
                if (anchor.LayoutProperty && !anchor.Pushr8) widthRightTop = FlexCel.Core.CastExpression.SetBatchSize(RefreshButton + widthRightTop, AtomController.Descriptor);

                // Rows are deleted only for the columns of the range, so the area moves or shrinks
                // only when all its columns are among them. AskForEmail takes a negative count as a
                // delete: an area inside the deleted rows becomes #REF!, one below moves up and one
                // that spans them shrinks.
                bool isStartRightVisible = DeadLetter.HasCol(width) && DeadLetter.HasCol(widthRightTop);
                if (isStartRightVisible && MethCallConv > 0)
                {
                    anchor.AskForEmail(Threading, -MethCallConv, DeadLetter);
                }

                bool isStartBottomVisible = DeadLetter.HasRow(height) && DeadLetter.HasRow(heightRightTop);
                if (isStartBottomVisible && KillCursors > 0)
                {
                    anchor.OutputNode(RefreshButton, -KillCursors, DeadLetter);
                }
            }

            if (ThirdEventId != null)
            {
                ThirdEventId.TestWriteByte(anchor.Escalate);
                ThirdEventId.TestWriteByte(anchor.BottomFiller);
                ThirdEventId.GetDocument(anchor.MethodMapKey);
                ThirdEventId.GetDocument(anchor.CONTINUE);
            }
        }

        protected override void TestInstances(JpegFormat target, FlexCel.Core.SspiPackage package, bool flag)
        {
            target.SkipWhitespace();
            target.ComposeEmail();
        }

        protected override void GenerateDocker(FlexCel.Core.MockDbFactory item)
        {
            StackAlloc(ref item.OutVar, ref item.PopAll);
        }

        protected override void PlusEq(FlexCel.Core.WeatherInfo item)
        {
            StackAlloc(ref item.DelegateRemove, ref item.Closing);
        }

        /// <summary>
        /// Moves the cell an array or table formula points to. A cell inside the deleted block
        /// would split the array formula, and Licensing refuses it.
        /// </summary>
        private void StackAlloc(ref int row, ref int col)
        {
            if (ThirdEventId != null)
            {
                ThirdEventId.ExitTime = -2;
            }

            if (BindingType.LoginButton != BindingType.GotoRemoval)
                return;

            if (MethCallConv > 0 && row >= DeadLetter.Top && DeadLetter.HasCol(col))
            {
                Licensing(ref row, DeadLetter.Top, -MethCallConv * DeadLetter.RowCount, FlxConsts.Max_Rows, true);
            }

            if (KillCursors > 0 && col >= DeadLetter.Left && DeadLetter.HasRow(row))
            {
                Licensing(ref col, DeadLetter.Left, -KillCursors * DeadLetter.ColCount, FlxConsts.Max_Columns, true);
            }
        }
    }
}
