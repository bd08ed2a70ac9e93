/*
 * Turns a tag's parameters into a TypeParameter that TraceTest copies into the cell state.
 * TryHandleCopy splits the tag text into four optional parts. The first part is matched against
 * the top/center/bottom tags by ParseDocument, and the second against the left/center/right tags
 * by ReadInto. Parts three and four are compiled into token values. TraceTest then stores the
 * result in CaseStatement.Factorys and continues with the base processing.
 */
namespace FlexCel.Report
{
	using System;
	using FlexCel.Core;

	
	class CommandHelper: MarshalInfo
	{
		internal TypeParameter FCompGenx;


		private CommandHelper(string xlsColor, TOneCellValue Em1, ProgramBase El1, Summary1 Row5, TOneCellValue HandlerList, TOneCellValue Property1): 
			base(xlsColor, TValueType.ImgPos, -1)
		{
			// El1 and Row5 always hold a value here, falling back to the defaults when a part was
			// blank; HandlerList and Property1 are null when their part was not given.
			FCompGenx = new TypeParameter(El1,Row5,HandlerList,Property1);
		}


		internal static CommandHelper TryHandleCopy(ExcelFile Blob, FileActions IUnknown, ConstantCast Dataflow, FlexCelReport Utf, TOneCellValue LaTenantId, TRichString A, TRichString B)
		{
			ProgramBase chain = ProgramBase.SigLock;
			Summary1 alignX = Summary1.PriorityField;
			TOneCellValue paddingTokens = null;
			TOneCellValue fMarginTokens = null;

			TRichString[] values = new TRichString[4];
			// NotJson1 fills the four slots from A and B; a slot left null means that parameter
			// was absent and keeps its default below.
			Js1Exception.NotJson1(A, B, values, true);

			if (values[0] != null) chain = ParseDocument(values[0].ToString());
			if (values[1] != null) alignX = ReadInto(values[1].ToString());

			
			// Each position starts at -1 and is passed by ref to BalanceLeftDel; its resulting
			// value is then handed on to Schedule.
			int paddingPos = -1;
			int fMarginId = -1;

			if (values[2] != null) paddingTokens = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(Blob,values[2], ref paddingPos), Blob,IUnknown,paddingPos, Dataflow, Utf);
			if (values[3] != null) fMarginTokens = Js1Exception.Schedule(Js1Exception.BalanceLeftDel(Blob,values[3], ref fMarginId), Blob,IUnknown,fMarginId, Dataflow, Utf);

			return new CommandHelper(A.ToString(), LaTenantId, chain, alignX, paddingTokens, fMarginTokens);
		}

		private static ProgramBase ParseDocument(string Re1)
		{
			// Null, empty or whitespace-only text keeps the default; for example "  " trims to
			// length 0 and gives SigLock.
			if (Re1 == null || Re1.Trim().Length == 0) return ProgramBase.SigLock;

			//Case insensitive is ok, there will only be ASCII chars here.
			if (string.Equals(Re1, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return ProgramBase.AdminDb;
			if (string.Equals(Re1, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return ProgramBase.MathContextVar;
			if (string.Equals(Re1, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return ProgramBase.ResultAt;

			// Any other non-blank text is reported through ThrowException with the three accepted
			// tags; SigLock is returned only if that call returns.
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Re1, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);

			return ProgramBase.SigLock;
		}

		private static Summary1 ReadInto(string Re1)
		{
			if (Re1 == null || Re1.Trim().Length == 0) return Summary1.PriorityField;

			//Case insensitive is ok, there will only be ASCII chars here.
			if (string.Equals(Re1, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return Summary1.Occurs;
			if (string.Equals(Re1, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return Summary1.EventKind;
			if (string.Equals(Re1, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return Summary1.InEmacs;

			// As above, other text is reported with the left, center and right tags listed, and
			// PriorityField is returned only if ThrowException returns.
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Re1, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);

			return Summary1.PriorityField;
		}

		protected override void TraceTest(int HasScriptMethod, int HeaderClass, int FileContents, int HasSqlQuery, CaseStatement WantsExistsField)
		{
			// The parsed parameters are placed into the shared cell state before base.TraceTest
			// runs.
			WantsExistsField.Factorys = FCompGenx;
			base.TraceTest(HasScriptMethod, HeaderClass, FileContents, HasSqlQuery, WantsExistsField);		
		}
	}
}
