namespace FlexCel.Report
{
	using FlexCel.Core;

#if (COMPACTFRAMEWORK)
#else
#if (!FRAMEWORK30)
	using System.Security.Permissions;
#endif
#endif


	internal class FormPrompt
	{
		internal ColorEnum Snippet;
		internal NullableEnums TriggerField;
		internal TOneCellValue BindingParser;
		internal TOneCellValue PostActions;

		internal FormPrompt(ColorEnum vAlign, NullableEnums hAlign, TOneCellValue first, TOneCellValue second)
		{
			Snippet = vAlign;
			TriggerField = hAlign;
			BindingParser = first;
			PostActions = second;
		}

		internal static double ArrayLong(ExcelFile xls,TOneCellValue op)
		{
			return HttpRoute.IsCorrupt(xls, op);
		}

	}
}
