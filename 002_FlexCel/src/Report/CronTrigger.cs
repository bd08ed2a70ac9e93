/*
 * Keeps an ObjectReader and, during TraceTest, passes it to the cell state's StatsPeriodCmd
 * validator when one is set, then runs the base processing.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;

	
	class CronTrigger: MarshalInfo
	{
		internal ObjectReader WindowsNT;

		internal CronTrigger(string CustomOptions, TOneCellValue IEnumerableConstraint, ObjectReader Hide)
			: base(CustomOptions, TValueType.FormatRange, -1)
		{
			WindowsNT = Hide;
		}

		protected override void TraceTest(int HasScriptMethod, int HeaderClass, int FileContents, int HasSqlQuery, CaseStatement WantsExistsField)
		{
			// StatsPeriodCmd is null unless a caller assigned it, since the CaseStatement
			// constructor clears it.
			if (WantsExistsField.StatsPeriodCmd != null) 
				WantsExistsField.StatsPeriodCmd.Operate(WindowsNT);
			
			base.TraceTest(HasScriptMethod, HeaderClass, FileContents, HasSqlQuery, WantsExistsField);
		}
	}
}
