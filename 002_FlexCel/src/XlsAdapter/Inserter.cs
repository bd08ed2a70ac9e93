/*
 * Keeps the selection of each of a sheet's four panes. ValueMapping holds one optional Inserter
 * per pane, indexed by the pane's numeric value 0-3. Each Inserter holds its pane's active cell,
 * active range index and selected ranges. UpdateTrigger decides which panes count for a window,
 * and both TestAmbiguous (sizing) and ArrayFor (writing) apply it, so the size and the output
 * cover the same panes. Inserter splits large selections into 0x1D records of up to 1367 ranges
 * through NextRecordSize, which both StopListening and RemoveHwndHook use.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Selections of the four panes of a sheet.
	/// </summary>
    internal class ValueMapping
	{
		/// <summary>
		/// A null slot means the pane has no selection.
		/// </summary>
		private readonly Inserter[] Panes;

		#region Public
		/// <summary>
		/// Creates an empty set of selections.
		/// </summary>
		internal ValueMapping()
		{
			Panes = new Inserter[4];
		}

        /// <summary>
        /// Deep copy: each pane goes through Inserter.ItemEqual2, which clones each range. A null
        /// argument gives null.
        /// </summary>
        internal static ValueMapping IsSaneTest(ValueMapping Other)
		{
			if (Other == null) return null;
			ValueMapping Result = new ValueMapping();
			for (int i = 0; i <  Result.Panes.Length; i++)
			{
                Result.Panes[i] = Inserter.ItemEqual2(Other.Panes[i]);
			}

			return Result;
		}


        /// <summary>
        /// Sums the record sizes of the panes that ArrayFor would write, using the same
        /// UpdateTrigger filter.
        /// </summary>
        internal long TestAmbiguous(OperationItem Window)
		{
			long Result = 0;
			for (int i = 0; i < Panes.Length; i++)
			{
				if (UpdateTrigger(TextProperty[i], Window)) 
					Result += Panes[(int)TextProperty[i]].StopListening();
			}

			return  Result;
		}
		#endregion

		#region Private

        /// <summary>
        /// Returns false for an empty pane or a missing window. Otherwise, when
        /// PageSize.SendQueueSize is set, only the pane that DefaultVersion.OpenStream reports
        /// counts. With no DefaultVersion, only UpperLeft counts. In the remaining case
        /// DefaultVersion.AddToken decides.
        /// </summary>
        internal bool UpdateTrigger(TPanePosition Pane, OperationItem Window)
		{
			if (Panes[(int)Pane] == null || Window == null) return false;
			if (Window.PageSize.SendQueueSize)
			{
				if (Window.DefaultVersion == null) return false;
				else return Pane == Window.DefaultVersion.OpenStream();
			}
			else if (Window.DefaultVersion == null) 
			{
				if (Pane  == TPanePosition.UpperLeft) return true;
				return false;
			}
			else
				return Window.DefaultVersion.AddToken(Pane);
		}

        /// <summary>
        /// Adds a selection read from a file. Pane numbers outside 0-3 are ignored, and the pane's
        /// slot is created on first use.
        /// </summary>
        internal void StopWatching(MvxSourceStep Selection)
		{
			int P = (int)Selection.IsHoisted;
			if (P < 0 || P > 3) return;
			if (Panes[P] == null) Panes[P] = new Inserter();
			Panes[P].GetNextRVA(Selection);
		}

        /// <summary>
        /// Replaces a pane's selection, creating its slot if needed. Pane numbers outside 0-3 are
        /// ignored.
        /// </summary>
        internal void AddModule(TPanePosition Pane, TXlsCellRange[] Selection, int ActiveRow, int ActiveCol, int ActiveIndex)
		{
			int P = (int)Pane;
			if (P < 0 || P > 3) return;
			if (Panes[P] == null) Panes[P] = new Inserter();
			Panes[P].LoadPTables(Selection, ActiveRow, ActiveCol, ActiveIndex);
		}

		private Inserter GetPane(TPanePosition Pane)
		{
			int P = (int)Pane;
			if (P < 0 || P > 3) return null;
			if (Panes[P] == null) return null;
			return Panes[P];
		}

		/// <summary>
		/// A pane without a selection gives null here and in UpdateTab, and 0 from IsSpecial.
		/// </summary>
		internal TXlsCellRange[] SetIsAssigned(TPanePosition Navigate)
		{
			Inserter R = GetPane(Navigate);
			if (R == null) return null;
			return R.BuildModules();
		}

		internal TCellAddress UpdateTab(TPanePosition CurrentQueue)
		{
			Inserter R = GetPane( CurrentQueue);
			if (R == null) return null;
			return R.ParseOnes();
		}
		
		internal int IsSpecial(TPanePosition PaddingRight)
		{
			Inserter R = GetPane( PaddingRight);
			if (R == null) return 0;
			return R.GetMappings();
		
		}
		internal void ArrayFor(PlainStylizer Writer, ProdTypeB  Data, OperationItem Window)
		{
			for (int i = 0; i < Panes.Length; i++)
			{
				if (UpdateTrigger(TextProperty[i], Window))
				{
					// The pane number goes into the record as a single byte.
					byte sel = checked((byte)TextProperty[i]);
					Panes[(int)TextProperty[i]].RemoveHwndHook(Writer, Data, sel);
				}
			}
			
		}

        internal void GetDataForSlot(BlobHeapBuffer writer, MyArray Globals)
        {
            // Only the LowerRight pane is written in this format.
            Inserter elem = Panes[(int)TPanePosition.LowerRight];
            if (elem == null) return;
            elem.LoadEditText(writer, Globals);
        }

        /// <summary>
        /// When KeepSplit is true, the LowerRight selection becomes the only one, moved to
        /// UpperLeft; otherwise UpperLeft's selection moves to LowerRight. The same Inserter object
        /// changes slots, and all other slots are cleared.
        /// </summary>
        internal void EmitArrayStore(bool KeepSplit)
        {
            if (KeepSplit)
            {
                //unsplit the cell.
                Panes[(int)TPanePosition.UpperLeft] = Panes[(int)TPanePosition.LowerRight];
                for (int i = 1; i < 4; i++) Panes[i] = null;
            }
            else
            {
                //Split the cell, move everything into lowerRight. We changed the order (used to be upperLeft) because some apps, specially Excel2003, 
                //would take forever trying to open a file in which the activecell did not match the spilt cell, so we put lowerRight instead.
                //Using just one cell makes it work. (notice that the row/col was 0xFFFF) when reading the file
                //with the problem, the Excel seems to freze. Ctrl-Pause showed that it was trying to recalc a workbook. Without the row/col set, it did not recalc whatever it was.
                //It does not happen when the row/col match the activecell, however, as seen in test 6748.
                Panes[(int)TPanePosition.LowerRight] = Panes[(int)TPanePosition.UpperLeft];
                for (int i = 0; i < 3; i++) Panes[i] = null;
            }
        }
        #endregion

        /// <summary>
        /// The fixed order in which panes are sized and written.
        /// </summary>
        internal static readonly TPanePosition[] TextProperty = { TPanePosition.UpperLeft, TPanePosition.UpperRight, TPanePosition.LowerLeft, TPanePosition.LowerRight };
    }
    #region Inserter
    /// <summary>
    /// One pane's selection: the 0-based active cell (ParseOnes adds 1), the position of the active
    /// range and the list of selected ranges.
    /// </summary>
    internal class Inserter
    {
        int Row, Col, ActiveRange;
        private TXlsCellRange[] Ranges;

        internal static Inserter ItemEqual2(Inserter Other)
        {
            if (Other == null) return null;
            Inserter Result = new Inserter();
            Result.Row = Other.Row;
            Result.Col = Other.Col;
            Result.ActiveRange = Other.ActiveRange;

            if (Other.Ranges == null) Result.Ranges = null;
            else
            {
                Result.Ranges = new TXlsCellRange[Other.Ranges.Length];
                for (int i = 0; i < Result.Ranges.Length; i++)
                {
                    Result.Ranges[i] = (TXlsCellRange)Other.Ranges[i].Clone();
                }
            }

            return Result;
        }

        /// <summary>
        /// Moves Pos forward by up to 1367 ranges and returns that chunk's size: 13 bytes plus 6
        /// per range. For example, with 1500 ranges the first call moves Pos from 0 to 1367 and
        /// returns 8215. The second call is capped at 133 ranges, sets Pos to 1500 and returns 811.
        /// </summary>
        private ushort NextRecordSize(ref int Pos)
        {
            if (Pos > Ranges.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);

            int count = 1367;
            Pos += count;

            int finalCount = count;
            if (Pos > Ranges.Length) { finalCount = Ranges.Length - (Pos - count); Pos = Ranges.Length; }
            return checked((ushort)(13 + finalCount * 6));
        }

        internal void RemoveHwndHook(PlainStylizer writer, ProdTypeB data, byte objectpane)
        {
            if (Ranges == null || Ranges.Length == 0) return;
            // Nothing is written when cell selections are among the excluded records.
            if ((data.EnvVariable & TExcludedRecords.CellSelection) != 0) return;
            byte[] b = new byte[1]; b[0] = objectpane;

            int i = 0;
            do
            {
                // ii marks where the chunk starts, and i - ii gives how many ranges the chunk
                // holds.
                int ii = i; ushort Length = NextRecordSize(ref i);
                // The size passed to the header is the chunk size less 4.
                writer.InitAttributes(0x1D, checked((ushort)(Length - 4)));

                writer.GetLastLine2(b, b.Length);
                writer.BreakLease(Row);
                writer.StringRepeat(Col);
                writer.MakeUsingScope(checked((ushort)ActiveRange));
                int len = i - ii;
                writer.MakeUsingScope(checked((ushort)len));

                for (int j = 0; j < len; j++)
                {
                    TXlsCellRange r = Ranges[ii + j];
                    writer.BreakLease(r.Top); writer.BreakLease(OpenIdStrings.ExpectedLength(r.Bottom)); writer.ParseAstType(r.Left); writer.ParseAstType(OpenIdStrings.JoinTest(r.Right));
                }

            } while (i < Ranges.Length);
        }


        /// <summary>
        /// Writes a single-range record only when the active cell fits within 16383 rows and 255
        /// columns. For example, Row 20000 writes nothing.
        /// </summary>
        internal void LoadEditText(BlobHeapBuffer w, MyArray Globals)
        {
            if (Row > 16383) return;
            if (Col > 255) return;

            TXlsCellRange Rc = new TXlsCellRange(Row, Col, Row, Col);
            if (Ranges != null && Ranges.Length > 0)
            {
                TXlsCellRange Rt = Ranges[0];
                // Uses the first selected range only when it is well-formed and within the same
                // limits; otherwise the record holds the active cell alone.
                if (Rt.Left >= 0 && Rt.Right <= 255 && Rt.Left <= Rt.Right && Rt.Top >= 0 && Rt.Bottom <= 16383 && Rt.Top <= Rt.Bottom) Rc = Rt;
            }

            w.IntValueConst(0x1D);
            w.ResetBatch(checked((ushort)Rc.Top));
            w.IntValueConst(checked((byte)Rc.Left));
            w.ResetBatch(checked((ushort)Rc.Bottom));
            w.IntValueConst(checked((byte)Rc.Right));

            w.ResetBatch(checked((ushort)Row));
            w.IntValueConst(checked((byte)Col));

        }


        /// <summary>
        /// Uses the same chunking as RemoveHwndHook so the computed size matches what is written.
        /// For example, 1500 ranges give 8215 + 811 = 9026.
        /// </summary>
        internal long StopListening()
        {
            if (Ranges == null || Ranges.Length == 0) return 0;
            long Result = 0;
            int i = 0;
            do
            {
                Result += NextRecordSize(ref i);
            } while (i < Ranges.Length);

            return Result;
        }


        /// <summary>
        /// The active cell and the active range come from the latest record, while its ranges are
        /// appended after the ones already held.
        /// </summary>
        internal void GetNextRVA(MvxSourceStep Selection)
        {
            Row = Selection.CurrentIndent;
            Col = Selection.KeyToken;
            TXlsCellRange[] SelRanges = Selection.PrivateGetter;
            if (Ranges == null) Ranges = SelRanges;
            else
            {
                TXlsCellRange[] Result = new TXlsCellRange[Ranges.Length + SelRanges.Length];
                Array.Copy(Ranges, 0, Result, 0, Ranges.Length);
                Array.Copy(SelRanges, 0, Result, Ranges.Length, SelRanges.Length);
                Ranges = Result;
            }

            ActiveRange = Selection.AttendeeCount;
        }

        internal TXlsCellRange[] BuildModules()
        {
            return Ranges;
        }

        internal TCellAddress ParseOnes()
        {
            return new TCellAddress(Row + 1, Col + 1);
        }

        internal int GetMappings()
        {
            // An active range position outside the list reads as 0.
            if (Ranges == null || ActiveRange >= Ranges.Length || ActiveRange < 0) return 0;
            return ActiveRange;

        }

        internal void LoadPTables(TXlsCellRange[] NewRanges, int ActiveRow, int ActiveCol, int ActiveIndex)
        {
            // A null or empty list leaves the current selection unchanged. A negative ActiveRow or
            // ActiveCol falls back to the first range's top-left corner.
            if (NewRanges == null || NewRanges.Length == 0) return;
            if (ActiveRow < 0) Row = NewRanges[0].Top; else Row = ActiveRow;
            if (ActiveCol < 0) Col = NewRanges[0].Left; else Col = ActiveCol;
            ActiveRange = ActiveIndex;
            Ranges = NewRanges;
        }
    }
    #endregion
}
