using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	/// <summary>
	/// A reference to a single cell through a sheet index. The index can resolve to a sheet range
	/// or to another workbook.
	/// </summary>
	internal class InstallHost : UnwrapCall
	{
		internal InstallHost(LoggerCacheKey tokenId, int sheetIndex, int row, int col, bool rowFlag, bool colFlag) : base(tokenId, row, col, rowFlag, colFlag)
		{
			this.StatementRole = sheetIndex;
		}

		internal override object ReadUInt16(CommandScript evaluator, LeafMethodList context, DataReportBase mode, PintaCore calcState, Manifest calcStack)
		{
			if (this.TryPrepare())
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			string bookName;
			int sheet1;
			int sheet2;
			// Resolves the sheet index to the book name and the first and last sheet. A failure
			// there is returned as the formula error.
			TFlxFormulaErrorValue error = this.UpdateFoldings(context.Executors, out bookName, out sheet1, out sheet2);
			if (error != (TFlxFormulaErrorValue)255)
			{
				return error;
			}
			// A reference that leaves the current sheet, spans sheets or points to another book is
			// treated as fixed in the third argument.
			int row = AddBuilder(this.AzureMaps, this.Expect, this.Expect || context.IdentitySym != sheet1 || sheet1 != sheet2 || bookName != null, context);
			int col = DisabledMode1(this.TestContent, this.ActionResolver, this.ActionResolver || context.IdentitySym != sheet1 || sheet1 != sheet2 || bookName != null, context);
			LeafMethodList targetContext;
			if (bookName == null)
			{
				targetContext = context;
			}
			else
			{
				// An external book is evaluated in a separate context, so the caller's context
				// keeps its own file. A book that cannot be found gives #REF!.
				targetContext = context.RunSingle();
				ExcelFile externalFile = context.Executors.PermaRef(bookName);
				if (externalFile == null)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}
				targetContext.NotFound(externalFile);
			}
			// The cell must exist on both the first and the last sheet of the span.
			if (!DenialReason.FromString(targetContext, sheet1, row, col))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			if (!DenialReason.FromString(targetContext, sheet2, row, col))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			return checked(mode.RecordedLog(targetContext, bookName, sheet1, sheet2, row + 1, col + 1, row + 1, col + 1, calcState, calcStack));
		}

		internal override object QuotedString(CommandScript evaluator, LeafMethodList context, PintaCore calcState, Manifest calcStack)
		{
			if (this.TryPrepare())
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			string bookName;
			int sheet1;
			int sheet2;
			TFlxFormulaErrorValue error = this.UpdateFoldings(context.Executors, out bookName, out sheet1, out sheet2);
			if (error != (TFlxFormulaErrorValue)255)
			{
				return error;
			}
			int row = AddBuilder(this.AzureMaps, this.Expect, this.Expect || context.IdentitySym != sheet1 || sheet1 != sheet2 || bookName != null, context);
			int col = DisabledMode1(this.TestContent, this.ActionResolver, this.ActionResolver || context.IdentitySym != sheet1 || sheet1 != sheet2 || bookName != null, context);
			LeafMethodList targetContext;
			if (bookName == null)
			{
				targetContext = context;
			}
			else
			{
				targetContext = context.RunSingle();
				ExcelFile externalFile = context.Executors.PermaRef(bookName);
				if (externalFile == null)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}
				targetContext.NotFound(externalFile);
			}
			if (!DenialReason.FromString(targetContext, sheet1, row, col))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			if (!DenialReason.FromString(targetContext, sheet2, row, col))
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
			// A single sheet gives one result. A span of sheets gives the same cell on the first
			// and the last sheet.
			if (sheet1 == sheet2)
			{
				return checked(new ResolveResult(targetContext.Executors, bookName, sheet1, row + 1, col + 1));
			}
			return checked(new ResolveResult[]
			{
				new ResolveResult(targetContext.Executors, bookName, sheet1, row + 1, col + 1),
				new ResolveResult(targetContext.Executors, bookName, sheet2, row + 1, col + 1)
			});
		}

		internal override bool TimeEncode(IsTypeFunction other)
		{
			if (!base.TimeEncode(other))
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
		/// True only when the token id is NotSpecified, the resolved flag is false, the reference
		/// covers a single sheet and that sheet is sheetName.
		/// </summary>
		internal bool SetContainer(ExcelFile workbook, string sheetName)
		{
			if (this.SetKW != LoggerCacheKey.NotSpecified)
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

		internal override void ReadArray()
		{
			if (this.TryPrepare())
			{
				return;
			}
			// Marks the reference as invalid by shifting its token id by 2. A reference already
			// invalid is left unchanged.
			this.SetKW += 2;
		}

		internal override IsTypeFunction SplitLines()
		{
			return new InstallHost(this.SetKW, this.StatementRole, this.AzureMaps, this.TestContent, this.Expect, this.ActionResolver);
		}

		internal int StatementRole;
	}
}
