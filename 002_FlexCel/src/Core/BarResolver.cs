/*
 * Resolves a reference token that names one or two sheets and two cell corners into concrete
 * coordinates. ReadUInt16 hands those coordinates to a range aggregator, and ReadResolution
 * returns them as two TCellRef values. Both follow one sequence: reject the token through
 * GetRowType, get the external book name and sheet pair from ResetPassword, and compute four
 * coordinates with AddBuilder and DisabledMode1. They then switch to the external workbook's
 * context when a book is named and check each sheet with LessThanTest before producing output.
 * LockObject is an extra integer that takes part in equality, is exposed through IsInvalid, and is
 * the key Extend looks up.
 */
using System.Security;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;

using System.Reflection.Emit;


namespace FlexCel.Core


{
	internal class BarResolver: CV_PMFR32_NVMA
	{		


		/// <summary>
		/// Set from the constructor's Highlight argument; it is read back through IsInvalid,
		/// compared in GetCursorPos and passed to ToDefinition in Extend.
		/// </summary>
		internal int LockObject;
	

		/// <summary>
		/// Every argument except Highlight goes straight to the base constructor; Highlight is kept
		/// only in LockObject.
		/// </summary>
		internal BarResolver(TParsedTokenKind CommandType, 
			int Highlight, 
			int CallbackPath,
			int CalendarName,
			bool StockCount,
			bool ActiveRoute,
			int Include,
			int MaxServerCount,
			bool RBracketToken,
			bool IsCSSHack):
			base(CommandType, CallbackPath, CalendarName, StockCount, ActiveRoute, Include, MaxServerCount, RBracketToken, IsCSSHack)
		{
			this.LockObject = Highlight;
		}

		internal override object ReadUInt16(
			TParsedTokenList Interceptor,
			TFormulaCellContext ValueInt,
			TRangeAggregator DynInitHelper,
			TEvalState MetricsLevel,
			TEvaluationId FakeEvents)
		{
			// Any token that GetRowType flags yields #REF! before any sheet or workbook lookup
			// happens.
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			string ExternalWatcher;
			int columnARow1, columnARow2;
			TFlxFormulaErrorValue sheetError = ResetPassword(ValueInt.Workbook, out ExternalWatcher, out columnARow1, out columnARow2);
			// ResetPassword signals no error by returning the value 255 cast to
			// TFlxFormulaErrorValue; any other value is an error and becomes the result.
			if (sheetError != (TFlxFormulaErrorValue)255) return sheetError;

			// The third argument is true when the matching flag is already set, or when the
			// reference is off the evaluating cell's sheet, spans two sheets, or names an external
			// book; a reference on the current sheet with the flag clear passes false.
			int columnABase1 = AddBuilder(this.SnXdata, CodeTypeMask, CodeTypeMask || ValueInt.Sheet != columnARow1 || columnARow1 != columnARow2 || ExternalWatcher != null, ValueInt);
			int columnBBase1 = DisabledMode1(this.EnumMember, DynamicKeyword, DynamicKeyword || ValueInt.Sheet != columnARow1 || columnARow1 != columnARow2 || ExternalWatcher != null, ValueInt);
			int columnABase2 = AddBuilder(this.ResetSubCount, ReminderText, ReminderText || ValueInt.Sheet != columnARow1 || columnARow1 != columnARow2 || ExternalWatcher != null, ValueInt);
			int columnBBase2 = DisabledMode1(this.IterationCount, CommitAck, CommitAck || ValueInt.Sheet != columnARow1 || columnARow1 != columnARow2 || ExternalWatcher != null, ValueInt);

			// For an external reference the context is replaced by the one XorOperator returns and
			// then pointed at the other workbook through GetItemById; otherwise the caller's
			// context is used unchanged.
			TFormulaCellContext workCi = ExternalWatcher == null ? ValueInt : ValueInt.XorOperator();
			if (ExternalWatcher != null)
			{
				ExcelFile workWb = ValueInt.Workbook.IsGlobal(ExternalWatcher);
				// An external book name that IsGlobal can't resolve gives #REF!.
				if (workWb == null) return TFlxFormulaErrorValue.ErrRef;
				workCi.GetItemById(workWb);
			}

			// The first and the last sheet are each checked against their coordinates; either
			// failure makes the whole reference #REF!.
			if (!LessThanTest.LessThanTest(workCi, columnARow1, columnABase1, columnBBase1)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest.LessThanTest(workCi, columnARow2, columnABase2, columnBBase2)) return TFlxFormulaErrorValue.ErrRef;
			// The coordinates go out incremented by one, and checked makes an int.MaxValue
			// coordinate throw OverflowException rather than wrap to a negative number.
			checked
			{
				return DynInitHelper.OnFailed(
					workCi,					 
					ExternalWatcher, columnARow1, columnARow2, columnABase1 + 1, columnBBase1 + 1, columnABase2 + 1, columnBBase2 + 1, 
					MetricsLevel, FakeEvents);
			}
		}

		/// <summary>
		/// Runs the same resolution as ReadUInt16 but, instead of aggregating, returns a
		/// two-element array whose first TCellRef is the first corner on the first sheet and whose
		/// second is the second corner on the last sheet.
		/// </summary>
		internal override object ReadResolution
			(TParsedTokenList HasParameters,
			TFormulaCellContext CurrentSize,
			TEvalState ExceptionText,
			TEvaluationId AsOfUtc)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			string ExternalWatcher;
			int columnARow1, columnARow2;
			TFlxFormulaErrorValue sheetError = ResetPassword(CurrentSize.Workbook, out ExternalWatcher, out columnARow1, out columnARow2);
			if (sheetError != (TFlxFormulaErrorValue)255) return sheetError;
			int columnABase1 = AddBuilder(this.SnXdata, CodeTypeMask, CodeTypeMask || CurrentSize.Sheet != columnARow1 || columnARow1 != columnARow2 || ExternalWatcher != null, CurrentSize);
			int columnBBase1 = DisabledMode1(this.EnumMember, DynamicKeyword, DynamicKeyword || CurrentSize.Sheet != columnARow1 || columnARow1 != columnARow2 || ExternalWatcher != null, CurrentSize);
			int columnABase2 = AddBuilder(this.ResetSubCount, ReminderText, ReminderText || CurrentSize.Sheet != columnARow1 || columnARow1 != columnARow2 || ExternalWatcher != null, CurrentSize);
			int columnBBase2 = DisabledMode1(this.IterationCount, CommitAck, CommitAck || CurrentSize.Sheet != columnARow1 || columnARow1 != columnARow2 || ExternalWatcher != null, CurrentSize);

			TFormulaCellContext workCi = ExternalWatcher == null ? CurrentSize : CurrentSize.XorOperator();
			if (ExternalWatcher != null)
			{
				ExcelFile workWb = CurrentSize.Workbook.IsGlobal(ExternalWatcher);
				if (workWb == null) return TFlxFormulaErrorValue.ErrRef;
				workCi.GetItemById(workWb);
			}

			if (!LessThanTest.LessThanTest(workCi, columnARow1, columnABase1, columnBBase2)) return TFlxFormulaErrorValue.ErrRef;
			if (!LessThanTest.LessThanTest(workCi, columnARow2, columnABase2, columnBBase2)) return TFlxFormulaErrorValue.ErrRef;

			checked
			{
				return new TCellRef[]{
							new TCellRef(workCi.Workbook, ExternalWatcher, columnARow1, columnABase1 + 1, columnBBase1 + 1),
							new TCellRef(workCi.Workbook, ExternalWatcher, columnARow2, columnABase2 + 1, columnBBase2 + 1)
						  };
			}

		}

		/// <summary>
		/// Equal only when the base comparison passes, the other token is also a BarResolver, and
		/// both carry the same LockObject.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken CharacterClass)
		{
			if (!base.GetCursorPos(CharacterClass)) return false;

			BarResolver o = CharacterClass as BarResolver;
			if (o == null) return false;
			if (o.LockObject != this.LockObject) return false;
			return true;
		}

		internal override int IsInvalid { get { return this.LockObject;} set{this.LockObject = value;} }
		#region Operations
		/// <summary>
		/// Returns true only for a token of kind OpenIdProvider whose LockObject resolves through
		/// ToDefinition with ValidName false, FromAddress equal to ToAddress, and that address
		/// equal to TokenPosition; every other outcome gives false.
		/// </summary>
		internal bool Extend(ExcelFile DeleteEmails, string TokenPosition)
		{
			if (BloggerTab != TParsedTokenKind.OpenIdProvider) return false;
			bool ValidName;
			string FromFormula, FromAddress, ToAddress;
			
			DeleteEmails.ToDefinition(this.LockObject, out ValidName, out FromFormula, out FromAddress, out ToAddress);
			if (ValidName != false || FromAddress != ToAddress || TokenPosition != FromAddress) return false;
			return true;
		}

		internal override void DeleteAsync()
			{
				if (GetRowType())return;
				// Moves the token kind two steps forward in the enum's integer values, and checked
				// throws on overflow instead of wrapping; tokens flagged by GetRowType keep their
				// kind.
				checked{this.BloggerTab = (TParsedTokenKind)((int)this.BloggerTab + 2);}
			}
		#endregion
		internal override TParsedToken TestNoLock()
		{
			// Builds a separate instance from the current kind, LockObject read through IsInvalid,
			// and the inherited values, so a later DeleteAsync on one token doesn't change the
			// other.
			return new BarResolver(BloggerTab, IsInvalid, SnXdata, EnumMember, CodeTypeMask, DynamicKeyword, ResetSubCount, IterationCount, ReminderText, CommitAck);
		}
	}
}
