/*
 * Moves cell references found during a CsrfToken walk, using CellRange as the source block and r,
 * which is CellRange offset by SheetRow and SheetCol. Single-cell references go through
 * WithIdentity, area references through AddForwarder, and the row and column pairs in FavoriteSite
 * and SampleWcf through TestFileExists. Each of these calls FindCombiner or GetRoDataRVA from the
 * base class to shift coordinates. When XlsValuesToAdd is set, the final rows and columns are
 * reported to it. All offsets are fixed at construction, and dstBook and XlsValuesToAdd are held
 * under [Borrower].
 */
using FlexCel.Core;
#pragma warning disable 1591 // do not complain of missing xml comments
namespace FlexCel.XlsAdapter
{
	class WriteResult : CsrfToken
	{
		/// <summary>
		/// A reference inside this block is moved. One outside it but inside the offset copy r goes
		/// to FindWord4, or to an internal error in TestFileExists.
		/// </summary>
		readonly TXlsCellRange CellRange;
		/// <summary>
		/// Anchor that is added to relative row or column offsets before they are tested against
		/// CellRange. It is also tested itself to give same3.
		/// </summary>
		readonly int SyncSheetRow;
		readonly int SyncSheetCol;
		readonly int SheetRow;
		readonly int SheetCol;

		[Borrower]
		readonly CreateBug dstBook;
		[Borrower]
		readonly PropertyChain XlsValuesToAdd;

		internal WriteResult(TXlsCellRange range, int syncSheetRow, int syncSheetCol, int sheetRow, int sheetCol,  CreateBug dstBook, PropertyChain XlsValuesToAdd)
		{
			this.CellRange = range;
			this.SyncSheetRow = syncSheetRow;
			this.SyncSheetCol = syncSheetCol;
			this.SheetRow = sheetRow;
			this.SheetCol = sheetCol;
			this.dstBook = dstBook;
			this.XlsValuesToAdd = XlsValuesToAdd;
		}

		/// <summary>
		/// cloned is true only when Artist exists and CreateAnchor on the cell's endpoints equals
		/// dstBook.BoolObjN. The BeginDocument result goes to ScaleSize only when XlsValuesToAdd is
		/// non-null.
		/// </summary>
		protected override void EvalComplete(CheckIdWindow cell, out bool cloned)
		{
			cloned = false;
			if (dstBook.Artist != null)
			{
                cloned = dstBook.Artist.CreateAnchor(cell.Endpoints) == dstBook.BoolObjN;
				if (XlsValuesToAdd != null)
					XlsValuesToAdd.ScaleSize(dstBook.Artist.BeginDocument(cell.Endpoints));
			}
		}

		protected override void FindMethodNode(ColorFunction value)
		{			
		}

		protected override void ReadFrom(BuiltInTypes value)
		{
		}

		protected override void TestHexData(LatLng value)
		{
		}

		protected override void WithIdentity(FlexCel.Core.NulloResponse readData, bool fromFormula)
		{
			// Start from the stored row and column. Outside a formula these reach XlsValuesToAdd
			// unchanged.
			int testPos = readData.ViewEngines;
			int testCol = readData.ErrorUri;

			if (fromFormula)
			{
				TXlsCellRange r = CellRange.Offset(this.SheetRow, this.SheetCol);
				// Only flagged coordinates are treated as relative: they get SyncSheetRow or
				// SyncSheetCol added and pass through UIHasLoaded or Detach before the range
				// tests. The checked addition throws OverflowException instead of wrapping.
				bool fRef0 = readData.AlphaOnly && !readData.Counter;
                bool fRef1 = readData.AlphaOnly && !readData.RealTrace;

				if (fRef0)
				{
					testPos = MenuAuto.UIHasLoaded(checked(SyncSheetRow + testPos), ReaderChain.RequestID);
				}

                if (fRef1)
                {
                    testCol = MenuAuto.Detach(checked(this.SyncSheetCol + testCol), ReaderChain.RequestID);
                }
                // same2 says whether the resolved cell lies in CellRange, and same3 whether the
                // anchor does. Both are passed on to FindCombiner.
                bool same2 = CellRange.HasRow(testPos) && CellRange.HasCol(testCol);
				bool same3 = CellRange.HasRow(SyncSheetRow) && CellRange.HasCol(SyncSheetCol);

				if (!same2 && r.HasRow(testPos) && r.HasCol(testCol)) //a 3D ptg, and a reference outside the current sheet)
				{
					readData.FindWord4();
				}
				else
				{
					// For example, SheetRow 10 and CellRange.Top 3 give a row shift of 7, bounded
					// by FlxConsts.Max_Rows. The result replaces testPos for reporting.
					testPos = FindCombiner(readData, ref readData.ViewEngines, testPos, 0, 
						checked(SheetRow - CellRange.Top), SyncSheetRow, fRef0, same2, same3, FlxConsts.Max_Rows, false);

					// ErrorUri holds a short, so the column goes through tmpInt for the ref
					// parameter and comes back through a checked cast. That cast throws if the
					// value no longer fits.
					int tmpInt = readData.ErrorUri;
					testCol = FindCombiner(readData, ref tmpInt, testCol, 0,
						checked(SheetCol - CellRange.Left), SyncSheetCol, fRef1, same2, same3, FlxConsts.Max_Columns, false);
					readData.ErrorUri = checked((short)tmpInt);
				}
            }

            // This runs whether or not the reference came from a formula.
            if (XlsValuesToAdd != null)
            {
                XlsValuesToAdd.ThreadNameTest(testPos);
                XlsValuesToAdd.HasIdentifier(testCol);
            }
        }

        protected override void AddForwarder(DynamicDrop ptg, bool fromFormula)
        {
            // Same steps as WithIdentity, applied to both rows and both columns of an area.
            int testFirstRow = ptg.ErrorMessage;
            int testLastRow = ptg.StartingFrom;
            int testFirstCol = ptg.Builders;
            int testLastCol = ptg.ResolverType;
            if (fromFormula)
            {
                TXlsCellRange r = CellRange.Offset(this.SheetRow, this.SheetCol);
                bool fRef0 = ptg.AlphaOnly && !ptg.OverloadViewer;
                bool fRef1 = ptg.AlphaOnly && !ptg.KeyField;
                bool fRef2 = ptg.AlphaOnly && !ptg.Ldvirtftn;
                bool fRef3 = ptg.AlphaOnly && !ptg.KillCursors;

                if (fRef0)
                {
                    testFirstRow = MenuAuto.UIHasLoaded(checked(SyncSheetRow + testFirstRow),  ReaderChain.RequestID);
                }
                if (fRef1)
                {
                    testFirstCol = MenuAuto.Detach(checked(this.SyncSheetCol + testFirstCol),  ReaderChain.RequestID);
                }
                if (fRef2)
                {
                    testLastRow = MenuAuto.UIHasLoaded(checked(this.SyncSheetRow + testLastRow),  ReaderChain.RequestID);
                }
                if (fRef3)
                {
                    testLastCol = MenuAuto.Detach(checked(this.SyncSheetCol + testLastCol),  ReaderChain.RequestID);
                }

                // same2 needs every corner inside CellRange, so a single corner outside makes it
                // false.
                bool same2 = CellRange.HasRow(testFirstRow) && CellRange.HasCol(testFirstCol) &&
                    CellRange.HasRow(testLastRow) && CellRange.HasCol(testLastCol);
                bool same3 = CellRange.HasRow(SyncSheetRow) && CellRange.HasCol(SyncSheetCol);

                // FindWord4 is chosen only when the area is not wholly in CellRange but every
                // corner lies inside the offset range r.
                if (!same2 && r.HasRow(testFirstRow) && r.HasCol(testFirstCol) && 
                    r.HasRow(testLastRow) && r.HasCol(testLastCol)) //a 3D ptg, and a reference outside the current sheet)
                {
                    ptg.FindWord4();
                }
                else
                {
                    testFirstRow = FindCombiner(ptg, ref ptg.ErrorMessage, testFirstRow, 0,
                        checked(SheetRow - CellRange.Top), SyncSheetRow, fRef0, same2, same3, FlxConsts.Max_Rows, false);
                    // Columns in ptg are shorts, hence the tmpInt round trip with checked casts.
                    int tmpInt = ptg.Builders;
                    testFirstCol = FindCombiner(ptg, ref tmpInt, testFirstCol, 0,
                        checked(SheetCol - CellRange.Left), SyncSheetCol, fRef1, same2, same3, FlxConsts.Max_Columns, false);
                    ptg.Builders = checked((short)tmpInt);

                    testLastRow = FindCombiner(ptg, ref ptg.StartingFrom, testLastRow, 0,
                        checked(SheetRow - CellRange.Top), SyncSheetRow, fRef2, same2, same3, FlxConsts.Max_Rows, false);
                    tmpInt = ptg.ResolverType;
                    testLastCol = FindCombiner(ptg, ref tmpInt, testLastCol, 0,
                        checked(SheetCol - CellRange.Left), SyncSheetCol, fRef3, same2, same3, FlxConsts.Max_Columns, false);
                    ptg.ResolverType = checked((short)tmpInt);
                }
            }

            // Both rows are reported first, then both columns.
            if (XlsValuesToAdd != null)
            {
                XlsValuesToAdd.ThreadNameTest(testFirstRow);
                XlsValuesToAdd.ThreadNameTest(testLastRow);
                XlsValuesToAdd.HasIdentifier(testFirstCol);
                XlsValuesToAdd.HasIdentifier(testLastCol);
            }
        }

        protected override void FindPath(BaseClass ptg, Notification ignore, bool skipDups)
        {
            // Calls EnumParams and then TestNaN on ptg. No coordinates are moved here.
            ptg.EnumParams();
            ptg.TestNaN();
        }

        protected override void InstallService(FavoriteSite readData)
        {
            // The two fields are passed by ref so TestFileExists can update them in place.
            TestFileExists(ref readData.Inherit, ref readData.NewThreadState);
        }

        protected override void OnInlineType(SampleWcf readData)
        {
            TestFileExists(ref readData.HmacSha384, ref readData.Anonymous);
        }

        private void TestFileExists(ref int ConsumedData, ref int FormId)
		{
            // StatsLock is set before the early return, so it changes even when nothing is moved.
            if (XlsValuesToAdd != null)
                XlsValuesToAdd.StatsLock = -2;

            // Nothing is moved unless dstBook.OffsetComparer equals dstBook.BoolObjN.
            if (dstBook.OffsetComparer != dstBook.BoolObjN)
            {
                return;
            }

            TXlsCellRange r = CellRange.Offset(this.SheetRow, this.SheetCol);
            // A pair inside CellRange is shifted by SheetRow - CellRange.Top and SheetCol -
            // CellRange.Left, bounded by the sheet maximums.
            if (CellRange.HasRow(ConsumedData) && CellRange.HasCol(FormId))
            {
                GetRoDataRVA(ref ConsumedData, -1, 
                    checked(this.SheetRow - CellRange.Top), FlxConsts.Max_Rows, false);
                GetRoDataRVA(ref FormId, -1, 
                    checked(this.SheetCol - CellRange.Left), FlxConsts.Max_Columns, false);
                return;
            }

            // A pair outside CellRange but inside the offset range r ends in an internal error.
            // Any other pair is left unchanged.
            if (r.HasRow(ConsumedData) && r.HasCol(FormId))
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
        }
    }
}
