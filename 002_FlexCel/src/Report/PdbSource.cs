/*
 * Keeps a ChildWindow and, during TraceTest, gives the cell state's Deactivated a new one built
 * from the current position, then continues with the base processing.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;


	class PdbSource: MarshalInfo
	{
		private readonly ChildWindow FdDebug;

		internal PdbSource(string TenantId, TOneCellValue ConstructorBuilder, ChildWindow FdDebug1): 
			base(TenantId, TValueType.DeleteRow, -1)
		{
			FdDebug = FdDebug1;
		}

		protected override void TraceTest(int HasScriptMethod, int HeaderClass, int FileContents, int HasSqlQuery, CaseStatement WantsExistsField)
		{
			if (WantsExistsField.Deactivated != null)
			{
				// For example, with HasScriptMethod 4 and HeaderClass 9 the new ChildWindow gets 5
				// first and 10 last, while IsInt32 and ArgTypes are copied from the stored one.
				ChildWindow fd1Debug = new ChildWindow(HasScriptMethod+1, FdDebug.IsInt32, FdDebug.ArgTypes, HeaderClass+1);
				WantsExistsField.Deactivated.GetEnumNameMap(fd1Debug);
			}

			base.TraceTest(HasScriptMethod, HeaderClass, FileContents, HasSqlQuery, WantsExistsField);
		}
	}
}
