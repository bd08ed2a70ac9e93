/*
 * Copies a named range from a workbook made by running a nested job into the report being built,
 * and classifies how two cell ranges overlap. FluentAdapter.TestDropIndex first makes room by
 * inserting columns or rows according to the inherited BodyOnly mode. It then tells the
 * BrowserFixture how many were added, copies row or column formatting through RenderTile, and last
 * pastes the whole named range at the target. Target positions are the marker's TotalBytes and
 * FontSize offsets plus the NotInQualifier's DeclaredOnly and GetConnection offsets.
 */
using FlexCel.Core;
namespace FlexCel.Report
{
	internal static class LeafSkip
	{
		/// <summary>
		/// Edges are inclusive. Identity is tested first because identical ranges would also pass
		/// both containment tests. The disjoint test runs before containment, so only overlapping
		/// ranges reach those checks.
		/// </summary>
		internal static RealTimer NullableValue(TXlsCellRange DummyDataTable, TXlsCellRange ThreadExecutor)
		{
			if (DummyDataTable.Left == ThreadExecutor.Left && DummyDataTable.Top == ThreadExecutor.Top && DummyDataTable.Right == ThreadExecutor.Right && DummyDataTable.Bottom == ThreadExecutor.Bottom) return RealTimer.WindowsNT;

			if (DummyDataTable.Right < ThreadExecutor.Left || DummyDataTable.Left > ThreadExecutor.Right ||
				DummyDataTable.Bottom < ThreadExecutor.Top || DummyDataTable.Top > ThreadExecutor.Bottom) 
				return RealTimer.TsmapSize;


			if (DummyDataTable.Left <= ThreadExecutor.Left && DummyDataTable.Top <= ThreadExecutor.Top && DummyDataTable.Right >= ThreadExecutor.Right && DummyDataTable.Bottom >= ThreadExecutor.Bottom) return RealTimer.UselessOption1;

			if (ThreadExecutor.Left <= DummyDataTable.Left && ThreadExecutor.Top <= DummyDataTable.Top && ThreadExecutor.Right >= DummyDataTable.Right && ThreadExecutor.Bottom >= DummyDataTable.Bottom) return RealTimer.Dereference;

			// Reached only on partial overlap: rows 1 to 2 and columns 1 to 2, against rows 2 to 3
			// and columns 2 to 3, share one cell and neither range contains the other.
			return RealTimer.DwBuild;
		}
	}

	internal class FluentAdapter:TextMarker
	{
		private SimpleJob1 InEqualityRole; 
		/// <summary>
		/// When set, RenderTile copies column formats even outside the ShiftColRight condition;
		/// XmlNamespace does the same for row formats.
		/// </summary>
		private bool ExplicitRole; 
		private bool XmlNamespace;

		/// <summary>
		/// InsertionTime is stored in XmlNamespace, the row-format flag, and Messaging in
		/// ExplicitRole, the column-format flag.
		/// </summary>
		internal FluentAdapter(SimpleJob1 Changed, int BrokerID, int MyString, bool InsertionTime, bool Messaging):base(Changed.InnerSteps, BrokerID, MyString)
		{
			InEqualityRole = Changed;
			XmlNamespace = InsertionTime;
			ExplicitRole = Messaging;
		}

		internal override void TestDropIndex(ExcelFile GridFSSettings, NotInQualifier LastChild, BrowserFixture SimpleProperty)
		{
			// Every call runs the job again to get the source workbook; a name with a sheet index
			// below 1 is rejected, and its sheet is made active so later reads come from it.
			ExcelFile ResponseNonce = InEqualityRole.Run();
			TXlsNamedRange DictSeq = ResponseNonce.GetNamedRange(InEqualityRole.SymbolFile, -1);

			if (DictSeq == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, InEqualityRole.SymbolFile);
			if (DictSeq.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, InEqualityRole.SymbolFile);

			ResponseNonce.ActiveSheet = DictSeq.SheetIndex;

			if (BodyOnly == TFlxInsertMode.ShiftColRight || BodyOnly == TFlxInsertMode.ShiftRangeRight)
			{
				// The name's last column is dropped because the target column takes one column of
				// the copy. A name spanning columns 2 to 5 gives ColCount 3, so three columns are
				// inserted and the four-column paste fills them plus the target column. In
				// ShiftColRight mode the range spans every row.
				TXlsCellRange SegwitProgram = new TXlsCellRange(DictSeq.Top, DictSeq.Left, DictSeq.Bottom, DictSeq.Right - 1);

				if (BodyOnly == TFlxInsertMode.ShiftColRight)
				{
					SegwitProgram.Top = 1;
					SegwitProgram.Bottom = FlxConsts.Max_Rows + 1;
				}

				// A one-column name needs no insertion; for whole-column inserts the destination
				// row is 1.
				if (DictSeq.Left < DictSeq.Right)
				{
					int HJust = TotalBytes + LastChild.DeclaredOnly;
					if (BodyOnly == TFlxInsertMode.ShiftColRight) HJust = 1;
					GridFSSettings.InsertAndCopyRange(SegwitProgram, HJust, FontSize + LastChild.GetConnection, 1, BodyOnly, TRangeCopyMode.None);

					// The fixture gets the added column count, the first and last affected rows
					// and the row offset, and its LaunchCount grows by the same count.
					if (SimpleProperty != null)
					{
						SimpleProperty.AsNamespaced(SegwitProgram.ColCount, TotalBytes + LastChild.DeclaredOnly, TotalBytes + LastChild.DeclaredOnly + SegwitProgram.RowCount, LastChild.DeclaredOnly);
						SimpleProperty.LaunchCount += SegwitProgram.ColCount;
					}
				}

				RenderTile(GridFSSettings, LastChild, ResponseNonce, DictSeq);

				// NoneRight inserts nothing more: the full name, with objects, is pasted from the
				// source sheet into the space prepared above.
				if (DictSeq.Left <= DictSeq.Right) GridFSSettings.InsertAndCopyRange(DictSeq, TotalBytes + LastChild.DeclaredOnly, FontSize + LastChild.GetConnection, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, ResponseNonce, ResponseNonce.ActiveSheet);
			}
			else
			{
				// Row counterpart of the column branch: the last row is dropped, and in
				// ShiftRowDown mode the range spans every column.
				TXlsCellRange CopyrightText = new TXlsCellRange(DictSeq.Top, DictSeq.Left, DictSeq.Bottom - 1, DictSeq.Right);

				if (BodyOnly == TFlxInsertMode.ShiftRowDown)
				{
					CopyrightText.Left = 1;
					CopyrightText.Right = FlxConsts.Max_Columns + 1;
				}


				if (DictSeq.Top < DictSeq.Bottom)
				{
					int ChargeOverride = FontSize + LastChild.GetConnection; 
					if (BodyOnly == TFlxInsertMode.ShiftRowDown) ChargeOverride = 1; 
					GridFSSettings.InsertAndCopyRange(CopyrightText, TotalBytes + LastChild.DeclaredOnly, ChargeOverride, 1, BodyOnly, TRangeCopyMode.None);

					if (SimpleProperty != null)
					{
						// Added rows are reported through GetPerson and StateLocked, as columns
						// are through AsNamespaced and LaunchCount.
						SimpleProperty.GetPerson(CopyrightText.RowCount, FontSize + LastChild.GetConnection, FontSize + LastChild.GetConnection + CopyrightText.ColCount, LastChild.GetConnection);
						SimpleProperty.StateLocked += CopyrightText.RowCount;
					}
				}

				RenderTile(GridFSSettings, LastChild, ResponseNonce, DictSeq);

				if (DictSeq.Top <= DictSeq.Bottom) GridFSSettings.InsertAndCopyRange(DictSeq, TotalBytes + LastChild.DeclaredOnly, FontSize + LastChild.GetConnection, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, ResponseNonce, ResponseNonce.ActiveSheet);
			}
		}

		/// <summary>
		/// Copies column formats, then row height, options, format and keep-together settings.
		/// Since &amp;&amp; binds tighter than ||, each block runs when its flag is set, or in the
		/// matching shift mode when the name does not span the whole sheet the other way.
		/// </summary>
		private void RenderTile(ExcelFile HasResources, NotInQualifier ContentToShow, ExcelFile ResponseNonce, TXlsCellRange TimeAcquiring)
		{
			if (ExplicitRole || BodyOnly == TFlxInsertMode.ShiftColRight && (TimeAcquiring.Top > 1 || TimeAcquiring.Bottom < FlxConsts.Max_Rows + 1))
			{
				HasResources.CopyColFormats(ResponseNonce, ResponseNonce.ActiveSheet, TimeAcquiring.Left, FontSize + ContentToShow.GetConnection, TimeAcquiring.ColCount);
			}

			if (XmlNamespace || BodyOnly == TFlxInsertMode.ShiftRowDown && (TimeAcquiring.Left > 1 || TimeAcquiring.Right < FlxConsts.Max_Columns + 1))
			{
				// The bottom row of the name is copied too.
				for (int i = TimeAcquiring.Top; i <= TimeAcquiring.Bottom; i++)
				{
					if (ResponseNonce.IsEmptyRow(i)) continue;
					// With Top 5 and a row offset of 12, source row 7 maps to destination row 14.
					int UserProfiles = i - TimeAcquiring.Top + TotalBytes + ContentToShow.DeclaredOnly;

					HasResources.SetRowHeight(UserProfiles, ResponseNonce.GetRowHeight(i));
					HasResources.SetRowOptions(UserProfiles, ResponseNonce.GetRowOptions(i));
					
					// The source format index becomes a TFlxFormat, which AddFormat re-adds to the
					// destination workbook to get an index valid there; AutomaticChoose is cleared
					// first.
					TFlxFormat OrderContext = ResponseNonce.GetFormat(ResponseNonce.GetRowFormat(i));
					OrderContext.LinkedStyle.AutomaticChoose = false;

					HasResources.SetRowFormat(UserProfiles, HasResources.AddFormat(OrderContext));
					// Keep-together links a row with the next one, so it is skipped on the last
					// sheet row, which has no next row.
					if (UserProfiles + 1 <= FlxConsts.Max_Rows)
					{
						HasResources.KeepRowsTogether(UserProfiles, UserProfiles + 1, ResponseNonce.GetKeepRowsTogether(i), true);
					}
				}	
			}
		}
	}
}
