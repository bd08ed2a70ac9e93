/*
 * Keeps a RedBranch and, during TraceTest, gives Deactivated a new one built from the current
 * position before the base processing.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;

	class PolyFillType: MarshalInfo
	{
		private readonly RedBranch SemiNames;

		internal PolyFillType(string Name, TOneCellValue InitializedFlag, RedBranch Initialized)
			: base(Name, TValueType.DeleteCol, -1)
		{
			SemiNames = Initialized;
		}

		protected override void TraceTest(int HasScriptMethod, int HeaderClass, int FileContents, int HasSqlQuery, CaseStatement WantsExistsField)
		{
			if (WantsExistsField.Deactivated != null)
			{
				// The order here is reversed from PdbSource: with HeaderClass 9 and
				// HasScriptMethod 4 the new RedBranch gets 10 first and 5 last.
				RedBranch red1Branch = new RedBranch(HeaderClass+1, SemiNames.Bootstrapper, SemiNames.ConditionFalse, HasScriptMethod+1);
				WantsExistsField.Deactivated.GetEnumNameMap(red1Branch);
			}

			base.TraceTest(HasScriptMethod, HeaderClass, FileContents, HasSqlQuery, WantsExistsField);
		}
	}
}
