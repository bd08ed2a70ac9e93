/*
 * Three entity types that each apply one change to the output workbook when WriteCompleted runs,
 * shifting their stored positions by the ResourceLoader offsets. NoOpJob runs an included report
 * held by a SkillEvent, inserts space for its named range, copies formats and rows through Route5,
 * and then pastes the range. ChildWindow deletes a one-row span and shifts cells up. RedBranch
 * deletes a one-column span and shifts cells left. After a deletion or insertion, each one reports
 * the change to the ConstantCast counters.
 */
using System.Data.SqlTypes;
using FlexCel.Core;


namespace FlexCel.Report
{
    #region NoOpJob
    internal class NoOpJob : FlexCel.Core.BaseEntity
	{
		[Borrower]
		private readonly SkillEvent OldProxy;
		private readonly bool Cuisine;
		private readonly bool CountryRow;

        internal NoOpJob(SkillEvent Answers, int DatabaseReset, int RequestedUrl, bool DBUserName, bool IsHideBySig)
			: base(Answers.OrderbyToken, DatabaseReset, RequestedUrl, DatabaseReset, RequestedUrl) 
		{
            OldProxy = Answers;
			CountryRow = DBUserName;
			Cuisine = IsHideBySig;
		}
		internal override void WriteCompleted(ExcelFile IntoKeyword, ResourceLoader Asserts, ConstantCast IsInDesignTime)
		{
            // Each Run call returns a freshly filled copy of the included template; an empty name
            // resolves to the whole active sheet through GetPeopleXDoc.
            ExcelFile Template = OldProxy.Run();
            TXlsNamedRange XlsRange = Template.GetNamedRange(OldProxy.Metrics, -1);
            XlsRange = SkillEvent.GetPeopleXDoc(OldProxy.Metrics, Template, XlsRange);
			if (XlsRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, OldProxy.Metrics);
			if (XlsRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, OldProxy.Metrics);
			Template.ActiveSheet = XlsRange.SheetIndex;

			
			// The horizontal modes widen the output by columns; every other mode takes the
			// vertical branch below.
			if (this.Flags32 == TFlxInsertMode.ShiftColRight || this.Flags32 == TFlxInsertMode.ShiftRangeRight)
			{
				// The inserted block is one column narrower than the named range. For
				// ShiftColRight it spans rows 1 through Max_Rows + 1, so whole columns are
				// inserted.
				TXlsCellRange OriginalRangeSize = new TXlsCellRange(XlsRange.Top, XlsRange.Left, XlsRange.Bottom, XlsRange.Right - 1);
				if (this.Flags32 == TFlxInsertMode.ShiftColRight)
				{
					OriginalRangeSize.Top = 1;
					OriginalRangeSize.Bottom = FlxConsts.Max_Rows + 1;
				}

				// The second test already implies the first, so this runs only when the range has
				// at least two columns and the narrowed block is not empty.
				if (XlsRange.Left <= XlsRange.Right && XlsRange.Left < XlsRange.Right)
				{
					int SrcLeftCol = this.Bootstrapper + Asserts.EmptyDefaults;
					// For whole-column inserts the row argument is forced to 1, which matches a
					// block that starts at row 1.
					if (this.Flags32 == TFlxInsertMode.ShiftColRight) {SrcLeftCol = 1;}
					IntoKeyword.InsertAndCopyRange(OriginalRangeSize, SrcLeftCol, this.IsInt32 + Asserts.StreamVersion, 1, this.Flags32, TRangeCopyMode.None);
    				if (OldProxy.AadInstance != null)
					{
						// Keeps the included report's scope in step with the insert: TestBadUpdate
						// receives the column count and the affected row span, and HostBrowser
						// grows by the same count.
						OldProxy.AadInstance.TestBadUpdate(OriginalRangeSize.ColCount, this.Bootstrapper + Asserts.EmptyDefaults, this.Bootstrapper + Asserts.EmptyDefaults + OriginalRangeSize.RowCount - 1, Asserts.EmptyDefaults);
						OldProxy.AadInstance.HostBrowser += OriginalRangeSize.ColCount;
					}
				}

				// Formats and row settings are copied before the cell contents are pasted below.
				Route5(IntoKeyword, Asserts, Template, XlsRange);

				if (XlsRange.Left <= XlsRange.Right)
				{
					// NoneRight pastes the whole template range without inserting again, because
					// the space was made above.
					IntoKeyword.InsertAndCopyRange(XlsRange, this.Bootstrapper + Asserts.EmptyDefaults, this.IsInt32 + Asserts.StreamVersion, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, Template, Template.ActiveSheet);
				}

			}
			else
			{
				// Mirror of the horizontal case: the block is one row shorter than the range, and
				// for ShiftRowDown it spans every column, so whole rows are inserted.
				TXlsCellRange OriginalRangeSize = new TXlsCellRange(XlsRange.Top, XlsRange.Left, XlsRange.Bottom - 1, XlsRange.Right);
				if (this.Flags32 == TFlxInsertMode.ShiftRowDown)
				{
					OriginalRangeSize.Left = 1;
					OriginalRangeSize.Right = FlxConsts.Max_Columns + 1;
				}

				if (XlsRange.Top <= XlsRange.Bottom && XlsRange.Top < XlsRange.Bottom)
				{
					int SrcTopRow = this.IsInt32 + Asserts.StreamVersion;
					if (this.Flags32 == TFlxInsertMode.ShiftRowDown) {SrcTopRow = 1;}
					IntoKeyword.InsertAndCopyRange(OriginalRangeSize, this.Bootstrapper + Asserts.EmptyDefaults, SrcTopRow, 1, this.Flags32, TRangeCopyMode.None);
					if (OldProxy.AadInstance != null)
					{
						OldProxy.AadInstance.LoadInputFile(OriginalRangeSize.RowCount, this.IsInt32 + Asserts.StreamVersion, this.IsInt32 + Asserts.StreamVersion + OriginalRangeSize.ColCount - 1, Asserts.StreamVersion);
						OldProxy.AadInstance.ServerProxy += OriginalRangeSize.RowCount;
					}
				}

				Route5(IntoKeyword, Asserts, Template, XlsRange);

				// The paste also requires positive top and left coordinates.
				if (XlsRange.Top <= XlsRange.Bottom && XlsRange.Left <= XlsRange.Right && XlsRange.Top > 0 && XlsRange.Left > 0)
				{
					IntoKeyword.InsertAndCopyRange(XlsRange, this.Bootstrapper + Asserts.EmptyDefaults, this.IsInt32 + Asserts.StreamVersion, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, Template, Template.ActiveSheet);
				}
			}




		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, column formats are copied when Cuisine is set
		/// or when a ShiftColRight range does not span the full height. Row settings are copied
		/// when CountryRow is set or when a ShiftRowDown range does not span the full width.
		/// </summary>
		private void Route5(ExcelFile CompileUnits, ResourceLoader SkillEvents, ExcelFile SignReturnTo, TXlsCellRange OptionValues)
		{
			if (this.Cuisine || this.Flags32 == TFlxInsertMode.ShiftColRight && (OptionValues.Top > 1 || OptionValues.Bottom < FlxConsts.Max_Rows + 1))
			{
				CompileUnits.CopyColFormats(SignReturnTo, SignReturnTo.ActiveSheet, OptionValues.Left, IsInt32 + SkillEvents.StreamVersion, OptionValues.ColCount);
			}

			if (this.CountryRow || this.Flags32 == TFlxInsertMode.ShiftRowDown && (OptionValues.Left > 1 || OptionValues.Right < FlxConsts.Max_Columns + 1))
			{
				// Every row of the pasted range is copied, the last one included.
				for (int i = OptionValues.Top; i <= OptionValues.Bottom; i++)
				{
					if (!SignReturnTo.IsEmptyRow(i))
					{
						// Example: template row Top + 2 with Bootstrapper 10 and EmptyDefaults 3
						// lands on row 15.
						int toRow = i - OptionValues.Top + this.Bootstrapper + SkillEvents.EmptyDefaults;
						CompileUnits.SetRowHeight(toRow, SignReturnTo.GetRowHeight(i));
						CompileUnits.SetRowOptions(toRow, SignReturnTo.GetRowOptions(i));
						int f = SignReturnTo.GetRowFormat(i);
						if (f >= 0)
						{
							TFlxFormat fmt = SignReturnTo.GetFormat(f);
							fmt.LinkedStyle.AutomaticChoose = false;
							// The template format is added to the destination's format list, and
							// the index it returns becomes the row format.
							CompileUnits.SetRowFormat(toRow, CompileUnits.AddFormat(fmt));
						}

						// Keep-together links a row to the next one, so it is skipped when no row
						// follows within Max_Rows.
						if (toRow + 1 <= FlxConsts.Max_Rows)
							CompileUnits.KeepRowsTogether(toRow, toRow + 1, SignReturnTo.GetKeepRowsTogether(i), true);
					}
				}
			}
		}



	}
    #endregion


	#region ChildWindow
	internal class ChildWindow : FlexCel.Core.BaseEntity
	{
		internal ChildWindow(int Encodings, int DeviceId, int FieldDirection, int CustomProperty)
			: base(ParserState.UuidStandard, Encodings ,DeviceId, Encodings, CustomProperty)
		{
			ArgTypes = FieldDirection;
			// True when the span starts at or before column 1 and reaches MaxColCount, meaning it
			// covers the full width; WriteCompleted then clamps it to exactly 1..MaxColCount.
			Sha1Secret = DeviceId <=1 && FieldDirection >= FlxConsts.MaxColCount;
		}

		internal override void WriteCompleted(ExcelFile MemberProvider, ResourceLoader Signum, ConstantCast CuisinesGerman)
		{
			int left = this.Bootstrapper;
			// Each coordinate gets its base offset plus an extra shift once it passes the
			// threshold. Example: Bootstrapper 5, EmptyDefaults 2, UnprotectThunk 6, IssueDate 3
			// gives 7, which is above 6, so the result is 10.
			left += Signum.EmptyDefaults; if (left > Signum.UnprotectThunk) {left += Signum.IssueDate;}
			int right = this.IsInt32;
			right += Signum.StreamVersion; if (right > Signum.ConfigsDescr) {right += Signum.FakeDnsEntries;}
			int rightCol = ArgTypes;
			rightCol += Signum.StreamVersion; if (rightCol > Signum.ConfigsDescr) {rightCol += Signum.FakeDnsEntries;}

            if (Sha1Secret || right < 1) right = 1;
			if (Sha1Secret || rightCol > FlxConsts.MaxColCount) rightCol = FlxConsts.MaxColCount;
			// TXlsCellRange takes top, left, bottom and right, so this is a single row from column
			// right to rightCol.
			MemberProvider.DeleteRange (new TXlsCellRange(left, right, left, rightCol), TFlxInsertMode.ShiftRangeDown);

			// The -1 reports one removed row over the original column span, and ServerProxy drops
			// by one to match.
			CuisinesGerman.LoadInputFile(-1, this.IsInt32 + Signum.StreamVersion, this.ArgTypes + Signum.StreamVersion, Signum.StreamVersion);
			CuisinesGerman.ServerProxy--;

		}

		internal int ArgTypes;
		private readonly bool Sha1Secret;
	}
    #endregion


	#region RedBranch
	internal class RedBranch : FlexCel.Core.BaseEntity
	{
		internal RedBranch(int DefaultRadius2, int LoginCommand, int MD5Checksum, int TheCookie)
			: base(ParserState.Oauth2ScopeBox, LoginCommand, DefaultRadius2, TheCookie, DefaultRadius2) 
		{
			ConditionFalse = MD5Checksum;
			// Full-height flag: when set, WriteCompleted clamps the rows to 1..MaxRowCount.
			MsftEventData = LoginCommand <=1 && MD5Checksum >= FlxConsts.MaxRowCount;
		}

		internal override void WriteCompleted(ExcelFile MinimumValue, ResourceLoader Deletions, ConstantCast WriteWindow)
		{

			int row1 = this.Bootstrapper;
			row1 += Deletions.EmptyDefaults; if (row1 > Deletions.UnprotectThunk) {row1 += Deletions.IssueDate;}
			int row2 = this.ConditionFalse;
			row2 += Deletions.EmptyDefaults; if (row2 > Deletions.UnprotectThunk) {row2 += Deletions.IssueDate;}
			int col = this.IsInt32;
			col += Deletions.StreamVersion; if (col > Deletions.ConfigsDescr) {col += Deletions.FakeDnsEntries;}

			if (MsftEventData || row1 < 1) row1 = 1;
            if (MsftEventData || row2 > FlxConsts.MaxRowCount) row2 = FlxConsts.MaxRowCount;
            // A single column from row1 to row2, with the cells to its right shifted left.
            MinimumValue.DeleteRange(new TXlsCellRange(row1, col, row2, col), TFlxInsertMode.ShiftRangeRight);

			WriteWindow.TestBadUpdate(-1, this.Bootstrapper + Deletions.EmptyDefaults, this.ConditionFalse + Deletions.EmptyDefaults, Deletions.EmptyDefaults);
			WriteWindow.HostBrowser--;
			

		}

		internal int ConditionFalse;
		private readonly bool MsftEventData;
	}
    #endregion
}
