/*
 * Value tagged DeleteRange. It keeps the AssociationRow given at construction and, during
 * processing, passes that same instance to the node's SomeUtcTime.GetBaseImage when present,
 * before the base step runs.
 */
namespace FlexCel.Report
{
	internal class UnsafeCode: Model3
	{
		internal AssociationRow SymKeyMap;

		internal UnsafeCode(string ExtentWidth, TOneCellValue PipelineHooks, AssociationRow Active): base(ExtentWidth, TValueType.DeleteRange, -1)
		{
			SymKeyMap = Active;
		}

		protected override void ProcessStream(int HResult, int Derived, int ExamplePrefix, int CustomMapper, FieldRVATable String2)
		{
			if (String2.SomeUtcTime != null)
			{
				String2.SomeUtcTime.GetBaseImage(SymKeyMap);
			}
			base.ProcessStream(HResult, Derived, ExamplePrefix, CustomMapper, String2);
		}
	}
}
