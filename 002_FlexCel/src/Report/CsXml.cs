/*
 * Two report actions that delete cells from the output workbook and then report to an UpdateResult
 * how far later positions moved. XmlBamlElement removes a one-column strip between two row bounds
 * and reports a one-column shift. DataBuilder turns its insert mode into a range and deletes it on
 * the current sheet or on a sheet span. It reports a row or column shift only when the active
 * sheet was among those touched. Both map template coordinates to output coordinates through the
 * offsets held in the ContinueKind argument.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class XmlBamlElement : TimerData
	{
        #region Fields
        internal int NumRefires;
        private readonly bool MdNewSlot;
		#endregion

		/// <summary>
		/// NumRefires keeps CreatedDate as the second row bound. MdNewSlot is set when ForumId is 1
		/// or less and CreatedDate reaches FlxConsts.MaxRowCount; later it forces the deletion to
		/// cover every row.
		/// </summary>
		public XmlBamlElement(int ClientSample, int ForumId, int CreatedDate, int NumericValue)
			: base(MvxFullBinding.ReadRoles, ForumId, ClientSample, NumericValue, ClientSample)
		{
			NumRefires = CreatedDate;
            MdNewSlot = ForumId <= 1 && !(CreatedDate < FlxConsts.MaxRowCount);
		}

		internal override void MatchSingle(ExcelFile Result, ContinueKind AboutMe, UpdateResult ImageId)
		{
			// Each row bound is moved by AboutMe.Bottle, and also by AboutMe.ReadAsString once it
			// passes AboutMe.CaseBlocks. For example, with Bottle 10 and CaseBlocks 20, EndKey 3
			// gives R1 13, while EndKey 15 gives 25 and then adds ReadAsString too. The checked
			// blocks make an overflow throw instead of wrapping.
			int R1 = EndKey;
			R1 = checked(R1 + AboutMe.Bottle);
			if (R1 > AboutMe.CaseBlocks) R1 = checked(R1 + AboutMe.ReadAsString);
			
			int R2 = NumRefires;
			R2 = checked(R2 + AboutMe.Bottle);
			if (R2 > AboutMe.CaseBlocks) R2 = checked(R2 + AboutMe.ReadAsString);
			
			// The column follows the same pattern with the column offsets: CommentParser, plus
			// VisibilityMask once past NodesPool.
			int C = EmptyTemplate;
			C = checked(C + AboutMe.CommentParser);
			if (C > AboutMe.NodesPool) C = checked(C + AboutMe.VisibilityMask);

            // Clamps the rows to 1..FlxConsts.MaxRowCount. With MdNewSlot set, both ends are
            // forced, so the whole column strip is deleted.
            if (MdNewSlot || R1 < 1) R1 = 1;
            if (MdNewSlot || R2 > FlxConsts.MaxRowCount) R2 = FlxConsts.MaxRowCount;

			// Only column C is removed, as a one-column range in TFlxInsertMode.ShiftRangeRight
			// mode.
			Result.DeleteRange(new TXlsCellRange(R1, C, R2, C), TFlxInsertMode.ShiftRangeRight);

			// Reports a shift of -1 for rows EndKey..NumRefires offset by Bottle only, without the
			// CaseBlocks adjustment used above. ElseIf is lowered by one to match the removed
			// column.
			checked {ImageId.ApplyTransform(-1, EndKey + AboutMe.Bottle,	NumRefires + AboutMe.Bottle, AboutMe.Bottle);}
			ImageId.ElseIf = checked(ImageId.ElseIf - 1);
		}
	}

    internal class DataBuilder : TypeRefProps
    {
        public DataBuilder(TOneCellValue Value, MvxFullBinding Transform, int NumberOfRows, int NumberOfCols)
            : base(Value, Transform, NumberOfRows, NumberOfCols)
        {
        }

        /// <summary>
        /// Gets output bounds from TryConvert and turns them into a range with SendMsgMessage. A
        /// null range, which comes from any mode other than the four handled there, ends the call
        /// with nothing deleted or reported.
        /// </summary>
        internal override void MatchSingle(ExcelFile Result, ContinueKind AboutMe, UpdateResult ImageId)
        {
            int TopRow;
            int LeftCol;
            int BottomRow;
            int RightCol;

            TryConvert(AboutMe, out TopRow, out LeftCol, out BottomRow, out RightCol);
            TFlxInsertMode Mode;
            TXlsCellRange SelectedRange;
            SendMsgMessage(TopRow, LeftCol, BottomRow, RightCol, out Mode, out SelectedRange);

            if (SelectedRange == null) return;
            // When SourceLevel and SqlQuery are both positive, they are passed as a sheet span for
            // the deletion; otherwise only the current sheet is affected.
            if (SourceLevel <= 0 || SqlQuery <= 0) Result.DeleteRange(SelectedRange, Mode); else Result.DeleteRange(SourceLevel , SqlQuery, SelectedRange, Mode);

            // The shift is reported only when the active sheet was affected: either no span was
            // given, or ActiveSheet lies between SourceLevel and SqlQuery inclusive. A null
            // ImageId means nothing is reported.
            if (SourceLevel <= 0 || SqlQuery <= 0 || (SourceLevel <= Result.ActiveSheet && SqlQuery >= Result.ActiveSheet))
            {
                if (ImageId != null)
                {
                    if (SendFailureIn == TFlxInsertMode.ShiftRangeDown || SendFailureIn == TFlxInsertMode.ShiftRowDown)
                    {
                        // Vertical modes report minus the deleted row count over the columns the
                        // range covered. For example, a 3-row, 2-column range at template column 4
                        // with CommentParser 1 reports -3 for columns 5..6, and Bytes drops by 3.
                        checked {ImageId.UnmapMember(0 - SelectedRange.RowCount, EmptyTemplate + AboutMe.CommentParser, EmptyTemplate + AboutMe.CommentParser + SelectedRange.ColCount - 1, AboutMe.CommentParser);}
                        ImageId.Bytes = checked(ImageId.Bytes + (0 - SelectedRange.RowCount));
                    }
                    else if (SendFailureIn == TFlxInsertMode.ShiftColRight || SendFailureIn == TFlxInsertMode.ShiftRangeRight)
                    {
						// Horizontal modes mirror this: minus the column count over the deleted
						// rows, with ElseIf lowered by the same amount.
						checked {ImageId.ApplyTransform(0 - SelectedRange.ColCount, EndKey + AboutMe.Bottle, EndKey + AboutMe.Bottle + SelectedRange.RowCount - 1, AboutMe.Bottle);}
                        ImageId.ElseIf = checked(ImageId.ElseIf + (0 - SelectedRange.ColCount));
                    }
                }
            }
        }

        /// <summary>
        /// Whole-row and whole-column modes become range modes over a span reaching one past
        /// FlxConsts.Max_Columns or Max_Rows. Range modes keep the given bounds, and any other mode
        /// yields a null range.
        /// </summary>
        private void SendMsgMessage(int TopRow, int LeftCol, int BottomRow, int RightCol, out TFlxInsertMode Changes, out TXlsCellRange Secondaries)
		{
		    switch (SendFailureIn)
			{
				case TFlxInsertMode.ShiftRowDown:
					Changes = TFlxInsertMode.ShiftRangeDown;
					Secondaries = new TXlsCellRange(TopRow, 1, BottomRow, checked(FlxConsts.Max_Columns + 1));
					break;
				
				case TFlxInsertMode.ShiftColRight:
					Changes = TFlxInsertMode.ShiftRangeRight;
					Secondaries = new TXlsCellRange(1, LeftCol, checked(FlxConsts.Max_Rows + 1), RightCol);
					break;

                case TFlxInsertMode.ShiftRangeDown:
                case TFlxInsertMode.ShiftRangeRight:
					Changes = SendFailureIn;
					Secondaries = new TXlsCellRange(TopRow, LeftCol, BottomRow, RightCol);
					break;

                default:
                    Changes =  SendFailureIn;
                    Secondaries = null;
                    break;
            }
		}
    }
}
