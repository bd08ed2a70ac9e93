/*
 * Area reference token on the current sheet with two corners, each holding a row, a column and two
 * flags. Evaluate and ReadResolution resolve both corners through AddBuilder and DisabledMode1 and
 * return #REF for any corner that fails LessThanTest. Otherwise Evaluate hands the 1-based
 * rectangle to the aggregator, and ReadResolution returns the two corners as cell references. The
 * other methods compare, copy and shift the corners when rows or columns change.
 */
using System;
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	internal class CV_PMFR32_NVMA : LessThanTest
	{
		/// <summary>
		/// Columns are narrowed to short with checked casts, so a column above 32767 throws
		/// OverflowException here.
		/// </summary>
		internal CV_PMFR32_NVMA(TParsedTokenKind tokenId, int row1, int col1, bool row1Flag, bool col1Flag, int row2, int col2, bool row2Flag, bool col2Flag) : base(0, tokenId)
		{
			this.SnXdata = row1;
			this.EnumMember = checked((short)col1);
			this.ImportNothing = row1Flag;
			this.DynamicKeyword = col1Flag;
			this.ResetSubCount = row2;
			this.IterationCount = checked((short)col2);
			this.ReminderText = row2Flag;
			this.CommitAck = col2Flag;
		}

		/// <summary>
		/// When GetRowType is true the result is #REF before any coordinate is resolved. Stored
		/// coordinates get 1 added on the way out, so a resolved row 0 reaches OnFailed as row 1.
		/// The current sheet is passed as both the first and the last sheet.
		/// </summary>
		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack)
		{
			if (this.GetRowType())
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			int row1 = AddBuilder(this.SnXdata, this.ImportNothing, this.ImportNothing, context);
			int col1 = DisabledMode1(this.EnumMember, this.DynamicKeyword, this.DynamicKeyword, context);
			int row2 = AddBuilder(this.ResetSubCount, this.ReminderText, this.ReminderText, context);
			int col2 = DisabledMode1(this.IterationCount, this.CommitAck, this.CommitAck, context);
			if (!LessThanTest.LessThanTest(context, context.Sheet, row1, col1))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			if (!LessThanTest.LessThanTest(context, context.Sheet, row2, col2))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			return checked(mode.OnFailed(context, "", context.Sheet, context.Sheet, row1 + 1, col1 + 1, row2 + 1, col2 + 1, calcState, calcStack));
		}

		/// <summary>
		/// Runs the same checks as Evaluate but returns a two-element TCellRef array in the current
		/// workbook and sheet instead of aggregating.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList evaluator, TFormulaCellContext context, TEvalState calcState, TEvaluationId calcStack)
		{
			if (this.GetRowType())
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			int row1 = AddBuilder(this.SnXdata, this.ImportNothing, this.ImportNothing, context);
			int col1 = DisabledMode1(this.EnumMember, this.DynamicKeyword, this.DynamicKeyword, context);
			int row2 = AddBuilder(this.ResetSubCount, this.ReminderText, this.ReminderText, context);
			int col2 = DisabledMode1(this.IterationCount, this.CommitAck, this.CommitAck, context);
			if (!LessThanTest.LessThanTest(context, context.Sheet, row1, col1))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			if (!LessThanTest.LessThanTest(context, context.Sheet, row2, col2))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			return checked(new TCellRef[]
			{
				new TCellRef(context.Workbook, context.Sheet, row1 + 1, col1 + 1),
				new TCellRef(context.Workbook, context.Sheet, row2 + 1, col2 + 1)
			});
		}

		/// <summary>
		/// Equality requires the base check to pass, the same class, and all eight corner fields to
		/// match.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken other)
		{
			if (!base.GetCursorPos(other))
			{
				return false;
			}
			CV_PMFR32_NVMA otherArea = other as CV_PMFR32_NVMA;
			if (otherArea == null)
			{
				return false;
			}
			if (otherArea.SnXdata != this.SnXdata || otherArea.EnumMember != this.EnumMember || otherArea.ImportNothing != this.ImportNothing || otherArea.DynamicKeyword != this.DynamicKeyword)
			{
				return false;
			}
			if (otherArea.ResetSubCount != this.ResetSubCount || otherArea.IterationCount != this.IterationCount || otherArea.ReminderText != this.ReminderText || otherArea.CommitAck != this.CommitAck)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each of these four resolves one coordinate against offset with extra 0: rows through
		/// ProcessPackage and columns through StartImmortal.
		/// </summary>
		internal int UnmapMember(int offset)
		{
			return this.ProcessPackage(this.SnXdata, this.ImportNothing, this.ImportNothing, offset, 0);
		}

		internal int EnterFaulted(int offset)
		{
			return this.StartImmortal(this.EnumMember, this.DynamicKeyword, this.DynamicKeyword, offset, 0);
		}

		internal int Exception2(int offset)
		{
			return this.ProcessPackage(this.ResetSubCount, this.ReminderText, this.ReminderText, offset, 0);
		}

		internal int AddQueryInputs(int offset)
		{
			return this.StartImmortal(this.IterationCount, this.CommitAck, this.CommitAck, offset, 0);
		}

		/// <summary>
		/// Adds 6 to BloggerTab, which changes the token kind; it is skipped when GetRowType is
		/// already true.
		/// </summary>
		internal override void DeleteAsync()
		{
			if (this.GetRowType())
			{
				return;
			}
			this.BloggerTab += 6;
		}

		internal void UpdateFiles(int start, int count, int maxValue, bool flag)
		{
			SkipCString(ref this.SnXdata, start, count, maxValue, flag);
		}

		/// <summary>
		/// The column is widened to int, adjusted by SkipCString, then narrowed back with a checked
		/// cast that throws outside the short range.
		/// </summary>
		internal void TestRgba(int start, int count, int maxValue, bool flag)
		{
			int value = (int)this.EnumMember;
			SkipCString(ref value, start, count, maxValue, flag);
			this.EnumMember = checked((short)value);
		}

		internal void NoArgMethod(int start, int count, int maxValue, bool flag)
		{
			SkipCString(ref this.ResetSubCount, start, count, maxValue, flag);
		}

		internal void VisitNamedNode(int start, int count, int maxValue, bool flag)
		{
			int value = (int)this.IterationCount;
			SkipCString(ref value, start, count, maxValue, flag);
			this.IterationCount = checked((short)value);
		}

		/// <summary>
		/// Shifts rows for a change of count copies of range. It returns at once when ApiVersion is
		/// true and either row flag is false.
		/// </summary>
		internal void AddDefine(int offset, int count, TXlsCellRange range)
		{
			if (this.ApiVersion && (!this.ImportNothing || !this.ReminderText))
			{
				return;
			}
			// Example with count -2, RowCount 3 and Top 10: the threshold is 10 + 6 = 16, so an
			// area starting at or after row 10 and ending before 16 goes to DeleteAsync. With the
			// first row at 12, the first row gets SkipCString(10, max(-2, -6)).
			if (this.UnmapMember(offset) >= range.Top)
			{
				if (this.Exception2(offset) < checked(range.Top + range.RowCount * -count))
				{
					this.DeleteAsync();
					return;
				}
				this.UpdateFiles(range.Top, checked(Math.Max(range.Top - this.UnmapMember(offset), count * range.RowCount)), FlxConsts.Max_Rows, false);
				if (this.Exception2(offset) < FlxConsts.Max_Rows)
				{
					this.NoArgMethod(range.Top, checked(count * range.RowCount), FlxConsts.Max_Rows, false);
					return;
				}
			}
			else
			{
				// When the first row is before range.Top, only the second row can move, and only
				// if it is at or after range.Top and below Max_Rows.
				if (this.Exception2(offset) >= FlxConsts.Max_Rows)
				{
					return;
				}
				if (this.Exception2(offset) >= range.Top)
				{
					this.NoArgMethod(range.Top, checked(Math.Max(range.Top - this.Exception2(this.ResetSubCount) - 1, count * range.RowCount)), FlxConsts.Max_Rows, false);
				}
			}
		}

		/// <summary>
		/// Column version of AddDefine, using Left, ColCount and Max_Columns, with no ApiVersion
		/// guard.
		/// </summary>
		internal void ClearTake(int offset, int count, TXlsCellRange range)
		{
			if (this.EnterFaulted(offset) >= range.Left)
			{
				if (this.AddQueryInputs(offset) < checked(range.Left + range.ColCount * -count))
				{
					this.DeleteAsync();
					return;
				}
				this.TestRgba(range.Left, checked(Math.Max(range.Left - this.EnterFaulted(offset), count * range.ColCount)), FlxConsts.Max_Columns, false);
				if (this.AddQueryInputs(offset) < FlxConsts.Max_Columns)
				{
					this.VisitNamedNode(range.Left, checked(count * range.ColCount), FlxConsts.Max_Columns, false);
					return;
				}
			}
			else
			{
				if (this.AddQueryInputs(offset) >= FlxConsts.Max_Columns)
				{
					return;
				}
				if (this.AddQueryInputs(offset) >= range.Left)
				{
					this.VisitNamedNode(range.Left, checked(Math.Max(range.Left - this.AddQueryInputs(offset) - 1, count * range.ColCount)), FlxConsts.Max_Columns, false);
				}
			}
		}

		internal override TParsedToken TestNoLock()
		{
			return new CV_PMFR32_NVMA(this.BloggerTab, this.SnXdata, (int)this.EnumMember, this.ImportNothing, this.DynamicKeyword, this.ResetSubCount, (int)this.IterationCount, this.ReminderText, this.CommitAck);
		}

		/// <summary>
		/// SnXdata, EnumMember, ImportNothing and DynamicKeyword describe the first corner; the
		/// four below them describe the second.
		/// </summary>
		internal int SnXdata;

		internal int ResetSubCount;

		internal short EnumMember;

		internal short IterationCount;

		internal bool ImportNothing;

		internal bool DynamicKeyword;

		internal bool ReminderText;

		internal bool CommitAck;
	}
}
