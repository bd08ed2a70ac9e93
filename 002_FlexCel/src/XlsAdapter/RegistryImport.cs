/*
 * Keeps a drawing object's anchor as start and end cells with offsets in fractions of a cell
 * (column offsets up to 1024, row offsets up to 255), and keeps it consistent when rows or columns
 * change. CanTemplate turns the cell anchor into distances through the column and row sizes given
 * by a DatePrompt and stores them in BestFitMask; ProcessOptions later turns those distances back
 * into cells, so resizing rows or columns moves or stretches the object according to the anchor
 * type in the low two bits of RemoteEndPoint. GetThreeArgs and StringTest1 write and read the same
 * 18-byte layout. When Img is set most positioning steps are skipped.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#region RegistryImport
	internal class RegistryImport: TimerData
	{
		#region private variables

		/// <summary>
		/// Anchor flags; only the low two bits pick the anchor type (see ConnectersFor), and the
		/// whole value is stored at byte 0 of the record.
		/// </summary>
		private int RemoteEndPoint;
		/// <summary>
		/// Row2 and Dy2 are the end row and its offset, Depth2 the end column, ImplicitRole and
		/// Lock the start and end column offsets, and CancelButton the start row offset; the start
		/// row and column live in the inherited Persistence and PopReceipt.
		/// </summary>
		private int Row2;
		private int ImplicitRole;
		private int Depth2;
		private int Dy2;
		private int Lock;
		private int CancelButton;
		/// <summary>
		/// Taken from the anchor's ChartCoords by StringRepeat; when true, the shifting, refitting
		/// and clamping steps return early.
		/// </summary>
		private bool Img;
		/// <summary>
		/// When set, PostJson and EvaluateRules both return false whatever the position.
		/// </summary>
		internal bool UrlModifier;
		private GsaIcamProfile AnchorUnfold = GsaIcamProfile.IsImplicit;
		/// <summary>
		/// Distances saved by CanTemplate in the order column start, row start, column end, row
		/// end; CanTemplate leaves it untouched for MoveAndResize, and ProcessOptions does nothing
		/// while it is null.
		/// </summary>
		private RootNamespace BestFitMask;
		#endregion

		#region Constructor
		internal RegistryImport(OAuthToken TypAdr, NewDelegate effectiveVisitor, FileMetadata ftype, ServiceRemoved internalUri, bool scale)
			: base(TypAdr, effectiveVisitor, ftype, internalUri)
		{
			Img = scale;
		}
        /// <summary>
        /// StringRepeat runs without a DatePrompt here, so it only copies and normalizes the
        /// anchor, and it replaces the constructor's SourceLineGap with the anchor's ChartCoords;
        /// distances are saved only when Implicit asks for CanTemplate.
        /// </summary>
        internal static RegistryImport FiltersTest(TClientAnchor source1, OAuthToken Hdl, NewDelegate eventSink, FileMetadata Len, ServiceRemoved InPose, DatePrompt StyleFont, bool Implicit, bool SourceLineGap)
		{
			RegistryImport ret = new RegistryImport(Hdl, eventSink, Len, InPose, SourceLineGap);
			ret.StringRepeat(source1, null);
			ret.AnchorUnfold = source1.Unfold;
			ret.DefaultAccept = ret.StartVC;
			if (Implicit) ret.CanTemplate(StyleFont);
			return ret;
		}
		#endregion

		#region Override
        /// <summary>
        /// Unless Img is set, the copy is shifted by t rows and Row1 columns, then made the
        /// Homepage of its reader and given saved positions from BestFitMask.Subtraction(). Unless
        /// this object is a comment, the copy is refit from those distances with
        /// Keywords.VisibleObjects, so a non-resizing anchor keeps its size at the new place.
        /// </summary>
        protected override VenuePage OnExpanding(int t, int Row1, FileMetadata AltData, NewDelegate PEFilePath, HorzJoinRec Keywords)
        {
            RegistryImport ret = (RegistryImport)base.OnExpanding(t, Row1, AltData, PEFilePath, Keywords);
            ret.BeginInvoke();
            ((SeqReadResult)ret.BeginColumn).Homepage = ret;
            if (!Img)
            {
                ret.Persistence += t;
                ret.PopReceipt += Row1;
                ret.Row2 += t;
                ret.Depth2 += Row1;
            }

            if (BestFitMask != null)
            {
                ret.BestFitMask = (RootNamespace)BestFitMask.Subtraction();
            }

            if (!ValuesFor())
                ret.ProcessOptions(Keywords.VisibleObjects);

            return ret;
        }

		/// <summary>
		/// True only when NotNullTwo is a SeqReadResult whose Truncator reports
		/// TObjectType.Comment; several steps below skip refitting in that case.
		/// </summary>
		public override bool ValuesFor()
		{
			SeqReadResult sc = NotNullTwo as SeqReadResult;
			return sc != null && sc.Truncator.AttachTo().DirectlyToMe == TObjectType.Comment;
		}

		/// <summary>
		/// Builds the 18-byte record: flags at 0, then start column, its offset, start row, its
		/// offset, end column, end offset, end row and end offset at 2 to 16. It works on local
		/// copies, so clamping for output never changes the fields.
		/// </summary>
		internal override byte[] GetThreeArgs(DatePrompt TypeMaps)
		{
			byte[] ret = new byte[18];
			MergeResult.EditColor(ret, 0, RemoteEndPoint);
			int r3 = Persistence; int r4 = Row2; int c3 = PopReceipt; int c4 = Depth2; int lc = ImplicitRole; int tc = CancelButton; int rc = Lock; int br = Dy2;
			if (Img)
			{
				FoeList.TestEventFlow(ref r3, ref tc);
				FoeList.TestEventFlow(ref c3, ref lc);
				FoeList.TestEventFlow(ref r4, ref br);
				FoeList.TestEventFlow(ref c4, ref rc);
			}
			else
			{
				FoeList.Properties(r3);
				int checkCol = c3;
				// A start column of 256 is checked as 255.
				if (checkCol == 256) checkCol--;
				FoeList.ToOwinApp(checkCol);

				// Runs between the two checks, so the end row and column are checked after
				// clamping.
				SetTimeToLive(TypeMaps, ref r3, ref r4, ref c3, ref c4, ref lc, ref tc, ref rc, ref br);

				FoeList.Properties(r4);
				FoeList.ToOwinApp(c4);
			}


			MergeResult.EditColor(ret, 2, c3);
			MergeResult.EditColor(ret, 4, lc);
			MergeResult.EditColor(ret, 6, r3);
			MergeResult.EditColor(ret, 8, tc);
			MergeResult.EditColor(ret, 10, c4);
			MergeResult.EditColor(ret, 12, rc);
			MergeResult.EditColor(ret, 14, r4);
			MergeResult.EditColor(ret, 16, br);
			return ret;
		}

		/// <summary>
		/// When the end passes row 65535 or column 255, it is pinned to the last cell with full
		/// offset; given a DatePrompt, the start is recomputed by walking back from row 65536 or
		/// column 256 by the object's size, so the object keeps its height or width.
		/// </summary>
		private void SetTimeToLive(DatePrompt disp, ref int r1, ref int r2, ref int c1, ref int c2, ref int dx1, ref int dy1, ref int dx2, ref int dy2)
		{
			if (r2 > 65535)
			{
                if (disp != null)
                {
                    long x1 = 0;
                    long x2 = 0;
                    TestLength9(disp, this.Persistence, this.Persistence, this.CancelButton, out x1);
                    TestLength9(disp, this.Persistence, this.Row2, this.Dy2, out x2);
                    long dRow;
                    // x1 - x2 is minus the distance from start to end, so the search walks
                    // backwards from the limit.
                    TestBeginArray(disp, 65536, false, x1 - x2, out r1, out dy1, out dRow);
                }
				r2 = 65535;
				dy2 = 255;
			}

			if (c2 > 255)
			{
                if (disp != null)
                {
                    long x1 = 0;
                    long x2 = 0;
                    ValidateChange(disp, this.PopReceipt, this.PopReceipt, this.ImplicitRole, out x1);
                    ValidateChange(disp, this.PopReceipt, this.Depth2, this.Lock, out x2);
                    long dCol;
                    IsSingular(disp, 256, false, x1 - x2, out c1, out dx1, out dCol);
                }
				c2 = 255;
				dx2 = 1024;
			}
		}

		/// <summary>
		/// Low bits 0 and 1 both map to MoveAndResize, 2 to MoveAndDontResize and 3 to
		/// DontMoveAndDontResize.
		/// </summary>
		private TFlxAnchorType ConnectersFor
		{
			get
			{
				switch (RemoteEndPoint & 3)
				{
				case 0:
				case 1: return TFlxAnchorType.MoveAndResize;
				case 2: return TFlxAnchorType.MoveAndDontResize;
				default: return TFlxAnchorType.DontMoveAndDontResize;
				}
			}
		}

        /// <summary>
        /// Distance from the start of column x1 to offset dx inside column x2, a full column
        /// counting as its GetConversion width times 1024; negative when x2 is before x1. Example:
        /// x1 = 2, x2 = 4, dx = 512, widths 10: 2 * 10240 + 5120 = 25600.
        /// </summary>
        private void ValidateChange(DatePrompt a, int x1, int x2, int dx, out long lenInEMU)
        {
            lenInEMU = 0;
            for (int i = x1; i < x2; i++)
            {
                lenInEMU += a.GetConversion(i, true) * 1024;
            }

            for (int i = x1; i > x2; i--)
            {
                lenInEMU -= a.GetConversion(i - 1, true) * 1024;
            }

            lenInEMU += a.GetConversion(x2, true) * dx;
        }

        /// <summary>
        /// Row counterpart: NormalMode1's span from Pen2 to Eclsize plus FormatSpeed of row Eclsize
        /// times the offset Liner.
        /// </summary>
        private void TestLength9(DatePrompt disp, int Pen2, int Eclsize, int Liner, out long p2p)
        {
            p2p = disp.NormalMode1(Pen2, Eclsize);
            p2p += disp.FormatSpeed(Eclsize, true) * Liner;         //fraction of last col/row.
        }
        /// <summary>
        /// Inverse of ValidateChange: finds the column and 0..1024 offset lying lenInEMU from the
        /// start of column x1. Forward it adds whole columns until the sum passes the length and
        /// steps back one; backward it subtracts columns until the sum is at or below it. Example
        /// from x1 = 0, widths 10, length 25600: sums 10240, 20480, 30720 stop at 3, back to column
        /// 2, offset (25600 - 20480) / 10 = 512. With ShowChildrenOf the column stays x1.
        /// newstartseldelta gets the distance to the found column's start.
        /// </summary>
        private void IsSingular(DatePrompt a, int x1, bool ShowChildrenOf, long lenInEMU, out int newendsel, out int newendselOffset, out long newstartseldelta)
        {
            int newEnd = x1;
            long sum = 0;
            long sumOld = 0;

            if (!ShowChildrenOf)
            {
                if (lenInEMU >= 0)
                {
                    while (newEnd <= FlxConsts.Max_Columns && sum <= lenInEMU)
                    {
                        sumOld = sum;
                        sum += a.GetConversion(newEnd, true) * 1024;
                        newEnd++;
                    }
                    newEnd--;
                }
                else
                {
                    while (newEnd > 0 && sum > lenInEMU)
                    {
                        sum -= a.GetConversion(newEnd - 1, true) * 1024;
                        sumOld = sum;
                        newEnd--;
                    }
                }
            }
            else
            {
                newEnd = x1;
            }
            newendsel = newEnd;
            newstartseldelta = sumOld;

            if (newEnd < 0)
            {
                newendsel = 0;
                newendselOffset = 0;
                return;
            }
            double colWidth = a.GetConversion(newEnd, true);

            // A zero-width column gives offset 0 instead of dividing by zero.
            if (a.GetConversion(newEnd, true) > 0)
            {
                newendselOffset = (int)Math.Round((lenInEMU - sumOld) / colWidth);
            }
            else
            {
                newendselOffset = 0;
            }
            if (newendselOffset > 1024) newendselOffset = 1024;
            if (newendselOffset < 0) newendselOffset = 0;
        }

        /// <summary>
        /// Same search for rows, using FormatSpeed times 255 per row, Max_Rows as the forward limit
        /// and offsets clamped to 0..255.
        /// </summary>
        private void TestBeginArray(DatePrompt TestModelMsg, int TopDelta, bool RawBufferKnown, long sinceTopEMU, out int newendsel, out int newendselOffset, out long newstartseldelta)
		{
			int newEnd = TopDelta;
			long sum = 0;
			long sumOld = 0;

			if (!RawBufferKnown)
			{
				if (sinceTopEMU >= 0)
				{
					while (newEnd <= FlxConsts.Max_Rows && sum <= sinceTopEMU)
					{
						sumOld = sum;
						sum += TestModelMsg.FormatSpeed(newEnd, true) * 255;
						newEnd++;
                    }
                    newEnd--;
                }
				else
				{
					while (newEnd > 0 && sum > sinceTopEMU)
					{
						sum -= TestModelMsg.FormatSpeed(newEnd - 1, true) * 255;
						sumOld = sum;
						newEnd--;
					}
				}
			}
			else
			{
				newEnd = TopDelta;
			}
			newendsel = newEnd;
			newstartseldelta = sumOld;

			if (newEnd < 0)
			{
				newendsel = 0;
				newendselOffset = 0;
				return;
			}
			double rowHeight = TestModelMsg.FormatSpeed(newEnd, true);

			if (TestModelMsg.FormatSpeed(newEnd, true) > 0)
			{
				newendselOffset = (int)Math.Round((sinceTopEMU - sumOld) / rowHeight);
			}
			else
			{
				newendselOffset = 0;
			}
			if (newendselOffset > 255) newendselOffset = 255;
			if (newendselOffset < 0) newendselOffset = 0;
        }
		
		/// <summary>
		/// Saves the anchor as distances for later refitting. MoveAndDontResize keeps the start
		/// offsets inside the start cell and the end distances from the start cell, so their
		/// difference is the object's size; DontMoveAndDontResize keeps all four measured from
		/// column 0 and row 0.
		/// </summary>
		internal override void CanTemplate(DatePrompt disp)
		{
			if (Img) return;
            if (disp == null) return;
            base.CanTemplate(disp);

			TFlxAnchorType ancType = ConnectersFor;
			switch(ancType)
			{
				case TFlxAnchorType.MoveAndDontResize:
				{
					long x1_1 = 0;
					long x2_1 = 0;
					long x1_2 = 0;
					long x2_2 = 0;
					ValidateChange(disp, this.PopReceipt, this.PopReceipt, this.ImplicitRole, out x1_1);
					TestLength9(disp, this.Persistence, this.Persistence, this.CancelButton, out x2_1);
					ValidateChange(disp, this.PopReceipt, this.Depth2, this.Lock, out x1_2);
					TestLength9(disp, this.Persistence, this.Row2, this.Dy2, out x2_2);
                    BestFitMask = new RootNamespace(ancType, x1_1, x2_1, x1_2, x2_2);
                    break;
				}
				case TFlxAnchorType.DontMoveAndDontResize:
				{
					long x1_1 = 0;
					long x1_2 = 0;
					long x2_1 = 0;
					long x2_2 = 0;
					ValidateChange(disp, 0, this.PopReceipt, this.ImplicitRole, out x1_1);
					TestLength9(disp, 0, this.Persistence, this.CancelButton, out x2_1);

                    long dist_x1_1_2;
                    long dist_x2_1_2;
                    ValidateChange(disp, this.PopReceipt, this.PopReceipt, this.ImplicitRole, out dist_x1_1_2);
                    TestLength9(disp, this.Persistence, this.Persistence, this.CancelButton, out dist_x2_1_2);
                    ValidateChange(disp, this.PopReceipt, this.Depth2, this.Lock, out x1_2);
                    // Turns the end distance measured from the start column into one measured from
                    // column 0 by adding the start point's distance from the origin.
                    x1_2 += (x1_1 - dist_x1_1_2);
                    TestLength9(disp, this.Persistence, this.Row2, this.Dy2, out x2_2);
                    x2_2 += (x2_1 - dist_x2_1_2);

					BestFitMask = new RootNamespace(ancType, x1_1, x2_1, x1_2, x2_2);
					break;
				}
				default:
					break;
			}
		}

        internal override void ProcessOptions(DatePrompt InOut)
		{
			if (Img) return;

            if (InOut == null)
                return;
            if (BestFitMask == null)
                return;

			TFlxAnchorType ancType = ConnectersFor;
			switch(ancType)
			{
				// Keeps the start cell, re-derives its offsets from the saved in-cell distances,
				// places the end at start plus the saved width and height, then saves again.
				// Example: a saved offset 5120 in a column now 20 wide gives dx 256 instead of
				// 512.
				case TFlxAnchorType.MoveAndDontResize:
				{
					int col1, r1, dx, dy;
					long d;
                    long x1 = (long)BestFitMask.StartDateTime - (long)BestFitMask.SignUpLinkText;
                    long x2 = (long)BestFitMask.CreatingStream - (long)BestFitMask.CorDebug;

                    // A zero-width start column or zero-height start row keeps its old offset.
                    if (InOut.GetConversion(PopReceipt, true) != 0)
					{
                        IsSingular(InOut, PopReceipt, true, BestFitMask.SignUpLinkText, out col1, out dx, out d);
						PopReceipt = col1;
						ImplicitRole = dx;
					}

                    if (InOut.FormatSpeed(Persistence, true) != 0)
					{
                        TestBeginArray(InOut, Persistence, true, BestFitMask.CorDebug, out r1, out dy, out d);
						Persistence = r1;
						CancelButton = dy;
					}

					long x1_1;
                    ValidateChange(InOut, PopReceipt, PopReceipt, ImplicitRole, out x1_1);
					long x2_1;
                    TestLength9(InOut, Persistence, Persistence, CancelButton, out x2_1);

                    IsSingular(InOut, PopReceipt, false, x1 + x1_1, out col1, out dx, out d);
					Depth2 = col1;
					Lock = dx;

                    TestBeginArray(InOut, Persistence, false, x2 + x2_1, out r1, out dy, out d);
					Row2 = r1;
					Dy2 = dy;
					CanTemplate(InOut);
					break;
				}
				// Places all corners from the absolute distances; d from the first search is the
				// distance to the start column, so the end search starts there with the remainder.
				case TFlxAnchorType.DontMoveAndDontResize:
				{
					int col1, r1, dx, dy;
					long d;
					IsSingular(InOut, 0, false, BestFitMask.SignUpLinkText, out col1, out dx, out d);
					PopReceipt = col1;
					ImplicitRole = dx;

					long x1_2;
                    IsSingular(InOut, col1, false, (long)BestFitMask.StartDateTime - d, out col1, out dx, out x1_2);
					Depth2 = col1;					Lock = dx;

					long x1_1;
                    TestBeginArray(InOut, 0, false, BestFitMask.CorDebug, out r1, out dy, out x1_1);
					Persistence = r1;
					CancelButton = dy;

					long x2_2;
                    TestBeginArray(InOut, r1, false, (long)BestFitMask.CreatingStream - x1_1, out r1, out dy, out x2_2);
					Row2 = r1;					Dy2 = dy;

					break;
				}
			}
		}

		/// <summary>
		/// Expresses the anchor as distances from column TimeEnd + 1 and row TimeNow; InferType
		/// turns such distances back into cells when given the same host row and column. With Img
		/// the raw cells are returned.
		/// </summary>
		internal RootNamespace ContainsValue(DatePrompt InOut, int TimeNow, int TimeEnd)
		{
			if (Img)
				return new RootNamespace(ConnectersFor, PopReceipt, Persistence, Depth2, Row2);

			long x1_1 = 0;
			long x1_2 = 0;
			long x2_1 = 0;
			long x2_2 = 0;
            ValidateChange(InOut, TimeEnd + 1, this.PopReceipt, this.ImplicitRole, out x1_1);
            TestLength9(InOut, TimeNow, this.Persistence, this.CancelButton, out x2_1);
            ValidateChange(InOut, TimeEnd + 1, this.Depth2, this.Lock, out x1_2);
            TestLength9(InOut, TimeNow, this.Row2, this.Dy2, out x2_2);
			return new RootNamespace(ConnectersFor, x1_1, x2_1, x1_2, x2_2);
		}

		internal void InferType(RootNamespace anchor, DatePrompt InOut, int hostFromRow, int hostFromCol)
		{
			if (Img)
				return;

            int r1, col1, dx, dy;
            long d;
            // Both column searches start from hostFromCol + 1, the same origin ContainsValue
            // measures from.
            IsSingular(InOut, hostFromCol + 1, false, anchor.SignUpLinkText, out col1, out dx, out d);
			PopReceipt = col1;
			ImplicitRole = dx;
            TestBeginArray(InOut, hostFromRow, false, anchor.CorDebug, out r1, out dy, out d);
			Persistence = r1;
			CancelButton = dy;
            IsSingular(InOut, hostFromCol + 1, false, anchor.StartDateTime, out col1, out dx, out d);
			Depth2 = col1;			Lock = dx;
            TestBeginArray(InOut, hostFromRow, false, anchor.CreatingStream, out r1, out dy, out d);
			Row2 = r1;			Dy2 = dy;
		}

        internal TClientAnchor GetPinvokeMap()
        {
            // The whole RemoteEndPoint value is cast to the anchor type, not just its low bits.
            TClientAnchor ret = new TClientAnchor(this.Img, (TFlxAnchorType)RemoteEndPoint, Persistence, CancelButton, PopReceipt, ImplicitRole, Row2, Dy2, Depth2, Lock);
            ret.Unfold = AnchorUnfold;
            return ret;
        }


		/// <summary>
		/// Loads every field from a TClientAnchor, Img included. With a DatePrompt it saves
		/// distances unless the object is a comment, in which case it returns before ReadBlobIndex
		/// normalizes the end.
		/// </summary>
		internal void StringRepeat(TClientAnchor anchor, DatePrompt disp)
		{
			AnchorUnfold = anchor.Unfold;
			this.RemoteEndPoint = (int)anchor.AnchorType; 
			this.Persistence = anchor.Row1; this.CancelButton = anchor.Dy1;
			this.Row2 = anchor.Row2; this.Dy2 = anchor.Dy2; this.PopReceipt = anchor.Col1; this.ImplicitRole = anchor.Dx1;
			this.Depth2 = anchor.Col2; this.Lock = anchor.Dx2;
            this.Img = anchor.ChartCoords;
			if (disp != null)
			{
				if (ValuesFor()) return;
				CanTemplate(disp);
			}
			ReadBlobIndex();
		}

		/// <summary>
		/// Adjusts the anchor for rows or columns inserted or deleted in tr; nothing happens for
		/// Img or when the end lies above or left of the range.
		/// </summary>
		internal override void IsDirty(TXlsCellRange tr, int rowOfsDeletion, int colOfsDeletion, HorzJoinRec ft, bool drawingOnly)
		{
			if (Img) return;
            if (Row2 < tr.Top || Depth2 < tr.Left) return;
			base.IsDirty(tr, rowOfsDeletion, colOfsDeletion, ft, drawingOnly);
            if (ft.AnyString != ft.Ptrmode)
                return;
			
			int newAnchor = RemoteEndPoint;
			// drawingOnly treats the object as move-but-don't-resize and makes both shifts below
			// unconditional.
			if (drawingOnly) newAnchor = 2;
			
			switch (newAnchor & 3)
			{
                default:
                    return;
                // Shifts each corner on its own, so the object can grow or shrink; when a shifted
                // value would fall before the range's top or left, that corner's offset becomes 0.
                case 0:
                    {
                        if (Persistence >= tr.Top && PopReceipt >= tr.Left && PopReceipt <= tr.Right)
                        {
                            int newRow = Persistence + rowOfsDeletion * tr.RowCount;
                            Persistence = MergeResult.PushPosition(Persistence, newRow - Persistence, FlxConsts.Max_Rows, tr.Top);
                            if (newRow < tr.Top) CancelButton = 0;
                        }

                        if (PopReceipt >= tr.Left && PopReceipt <= tr.Right)
                        {
                            int newRow2 = Row2 + rowOfsDeletion * tr.RowCount;
                            Row2 = MergeResult.PushPosition(Row2, newRow2 - Row2, FlxConsts.Max_Rows, tr.Top);
                            if (newRow2 < tr.Top) Dy2 = 0;
                        }

                        if (PopReceipt >= tr.Left && Persistence >= tr.Top && Persistence <= tr.Bottom)
                        {
                            int newCol = PopReceipt + colOfsDeletion * tr.ColCount;
                            PopReceipt = MergeResult.PushPosition(PopReceipt, newCol - PopReceipt, FlxConsts.Max_Columns, tr.Left);
                            if (newCol < tr.Left) ImplicitRole = 0;
                        }

                        if (Persistence >= tr.Top && Persistence <= tr.Bottom)
                        {
                            int newCol2 = Depth2 + colOfsDeletion * tr.ColCount;
                            Depth2 = MergeResult.PushPosition(Depth2, newCol2 - Depth2, FlxConsts.Max_Columns, tr.Left);
                            if (newCol2 < tr.Left) Lock = 0;
                        }
                        return;
                    }
                // The start is shifted and the end follows by the same amount, keeping the size.
                case 1:
                case 2:
                    {
                        if ((Persistence >= tr.Top && PopReceipt >= tr.Left && PopReceipt <= tr.Right) || drawingOnly)
                        {
                            int oldRow = Persistence;
                            Persistence = MergeResult.PushPosition(Persistence, rowOfsDeletion * tr.RowCount, FlxConsts.Max_Rows, tr.Top);
                            Row2 = MergeResult.PushPosition(Row2, Persistence - oldRow, FlxConsts.Max_Rows, Persistence);
                        }

                        if ((PopReceipt >= tr.Left && Persistence >= tr.Top && Persistence <= tr.Bottom) || drawingOnly)
                        {
                            int oldCol = PopReceipt;
                            PopReceipt = MergeResult.PushPosition(PopReceipt, colOfsDeletion * tr.ColCount, FlxConsts.Max_Columns, tr.Left);
                            Depth2 = MergeResult.PushPosition(Depth2, PopReceipt - oldCol, FlxConsts.Max_Columns, PopReceipt);
                        }

                        // After shifting, the object is refit from saved distances except when it
                        // lies inside or past whole affected rows or columns, sits right of a row
                        // change or below a column change, or is a comment.
                        bool rowsMoved = (rowOfsDeletion != 0);
                        bool wholeRowsOrCols = (tr.Left <= 0 && tr.Right >= FlxConsts.Max_Columns) || (tr.Top <= 0 && tr.Bottom >= FlxConsts.Max_Rows);
                        bool inside = Persistence >= tr.Top && Row2 <= tr.Bottom && PopReceipt >= tr.Left && Depth2 <= tr.Right;
                        bool below = (Persistence > tr.Bottom && Row2 < FlxConsts.Max_Rows);
                        bool atRight = (PopReceipt > tr.Right && Depth2 < FlxConsts.Max_Columns);

                        if (wholeRowsOrCols && (inside || atRight || below))
                            return;
                        if (!wholeRowsOrCols && rowsMoved && atRight)
                            return;
                        if (!rowsMoved && below)
                            return;
                        if (ValuesFor())
                            return;
                        ProcessOptions(ft.VisibleObjects);
                        return;
                    }
				// Non-moving anchors are always refit from their saved absolute distances, so they
				// stay at the same place on the sheet.
				case 3:
					if (ValuesFor()) return;
					ProcessOptions(ft.VisibleObjects);
					return;
				}

		}

		/// <summary>
		/// Shifts both row fields by VCount and both column fields by VShift for moving anchors;
		/// non-moving anchors and Img objects stay put.
		/// </summary>
		internal void GetConfigFile(int VCount, int VShift, HorzJoinRec ft)
		{
			if (Img || ft.AnyString != ft.Ptrmode) return;
            switch (ConnectersFor)
            {
                case TFlxAnchorType.MoveAndResize:
                case TFlxAnchorType.MoveAndDontResize:
					Persistence = MergeResult.PushPosition(Persistence, VCount, FlxConsts.Max_Rows, 0);
					Row2 = MergeResult.PushPosition(Row2, VCount, FlxConsts.Max_Rows, 0);
					PopReceipt = MergeResult.PushPosition(PopReceipt, VShift, FlxConsts.Max_Columns, 0);
					Depth2 = MergeResult.PushPosition(Depth2, VShift, FlxConsts.Max_Columns, 0);
                    break;
                case TFlxAnchorType.DontMoveAndDontResize:
					break;
            }
		}

        /// <summary>
        /// Orders against another RegistryImport by the base comparison, then flags, start row,
        /// start column, end row, end column, the four offsets and Img; any other type gives -1.
        /// </summary>
        internal override int BlockCreate(VenuePage IsCount)
        {
            RegistryImport obj = IsCount as RegistryImport;
            if (obj == null) return -1;
            int c = base.BlockCreate(IsCount);
            if (c != 0) return c;

            c = RemoteEndPoint.CompareTo(obj.RemoteEndPoint);
            if (c != 0) return c;
            c = Persistence.CompareTo(obj.Persistence);
            if (c != 0) return c;
            c = PopReceipt.CompareTo(obj.PopReceipt);
            if (c != 0) return c;
            c = Row2.CompareTo(obj.Row2);
            if (c != 0) return c;
            c = Depth2.CompareTo(obj.Depth2);
            if (c != 0) return c;
            c = ImplicitRole.CompareTo(obj.ImplicitRole);
            if (c != 0) return c;
            c = CancelButton.CompareTo(obj.CancelButton);
            if (c != 0) return c;
            c = Lock.CompareTo(obj.Lock);
            if (c != 0) return c;
            c = Dy2.CompareTo(obj.Dy2);
            if (c != 0) return c;

            c = Img.CompareTo(obj.Img);
            if (c != 0) return c;
            return 0;
        }

        /// <summary>
        /// Reads the layout GetThreeArgs writes, passing MoveCaretLeft each field with its byte
        /// offset, upper value and the buffer length.
        /// </summary>
        internal override void StringTest1(byte[] FDest)
		{
			int Pos = FDest.Length;
			MoveCaretLeft(ref RemoteEndPoint, FDest, 0, 65535, Pos);
			MoveCaretLeft(ref PopReceipt, FDest, 2, 65535, Pos);
			MoveCaretLeft(ref ImplicitRole, FDest, 4, 1024, Pos);
			MoveCaretLeft(ref Persistence, FDest, 6, 65535, Pos);
			MoveCaretLeft(ref CancelButton, FDest, 8, 255, Pos);
			MoveCaretLeft(ref Depth2, FDest, 10, 65535, Pos);
			MoveCaretLeft(ref Lock, FDest, 12, 1024, Pos);
			MoveCaretLeft(ref Row2, FDest, 14, 65535, Pos);
			MoveCaretLeft(ref Dy2, FDest, 16, 255, Pos);

			if (Img)
			{
				// For Img the cell fields are narrowed to signed 16 bits, so 65535 becomes -1.
				Persistence = (short)Persistence; PopReceipt = (short)PopReceipt; Row2 = (short)Row2;	Depth2 = (short)Depth2;
			}

			ReadBlobIndex();
		}

		/// <summary>
		/// Keeps the end at or after the start: row1 5 dy1 100 with row2 5 dy2 40 becomes row2 5
		/// dy2 100, and columns work the same way.
		/// </summary>
		private void ReadBlobIndex()
		{
			if (Row2 < Persistence || (Row2 == Persistence && Dy2 < CancelButton))
			{
				Row2 = Persistence; Dy2 = CancelButton;
			}

			if (Depth2 < PopReceipt || (Depth2 == PopReceipt && Lock < ImplicitRole))
			{
				Depth2 = PopReceipt;	Lock = ImplicitRole;
			}
		}
		/// <summary>
		/// inRange is true when all four cells lie inside the bounds, and always for Img; the
		/// result is true only for inside objects whose low flag bits are 0 or 2, or 3 when vert is
		/// set.
		/// </summary>
		internal override bool PostJson(bool vert, int tr, int br, int lc, int rc, out bool inRange)
		{
			if (Img) { inRange = true; return false; }
			inRange = Persistence >= tr && Row2 <= br &&	PopReceipt >= lc && Depth2 <= rc;
            if (UrlModifier) return false;
			return ((RemoteEndPoint & 3) == 0 || (RemoteEndPoint & 3) == 2 || (vert && (RemoteEndPoint & 3) == 3)) && inRange;
		}

		/// <summary>
		/// True only for a moving anchor, neither Img nor UrlModifier, whose cells lie wholly
		/// inside the bounds.
		/// </summary>
		internal override bool EvaluateRules(int tr, int br, int lc, int rc)
		{
			if (Img)
				return false;

            if (UrlModifier)
                return false;

            if (ConnectersFor == TFlxAnchorType.DontMoveAndDontResize) return false;

            return (Persistence >= tr && Row2 <= br && PopReceipt >= lc && Depth2 <= rc);
		}

		#endregion
	}
	#endregion

}
