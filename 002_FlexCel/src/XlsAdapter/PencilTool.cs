using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Adjusts the references of a formula when a range of cells is moved (cut and pasted) so that
    /// its top left cell lands on another cell: a reference to cells wholly inside the moved range
    /// follows them, one to cells wholly inside the place they land on (which the move overwrites)
    /// becomes #REF!, every other reference stays as it is.
    /// </summary>
    internal class PencilTool : EscalateDialog
    {
        private readonly TXlsCellRange DeadLetter;
        private readonly int Threading;
        private readonly int RefreshButton;

        private readonly int MethCallConv;
        private readonly int KillCursors;
        [Borrower] private readonly TCopyContext BindingType;
        [Borrower] private readonly TFormulaReferences ThirdEventId;

        /// <summary>
        /// moveRange is moved so that its top left cell is at (newRow, newCol). firstRow and
        /// firstCol are the cell the formula belongs to; -1 when the formula has no relative
        /// references.
        /// </summary>
        internal PencilTool(TXlsCellRange moveRange, int firstRow, int firstCol, int newRow, int newCol, TCopyContext workflow, TFormulaReferences tracker)
        {
            DeadLetter = moveRange;
            Threading = firstRow;
            RefreshButton = firstCol;
            MethCallConv = newRow;
            KillCursors = newCol;
            BindingType = workflow;
            ThirdEventId = tracker;
        }

        /// <summary>
        /// A 3D reference moves only when it points to the sheet where the cells are moved.
        /// Moving cells happens inside one workbook, so the sheet list is never remapped.
        /// </summary>
        protected override void LocalListener(FlexCel.Core.TParsedToken target, out bool matched)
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
        /// Names are not changed by a move: the name itself is adjusted with the defined names.
        /// </summary>
        protected override void GetRelease(FlexCel.Core.NullableValues values)
        {
        }

        /// <summary>
        /// External names keep their index: the sheet list does not change when cells are moved.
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
        /// True when the cell (row, col) is inside the moved range.
        /// </summary>
        private bool Moves(int row, int col)
        {
            return DeadLetter.HasRow(row) && DeadLetter.HasCol(col);
        }

        /// <summary>
        /// The place of a row or column kept as an offset from the formula's row or column first unless absolute.
        /// </summary>
        private static int Place(int value, bool absolute, int first)
        {
            return absolute ? value : first + value;
        }

        /// <summary>
        /// A place as the reference keeps it: itself when absolute, else its offset from the formula's row (isRow) or
        /// column after the move, which moves with the cell when it is inside the moved range.
        /// </summary>
        private int Offset(int place, bool absolute, bool isRow)
        {
            if (absolute) return place;
            bool cellMoves = Moves(Threading, RefreshButton);
            if (isRow) return place - (cellMoves ? Threading + MethCallConv - DeadLetter.Top : Threading);
            return place - (cellMoves ? RefreshButton + KillCursors - DeadLetter.Left : RefreshButton);
        }

        /// <summary>
        /// True when the cell (row, col) is where the moved range lands, so the move overwrites it.
        /// </summary>
        private bool Overwritten(int row, int col)
        {
            return row >= MethCallConv && row < MethCallConv + DeadLetter.RowCount && col >= KillCursors && col < KillCursors + DeadLetter.ColCount;
        }

        /// <summary>
        /// A reference to a cell of the moved range follows it, one to a cell it overwrites becomes
        /// #REF!. References kept as offsets from the formula cell (shared formulas, names) are left as
        /// they are, unless both their row and column are absolute, which are kept as cells ($A$1 of a name),
        /// or the formula's cell is known (a validation's or conditional format's first cell): then the
        /// offsets are taken from that cell's place and given back from its place after the move.
        /// </summary>
        protected override void ToDictionary(FlexCel.Core.PropertyGetter anchor, bool moveAnchors)
        {
            if (moveAnchors && anchor.LayoutProperty && !(anchor.CodeTypeMask && anchor.AllLower) && Threading >= 0 && RefreshButton >= 0)
            {
                int row = Place(anchor.Restart, anchor.CodeTypeMask, Threading), col = Place(anchor.TextViewList, anchor.AllLower, RefreshButton);
                if (Moves(row, col)) { row += MethCallConv - DeadLetter.Top; col += KillCursors - DeadLetter.Left; }
                else if (Overwritten(row, col)) anchor.DeleteAsync();
                anchor.Restart = Offset(row, anchor.CodeTypeMask, true);
                anchor.TextViewList = (short)Offset(col, anchor.AllLower, false);
                moveAnchors = false;
            }
            moveAnchors &= !anchor.LayoutProperty || (anchor.CodeTypeMask && anchor.AllLower);
            if (moveAnchors && Moves(anchor.Restart, anchor.TextViewList))
            {
                anchor.Restart += MethCallConv - DeadLetter.Top;
                anchor.TextViewList = (short)(anchor.TextViewList + KillCursors - DeadLetter.Left);
            }
            else if (moveAnchors && Overwritten(anchor.Restart, anchor.TextViewList))
            {
                anchor.DeleteAsync();
            }

            if (ThirdEventId != null)
            {
                ThirdEventId.TestWriteByte(anchor.Restart);
                ThirdEventId.GetDocument(anchor.TextViewList);
            }
        }

        /// <summary>
        /// An area follows the move only when it lies wholly inside the moved range, and becomes #REF!
        /// when it lies wholly inside the cells the move overwrites. Offsets as in the single references.
        /// </summary>
        protected override void AskListType(FlexCel.Core.JsonSerializer anchor, bool moveAnchors)
        {
            if (moveAnchors && anchor.LayoutProperty && !(anchor.WriteLine && anchor.InsertModeImpl && anchor.CbRange && anchor.Pushr8) && Threading >= 0 && RefreshButton >= 0)
            {
                int top = Place(anchor.Escalate, anchor.WriteLine, Threading), bottom = Place(anchor.BottomFiller, anchor.CbRange, Threading);
                int left = Place(anchor.MethodMapKey, anchor.InsertModeImpl, RefreshButton), right = Place(anchor.CONTINUE, anchor.Pushr8, RefreshButton);
                if (Moves(top, left) && Moves(bottom, right))
                {
                    top += MethCallConv - DeadLetter.Top; bottom += MethCallConv - DeadLetter.Top;
                    left += KillCursors - DeadLetter.Left; right += KillCursors - DeadLetter.Left;
                }
                else if (Overwritten(top, left) && Overwritten(bottom, right)) anchor.DeleteAsync();
                anchor.Escalate = Offset(top, anchor.WriteLine, true);
                anchor.BottomFiller = Offset(bottom, anchor.CbRange, true);
                anchor.MethodMapKey = (short)Offset(left, anchor.InsertModeImpl, false);
                anchor.CONTINUE = (short)Offset(right, anchor.Pushr8, false);
                moveAnchors = false;
            }
            moveAnchors &= !anchor.LayoutProperty || (anchor.WriteLine && anchor.InsertModeImpl && anchor.CbRange && anchor.Pushr8);
            if (moveAnchors && Moves(anchor.Escalate, anchor.MethodMapKey) && Moves(anchor.BottomFiller, anchor.CONTINUE))
            {
                anchor.Escalate += MethCallConv - DeadLetter.Top;
                anchor.BottomFiller += MethCallConv - DeadLetter.Top;
                anchor.MethodMapKey = (short)(anchor.MethodMapKey + KillCursors - DeadLetter.Left);
                anchor.CONTINUE = (short)(anchor.CONTINUE + KillCursors - DeadLetter.Left);
            }
            else if (moveAnchors && Overwritten(anchor.Escalate, anchor.MethodMapKey) && Overwritten(anchor.BottomFiller, anchor.CONTINUE))
            {
                anchor.DeleteAsync();
            }

            if (ThirdEventId != null)
            {
                ThirdEventId.TestWriteByte(anchor.Escalate);
                ThirdEventId.TestWriteByte(anchor.BottomFiller);
                ThirdEventId.GetDocument(anchor.MethodMapKey);
                ThirdEventId.GetDocument(anchor.CONTINUE);
            }
        }

        protected override void TestInstances(TParsedTokenList target, FlexCel.Core.SspiPackage package, bool flag)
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
        /// Moves the cell an array or table formula points to when it is inside the moved range.
        /// </summary>
        private void StackAlloc(ref int row, ref int col)
        {
            if (ThirdEventId != null)
            {
                ThirdEventId.ExitTime = -2;
            }

            if (BindingType.LoginButton != BindingType.GotoRemoval)
                return;

            if (Moves(row, col))
            {
                row += MethCallConv - DeadLetter.Top;
                col += KillCursors - DeadLetter.Left;
            }
        }
    }
}
