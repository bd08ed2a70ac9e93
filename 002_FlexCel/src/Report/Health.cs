/*
 * Holds an ObjectReader built by ParseTestCase and, during TraceTest, hands it to the cell state's
 * Applicables validator when that is set, then continues with the base MarshalInfo processing.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;

	
	class Health: MarshalInfo
	{
		internal ObjectReader TimeoutTimer;

		internal Health(string jasClass, TOneCellValue body, ObjectReader dispatch)
			: base(jasClass, TValueType.FormatCell, -1)
		{
			TimeoutTimer = dispatch;
		}

		internal static Health ParseTestCase(string El1, TOneCellValue Body1, ObjectReader Dispatch1)
		{
			return new Health(El1, Body1, Dispatch1);
		}

		protected override void TraceTest(int HasScriptMethod, int HeaderClass, int FileContents, int HasSqlQuery, CaseStatement WantsExistsField)
		{
			if (WantsExistsField.Applicables != null) WantsExistsField.Applicables.Operate(TimeoutTimer);
			base.TraceTest(HasScriptMethod, HeaderClass, FileContents, HasSqlQuery, WantsExistsField);
		}
	}
}
