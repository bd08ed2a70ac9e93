/*
 * Cell reference token that adds a sheet index (StatementRole) to the row and column kept by
 * UnwrapCall. Evaluate and ReadResolution both resolve the sheets and an optional book through
 * ResetPassword. They resolve the row and column, switch to an external workbook's context when a
 * book name is present, and check the cell on both the first and the last sheet. Evaluate feeds
 * the single cell to the aggregator, while ReadResolution returns one reference or a pair spanning
 * the sheets.
 */
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	internal class InstallHost : UnwrapCall
	{
		internal InstallHost(TParsedTokenKind tokenId, int sheetIndex, int row, int col, bool rowFlag, bool colFlag) : base(tokenId, row, col, rowFlag, colFlag)
		{
			this.StatementRole = sheetIndex;
		}

		internal override object Evaluate(TParsedTokenList evaluator, TFormulaCellContext context, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack)
		{
			if (this.GetRowType())
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			string bookName;
			int sheet1;
			int sheet2;
			TFlxFormulaErrorValue error = this.ResetPassword(context.Workbook, out bookName, out sheet1, out sheet2);
			// Any ResetPassword result other than (TFlxFormulaErrorValue)255 becomes the formula's
			// value.
			if (error != (TFlxFormulaErrorValue)255)
			{
				return error;
			}
			// The third argument is true when the coordinate is fixed, the target sheet differs
			// from the current one, the reference spans several sheets, or a book name is present.
			int row = AddBuilder(this.AzureMaps, this.Expect, this.Expect || context.Sheet != sheet1 || sheet1 != sheet2 || bookName != null, context);
			int col = DisabledMode1(this.TestContent, this.ActionResolver, this.ActionResolver || context.Sheet != sheet1 || sheet1 != sheet2 || bookName != null, context);
			TFormulaCellContext targetContext;
			if (bookName == null)
			{
				targetContext = context;
			}
			else
			{
				// A derived context from XorOperator is pointed at the external workbook, so the
				// caller's context is left unchanged; a book that IsGlobal cannot find gives #REF.
				targetContext = context.XorOperator();
				ExcelFile externalFile = context.Workbook.IsGlobal(bookName);
				if (externalFile == null)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}
				targetContext.GetItemById(externalFile);
			}
			if (!LessThanTest.LessThanTest(targetContext, sheet1, row, col))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			if (!LessThanTest.LessThanTest(targetContext, sheet2, row, col))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			// The row and column are passed twice because the area is one cell; both are converted
			// to 1-based.
			return checked(mode.OnFailed(targetContext, bookName, sheet1, sheet2, row + 1, col + 1, row + 1, col + 1, calcState, calcStack));
		}

		internal override object ReadResolution(TParsedTokenList evaluator, TFormulaCellContext context, TEvalState calcState, TEvaluationId calcStack)
		{
			if (this.GetRowType())
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			string bookName;
			int sheet1;
			int sheet2;
			TFlxFormulaErrorValue error = this.ResetPassword(context.Workbook, out bookName, out sheet1, out sheet2);
			if (error != (TFlxFormulaErrorValue)255)
			{
				return error;
			}
			int row = AddBuilder(this.AzureMaps, this.Expect, this.Expect || context.Sheet != sheet1 || sheet1 != sheet2 || bookName != null, context);
			int col = DisabledMode1(this.TestContent, this.ActionResolver, this.ActionResolver || context.Sheet != sheet1 || sheet1 != sheet2 || bookName != null, context);
			TFormulaCellContext targetContext;
			if (bookName == null)
			{
				targetContext = context;
			}
			else
			{
				targetContext = context.XorOperator();
				ExcelFile externalFile = context.Workbook.IsGlobal(bookName);
				if (externalFile == null)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}
				targetContext.GetItemById(externalFile);
			}
			if (!LessThanTest.LessThanTest(targetContext, sheet1, row, col))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			if (!LessThanTest.LessThanTest(targetContext, sheet2, row, col))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			// A reference to one sheet gives a single TCellRef, and a range of sheets gives a
			// two-element array holding the first and last sheet.
			if (sheet1 == sheet2)
			{
				return checked(new TCellRef(targetContext.Workbook, bookName, sheet1, row + 1, col + 1));
			}
			return checked(new TCellRef[]
			{
				new TCellRef(targetContext.Workbook, bookName, sheet1, row + 1, col + 1),
				new TCellRef(targetContext.Workbook, bookName, sheet2, row + 1, col + 1)
			});
		}

		/// <summary>
		/// Beyond the base equality, the other token must be an InstallHost with the same sheet
		/// index.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken other)
		{
			if (!base.GetCursorPos(other))
			{
				return false;
			}
			InstallHost installHost = other as InstallHost;
			if (installHost == null)
			{
				return false;
			}
			if (installHost.StatementRole != this.StatementRole)
			{
				return false;
			}
			return true;
		}

		internal override int IsInvalid
		{
			get
			{
				return this.StatementRole;
			}
			set
			{
				this.StatementRole = value;
			}
		}

		/// <summary>
		/// Returns true only for kind NotSpecified, when ToDefinition reports flag false and the
		/// first and last sheet names match and equal sheetName in a case-sensitive comparison.
		/// </summary>
		internal bool SetContainer(ExcelFile workbook, string sheetName)
		{
			if (this.BloggerTab != TParsedTokenKind.NotSpecified)
			{
				return false;
			}
			bool flag;
			string bookName;
			string firstSheet;
			string lastSheet;
			workbook.ToDefinition(this.StatementRole, out flag, out bookName, out firstSheet, out lastSheet);
			return !flag && !(firstSheet != lastSheet) && sheetName == firstSheet;
		}

		internal override void DeleteAsync()
		{
			if (this.GetRowType())
			{
				return;
			}
			// Adds 2 to the token kind, unless GetRowType is already true.
			this.BloggerTab += 2;
		}

		internal override TParsedToken TestNoLock()
		{
			return new InstallHost(this.BloggerTab, this.StatementRole, this.AzureMaps, this.TestContent, this.Expect, this.ActionResolver);
		}

		internal int StatementRole;
	}
}
